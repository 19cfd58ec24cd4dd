/*
 * Runs the add/edit dialog for an SMTP sender. OnInitialized either starts a blank Sender or binds
 * the passed one and snapshots its fields. SaveSender then validates, asks IsDuplicate about the
 * address, writes through ISenderService and closes with the sender as result. The mode depends
 * only on TitleText matching the exact strings "Add Sender" or "Edit Sender". Any other title, or
 * an edit with selectedRowID 0, passes validation and then does nothing. Warnings leave the dialog
 * open, while database outcomes are shown by snackbar and close it.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Photino.Data;
using System;
using System.Threading.Tasks;

namespace Photino.Components.Pages
{
    public partial class DialogSender : ComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog; each use goes through ?. so that a missing
        /// instance skips the close instead of throwing.
        /// </summary>
        [CascadingParameter] IMudDialogInstance MudDialog { set; get; } = null!;
        [Parameter]
        public string TitleText { get; set; } = string.Empty;
        [Parameter]
        public string ButtonText { get; set; } = string.Empty;
        [Parameter]
        public Sender selectedSender { get; set; } = new Sender();
        /// <summary>
        /// In edit mode this value is only tested for being nonzero, and the row's data arrives in
        /// selectedSender.
        /// </summary>
        [Parameter]
        public int selectedRowID { get; set; }
        [Parameter]
        public string selectedRowSmtpFriendlyName { get; set; } = string.Empty;
        /// <summary>
        /// The object bound to the form: a new Sender when adding, or selectedSender itself when
        /// editing.
        /// </summary>
        public Sender senderAddEdit = new Sender();
        /// <summary>
        /// A copy taken before editing, to tell whether anything changed and whether the email
        /// address needs a duplicate check.
        /// </summary>
        public Sender originalSender = new Sender();

        [Inject] private WarningService WarningService { get; set; } = null!;
        [Inject] private ISnackbar Snackbar { set; get; } = null!;
        [Inject] private ISenderService SenderService { set; get; } = null!;

        /// <summary>
        /// Any title other than "Add Sender" is treated as an edit of selectedSender.
        /// </summary>
        protected override void OnInitialized()
        {
            if (TitleText == "Add Sender")
            {
                senderAddEdit = new Sender();
            }
            else
            {
                // Edits therefore land on the caller's own object as they are typed, so
                // originalSender is the only record of the values before editing.
                senderAddEdit = selectedSender;
                originalSender = new Sender
                {
                    SmtpFriendlyName = selectedSender.SmtpFriendlyName,
                    SmtpEmailAddress = selectedSender.SmtpEmailAddress,
                    SmtpPassword = selectedSender.SmtpPassword,
                    SmtpHost = selectedSender.SmtpHost,
                    SmtpPort = selectedSender.SmtpPort
                };
            }
        }

        /// <summary>
        /// Every field is compulsory and an email address already in use is refused; a warning
        /// leaves the dialog open for correction.
        /// </summary>
        protected async Task SaveSender()
        {
            // Fields are checked in form order and only the first gap is reported. For example, an
            // empty name plus an empty host yields "Name is compulsory.". Port 0 counts as
            // missing.
            string? missing = string.IsNullOrEmpty(senderAddEdit.SmtpFriendlyName) ? "Name"
                : string.IsNullOrEmpty(senderAddEdit.SmtpEmailAddress) ? "Email Address"
                : string.IsNullOrEmpty(senderAddEdit.SmtpPassword) ? "Password"
                : string.IsNullOrEmpty(senderAddEdit.SmtpHost) ? "Host Name"
                : senderAddEdit.SmtpPort == 0 ? "Port No"
                : null;

            if (missing != null)
            {
                await WarningService.ShowWarningAsync("Warning!", missing + " is compulsory.");
                return;
            }

            if (TitleText == "Add Sender")
            {
                // For a new sender, any existing row with this address is a clash.
                if (await IsDuplicate())
                {
                    return;
                }

                try
                {
                    await SenderService.SenderInsert(senderAddEdit);
                    Snackbar.Add("Sender added successfully.", Severity.Success);
                    // Closing with Ok hands senderAddEdit back to whoever opened the dialog.
                    MudDialog?.Close(DialogResult.Ok(senderAddEdit));
                }
                catch (Exception ex)
                {
                    Snackbar.Add("Add Sender failed! " + "Error: " + ex.Message, Severity.Error);
                    // After a failure the error goes to a snackbar and the dialog closes without
                    // data.
                    MudDialog?.Close();
                }
            }
            else if (TitleText == "Edit Sender" && selectedRowID != 0)
            {
                // An unchanged sender closes without a database call.
                if (senderAddEdit.SmtpFriendlyName == originalSender.SmtpFriendlyName
                    && senderAddEdit.SmtpEmailAddress == originalSender.SmtpEmailAddress
                    && senderAddEdit.SmtpPassword == originalSender.SmtpPassword
                    && senderAddEdit.SmtpHost == originalSender.SmtpHost
                    && senderAddEdit.SmtpPort == originalSender.SmtpPort)
                {
                    MudDialog?.Close(DialogResult.Ok(senderAddEdit));
                    return;
                }

                // Only a changed address is counted, so the row's own address is no duplicate.
                if (senderAddEdit.SmtpEmailAddress != originalSender.SmtpEmailAddress && await IsDuplicate())
                {
                    return;
                }

                try
                {
                    // The bool that SenderUpdate returns is not checked, so only an exception
                    // counts as failure.
                    await SenderService.SenderUpdate(senderAddEdit);
                    Snackbar.Add("Sender updated successfully.", Severity.Success);
                    MudDialog?.Close(DialogResult.Ok(senderAddEdit));
                }
                catch (Exception ex)
                {
                    Snackbar.Add("Edit Sender failed! " + "Error: " + ex.Message, Severity.Error);
                    MudDialog?.Close();
                }
            }
        }

        private async Task<bool> IsDuplicate()
        {
            // A count of zero means the address is free. Any higher count shows a warning naming
            // the address and returns true.
            if (await SenderService.CountSendersBySmtpEmailAddress(senderAddEdit.SmtpEmailAddress) == 0)
            {
                return false;
            }

            await WarningService.ShowWarningAsync("Warning!", "Sender '" + senderAddEdit.SmtpEmailAddress + "' already exists.");
            return true;
        }

        /// <summary>
        /// This dismisses the dialog as cancelled, which the caller can tell apart from the Ok
        /// results that SaveSender closes with.
        /// </summary>
        private void Cancel() => MudDialog?.Cancel();
    }
}
