/*
 * Runs the add/edit dialog for a Message. On init it takes either a blank Message or the one
 * passed in, and for an edit it records the original description and text. SaveMessage validates
 * the fields, checks for a duplicate description through the message service, then inserts or
 * updates and closes the dialog with the Message as its result. The mode comes only from comparing
 * TitleText to fixed strings, so the caller must pass exactly "Add Message" or "Edit Message".
 * Every warning returns with the dialog still open so the user can correct the fields, while a
 * service error shows an error snackbar and closes it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Photino.Data;
using static MudBlazor.Colors;

namespace Photino.Components.Pages
{
    public partial class DialogMessage
    {
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog, and every close or cancel goes through it;
        /// the null-conditional calls below do nothing when it is null.
        /// </summary>
        [CascadingParameter]
        private IMudDialogInstance MudDialog { get; set; } = default!;

        [Parameter]
        public string TitleText { get; set; } = string.Empty;

        [Parameter]
        public string ButtonText { get; set; } = string.Empty;

        /// <summary>
        /// Must be non-zero for the edit branch of SaveMessage to run; with zero, saving in edit
        /// mode does nothing after the field checks.
        /// </summary>
        [Parameter]
        public int selectedRowID { get; set; }

        [Parameter]
        public string selectedRowDescription { get; set; } = string.Empty;

        [Parameter]
        public Message selectedMessage { get; set; } = new Message();

        public Message messageAddEdit = new Message();
        /// <summary>
        /// These are snapshots taken at init, and SaveMessage compares against them to skip
        /// unchanged saves and to decide whether the duplicate check is needed.
        /// </summary>
        public string originalMessageDescription = string.Empty;
        public string originalMessageText = string.Empty;

        [Inject]
        private WarningService WarningService { get; set; } = default!;

        [Inject]
        private ISnackbar Snackbar { get; set; } = default!;

        [Inject]
        private IMessageService MessageService { get; set; } = null!;


        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            // Any title other than exactly "Add Message" takes the edit path here and loads
            // selectedMessage, even titles that SaveMessage does not handle.
            if (TitleText == "Add Message")
            {
                messageAddEdit = new Message();
            }
            else if (TitleText != "Add Message")
            {
                messageAddEdit = selectedMessage;
                originalMessageDescription = messageAddEdit.MessageDescription;
                originalMessageText = messageAddEdit.MessageText;
            }
        }

        /// <summary>
        /// Holds the duplicate count from an edit save and is read only right after it is set.
        /// </summary>
        int messageCount = 0;
        protected async Task SaveMessage()
        {
            // Required fields are checked before any service call; null and empty both fail, but
            // whitespace-only values pass.
            if (string.IsNullOrEmpty(messageAddEdit.MessageDescription))
            {
                string sTitle = "Warning!";
                string sMessage = "Message Description is compulsory.";
                await WarningService.ShowWarningAsync(sTitle, sMessage);
                return;
            }

            if (string.IsNullOrEmpty(messageAddEdit.MessageText))
            {
                string sTitle = "Warning!";
                string sMessage = "Message Text is compulsory.";
                await WarningService.ShowWarningAsync(sTitle, sMessage);
                return;
            }

            // ADD MESSAGE ---------------------------------------------------------------------
            if (TitleText == "Add Message")
            {
                // A count above zero means the description is taken; for example, adding
                // "Greeting" when one row already has it gives 1 and stops here without inserting.
                if (await MessageService.CountMessagesByMessageDescription(messageAddEdit.MessageDescription) > 0)
                {
                    string sTitle = "Warning!";
                    string sMessage = "Message Description '" + messageAddEdit.MessageDescription + "' already exists.";
                    await WarningService.ShowWarningAsync(sTitle, sMessage);
                    return;
                }

                try
                {
                    await MessageService.MessageInsert(messageAddEdit);
                    Snackbar.Add("Message added successfully.", Severity.Success);
                    // The inserted Message is handed back as the dialog result.
                    MudDialog?.Close(DialogResult.Ok(messageAddEdit));
                }
                catch (Exception ex)
                {
                    Snackbar.Add("Add Message failed! Error: " + ex.Message, Severity.Error);
                    // The dialog closes with no Message attached after the error is shown.
                    MudDialog?.Close();
                }
            }
            // EDIT MESSAGE ---------------------------------------------------------------------
            else if (TitleText== "Edit Message" && selectedRowID != 0)
            {
                // If nothing has changed then simply close and exit
                if (messageAddEdit.MessageDescription == originalMessageDescription && messageAddEdit.MessageText == originalMessageText)
                {
                    // An unchanged edit still closes with an Ok result but makes no service call.
                    MudDialog?.Close(DialogResult.Ok(messageAddEdit));
                    return;
                }

                // Message Description has changed and if it is duplicate warn the user
                if (messageAddEdit.MessageDescription != originalMessageDescription)
                {
                    // Only a changed description is counted, because counting the unchanged one
                    // would find this row itself and block every text-only edit.
                    messageCount = await MessageService.CountMessagesByMessageDescription(messageAddEdit.MessageDescription);
                    if (messageCount > 0)
                    {
                        string sTitle = "Warning!";
                        string sMessage = "Message Description '" + messageAddEdit.MessageDescription + "' already exists.";
                        await WarningService.ShowWarningAsync(sTitle, sMessage);
                        return;
                    }
                }           

                try
                {
                    await MessageService.MessageUpdate(messageAddEdit);
                    Snackbar.Add("Message updated successfully.", Severity.Success);
                    MudDialog?.Close(DialogResult.Ok(messageAddEdit));
                }
                catch (Exception ex)
                {
                    // The caller keeps this message selected, so it gets back the stored values.
                    messageAddEdit.MessageDescription = originalMessageDescription;
                    messageAddEdit.MessageText = originalMessageText;
                    Snackbar.Add("Edit Message failed! Error: " + ex.Message, Severity.Error);
                    MudDialog?.Close();
                }
            }
        }

        private async Task Cancel()
        {
            // Cancels the dialog without calling the message service.
            MudDialog?.Cancel();
        }
    }
}
