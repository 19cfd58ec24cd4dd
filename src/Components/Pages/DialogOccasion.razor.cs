/*
 * Runs the add/edit dialog for an Occasion, whose one edited field is OccasionName.
 * OnInitializedAsync takes either a blank Occasion or the passed-in one and records its original
 * name. SaveOccasion requires a name, rejects a name the occasion service already counts, then
 * inserts or updates and closes the dialog with the Occasion as its result. The mode is chosen by
 * comparing TitleText to "Add Occasion" and "Edit Occasion", and an edit save also needs a
 * non-zero selectedRowID. Warnings leave the dialog open for correction, while service errors show
 * an error snackbar and close it.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Photino.Data;
using static MudBlazor.Colors;
using System;

namespace Photino.Components.Pages
{
    public partial class DialogOccasion
    {
        [CascadingParameter]
        private IMudDialogInstance MudDialog { get; set; } = default!;

        [Parameter]
        public string TitleText { get; set; } = string.Empty;

        [Parameter]
        public string ButtonText { get; set; } = string.Empty;

        [Parameter]
        public int selectedRowID { get; set; }

        [Parameter]
        public string selectedRowName { get; set; } = string.Empty;

        [Parameter]
        public Occasion selectedOccasion { get; set; } = new Occasion();

        public Occasion occasionAddEdit = new Occasion();
        /// <summary>
        /// Holds the name at open time; in edit mode it is compared to skip unchanged saves and to
        /// decide whether to check for duplicates.
        /// </summary>
        public string originalOccasionName = string.Empty;

        [Inject]
        private WarningService WarningService { get; set; } = default!;

        [Inject]
        private ISnackbar Snackbar { get; set; } = default!;

        [Inject]
        private IOccasionService OccasionService { get; set; } = null!;

        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            // Any other title takes the edit path here, loading selectedOccasion and its name.
            if (TitleText == "Add Occasion")
            {
                occasionAddEdit = new Occasion();
            }
            else if (TitleText != "Add Occasion")
            {
                occasionAddEdit = selectedOccasion;
                originalOccasionName = selectedOccasion.OccasionName;
            }
        }

        /// <summary>
        /// Set only by the edit-path duplicate count and read straight after.
        /// </summary>
        public int occasionCount = 0;
        protected async Task SaveOccasion()
        {
            // Null and empty names fail here before any service call, but whitespace-only names
            // pass.
            if (string.IsNullOrEmpty(occasionAddEdit.OccasionName))
            {
                string sTitle = "Warning!";
                string sMessage = "Occasion Name is compulsory";
                await WarningService.ShowWarningAsync(sTitle, sMessage);
                return;
            }

            // ADD OCCASION ---------------------------------------------------------------------
            if (TitleText == "Add Occasion")
            {
                // The duplicate count sits inside the try, so a failing count call ends in the
                // error snackbar and closes the dialog. A duplicate that is found instead returns
                // with the dialog open.
                try
                {
                    if (await OccasionService.CountOccasionsByOccasionName(occasionAddEdit.OccasionName) > 0)
                    {
                        string sTitle = "Duplicate Occasion";
                        string sMessage = "Occasion '" + occasionAddEdit.OccasionName + "' already exists.";
                        await WarningService.ShowWarningAsync(sTitle, sMessage);
                        return;
                    }

                    await OccasionService.OccasionInsert(occasionAddEdit);
                    Snackbar.Add("Occasion added successfully.", Severity.Success);
                    MudDialog?.Close(DialogResult.Ok(occasionAddEdit));
                }
                catch (Exception ex)
                {
                    Snackbar.Add("Add Occasion failed! Error: " + ex.Message, Severity.Error);
                    MudDialog?.Close();
                }
            }
            // EDIT OCCASION ---------------------------------------------------------------------
            else if (TitleText == "Edit Occasion" && selectedRowID != 0)
            {
                // If nothing has changed then simply close and exit
                if (occasionAddEdit.OccasionName == originalOccasionName)
                {
                    // An unchanged name closes with an Ok result and makes no update call.
                    MudDialog?.Close(DialogResult.Ok(occasionAddEdit));
                    return;
                }

                // OccasionName has changed and if it is duplicate warn the user
                if (occasionAddEdit.OccasionName != originalOccasionName)
                {
                    // Counting only when the name changed keeps the row's own name from counting
                    // as a duplicate; for example, renaming "Birthday" to "Wedding" when "Wedding"
                    // exists gives 1 and stops here.
                    occasionCount = await OccasionService.CountOccasionsByOccasionName(occasionAddEdit.OccasionName);
                    if (occasionCount > 0)
                    {
                        string sTitle = "Warning!";
                        string sMessage = "Occasion '" + occasionAddEdit.OccasionName + "' already exists.";
                        await WarningService.ShowWarningAsync(sTitle, sMessage);
                        return;
                    }
                }

                // Only the update call is inside this try, so an exception from the duplicate
                // count above is not handled here.
                try
                {
                    await OccasionService.OccasionUpdate(occasionAddEdit);
                    Snackbar.Add("Occasion updated successfully.", Severity.Success);
                    MudDialog?.Close(DialogResult.Ok(occasionAddEdit));
                }
                catch (Exception ex)
                {
                    Snackbar.Add("Edit Occasion failed! Error: " + ex.Message, Severity.Error);
                    MudDialog?.Close();
                }
            }
        }

        /// <summary>
        /// Cancels the dialog without calling the occasion service.
        /// </summary>
        private void Cancel() => MudDialog?.Cancel();
    }
}
