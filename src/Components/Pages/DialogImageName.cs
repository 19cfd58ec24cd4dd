/*
 * Shows a small MudBlazor dialog that asks for a text description of an image. A single text field
 * binds to the private input string, and the OK button stays disabled while that string is empty
 * or whitespace. Clicking OK closes the dialog through the cascaded dialog instance, with the
 * entered text as the Ok result for the opener to read.
 */
using MudBlazor;

namespace Photino.Components.Pages
{

    public class DialogImageName : Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::MudBlazor.MudDialog>(0);
            __builder.AddComponentParameter(1, "Style", "width: 400px;");
            __builder.AddComponentParameter(2, "Class", "blur dialog-background");
            __builder.AddComponentParameter(3, "TitleClass", "blur dialog-background-title");
            __builder.AddComponentParameter(4, "ContentClass", "dialog-background-surface py-5");
            __builder.AddComponentParameter(5, "ActionsClass", "dialog-background-surface");
            __builder.AddAttribute(6, "TitleContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<global::MudBlazor.MudText>(7);
                __builder2.AddComponentParameter(8, "Typo", global::MudBlazor.Typo.h6);
                __builder2.AddAttribute(9, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(10, "Enter a description for the image");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(11, "DialogContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<global::MudBlazor.MudTextField<string>>(12);
                // Immediate makes the field update input on every keystroke instead of on blur, so
                // the OK button's Disabled state is recomputed while the user types.
                __builder2.AddComponentParameter(13, "Immediate", true);
                __builder2.AddComponentParameter(14, "Value", input);
                __builder2.AddComponentParameter(15, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => input = __value, input)));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(16, "DialogActions", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<global::MudBlazor.MudButton>(17);
                // Whitespace-only text such as "   " keeps OK disabled, the same as an empty
                // field, so the dialog cannot return a blank description through this button.
                __builder2.AddComponentParameter(18, "Disabled", string.IsNullOrWhiteSpace(input));
                __builder2.AddComponentParameter(19, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OK));
                __builder2.AddComponentParameter(20, "Size", global::MudBlazor.Size.Small);
                __builder2.AddAttribute(21, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddMarkupContent(22, "  \r\n            OK  \r\n        ");
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        [Microsoft.AspNetCore.Components.CascadingParameter] private MudBlazor.IMudDialogInstance mudDialog { get; set; } = null!;

        void OK()
        {
            // Closes with the current text as the dialog's Ok data; the button's Disabled check
            // ensures it is not empty or whitespace when this runs.
            mudDialog.Close(DialogResult.Ok(input));
        }

        [Microsoft.AspNetCore.Components.Inject] private IDialogService DialogService { get; set; } = null!;
        /// <summary>
        /// Starts empty, so OK is disabled when the dialog first appears.
        /// </summary>
        private string input = string.Empty;
    }
}
