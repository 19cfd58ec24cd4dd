/*
 * Maps the contact page to both the root route and /contact. It declares the injected services and
 * the state that the page's other partial parts share. Those services load and update contacts,
 * read the selected image, build and upload greeting-card PDFs, log and send emails, and show
 * dialogs and snackbars. The selection fields are set when a row is clicked and cleared by
 * RefreshData.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using MimeKit.Utils;
using MudBlazor;
using Photino.Data;
using System.Collections.Generic;

namespace Photino.Components.Pages
{
    [Route("/")]
    [Route("/contact")]
    public partial class ContactPage : ComponentBase
    {
        // Services
        [Inject] private GreetingsPaths GreetingsPaths { get; set; } = default!;
        [Inject] private GreetingCardPdfGenerator GreetingCardPdfGenerator { get; set; } = default!;
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private WarningService WarningService { get; set; } = default!;
        [Inject] private IImageService ImageService { get; set; } = default!;
        [Inject] private ISenderService SenderService { get; set; } = default!;
        [Inject] private IEmailLogService EmailLogService { get; set; } = default!;
        [Inject] private IContactService ContactService { get; set; } = default!;
        [Inject] private IDialogService DialogService { get; set; } = default!;

        // FTP UPLOADING
        [Inject] private IOptions<FtpSettings> FtpOptions { get; set; } = default!;
        [Inject] private FtpUploader FtpUploader { get; set; } = default!;


        // Fields
        private IEnumerable<Contact>? contacts;
        /// <summary>
        /// Set at the start of a send run to the contacts marked for sending; the grid list is
        /// pointed at it so only those rows show while the run is confirmed.
        /// </summary>
        private IEnumerable<Contact>? contactsToEmail;
        private string _searchString;
        public string selectedContactName = string.Empty;
        /// <summary>
        /// Zero means no row is selected: the edit and delete actions refuse to open at zero, and
        /// RefreshData puts it back to zero.
        /// </summary>
        private int selectedRowID = 0;
        public Contact? selectedContact = null;
        /// <summary>
        /// Replaced with a new entry for each contact in the send loop before being inserted into
        /// the log.
        /// </summary>
        private EmailLog emailLog = new();
        private IEnumerable<EmailLog> emailLogs;
        private IEnumerable<EmailLog> emailLogsDistinct;

        // Is building email overlay
        private bool isSendingEmails = false;
    }
}
