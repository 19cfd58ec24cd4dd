/*
 * Drives the contact page: it loads the list, tracks the clicked row, and routes toolbar actions
 * to the add, edit, delete and send flows. A send run checks the selected image and narrows the
 * grid to contacts marked for sending. It may ask for Christmas donation text and empties the
 * email log. Then, for each contact, it builds a PDF card, uploads it by FTP and mails an HTML
 * body with the image embedded and a link to the card, logging Success or Failed. Each sender
 * address is then mailed a report read back from that log. RefreshData reloads the grid and clears
 * the selection after most actions.
 */
using MailKit.Net.Smtp;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using MimeKit;
using MimeKit.Utils;
using MudBlazor;
using Photino.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Photino.Components.Pages
{
    public partial class ContactPage : ComponentBase
    {
        /// <summary>
        /// Occasion name compared exactly: it decides both whether the donation prompt appears and
        /// which contacts' emails carry the donation text.
        /// </summary>
        private const string HappyChristmasHeading = "Happy Christmas";
        /// <summary>
        /// Starting text shown in the donation dialog; it is used unchanged only if no Christmas
        /// contact is in the run.
        /// </summary>
        private const string DefaultDonationText = "A donation, equivalent to the cost of posting a Christmas card, has been made to Cancer Research.";
        private const string HappyChristmasDonationDialogTitle = "Donation Message for Happy Christmas";
        /// <summary>
        /// Subject of the per-sender summary emails sent after the contact loop.
        /// </summary>
        private const string ReportEmailSubject = "Auto Greetings - Successes and failures";
        /// <summary>
        /// Pause taken before each contact's email, so a run of ten contacts spends at least 20
        /// seconds (10 × 2000 ms) waiting.
        /// </summary>
        private const int SendDelayMs = 2000;

        /// <summary>
        /// Loads the full contact list once when the page first initialises; the grid has no data
        /// until this completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            contacts = await ContactService.ContactList();
        }

        /// <summary>
        /// Stores the ID, the name and the contact: the ID is what edit and delete test for a
        /// selection, the name feeds their messages, and the contact object drives the row
        /// highlight.
        /// </summary>
        private void OnRowClicked(Contact contact)
        {
            selectedRowID = contact.ContactID;
            selectedContactName = contact.ContactName;
            selectedContact = contact;
        }

        /// <summary>
        /// The action string is compared with the ToolbarAction member names, so "Edit" opens the
        /// edit dialog; a string matching no member does nothing.
        /// </summary>
        private async Task OnToolbarClick(string action)
        {
            switch (action)
            {
                case nameof(ToolbarAction.Add):
                    await OpenAddContactDialog();
                    break;

                case nameof(ToolbarAction.Edit):
                    await OpenEditContactDialog();
                    break;

                case nameof(ToolbarAction.Delete):
                    await OpenDeleteContactDialog();
                    break;

                case nameof(ToolbarAction.Email):
                    await SendGreetingEmails();
                    break;
            }
        }

        /// <summary>
        /// Opens the contact dialog in add mode with backdrop clicks disabled, so only the dialog's
        /// own buttons close it; the grid reloads only when the dialog is not cancelled.
        /// </summary>
        private async Task OpenAddContactDialog()
        {
            DialogParameters<DialogContact> parameters = new()
            {
                { x => x.TitleText, "Add Contact" },
                { x => x.ButtonText, "Save" }
            };

            DialogOptions options = new()
            {
                BackdropClick = false
            };

            IDialogReference dialog = await DialogService.ShowAsync<DialogContact>(string.Empty, parameters, options);
            DialogResult? result = await dialog.Result;

            if (!result.Canceled)
            {
                await RefreshData();
            }
        }

        /// <summary>
        /// Needs a selected row first. The current ID, name and contact are passed into the dialog.
        /// Saving and cancelling both reload the grid and clear the selection; only the snackbar
        /// message differs.
        /// </summary>
        private async Task OpenEditContactDialog()
        {
            if (selectedRowID == 0)
            {
                await WarningService.ShowWarningAsync("Warning!", "Please select a record to edit...");
                return;
            }

            DialogParameters<DialogContact> parameters = new()
            {
                { x => x.TitleText, "Edit Contact" },
                { x => x.ButtonText, "Save" },
                { x => x.selectedRowID, selectedRowID },
                { x => x.selectedContactName, selectedContactName },
                { x => x.selectedContact, selectedContact }
            };

            DialogOptions options = new()
            {
                BackdropClick = false
            };

            IDialogReference dialog = await DialogService.ShowAsync<DialogContact>(string.Empty, parameters, options);
            DialogResult? result = await dialog.Result;

            if (!result.Canceled)
            {
                Snackbar.Add("Contact updated successfully.", Severity.Success);
                await RefreshData();
                return;
            }

            Snackbar.Add("Update cancelled.", Severity.Warning);
            await RefreshData();
        }

        /// <summary>
        /// Needs a selected row. Deletion happens only when the message box returns true: a false
        /// or null result skips it. Every path past the guard ends with a reload, either after a
        /// successful delete or at the end.
        /// </summary>
        private async Task OpenDeleteContactDialog()
        {
            if (selectedRowID == 0)
            {
                await WarningService.ShowWarningAsync("Warning!", "Please select a record to delete...");
                return;
            }

            bool? confirm = await DialogService.ShowMessageBoxAsync(
                "Confirm Delete",
                $"Are you sure you want to delete the contact '{selectedContactName}'?",
                yesText: "Delete",
                cancelText: "Cancel");

            if (confirm == true)
            {
                if (await ContactService.ContactDeleteByContactID(selectedRowID))
                {
                    Snackbar.Add($"Contact '{selectedContactName}' deleted successfully.", Severity.Success);
                    await RefreshData();
                    return;
                }

                Snackbar.Add($"Failed to delete contact '{selectedContactName}'.", Severity.Error);
            }

            await RefreshData();
        }

        /// <summary>
        /// Runs the whole greeting send. Each early exit before the log is emptied sends nothing:
        /// no image, image not confirmed, no marked contacts, send not confirmed, or donation
        /// dialog cancelled. Contacts are processed one at a time in list order, and the per-sender
        /// reports are sent only after every contact has been tried.
        /// </summary>
        private async Task SendGreetingEmails()
        {
            Photino.Data.Image? selectedImage = await ImageService.ImageGetSelected();

            if (selectedImage is null)
            {
                await OpenWarningDialog("No Image Selected", "Please select an image to use in the email.");
                return;
            }

            // Both values fall back to empty strings; an empty description later becomes a null
            // ImageCredit on the card.
            string imageFileName = selectedImage?.ImageFileName ?? string.Empty;
            string imageDescription = selectedImage?.ImageDescription ?? string.Empty;

            bool? confirmImage = await DialogService.ShowMessageBoxAsync(
                "Continue",
                $"'{imageDescription}' has been selected as the image. Continue?",
                yesText: "Yes",
                cancelText: "Cancel");

            // A dismissed box gives null, which is treated the same as Cancel.
            if (!(confirmImage ?? false))
            {
                return;
            }

            // Only contacts whose send flag is set (see ToggleSend) are loaded. The grid is
            // pointed at them and redrawn so the user sees the recipients before confirming.
            contactsToEmail = await ContactService.ContactListIsSelected();
            contacts = contactsToEmail; // Refresh the grid with the selected contacts
            StateHasChanged(); // Refresh the grid with the selected contacts

            // With nothing marked, the user is warned and the grid goes back to the full list.
            if (contactsToEmail.Count() == 0)
            {
                await OpenWarningDialog("No contacts have been selected", "Please select one or more contacts.");
                contacts = await ContactService.ContactList();
                return;
            }

            bool? confirmSend = await DialogService.ShowMessageBoxAsync(
                 "Continue",
                 "Are you sure you want to send these emails'?",
                 yesText: "Yes",
                 cancelText: "Cancel");


            // Declining here restores the full grid and clears the selection before anything is
            // sent.
            if (!(confirmSend ?? false))
            {
                isSendingEmails = false;
                await RefreshData();
                return;
            }

            // Non-Christmas contacts never use this text; they get an empty donation placeholder
            // whatever it holds.
            string donationTextTemp = DefaultDonationText;

            // The donation dialog appears only if at least one contact in the run has the
            // Christmas occasion.
            if (contactsToEmail.Any(c => c.OccasionName == HappyChristmasHeading))
            {
                DialogParameters<DonationTextDialog> parameters = new()
                {
                    { x => x.DonationText, donationTextTemp }
                };

                DialogOptions options = new()
                {
                    CloseOnEscapeKey = true,
                    MaxWidth = MaxWidth.Large
                };

                IDialogReference dialog = await DialogService.ShowAsync<DonationTextDialog>(
                    HappyChristmasDonationDialogTitle,
                    parameters,
                    options);

                DialogResult? result = await dialog.Result;

                // Cancelling here stops the whole run before any log is cleared or any mail is
                // sent, and the grid shows every contact again.
                if (result is null || result.Canceled)
                {
                    await RefreshData();
                    return;
                }

                // The edited text becomes HTML. For example, "Thank you" + newline + "for reading"
                // becomes "Thank you<br />for reading"; a null result becomes an empty string.
                donationTextTemp = result.Data?.ToString() ?? string.Empty;
                donationTextTemp = donationTextTemp.Replace(Environment.NewLine, "<br />");
            }

            // Turns on the sending overlay and forces a render so it shows before the long loop
            // starts.
            isSendingEmails = true;
            StateHasChanged();

            try
            {
                // The log is emptied before the loop because the report step reads entries back
                // per sender address, so it covers only this run. If emptying fails, the run stops
                // before any mail is sent.
                await EmailLogService.EmailLogDelete();
            }
            catch (Exception ex)
            {
                await OpenWarningDialog("Unexpected Error", $"Unexpected error: {ex.Message}");
                await RefreshData();
                return;
            }

            // Counts only contacts whose SendAsync completed; at zero, no summary emails are sent.
            int iCountOfEmailsSent = 0;

            string htmlTemplate;
            // The template is read once per run from a path relative to the working directory;
            // each contact gets its own copy with the placeholders filled in.
            using (StreamReader reader = new StreamReader("wwwroot/greetingstemplate.html"))
            {
                htmlTemplate = await reader.ReadToEndAsync();
            }

            string generatedCardsDirectory = GreetingsPaths.PdfFolder;

            foreach (Contact contact in contactsToEmail)
            {
                // DELAY
                await Task.Delay(SendDelayMs);

                // With occasion "Happy Christmas" and signature "Mum and Dad" the subject is
                // "Happy Christmas, from Mum and Dad".
                string subject = $"{contact.OccasionName}, from {contact.FromSignature}";

                string salutation = contact.Salutation;
                string occasionName = contact.OccasionName;
                string messageText = contact.MessageText;
                string fromText = contact.FromSignature;
                // A missing extra message becomes an empty string, so its placeholder is removed
                // rather than left in the body.
                string extraMessageText = contact.ExtraMessage ?? string.Empty;

                // Line breaks in the stored texts become HTML line breaks, since the body is sent
                // as HTML.
                string messageTextAdjusted = messageText.Replace(Environment.NewLine, "<br />");
                string extraMessageAdjusted = extraMessageText.Replace(Environment.NewLine, "<br />");

                // Only Christmas contacts get the donation text; for the others the placeholder is
                // emptied.
                string donationText = contact.OccasionName == HappyChristmasHeading
                    ? donationTextTemp
                    : string.Empty;

                // The same image file is used for the card's main and small images; a blank
                // description gives the card no image credit.
                GreetingCardData cardData = new()
                {
                    RecipientName = contact.ContactName,
                    GreetingHeading = contact.OccasionName ?? string.Empty,
                    GreetingMessage = contact.MessageText ?? string.Empty,
                    MainImageFileName = imageFileName,
                    SmallImageFileName = imageFileName,
                    SenderName = contact.FromSignature ?? string.Empty,
                    SenderEmailAddress = contact.SmtpEmailAddress ?? string.Empty,
                    ImageCredit = string.IsNullOrWhiteSpace(imageDescription) ? null : imageDescription
                };

                // The path stays empty until a PDF has been generated, so the finally block tries
                // to delete a file only when one was created. The SMTP client belongs to this
                // iteration and is disposed at the end of it.
                string generatedPdfPath = string.Empty;
                using SmtpClient client = new();

                // A card, upload or image that fails is logged as "Failed" below, and the loop
                // goes on with the next contact.
                try
                {
                    // The card is generated and then uploaded before the email is built; an
                    // exception from either step skips the send for this contact.
                    generatedPdfPath = await GreetingCardPdfGenerator.GenerateAsync(cardData, generatedCardsDirectory);
                    await FtpUploader.UploadFileAsync(generatedPdfPath);

                    // Link to the FILE on the server to include in the email
                    string fullFileOnServer = Path.GetFileName(generatedPdfPath);
                    // The link joins the public URL and the PDF's file name with a slash: a
                    // PublicUrl of ".../cards" and a path ending in "card7.pdf" give
                    // ".../cards/card7.pdf".
                    fullFileOnServer = FtpOptions.Value.PublicUrl + "/" + fullFileOnServer;

                    MimeMessage message = new();
                    // Each contact carries its own sending account, so contacts in one run can be
                    // mailed from different addresses.
                    message.From.Add(new MailboxAddress(contact.SmtpFriendlyName, contact.SmtpEmailAddress));
                    message.To.Add(new MailboxAddress(contact.ContactName, contact.ContactEmailAddress));
                    message.Subject = subject;

                    BodyBuilder bodyBuilder = new();
                    // Only the image's file name is kept and joined to the media folder, so any
                    // directory part stored in ImageFileName is ignored.
                    string imageFileOnly = Path.GetFileName(imageFileName);
                    string imagePath = Path.Combine(GreetingsPaths.MediaFolder, imageFileOnly);

                    // The image goes in as a linked resource with a fresh Content-ID, which the
                    // {{Image}} placeholder below refers to as cid: so the picture shows inline.
                    MimeEntity image = bodyBuilder.LinkedResources.Add(imagePath);
                    image.ContentId = MimeUtils.GenerateMessageId();

                    // Each placeholder is replaced wherever it appears in the template; a
                    // placeholder the template lacks simply has nothing to replace.
                    string body = htmlTemplate
                        .Replace("{{Salutation}}", salutation)
                        .Replace("{{OccasionName}}", occasionName)
                        .Replace("{{MessageText}}", messageTextAdjusted)
                        .Replace("{{FromSignature}}", fromText)
                        .Replace("{{ExtraMessage}}", extraMessageAdjusted)
                        .Replace("{{DonationText}}", donationText)
                        .Replace("{{LinkFileName}}", fullFileOnServer)
                        .Replace("{{Image}}", $"<img src=\"cid:{image.ContentId}\" alt=\"{imageDescription}\" />");

                    bodyBuilder.HtmlBody = body;
                    message.Body = bodyBuilder.ToMessageBody();

                    // Writes the finished message to test.eml in the working directory;
                    // File.Create overwrites it, so after a run it holds the last message built.
                    using (FileStream stream = System.IO.File.Create("test.eml"))
                    {
                        message.WriteTo(stream);
                    }

                    // Auto lets MailKit choose between an SSL connection and STARTTLS based on the
                    // port given.
                    await client.ConnectAsync(
                            contact.SmtpHost,
                            contact.SmtpPort,
                            MailKit.Security.SecureSocketOptions.Auto);

                    await client.AuthenticateAsync(
                        contact.SmtpEmailAddress,
                        contact.SmtpPassword);

                    await client.SendAsync(message);

                    // Counted only after SendAsync returns without throwing.
                    iCountOfEmailsSent++;

                    // The sent time is the local date and time as text, in the formats of the
                    // current culture; the report later prints it as is.
                    emailLog = new()
                    {
                        FromEmailAddress = contact.SmtpEmailAddress,
                        ToEmailAddress = contact.ContactEmailAddress,
                        Sent = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(),
                        Status = "Success"
                    };

                    await EmailLogService.EmailLogInsert(emailLog);
                }
                catch (Exception)
                {
                    // Whatever failed (card, upload, image, connect, login or send), the contact
                    // is logged as Failed; the exception detail is not kept.
                    emailLog = new()
                    {
                        FromEmailAddress = contact.SmtpEmailAddress,
                        ToEmailAddress = contact.ContactEmailAddress,
                        Sent = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(),
                        Status = "Failed"
                    };

                    await EmailLogService.EmailLogInsert(emailLog);
                }
                finally
                {
                    // Disconnects only if the connection was made, since a failure before
                    // ConnectAsync leaves the client unconnected.
                    if (client.IsConnected)
                    {
                        await client.DisconnectAsync(true);
                    }

                    // The local PDF is removed after each contact whether or not the mail went
                    // out; a failed delete is only written to the console so the loop is not
                    // interrupted.
                    if (!string.IsNullOrWhiteSpace(generatedPdfPath) && System.IO.File.Exists(generatedPdfPath))
                    {
                        try
                        {
                            System.IO.File.Delete(generatedPdfPath);
                        }
                        catch (Exception cleanupException)
                        {
                            Console.WriteLine(
                                $"Could not delete temporary PDF " +
                                $"'{generatedPdfPath}': {cleanupException.Message}");
                        }
                    }
                }
            }


            isSendingEmails = false;

            // Reports go out only when at least one send succeeded; if every contact failed, the
            // Failed entries stay in the log and no sender is told.
            if (iCountOfEmailsSent > 0)
            {
                Snackbar.Add(
                $"Email sent to {iCountOfEmailsSent} recipients.",
                Severity.Success);

                // Build email containing the successes and failures and send to each FROM email
                // Get all EmailLog entries grouped by FromEmailAddress
                emailLogsDistinct = await EmailLogService.EmailLogListByDistinctFromEmailAddress();

                foreach (EmailLog emailLogDistinct in emailLogsDistinct)
                {
                    IEnumerable<EmailLog> emailLogList =
                        await EmailLogService.EmailLogListByFromEmailAddress(emailLogDistinct.FromEmailAddress);

                    string htmlBodySuccess = "Greetings have been sent to:<br /><br />";
                    string htmlBodyFailures = "Greetings could not be sent to:<br /><br />";

                    // Success lines carry the recipient and the sent time; Failed lines carry only
                    // the recipient. Entries with any other status are left out.
                    foreach (EmailLog emailLogItem in emailLogList)
                    {
                        if (emailLogItem.Status == "Success")
                        {
                            htmlBodySuccess = htmlBodySuccess + emailLogItem.ToEmailAddress + " at " + emailLogItem.Sent + "<br />";
                        }
                        else if (emailLogItem.Status == "Failed")
                        {
                            htmlBodyFailures = htmlBodyFailures + emailLogItem.ToEmailAddress + " <br />";
                        }
                    }

                    // If no failure was appended the failure section is dropped. Two successes and
                    // no failures give the success heading, two lines, then a trailing "<br />".
                    if (htmlBodyFailures == "Greetings could not be sent to:<br /><br />")
                    {
                        htmlBodyFailures = string.Empty;
                    }

                    string fullMessage = htmlBodySuccess + "<br />" + htmlBodyFailures;

                    // The report is sent from the sender's own account to that same address, using
                    // the SMTP settings stored for it.
                    Photino.Data.Sender sender =
                        await SenderService.SenderGetOneByFromEmailAddress(emailLogDistinct.FromEmailAddress);

                    string? senderSmtpEmailAddress = sender.SmtpEmailAddress;
                    string? senderSmtpFriendlyName = sender.SmtpFriendlyName;
                    string? senderSmtpHost = sender.SmtpHost;
                    int senderSmtpPort = sender.SmtpPort;
                    string? senderSmtpPassword = sender.SmtpPassword;

                    MimeMessage mimeMessage = new();
                    BodyBuilder bodyBuilder = new() { HtmlBody = fullMessage };
                    mimeMessage.Body = bodyBuilder.ToMessageBody();

                    mimeMessage.From.Add(new MailboxAddress(senderSmtpFriendlyName, senderSmtpEmailAddress));
                    mimeMessage.To.Add(new MailboxAddress(senderSmtpFriendlyName, senderSmtpEmailAddress));
                    mimeMessage.Subject = ReportEmailSubject;

                    using SmtpClient client = new();

                    // A failed report shows a warning and the loop moves on to the next sender.
                    try
                    {
                        await client.ConnectAsync(
                                senderSmtpHost,
                                senderSmtpPort,
                                MailKit.Security.SecureSocketOptions.Auto);

                        await client.AuthenticateAsync(
                            senderSmtpEmailAddress,
                            senderSmtpPassword);

                        await client.SendAsync(mimeMessage);
                    }
                    catch (Exception)
                    {
                        await OpenWarningDialog(
                            "Unexpected Error",
                            "Unexpected error sending email to " + senderSmtpEmailAddress);
                    }
                    finally
                    {
                        await client.DisconnectAsync(true);
                    }
                }

                // Brings back the full list in place of the narrowed grid of recipients.
                contacts = await ContactService.ContactList();
            }
            else
            {
                // Reached when every contact failed; no report is sent.
                Snackbar.Add("No emails have been sent.", Severity.Warning);
                isSendingEmails = false;
                contacts = await ContactService.ContactList();
            }

            // Every completed run ends here: the overlay is off, the full list is reloaded and the
            // selection is cleared.
            isSendingEmails = false;
            await RefreshData();
        }

        /// <summary>
        /// Reloads every contact and clears all three selection fields, so edit or delete need a
        /// fresh row click afterwards.
        /// </summary>
        private async Task RefreshData()
        {
            contacts = await ContactService.ContactList();
            selectedRowID = 0;
            selectedContactName = string.Empty;
            selectedContact = null;
            StateHasChanged();
        }

        /// <summary>
        /// Flips the contact's send flag in memory and saves it; only a successful save reloads the
        /// grid, which rereads each flag from the service.
        /// </summary>
        private async Task ToggleSend(Contact contact)
        {
            contact.IsSelected = !contact.IsSelected;
            bool bSuccess = await ContactService.ContactIsSelectedUpdate(contact.ContactID, contact.IsSelected);

            if (bSuccess)
            {
                await RefreshData();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Opens the warning dialog with its parameters passed by name, so "Title" and
        /// "ContentText" must match the dialog component's parameter names. The result is not
        /// awaited, so callers carry on while it is still open.
        /// </summary>
        private async Task OpenWarningDialog(string warningTitle, string warningContent)
        {
            DialogParameters parameters = new()
            {
                { "Title", warningTitle },
                { "ContentText", warningContent }
            };

            DialogOptions options = new()
            {
                CloseOnEscapeKey = false,
                BackdropClick = false
            };

            await DialogService.ShowAsync<DialogWarningComponent>(string.Empty, parameters, options);
        }

        /// <summary>
        /// Each read of this property builds a new predicate that checks the current search text.
        /// Blank text keeps every row. Otherwise a row is kept if any of seven fields contains the
        /// text, ignoring case, so "christ" keeps rows whose occasion is "Happy Christmas".
        /// </summary>
        private Func<Contact, bool> _quickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
            {
                return true;
            }

            if (x.ContactName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.Salutation.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.ContactEmailAddress.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.OccasionName.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.MessageDescription.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.FromSignature.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            if (x.SmtpEmailAddress.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        };
    }
}
