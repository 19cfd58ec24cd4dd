/*
 * Shows a MudBlazor dialog form for adding or editing a contact: text fields for name, email and
 * salutation, four drop-downs for occasion, message, signature and sending address, and an
 * optional extra message. On initialization it loads the four lookup lists from their services,
 * and cancels the dialog with a warning if any list is null or empty. In add mode it fills a new
 * contact with the first ID from each list; in edit mode it takes the passed-in contact. The form
 * binds two-way to contactAddEdit, and the save button validates it, inserts or updates it through
 * the contact service, and closes the dialog with the contact as its result.
 */
using Photino.Data;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Text.RegularExpressions;
namespace Photino.Components.Pages
{

    public class DialogContact : ComponentBase
    {

        /// <summary>
        /// Lookup lists for the four drop-downs. They start as empty sequences rather than null so
        /// that the foreach loops in the render code stay valid before OnInitializedAsync has
        /// awaited its service calls.
        /// </summary>
        private IEnumerable<Occasion> occasions = Enumerable.Empty<Occasion>();
        private IEnumerable<Message> messages = Enumerable.Empty<Message>();
        private IEnumerable<Signature> signatures = Enumerable.Empty<Signature>();
        private IEnumerable<Sender> senders = Enumerable.Empty<Sender>();

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Each builder call carries a constant sequence number that Blazor uses to match
            // elements between renders, so keep the numbers unique and fixed for each call site
            // when editing this markup.
            __builder.OpenComponent<global::MudBlazor.MudDialog>(0);
            __builder.AddComponentParameter(1, "Style", "width: 450px;");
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
                    __builder3.OpenComponent<global::MudBlazor.MudIcon>(10);
                    // The title icon is passed as inline SVG element markup rather than as a named
                    // icon constant.
                    __builder3.AddComponentParameter(11, "Icon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M13.17,4L18,8.83V20H6V4H13.17 M14,2H6C4.9,2,4,2.9,4,4v16c0,1.1,0.9,2,2,2h12c1.1,0,2-0.9,2-2V8L14,2L14,2z M12,14 c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C10,13.1,10.9,14,12,14z M16,17.43c0-0.81-0.48-1.53-1.22-1.85 C13.93,15.21,12.99,15,12,15c-0.99,0-1.93,0.21-2.78,0.58C8.48,15.9,8,16.62,8,17.43V18h8V17.43z\"/>"
                    );
                    __builder3.AddComponentParameter(12, "Class", "mr-3 mb-n1");
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(13, "  \r\n            ");
                    // The caller-supplied title follows the icon, and the same string also selects
                    // add or edit mode in the lifecycle and save logic.
                    __builder3.AddContent(14, TitleText);
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(15, "DialogContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<global::MudBlazor.MudForm>(16);
                // The form's model is contactAddEdit itself. Every field below writes back into
                // one of its properties through a ValueChanged callback, so at save time the
                // object holds whatever the user has entered.
                __builder2.AddComponentParameter(17, "Model", contactAddEdit);
                __builder2.AddAttribute(18, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    // The required flag and its message only give inline feedback; SaveContact
                    // repeats the emptiness checks itself before anything is saved.
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudTextField_0(__builder3, 19, 20, "Name", 21, true, 22, global::MudBlazor.Variant.Outlined, 23, "Contact Name is required!", 24, contactAddEdit.ContactName, 25, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.ContactName = __value, contactAddEdit.ContactName)));
                    __builder3.AddMarkupContent(26, "\r\n\r\n            ");
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudTextField_1(__builder3, 27, 28, "Email Address", 29, true, 30, global::MudBlazor.Variant.Outlined, 31, "Email Address is required!", 32, contactAddEdit.ContactEmailAddress, 33, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.ContactEmailAddress = __value, contactAddEdit.ContactEmailAddress)));
                    __builder3.AddMarkupContent(34, "\r\n\r\n            ");
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudTextField_2(__builder3, 35, 36, "Salutation", 37, true, 38, "Salutation is required!", 39, global::MudBlazor.Variant.Outlined, 40, contactAddEdit.Salutation, 41, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.Salutation = __value, contactAddEdit.Salutation)));
                    __builder3.AddMarkupContent(42, "\r\n\r\n            ");
                    // Each select's value is a record ID while its items display a name, so the
                    // bound property holds the chosen record's ID. In add mode it starts at the
                    // first loaded record's ID.
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelect_3(__builder3, 43, 44, "Select an Occasion", 45, global::MudBlazor.Variant.Outlined, 46, true, 47, true, 48, contactAddEdit.OccasionID, 49, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.OccasionID = __value, contactAddEdit.OccasionID)), 50, (__builder4) =>
                    {
                        // This loop runs on every render; until the lists are loaded they are empty.
                        foreach (var occasion in occasions)
                        {
                            global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelectItem_4(__builder4, 51, 52, occasion.OccasionID, 53, (__builder5) =>
                            {
                                __builder5.AddContent(54, occasion.OccasionName);
                            }
                            );
                        }
                    }
                    );
                    __builder3.AddMarkupContent(55, "\r\n\r\n            ");
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelect_5(__builder3, 56, 57, "Select a Message", 58, global::MudBlazor.Variant.Outlined, 59, true, 60, true, 61, contactAddEdit.MessageID, 62, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.MessageID = __value, contactAddEdit.MessageID)), 63, (__builder4) =>
                    {
                        foreach (var message in messages)
                        {
                            global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelectItem_6(__builder4, 64, 65, message.MessageID, 66, (__builder5) =>
                            {
                                __builder5.AddContent(67, message.MessageDescription);
                            }
                            );
                        }
                    }
                    );
                    __builder3.AddMarkupContent(68, "\r\n\r\n            ");
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelect_7(__builder3, 69, 70, "Select a Signature", 71, global::MudBlazor.Variant.Outlined, 72, true, 73, true, 74, contactAddEdit.SignatureID, 75, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.SignatureID = __value, contactAddEdit.SignatureID)), 76, (__builder4) =>
                    {
                        foreach (var signature in signatures)
                        {
                            global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelectItem_8(__builder4, 77, 78, signature.SignatureID, 79, (__builder5) =>
                            {
                                __builder5.AddContent(80, signature.FromSignature);
                            }
                            );
                        }
                    }
                    );
                    __builder3.AddMarkupContent(81, "\r\n            ");
                    // Senders are listed by their SMTP address, and the selected sender's ID is
                    // stored in SenderID.
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelect_9(__builder3, 82, 83, "Send from Email Address", 84, global::MudBlazor.Variant.Outlined, 85, true, 86, true, 87, contactAddEdit.SenderID, 88, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.SenderID = __value, contactAddEdit.SenderID)), 89, (__builder4) =>
                    {
                        foreach (var sender in senders)
                        {
                            global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudSelectItem_10(__builder4, 90, 91, sender.SenderID, 92, (__builder5) =>
                            {
                                __builder5.AddContent(93, sender.SmtpEmailAddress);
                            }
                            );
                        }
                    }
                    );
                    __builder3.AddMarkupContent(94, "\r\n\r\n            ");
                    // The extra message is optional: no required flag is set and SaveContact does
                    // not check it.
                    global::__Blazor.Photino.Components.Pages.DialogContact.TypeInference.CreateMudTextField_11(__builder3, 95, 96, "Extra Message", 97, false, 98, 3, 99, 10, 100, global::MudBlazor.InputSizing.Auto, 101, "This field grows when you enter new lines", 102, global::MudBlazor.Variant.Outlined, 103, contactAddEdit.ExtraMessage, 104, global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => contactAddEdit.ExtraMessage = __value, contactAddEdit.ExtraMessage)));
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(105, "DialogActions", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<global::MudBlazor.MudButton>(106);
                // Cancel goes through MudDialog.Cancel, so the opener receives a canceled result
                // and nothing is saved.
                __builder2.AddComponentParameter(107, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Cancel));
                __builder2.AddAttribute(108, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(109, "Cancel");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(110, "  \r\n        ");
                __builder2.OpenComponent<global::MudBlazor.MudButton>(111);
                __builder2.AddComponentParameter(112, "Color", global::MudBlazor.Color.Primary);
                // The primary button runs SaveContact; its label comes from ButtonText, so the
                // caller can word it for add or edit.
                __builder2.AddComponentParameter(113, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SaveContact));
                __builder2.AddAttribute(114, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(115, ButtonText);
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(116, "  \r\n\r\n");
            // These classes are referenced by the dialog's Class, TitleClass, ContentClass and
            // ActionsClass parameters above. The dialog gets a 10px backdrop blur, the title a 50%
            // opaque info tint and the content and actions a 75% opaque surface colour, all
            // derived from MudBlazor palette variables.
            __builder.AddMarkupContent(117, "<style>\r\n    .blur {\r\n        backdrop-filter: blur(10px);\r\n    }\r\n\r\n    .dialog-background {\r\n        background-color: transparent;\r\n    }\r\n\r\n    .dialog-background-title {\r\n        background: rgb(from var(--mud-palette-info-lighten) r g b / 50%);\r\n        color: var(--mud-palette-white);\r\n    }\r\n\r\n    .dialog-background-surface {\r\n        background: rgb(from var(--mud-palette-surface) r g b / 75%);\r\n    }\r\n</style>");
        }
        /// <summary>
        /// Dialog instance cascaded by the MudBlazor dialog host; every close and cancel in this
        /// component goes through it.
        /// </summary>
        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;

        /// <summary>
        /// Must be non-zero for an edit to be saved. With TitleText set to "Edit Contact" and this
        /// at 0, SaveContact passes validation but runs neither save branch, and the dialog stays
        /// open.
        /// </summary>
        [Parameter] public int selectedRowID { get; set; }

        [Inject] private WarningService WarningService { get; set; } = null!;
        [Inject] private ISnackbar Snackbar { get; set; } = null!;
        [Inject] private ISenderService SenderService { get; set; } = null!;
        [Inject] private ISignatureService SignatureService { get; set; } = null!;
        [Inject] private IMessageService MessageService { get; set; } = null!;
        [Inject] private IOccasionService OccasionService { get; set; } = null!;
        [Inject] private IContactService ContactService { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;

        /// <summary>
        /// Selects the mode. Initialization treats exactly "Add Contact" as add and any other value
        /// as edit, while saving acts only on exactly "Add Contact" or "Edit Contact".
        /// </summary>
        [Parameter] public string TitleText { get; set; } = string.Empty;
        [Parameter] public string ButtonText { get; set; } = string.Empty;
        [Parameter] public string selectedContactName { get; set; } = string.Empty;
        /// <summary>
        /// Source contact for edit mode; OnInitializedAsync assigns it to contactAddEdit.
        /// </summary>
        [Parameter] public Contact selectedContact { get; set; } = new Contact();

        public Contact contactAddEdit = new Contact();
        /// <summary>
        /// Set only in edit mode, from selectedContact's name before the user changes anything.
        /// </summary>
        public string originalContactName = string.Empty;

        /// <summary>
        /// Loads occasions, messages, signatures and senders in that order. The first list that
        /// comes back null or empty shows a warning snackbar, cancels the dialog and returns, so
        /// the later lists are not fetched and contactAddEdit keeps its initial new Contact.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //Load Occasions

            occasions = await OccasionService.OccasionList();

            if (occasions == null || !occasions.Any())
            {
                Snackbar.Add("No occasions found. Please add an occasion first.", MudBlazor.Severity.Warning);
                // Cancelling here closes the dialog during initialization, so the user never
                // reaches a form with an empty drop-down.
                Cancel();
                return;
            }
            //Load Messages

            messages = await MessageService.MessageList();
            if (messages == null || !messages.Any())
            {
                Snackbar.Add("No messages found. Please add a message first.", MudBlazor.Severity.Warning);
                Cancel();
                return;
            }

            //Load Signatures

            signatures = await SignatureService.SignatureList();
            if (signatures == null || !signatures.Any())
            {
                Snackbar.Add("No signatures found. Please add a signature first.", MudBlazor.Severity.Warning);
                Cancel();
                return;
            }

            //Load Senders

            senders = await SenderService.SenderList();
            if (senders == null || !senders.Any())
            {
                Snackbar.Add("No senders found. Please add a sender first.", MudBlazor.Severity.Warning);
                Cancel();
                return;
            }

            //Setup Add Contact
            if (TitleText == "Add Contact")
            {
                // Every list is non-empty at this point, so each default ID comes from the first
                // record its service returned. For example, if occasions load with IDs 4 then 7,
                // OccasionID starts at 4 and the select opens showing that occasion.
                contactAddEdit = new Contact();
                contactAddEdit.MessageID = messages.FirstOrDefault()?.MessageID ?? 0;
                contactAddEdit.OccasionID = occasions.FirstOrDefault()?.OccasionID ?? 0;
                contactAddEdit.SignatureID = signatures.FirstOrDefault()?.SignatureID ?? 0;
                contactAddEdit.SenderID = senders.FirstOrDefault()?.SenderID ?? 0;
            }
            //Setup Edit Contact
            else if (TitleText != "Add Contact")
            {
                // The form is bound to the passed-in contact. Its name is stored first so that the
                // value from before editing stays available in originalContactName.
                contactAddEdit = selectedContact;
                originalContactName = selectedContact.ContactName;
            }
        }

        /// <summary>
        /// Checks the name, then that the email is present, then the email format, then the
        /// salutation. The first failure shows a warning through WarningService and returns with
        /// the dialog still open, so the user can correct the form. Only when all checks pass does
        /// it insert or update, depending on TitleText.
        /// </summary>
        protected async Task SaveContact()
        {
            if (string.IsNullOrEmpty(contactAddEdit.ContactName))
            {
                string title = "Warning!";
                string body = "Name is compulsory.";

                await WarningService.ShowWarningAsync(title, body);
                return;
            }

            if (string.IsNullOrEmpty(contactAddEdit.ContactEmailAddress))
            {
                string title = "Warning!";
                string body = "Email Address is compulsory.";

                await WarningService.ShowWarningAsync(title, body);
                return;
            }

            // Email presence is checked first because IsValidEmail hands its value straight to
            // Regex.IsMatch, which throws on null.
            if (!IsValidEmail(contactAddEdit.ContactEmailAddress))
            {
                string title = "Warning!";
                string body = "Invalid Email format.";

                await WarningService.ShowWarningAsync(title, body);
                return; // Stop execution if invalid
            }

            if (string.IsNullOrEmpty(contactAddEdit.Salutation))
            {
                string title = "Warning!";
                string body = "Salutation is compulsory.";

                await WarningService.ShowWarningAsync(title, body);
                return;
            }

            if (TitleText == "Add Contact")
            {
                try
                {
                    // On success the dialog closes with the saved contact as its Ok data, which
                    // the opener can read. On any exception the error text is shown in a snackbar
                    // and the dialog closes without the contact.
                    await ContactService.ContactInsert(contactAddEdit);
                    Snackbar.Add("Contact added successfully.", Severity.Success);
                    MudDialog?.Close(DialogResult.Ok(contactAddEdit));
                }
                catch (Exception ex)
                {
                    Snackbar.Add("Add Contact failed! Error: " + ex.Message, MudBlazor.Severity.Error);
                    MudDialog?.Close();
                }
            }
            else if (TitleText == "Edit Contact" && selectedRowID != 0)
            {
                try
                {
                    // Update takes the same bound object, so any field the user left untouched
                    // keeps the value selectedContact had.
                    await ContactService.ContactUpdate(contactAddEdit);
                    Snackbar.Add("Contact updated successfully.", Severity.Success);
                    MudDialog?.Close(DialogResult.Ok(contactAddEdit));
                }
                catch (Exception ex)
                {
                    Snackbar.Add("Edit Contact failed! Error: " + ex.Message, MudBlazor.Severity.Error);
                    MudDialog?.Close();
                }
            }
        }

        private void Cancel() => MudDialog?.Cancel();

        public bool IsValidEmail(string email)
        {
            string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            return Regex.IsMatch(email, pattern);
        }
    }
}
