/*
 * Lets DialogContact create MudBlazor inputs whose item type T is inferred from the value it
 * binds, so a call site never names T. Both Value and ValueChanged carry T, so the bound value and
 * its EventCallback must agree or inference fails. Helpers whose parameter layout matches an
 * earlier one forward all their arguments to it: _1 to _0, _5, _7 and _9 to _3, and _6, _8 and _10
 * to _4. Every helper opens its component at seq, adds its parameters and closes it, leaving the
 * builder where it was before the call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace __Blazor.Photino.Components.Pages.DialogContact
{
    /// <summary>
    /// The generic helpers that the Razor compiler writes beside a .razor file; DialogContact is C#,
    /// so they are written here. Each opens the component its name says, takes its type from Value
    /// and adds the parameters in the order the call passes them.
    /// </summary>
    internal static class TypeInference
    {
        /// <summary>
        /// The order is Label, Required, Variant and RequiredError, then the Value and ValueChanged
        /// pair that gives two-way binding.
        /// </summary>
        public static void CreateMudTextField_0<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, Variant __arg2, int __seq3, string __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5)
        {
            __builder.OpenComponent<MudTextField<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Required", __arg1);
            __builder.AddComponentParameter(__seq2, "Variant", __arg2);
            __builder.AddComponentParameter(__seq3, "RequiredError", __arg3);
            __builder.AddComponentParameter(__seq4, "Value", __arg4);
            // ValueChanged receives each edited value as a T, which is how the caller's field is
            // written back.
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.CloseComponent();
        }

        /// <summary>
        /// This has the same layout as _0, so it passes every argument through unchanged instead of
        /// repeating the body.
        /// </summary>
        public static void CreateMudTextField_1<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, Variant __arg2, int __seq3, string __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5)
        {
            CreateMudTextField_0(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5);
        }

        /// <summary>
        /// This differs from _0 only in order: RequiredError comes before Variant, so __arg2 is the
        /// string and __arg3 the Variant, and a call site cannot swap them.
        /// </summary>
        public static void CreateMudTextField_2<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, string __arg2, int __seq3, Variant __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5)
        {
            __builder.OpenComponent<MudTextField<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Required", __arg1);
            __builder.AddComponentParameter(__seq2, "RequiredError", __arg2);
            __builder.AddComponentParameter(__seq3, "Variant", __arg3);
            __builder.AddComponentParameter(__seq4, "Value", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.CloseComponent();
        }

        /// <summary>
        /// The select takes Label, Variant, Required and Dense, then the binding pair, and
        /// ChildContent is the fragment that is rendered as its options.
        /// </summary>
        public static void CreateMudSelect_3<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, Variant __arg1, int __seq2, bool __arg2, int __seq3, bool __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5, int __seq6, RenderFragment __arg6)
        {
            __builder.OpenComponent<MudSelect<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Variant", __arg1);
            __builder.AddComponentParameter(__seq2, "Required", __arg2);
            __builder.AddComponentParameter(__seq3, "Dense", __arg3);
            __builder.AddComponentParameter(__seq4, "Value", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.AddComponentParameter(__seq6, "ChildContent", __arg6);
            __builder.CloseComponent();
        }

        /// <summary>
        /// This has the same layout as _3 and forwards unchanged, as _7 and _9 also do.
        /// </summary>
        public static void CreateMudSelect_5<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, Variant __arg1, int __seq2, bool __arg2, int __seq3, bool __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5, int __seq6, RenderFragment __arg6)
        {
            CreateMudSelect_3(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5, __seq6, __arg6);
        }

        public static void CreateMudSelect_7<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, Variant __arg1, int __seq2, bool __arg2, int __seq3, bool __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5, int __seq6, RenderFragment __arg6)
        {
            CreateMudSelect_3(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5, __seq6, __arg6);
        }

        public static void CreateMudSelect_9<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, Variant __arg1, int __seq2, bool __arg2, int __seq3, bool __arg3, int __seq4, T __arg4, int __seq5, EventCallback<T> __arg5, int __seq6, RenderFragment __arg6)
        {
            CreateMudSelect_3(__builder, seq, __seq0, __arg0, __seq1, __arg1, __seq2, __arg2, __seq3, __arg3, __seq4, __arg4, __seq5, __arg5, __seq6, __arg6);
        }

        /// <summary>
        /// A single option: Value is what the select binds when this item is picked, and
        /// ChildContent is what is shown for it.
        /// </summary>
        public static void CreateMudSelectItem_4<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, RenderFragment __arg1)
        {
            __builder.OpenComponent<MudSelectItem<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
            __builder.CloseComponent();
        }

        /// <summary>
        /// This forwards to _4 unchanged, as _8 and _10 also do.
        /// </summary>
        public static void CreateMudSelectItem_6<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, RenderFragment __arg1)
        {
            CreateMudSelectItem_4(__builder, seq, __seq0, __arg0, __seq1, __arg1);
        }

        public static void CreateMudSelectItem_8<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, RenderFragment __arg1)
        {
            CreateMudSelectItem_4(__builder, seq, __seq0, __arg0, __seq1, __arg1);
        }

        public static void CreateMudSelectItem_10<T>(RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, RenderFragment __arg1)
        {
            CreateMudSelectItem_4(__builder, seq, __seq0, __arg0, __seq1, __arg1);
        }

        /// <summary>
        /// A text field that adds two int parameters, Lines and MaxLines, plus Sizing and
        /// HelperText, before Variant. The binding pair again comes last, with T taken from __arg7.
        /// </summary>
        public static void CreateMudTextField_11<T>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, int __arg2, int __seq3, int __arg3, int __seq4, InputSizing __arg4, int __seq5, string __arg5, int __seq6, Variant __arg6, int __seq7, T __arg7, int __seq8, EventCallback<T> __arg8)
        {
            __builder.OpenComponent<MudTextField<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Required", __arg1);
            __builder.AddComponentParameter(__seq2, "Lines", __arg2);
            __builder.AddComponentParameter(__seq3, "MaxLines", __arg3);
            __builder.AddComponentParameter(__seq4, "Sizing", __arg4);
            __builder.AddComponentParameter(__seq5, "HelperText", __arg5);
            __builder.AddComponentParameter(__seq6, "Variant", __arg6);
            __builder.AddComponentParameter(__seq7, "Value", __arg7);
            __builder.AddComponentParameter(__seq8, "ValueChanged", __arg8);
            __builder.CloseComponent();
        }
    }
}
