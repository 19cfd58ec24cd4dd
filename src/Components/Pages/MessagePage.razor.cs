/*
 * Shows the message list page at "/message": a heading, a short explanation of what a message is,
 * and a MudDataGrid of messages with Add, Edit and Delete toolbar buttons. The list is loaded from
 * MessageService when the page starts. Clicking a row stores the selection in fields that the row
 * styling and the toolbar handlers read. Edit and Delete need a selection, and Delete is also
 * refused while ContactService counts contacts using the message. After a dialog closes, the list
 * is reloaded, and RefreshData also clears the selection and re-renders.
 */
using MudBlazor;
using Photino.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Photino.Components.Pages
{
    /// <summary>
    /// The route attribute lets the router show this component for the "/message" path.
    /// </summary>
    [Route("/message")]
    public class MessagePage : ComponentBase
    {
        /// <summary>
        /// The framework fills these injected services before OnInitializedAsync runs, so the
        /// lifecycle and event handlers can use them without null checks.
        /// </summary>
        [Inject]
        private WarningService WarningService { get; set; }
        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Inject]
        private IContactService ContactService { get; set; }
        [Inject]
        private IMessageService MessageService { get; set; }
        [Inject]
        private IDialogService DialogService { get; set; }
        /// <summary>
        /// Each button passes its action name as a string to OnToolbarClick, which compares it back
        /// against these names with ToString.
        /// </summary>
        public enum ToolbarAction
        {
            Add,
            Edit,
            Delete
        }
        /// <summary>
        /// Stays null until OnInitializedAsync finishes awaiting MessageList, so the grid's Items
        /// parameter can be null on the first render.
        /// </summary>
        IEnumerable<Message> messages;
        /// <summary>
        /// The value 0 means no row is selected; Edit and Delete test for it before doing anything
        /// else.
        /// </summary>
        int selectedRowID;
        public string selectedRowDescription = string.Empty;
        /// <summary>
        /// GetRowStyle compares each row's Message with this field to decide which row to
        /// highlight; null highlights none.
        /// </summary>
        public Message selectedMessage;

        /// <summary>
        /// These SVG path fragments are passed unchanged as the Icon parameter of the three toolbar
        /// MudIconButtons.
        /// </summary>
        private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
        private const string EditIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>";
        private const string DeleteIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";

        /// <summary>
        /// The render tree is built by hand, and each sequence number is a fixed literal so
        /// Blazor's diffing can match frames between renders; reusing or computing these numbers
        /// would confuse the diff.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Page heading
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h4);
            builder.AddComponentParameter(2, "GutterBottom", true);
            // Child content is passed as a RenderFragment lambda whose builder adds frames inside
            // the MudText.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(heading =>
            {
                heading.AddContent(4, "Messages");
            }));
            builder.CloseComponent();

            // Both MudItems use md 12, so each takes the full grid width from the md breakpoint,
            // with the explanation above the table.
            builder.OpenComponent<MudGrid>(6);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(grid =>
            {
                // Explanation of what a message is
                grid.OpenComponent<MudItem>(8);
                grid.AddComponentParameter(9, "md", 12);
                grid.AddAttribute(10, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudPaper>(11);
                    item.AddComponentParameter(12, "Elevation", 0);
                    item.AddAttribute(13, "ChildContent", (RenderFragment)(paper =>
                    {
                        // AddMarkupContent inserts the string as raw HTML rather than as encoded
                        // text, so the paragraph tags render as markup.
                        paper.AddMarkupContent(14, "<p>\r\n                A 'Message' is added to the Message to make a more personalised 'sign-off'. For example adding a 'Best Wishes' Message\r\n                to the Occasion 'Happy Christmas' would result in the email message being 'Happy Christmas, Best Wishes'. \r\n            </p>");
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                // Messages grid
                grid.OpenComponent<MudItem>(16);
                grid.AddComponentParameter(17, "md", 12);
                grid.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudDataGrid<Message>>(19);
                    // Each render passes the current messages collection, so reassigning the field
                    // takes effect on the next render.
                    item.AddComponentParameter(20, "Items", messages);
                    item.AddComponentParameter(21, "Striped", true);
                    item.AddComponentParameter(22, "Hover", true);
                    item.AddComponentParameter(23, "Bordered", true);
                    item.AddComponentParameter(24, "Dense", true);
                    // The grid calls this for every row with the item and its index, and uses the
                    // returned CSS string as the row's style.
                    item.AddComponentParameter(25, "RowStyleFunc", new Func<Message, int, string>(GetRowStyle));
                    // Creating the callback with this as its receiver makes Blazor re-render the
                    // page after OnRowClicked returns, which applies the new highlight.
                    item.AddComponentParameter(26, "RowClick",
                        EventCallback.Factory.Create<DataGridRowClickEventArgs<Message>>(this, args => OnRowClicked(args.Item)));
                    item.AddAttribute(27, "ToolBarContent", (RenderFragment)(toolbar =>
                    {
                        toolbar.OpenComponent<MudText>(28);
                        toolbar.AddComponentParameter(29, "Typo", Typo.h6);
                        toolbar.AddAttribute(30, "ChildContent", (RenderFragment)(title =>
                        {
                            title.AddContent(31, "Messages");
                        }));
                        toolbar.CloseComponent();

                        toolbar.OpenComponent<MudIconButton>(33);
                        toolbar.AddComponentParameter(34, "Icon", AddIcon);
                        // The lambda returns OnToolbarClick's Task, so the EventCallback awaits
                        // the whole dialog flow before it re-renders.
                        toolbar.AddComponentParameter(35, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Add.ToString())));
                        toolbar.CloseComponent();

                        toolbar.OpenComponent<MudIconButton>(37);
                        toolbar.AddComponentParameter(38, "Icon", EditIcon);
                        toolbar.AddComponentParameter(39, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Edit.ToString())));
                        toolbar.CloseComponent();

                        toolbar.OpenComponent<MudIconButton>(41);
                        toolbar.AddComponentParameter(42, "Icon", DeleteIcon);
                        toolbar.AddComponentParameter(43, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Delete.ToString())));
                        toolbar.CloseComponent();
                    }));
                    item.AddAttribute(44, "ColGroup", (RenderFragment)(colGroup =>
                    {
                        // The two col widths, 30% and 70%, follow the order of the Description and
                        // Text columns declared below.
                        colGroup.AddMarkupContent(45, "<col style=\"width: 30%;\">\r\n                <col style=\"width: 70%;\">");
                    }));
                    item.AddAttribute(46, "Columns", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<PropertyColumn<Message, string>>(47);
                        columns.AddComponentParameter(48, "Title", "Description");
                        // The property expression tells the column which Message member to read
                        // for each cell.
                        columns.AddComponentParameter(49, "Property", (Expression<Func<Message, string>>)(x => x.MessageDescription));
                        columns.CloseComponent();

                        columns.OpenComponent<PropertyColumn<Message, string>>(51);
                        columns.AddComponentParameter(52, "Title", "Text");
                        columns.AddComponentParameter(53, "Property", (Expression<Func<Message, string>>)(x => x.MessageText));
                        columns.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Blazor can render once while this await is pending, which is why the grid must handle a
        /// null messages value.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Load MESSAGES from the database on startup.
            messages = await MessageService.MessageList();
            // initialise selectedRowID so no rows will be selected on startup of the page.
            selectedRowID = 0;
        }
        /// <summary>
        /// When a row is clicked, that Message instance is stored in selectedMessage, so only the
        /// row whose item equals it gets the light blue background; every other row gets an empty
        /// style.
        /// </summary>
        private string GetRowStyle(Message message, int index)
        {
            // This function determines what colour the row should be. 
            return (message == selectedMessage ? "background-color: lightblue;" : "");
        }
        /// <summary>
        /// Stores the ID, the description and the object itself. The toolbar handlers use the ID
        /// and description, and GetRowStyle uses the object.
        /// </summary>
        private void OnRowClicked(Message message)
        {
            // This function selects the row that has been clicked
            selectedRowID = message.MessageID;
            selectedRowDescription = message.MessageDescription;
            selectedMessage = message; // Highlight the selected row
        }
        /// <summary>
        /// Finds the action by comparing the string with each ToolbarAction name; a string matching
        /// none of them does nothing.
        /// </summary>
        private async Task OnToolbarClick(string action)
        {
            if (action == ToolbarAction.Add.ToString())
            {
                // ADD (new)
                var parameters = new DialogParameters<DialogMessage>
                {
                    { x => x.TitleText, "Add Message" },
                    { x => x.ButtonText, "Save" }
                };
                // With BackdropClick off, clicking outside the dialog does not close it, so it
                // only closes through its own buttons.
                var options = new DialogOptions
                {
                    BackdropClick = false
                };
                // The title argument is empty because the dialog's heading comes from its
                // TitleText parameter.
                var dialog = await DialogService.ShowAsync<DialogMessage>("", parameters, options);
                // Awaiting Result suspends this handler until the dialog closes, whether saved or
                // cancelled.
                var result = await dialog.Result;
                // On cancel nothing changes; on save the list is reloaded but the current
                // selection fields are kept.
                if (!result.Canceled)
                {
                    // Reload the Messages list with the new message added.
                    messages = await MessageService.MessageList();
                }
            }
            else if (action == ToolbarAction.Edit.ToString())
            {
                // EDIT
                if (selectedRowID == 0)
                {
                    // Returning early means an Edit with no selected row never opens the dialog.
                    await WarningService.ShowWarningAsync("Warning!", "Please select a record to edit...");
                    return;
                }
                // The current selection is handed to DialogMessage so it can show the chosen
                // message.
                var parameters = new DialogParameters<DialogMessage>
                {
                    { x => x.TitleText, "Edit Message" },
                    { x => x.ButtonText, "Save" },
                    { x => x.selectedRowID, selectedRowID },
                    { x => x.selectedRowDescription, selectedRowDescription},
                    { x => x.selectedMessage, selectedMessage }
                };
                var options = new DialogOptions
                {
                    BackdropClick = false
                };
                var dialog = await DialogService.ShowAsync<DialogMessage>("", parameters, options);
                var result = await dialog.Result;
                if (!result.Canceled)
                {
                    // After a save the list is reloaded and the selection fields are kept. After a
                    // cancel, RefreshData reloads the list and clears the selection.
                    Snackbar.Add("Message updated successfully.", Severity.Success);
                    // The user clicked the 'save' button on the dialog.
                    // Reload the Messages list with the changed message.
                    messages = await MessageService.MessageList();
                }
                else
                {
                    Snackbar.Add("Update cancelled.", Severity.Warning);
                    await RefreshData();
                }

            }
            else if (action == ToolbarAction.Delete.ToString())
            {
                // DELETE
                if (selectedRowID == 0)
                {
                    // Returning early means a Delete with no selected row never checks contacts or
                    // shows the confirmation box.
                    await WarningService.ShowWarningAsync("Warning!", "Please select a record to delete..");
                    return;
                }
                // Deletion is refused when one or more contacts reference this message ID, and the
                // selection is left as it was.
                if (await ContactService.CountContactsByMessageID(selectedRowID) > 0)
                {
                    await WarningService.ShowWarningAsync("Message is being used!","This Message exists on a contact. It cannot be deleted.");
                    return;
                }
                // ShowMessageBoxAsync returns a nullable bool: true for the "Delete" button, and
                // false or null otherwise.
                bool? result = await DialogService.ShowMessageBoxAsync(
                        "Confirm Delete",
                        $"Are you sure you want to delete the message '{selectedRowDescription}'?",
                        "Delete", "Cancel");
                // Only an explicit true deletes; false and null both fall through to the cancel
                // branch.
                if (result == true)
                {
                    // The user clicked the Delete button on the dialog.
                    // Delete the Message.
                    if (await MessageService.MessageDeleteByMessageID(selectedRowID))
                    {
                        // The snackbar text is built before RefreshData clears
                        // selectedRowDescription; moving RefreshData first would show an empty
                        // name.
                        Snackbar.Add($"Message '{selectedRowDescription}' deleted successfully.", Severity.Success);
                        await RefreshData();
                    }
                    else
                    {
                        Snackbar.Add($"Failed to delete message '{selectedRowDescription}'.", Severity.Error);
                        await RefreshData();
                    }
                }
                else
                {
                    // The user cancelled the delete.
                    await RefreshData();
                }
            }
        }
        /// <summary>
        /// Used after deletes and cancelled edits to reload the list and reset all three selection
        /// fields to the no-selection state (ID 0).
        /// </summary>
        private async Task RefreshData()
        {
            // Refresh all components.
            messages = await MessageService.MessageList();
            selectedRowID = 0;
            selectedRowDescription = string.Empty;
            selectedMessage = null;
            // Explicitly asks Blazor to re-render, so the reloaded list and the cleared highlight
            // appear.
            StateHasChanged();
        }
    }
}
