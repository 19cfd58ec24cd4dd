/*
 * Dialog for editing the donation text passed in as DonationText; Save closes the cascaded
 * MudBlazor dialog and returns the current text as an Ok result, and Cancel closes it as
 * cancelled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Options;
using MudBlazor;

namespace Photino.Components.Pages
{

    public partial class DonationTextDialog : ComponentBase
    {
        [CascadingParameter] IMudDialogInstance MudDialog { get; set; }

        [Parameter] public string DonationText { get; set; } = string.Empty;





        private void Save() => MudDialog.Close(DialogResult.Ok(DonationText));
        private void Cancel() => MudDialog.Cancel();


    }

}
