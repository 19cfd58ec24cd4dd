/*
 * Dialog body that shows a warning title and text passed in as parameters; CloseDialog closes the
 * cascaded MudBlazor dialog with no result value.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Photino.Components.Pages
{
    public partial class DialogWarningComponent
    {
        [CascadingParameter] IMudDialogInstance MudDialog { set; get; }


        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string ContentText { get; set; }

        private void CloseDialog() => MudDialog.Close();

        [Inject] private IDialogService DialogService { get; set; }
    }



}
