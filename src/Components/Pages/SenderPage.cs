/*
 * Renders a page that lists sender email settings in a MudBlazor data grid and lets the user add,
 * edit or delete them from the grid's toolbar. The sender list is loaded on initialization and
 * again by RefreshData. A row click stores the chosen sender in three fields: its ID, its friendly
 * name and the object itself. The row style, the edit dialog parameters and the delete flow all
 * read those fields. Toolbar buttons pass an action name to OnToolbarClick, which dispatches on
 * it. RefreshData reloads the list and clears the selection after every completed edit or delete
 * flow and after a saved add, but not when a warning stops an action early.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Photino.Data;

namespace Photino.Components.Pages
{
    [Route("/sender")]
    public class SenderPage : ComponentBase
    {
        [Inject]
        private IContactService ContactService { get; set; }

        [Inject]
        private WarningService WarningService { get; set; }

        [Inject]
        private ISnackbar Snackbar { get; set; }

        [Inject]
        private ISenderService SenderService { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        /// <summary>
        /// Holds the grid's rows. It stays null until the await in OnInitializedAsync completes, so
        /// a first render can pass null as Items.
        /// </summary>
        private IEnumerable<Sender> senders;
        /// <summary>
        /// Zero is the no-selection marker that the Edit and Delete branches check before doing
        /// anything.
        /// </summary>
        private int selectedRowID;

        /// <summary>
        /// Set together with selectedRowID by OnRowClicked and cleared together by RefreshData; the
        /// name feeds the delete confirmation and snackbar texts, and the object feeds row
        /// highlighting and the edit dialog.
        /// </summary>
        public string selectedRowSmtpFriendlyName = string.Empty;
        public Sender selectedSender;

        /// <summary>
        /// The button handlers turn these names into strings with ToString, and OnToolbarClick
        /// compares against strings made the same way.
        /// </summary>
        public enum ToolbarAction
        {
            Add,
            Edit,
            Delete
        }

        /// <summary>
        /// Builds the UI by hand: a heading, an explanatory paragraph, and a data grid of senders
        /// with a toolbar and four property columns. Each sequence number is a fixed literal tied
        /// to its position so the renderer's diff can match frames between renders; numbers must
        /// stay constant and must not be computed at runtime.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h4);
            builder.AddComponentParameter(2, "GutterBottom", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(4, "Senders' Email Settings");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(6);
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(8);
                grid.AddComponentParameter(9, "md", 12);
                grid.AddComponentParameter(10, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudPaper>(11);
                    item.AddComponentParameter(12, "Elevation", 0);
                    item.AddComponentParameter(13, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.AddMarkupContent(14, "<p>\r\n                It's possible to have multiple senders' email settings. \r\n                This allows you to select the sender's email address when setting up a new contact. For example there may be\r\n                some contacts who use your personal email address, while others use your work email address.\r\n            </p>");
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(16);
                grid.AddComponentParameter(17, "md", 12);
                grid.AddComponentParameter(18, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudDataGrid<Sender>>(19);
                    item.AddComponentParameter(20, "Items", senders);
                    item.AddComponentParameter(21, "Striped", true);
                    item.AddComponentParameter(22, "Hover", true);
                    item.AddComponentParameter(23, "Bordered", true);
                    item.AddComponentParameter(24, "Dense", true);
                    // The row style is recomputed on every render, so the re-render after a row
                    // click highlights the clicked sender.
                    item.AddComponentParameter(25, "RowStyleFunc", new Func<Sender, int, string>(GetRowStyle));
                    // Creating the callback with this as receiver makes Blazor re-render this
                    // component after OnRowClicked returns, which is what applies the new
                    // highlight.
                    item.AddComponentParameter(26, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<Sender>>(this, args => OnRowClicked(args.Item)));
                    item.AddComponentParameter(27, "ToolBarContent", (RenderFragment)(toolbar =>
                    {
                        toolbar.OpenComponent<MudText>(28);
                        toolbar.AddComponentParameter(29, "Typo", Typo.h6);
                        toolbar.AddComponentParameter(30, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(31, "Senders");
                        }));
                        toolbar.CloseComponent();

                        toolbar.OpenComponent<MudIconButton>(33);
                        // The Icon parameter takes SVG markup; each of the three buttons sends its
                        // own action name to OnToolbarClick.
                        toolbar.AddComponentParameter(34, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                        toolbar.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Add.ToString())));
                        toolbar.CloseComponent();

                        toolbar.OpenComponent<MudIconButton>(37);
                        toolbar.AddComponentParameter(38, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>");
                        toolbar.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Edit.ToString())));
                        toolbar.CloseComponent();

                        toolbar.OpenComponent<MudIconButton>(41);
                        toolbar.AddComponentParameter(42, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>");
                        toolbar.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Delete.ToString())));
                        toolbar.CloseComponent();
                    }));
                    item.AddComponentParameter(44, "ColGroup", (RenderFragment)(cols =>
                    {
                        // The widths add up to 100 percent and follow the order of the four
                        // columns below: name, email address, host name, port.
                        cols.AddMarkupContent(45, "<col style=\"width: 25%;\">\r\n                <col style=\"width: 35%;\">\r\n                <col style=\"width: 30%;\">\r\n                <col style=\"width: 10%;\">");
                    }));
                    item.AddComponentParameter(46, "Columns", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<PropertyColumn<Sender, string>>(47);
                        columns.AddComponentParameter(48, "Title", "Name");
                        columns.AddComponentParameter(49, "Property", (Expression<Func<Sender, string>>)(x => x.SmtpFriendlyName));
                        columns.CloseComponent();

                        columns.OpenComponent<PropertyColumn<Sender, string>>(51);
                        columns.AddComponentParameter(52, "Title", "Email Address");
                        columns.AddComponentParameter(53, "Property", (Expression<Func<Sender, string>>)(x => x.SmtpEmailAddress));
                        columns.CloseComponent();

                        columns.OpenComponent<PropertyColumn<Sender, string>>(55);
                        columns.AddComponentParameter(56, "Title", "Host Name");
                        columns.AddComponentParameter(57, "Property", (Expression<Func<Sender, string>>)(x => x.SmtpHost));
                        columns.CloseComponent();

                        columns.OpenComponent<PropertyColumn<Sender, int>>(59);
                        columns.AddComponentParameter(60, "Title", "Port");
                        columns.AddComponentParameter(61, "Property", (Expression<Func<Sender, int>>)(x => x.SmtpPort));
                        columns.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Loads the list before any selection can exist, and resetting selectedRowID to 0 starts
        /// the page with no row chosen.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            senders = await SenderService.SenderList();
            selectedRowID = 0;
        }

        /// <summary>
        /// Compares by reference, so only the exact object stored by OnRowClicked is highlighted.
        /// After RefreshData replaces the list and sets selectedSender to null, no row matches. The
        /// empty string leaves every other row unstyled.
        /// </summary>
        private string GetRowStyle(Sender sender, int index)
        {
            if (sender == selectedSender)
                return "background-color: lightblue;";

            return "";
        }

        /// <summary>
        /// Copies the clicked row into the three selection fields; the re-render comes from the
        /// event callback, not from this method.
        /// </summary>
        private void OnRowClicked(Sender sender)
        {
            selectedRowID = sender.SenderID;
            selectedRowSmtpFriendlyName = sender.SmtpFriendlyName;
            selectedSender = sender;
        }

        /// <summary>
        /// Dispatches on the action string built from ToolbarAction, and a string matching none of
        /// the three names does nothing.
        /// </summary>
        private async Task OnToolbarClick(string action)
        {

            if (action == ToolbarAction.Add.ToString())
            {


                var parameters = new DialogParameters<DialogSender>
                {
                    { x => x.TitleText, "Add Sender" },
                    { x => x.ButtonText, "Save" }
                };
                // BackdropClick false stops a click outside the dialog from closing it.
                var options = new DialogOptions { BackdropClick = false };
                var dialog = await DialogService.ShowAsync<DialogSender>("", parameters, options);
                var result = await dialog.Result;
                // A canceled add skips the refresh, so any current selection stays in place.
                if (!result.Canceled)
                {
                    await RefreshData();
                }
            }
            else if (action == ToolbarAction.Edit.ToString())
            {
                // With no selection there is nothing to hand to the dialog, so the warning returns
                // early without refreshing.
                if (selectedRowID == 0)
                {
                    var title = "Warning!";
                    var message = "Please select a record to edit...";
                    await WarningService.ShowWarningAsync(title, message);

                    return;
                }

                // The dialog receives the stored selection through properties named after this
                // page's fields, next to its title and button text.
                var parameters = new DialogParameters<DialogSender>
                {
                    { x => x.TitleText, "Edit Sender" },
                    { x => x.ButtonText, "Save" },
                    { x => x.selectedRowID, selectedRowID },
                    { x => x.selectedRowSmtpFriendlyName, selectedRowSmtpFriendlyName },
                    { x => x.selectedSender, selectedSender }
                };
                var options = new DialogOptions { BackdropClick = false };

                var dialog = await DialogService.ShowAsync<DialogSender>("", parameters, options);
                var result = await dialog.Result;

                // Both outcomes reload the list and clear the selection; only the snackbar message
                // differs.
                if (!result.Canceled)
                {
                        Snackbar.Add("Sender updated successfully.", Severity.Success);
                        await RefreshData();
                }
                else
                {
                    Snackbar.Add("Update cancelled.", Severity.Warning);
                    await RefreshData();
                }
            }
            else if (action == ToolbarAction.Delete.ToString())
            {
                if (selectedRowID == 0)
                {
                    var title = "Warning!";
                    var message = "Please select a record to delete..";
                    await WarningService.ShowWarningAsync(title, message);

                    return;
                }

                // Deletion is refused while any contact refers to this sender, and this check runs
                // before any confirmation. For example, a count of 2 shows the warning and
                // returns, leaving the sender and the selection unchanged.
                int iMatchingContactsCount = await ContactService.CountContactsBySenderID(selectedRowID);
                if (iMatchingContactsCount > 0)
                {
                    var title = "Sender is being used!";
                    var message = "This Sender exists on a contact. It cannot be deleted.";
                    await WarningService.ShowWarningAsync(title, message);

                    return;
                }

                // The message box returns a nullable bool. The comparison with true below treats
                // both Cancel and a null result as not confirmed.
                var confirmresult = await DialogService.ShowMessageBoxAsync(
                "Confirm Delete",
                "Are you sure you want to delete the sender '" + selectedRowSmtpFriendlyName + "'?",
                "Delete",
                "Cancel");

                if (confirmresult == true)
                {
                    // The service reports the outcome as a bool. Both outcomes refresh, so the
                    // grid shows the stored data and the selection is cleared.
                    bool success = await SenderService.SenderDeleteBySenderID(selectedRowID);
                    if (success == true)
                    {
                        Snackbar.Add("Sender '" + selectedRowSmtpFriendlyName + "' deleted successfully.", Severity.Success);
                        await RefreshData();
                    }
                    else
                    {
                        Snackbar.Add("Failed to delete sender '" + selectedRowSmtpFriendlyName + "'.", Severity.Error);
                        await RefreshData();
                    }
                }
                else
                {
                    // Declining the confirmation still refreshes, which clears the selection.
                    await RefreshData();
                }
            }

        }

        /// <summary>
        /// Reloads the sender list and resets all three selection fields together, so none of them
        /// refers to a sender from the old list. StateHasChanged schedules a re-render so the new
        /// rows and the cleared highlight appear.
        /// </summary>
        private async Task RefreshData()
        {
            senders = await SenderService.SenderList();
            selectedRowID = 0;
            selectedRowSmtpFriendlyName = string.Empty;
            selectedSender = null;
            StateHasChanged();
        }
    }
}
