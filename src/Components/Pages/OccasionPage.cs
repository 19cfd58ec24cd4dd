/*
 * Blazor page that lists occasions in a MudBlazor data grid and lets the user add, edit or delete
 * them from the grid's toolbar. OnInitializedAsync loads the list from the occasion service.
 * Clicking a row stores its ID, name and object in fields that both the row-style function and the
 * toolbar handler read. OnToolbarClick branches on the action name: add and edit open a
 * DialogOccasion dialog, while delete first checks whether any contact uses the occasion and then
 * asks for confirmation. Every path that gets a dialog or message-box answer ends in RefreshData,
 * except a cancelled add.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Photino.Data;
using MudBlazor;

namespace Photino.Components.Pages;

[Route("/occasion")]
public class OccasionPage : ComponentBase
{
    [Inject]
    private WarningService WarningService { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private IContactService ContactService { get; set; } = default!;

    [Inject]
    private IOccasionService OccasionService { get; set; } = default!;

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// Holds no list until OnInitializedAsync has awaited the service, so the grid can receive a
    /// null Items value on the first render.
    /// </summary>
    private IEnumerable<Occasion> occasions;

    /// <summary>
    /// Selection state set by OnRowClicked and cleared by RefreshData; a selectedRowID of 0 means
    /// nothing is selected, so an occasion whose ID is 0 could never be edited or deleted.
    /// </summary>
    public string selectedRowName = string.Empty;
    private int selectedRowID;
    public Occasion selectedOccasion;

    /// <summary>
    /// The render tree is built by hand, so the sequence numbers 0 to 42 must stay fixed constants
    /// and unique across the nested fragments; the renderer matches frames between renders by these
    /// numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h4);
        builder.AddComponentParameter(2, "GutterBottom", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(4, "Occasions");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(5);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<MudItem>(7);
            gridBuilder.AddComponentParameter(8, "md", 12);
            gridBuilder.AddComponentParameter(9, "ChildContent", (RenderFragment)(introItemBuilder =>
            {
                introItemBuilder.OpenComponent<MudPaper>(10);
                introItemBuilder.AddComponentParameter(11, "Elevation", 0);
                introItemBuilder.AddComponentParameter(12, "ChildContent", (RenderFragment)(paperBuilder =>
                {
                    paperBuilder.AddMarkupContent(13,
                        "<p>Occasions serve two purposes. They provide the subject of the email, but also form part of the message to " +
                        "the recipient. Occasions are things like \"Happy Christmas, Happy Anniversary, Happy Birthday, etc.\"</p>");
                }));
                introItemBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();

            gridBuilder.OpenComponent<MudItem>(14);
            gridBuilder.AddComponentParameter(15, "md", 12);
            gridBuilder.AddComponentParameter(16, "ChildContent", (RenderFragment)(tableItemBuilder =>
            {
                tableItemBuilder.OpenComponent<MudDataGrid<Occasion>>(17);
                // The grid receives whatever list occasions refers to at render time, so replacing
                // the field and re-rendering is enough to show new data.
                tableItemBuilder.AddComponentParameter(18, "Items", occasions);
                tableItemBuilder.AddComponentParameter(19, "Striped", true);
                tableItemBuilder.AddComponentParameter(20, "Hover", true);
                tableItemBuilder.AddComponentParameter(21, "Bordered", true);
                tableItemBuilder.AddComponentParameter(22, "Dense", true);
                // The grid calls this for every row, passing the row and its index; GetRowStyle
                // ignores the index.
                tableItemBuilder.AddComponentParameter(23, "RowStyleFunc", new Func<Occasion, int, string>(GetRowStyle));
                // The callback is created with this component as receiver, so after OnRowClicked
                // runs the page re-renders and GetRowStyle highlights the newly clicked row.
                tableItemBuilder.AddComponentParameter(24, "RowClick",
                    EventCallback.Factory.Create<DataGridRowClickEventArgs<Occasion>>(this, args => OnRowClicked(args.Item)));
                tableItemBuilder.AddComponentParameter(25, "ToolBarContent", (RenderFragment)(toolbarBuilder =>
                {
                    toolbarBuilder.OpenComponent<MudText>(26);
                    toolbarBuilder.AddComponentParameter(27, "Typo", Typo.h6);
                    toolbarBuilder.AddComponentParameter(28, "ChildContent", (RenderFragment)(toolbarTitleBuilder =>
                    {
                        toolbarTitleBuilder.AddContent(29, "Occasions");
                    }));
                    toolbarBuilder.CloseComponent();

                    // Each icon button passes an enum member name as a string, and OnToolbarClick
                    // compares against the same ToString values, so the two stay in step if a
                    // member is renamed.
                    toolbarBuilder.OpenComponent<MudIconButton>(30);
                    toolbarBuilder.AddComponentParameter(31, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                    toolbarBuilder.AddComponentParameter(32, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Add.ToString())));
                    toolbarBuilder.CloseComponent();

                    toolbarBuilder.OpenComponent<MudIconButton>(33);
                    toolbarBuilder.AddComponentParameter(34, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.06 9.02l.92.92L5.92 19H5v-.92l9.06-9.06M17.66 3c-.25 0-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.2-.2-.45-.29-.71-.29zm-3.6 3.19L3 17.25V21h3.75L17.81 9.94l-3.75-3.75z\"/>");
                    toolbarBuilder.AddComponentParameter(35, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Edit.ToString())));
                    toolbarBuilder.CloseComponent();

                    toolbarBuilder.OpenComponent<MudIconButton>(36);
                    toolbarBuilder.AddComponentParameter(37, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>");
                    toolbarBuilder.AddComponentParameter(38, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => OnToolbarClick(ToolbarAction.Delete.ToString())));
                    toolbarBuilder.CloseComponent();
                }));
                tableItemBuilder.AddComponentParameter(39, "Columns", (RenderFragment)(columnsBuilder =>
                {
                    // The only column, bound to OccasionName through an expression rather than a
                    // delegate.
                    columnsBuilder.OpenComponent<PropertyColumn<Occasion, string>>(40);
                    columnsBuilder.AddComponentParameter(41, "Title", "Occasion");
                    columnsBuilder.AddComponentParameter(42, "Property",
                        (System.Linq.Expressions.Expression<Func<Occasion, string>>)(x => x.OccasionName));
                    columnsBuilder.CloseComponent();
                }));
                tableItemBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Loads the list once on first initialisation; later changes come only through
        // RefreshData.
        occasions = await OccasionService.OccasionList();
        selectedRowID = 0;
    }

    // Determines the row style for the DataGrid
    private string GetRowStyle(Occasion occasion, int index)
    {
        // After RefreshData sets selectedOccasion to null, no row matches and every row gets the
        // empty style.
        return occasion == selectedOccasion ? "background-color: lightblue;" : "";
    }

    // Sets the selected row when a row is clicked
    private void OnRowClicked(Occasion occasion)
    {
        // All three fields are set together, so the edit dialog gets an ID, name and object that
        // describe the same row.
        selectedRowID = occasion.OccasionID;
        selectedRowName = occasion.OccasionName;
        selectedOccasion = occasion;
    }

    private async Task OnToolbarClick(string action)
    {
        if (action == ToolbarAction.Add.ToString())
        {
            // The add dialog gets only its title and button text; no selection is passed.
            var parameters = new DialogParameters<DialogOccasion>
        {
            { x => x.TitleText, "Add Occasion" },
            { x => x.ButtonText, "Save" }
        };
            // With BackdropClick false, clicking outside the dialog does not close it, so it
            // closes only through its own actions.
            var options = new DialogOptions { BackdropClick = false };

            var dialogReference = await DialogService.ShowAsync<DialogOccasion>("", parameters, options);
            // Awaiting Result suspends this handler until the dialog closes.
            var result = await dialogReference.Result;

            // A cancelled add leaves both the list and the current selection untouched.
            if (!result.Canceled)
            {
                await RefreshData();
            }
        }
        else if (action == ToolbarAction.Edit.ToString())
        {
            // Guard on the selection: without a clicked row the dialog would open with ID 0 and an
            // empty name.
            if (selectedRowID == 0)
            {
                await WarningService.ShowWarningAsync("Warning!", "Please select an occasion to edit.");
                return;
            }

            // The dialog receives the same Occasion reference that the grid row holds, along with
            // its ID and name.
            var parameters = new DialogParameters<DialogOccasion>
        {
            { x => x.TitleText, "Edit Occasion" },
            { x => x.ButtonText, "Save" },
            { x => x.selectedRowID, selectedRowID },
            { x => x.selectedRowName, selectedRowName },
            { x => x.selectedOccasion, selectedOccasion }
        };

            var options = new DialogOptions { BackdropClick = false };

            var dialogReference = await DialogService.ShowAsync<DialogOccasion>("", parameters, options);
            var result = await dialogReference.Result;

            if (!result.Canceled)
            {
                Snackbar.Add("Occasion updated successfully.", Severity.Success);
                await RefreshData();
            }
            else
            {
                // On cancel the list is still reloaded from the service and the selection cleared,
                // just as on a save.
                occasions = await OccasionService.OccasionList();
                Snackbar.Add("Update cancelled.", Severity.Warning);
                await RefreshData();
            }
        }
        else if (action == ToolbarAction.Delete.ToString())
        {
            if (selectedRowID == 0)
            {
                await WarningService.ShowWarningAsync("Warning!", "Please select an occasion to delete.");
                return;
            }

            // Any contact that references this occasion ID blocks deletion before the confirmation
            // box is shown; for example, a count of 1 returns here and the selection stays in
            // place.
            var childCount = await ContactService.CountContactsByOccasionID(selectedRowID);
            if (childCount > 0)
            {
                await WarningService.ShowWarningAsync("Occasion is being used!", "This Occasion exists on a contact. It cannot be deleted.");
                return;
            }

            // The message box returns a nullable bool, and only an explicit true counts as
            // confirmation; dismissing the box is treated like Cancel.
            var result = await DialogService.ShowMessageBoxAsync("Confirm Delete", "Are you sure you want to delete the occasion '" + selectedRowName + "'?", "Delete", "Cancel");
            if (result == true)
            {
                var success = await OccasionService.OccasionDeleteByOccasionID(selectedRowID);
                // Whether the delete succeeds or fails, the list is reloaded and the selection
                // cleared, so the user has to pick a row again.
                if (success)
                {
                    Snackbar.Add("Occasion '" + selectedRowName + "' deleted successfully.", Severity.Success);
                    await RefreshData();
                }
                else
                {
                    Snackbar.Add("Failed to delete occasion '" + selectedRowName + "'.", Severity.Error);
                    await RefreshData();
                }
            }
            else
            {
                // Declining the confirmation also clears the selection.
                await RefreshData();
            }
        }
    }
    /// <summary>
    /// Its members are used only through their names, which serve as the action strings passed from
    /// the toolbar buttons.
    /// </summary>
    public enum ToolbarAction
    {
        Add,
        Edit,
        Delete
    }

    private async Task RefreshData()
    {
        // Reloads the list from the service rather than removing or changing rows locally, so the
        // grid shows what the service now holds.
        occasions = await OccasionService.OccasionList();
        selectedRowID = 0;
        selectedRowName = string.Empty;
        selectedOccasion = null;
        // Queues a render so the grid picks up the new list and no row stays highlighted.
        StateHasChanged();
    }
}
