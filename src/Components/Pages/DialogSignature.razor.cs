/*
 * Drives a MudBlazor dialog that adds or edits a signature, with the mode chosen by comparing
 * TitleText against fixed titles. OnInitializedAsync prepares signatureAddEdit, either as a new
 * object or from selectedSignature, and remembers the original FromSignature. SaveSignature then
 * validates that object and rejects a FromSignature the signature service already counts. It then
 * inserts or updates the signature. Results are shown through WarningService and the snackbar. The
 * dialog closes with the signature as an Ok result on success, or with no data after a failed
 * save.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Photino.Components;
using Photino.Data;
using System;
using System.Threading.Tasks;

namespace Photino.Components.Pages
{
    public partial class DialogSignature : ComponentBase
    {
        [CascadingParameter] IMudDialogInstance MudDialog { set; get; }
        [Parameter]
        public string TitleText { get; set; } = string.Empty;
        [Parameter]
        public string ButtonText { get; set; } = string.Empty;
        [Inject] private WarningService WarningService { get; set; }
        [Parameter]
        public Signature selectedSignature { get; set; } = new Signature();
        [Parameter]
        public int selectedRowID { get; set; }
        [Parameter]
        public string selectedRowName { get; set; } = string.Empty;
        /// <summary>
        /// Form model that the dialog fields edit; SaveSignature validates and persists this object
        /// and returns it as the dialog result.
        /// </summary>
        public Signature signatureAddEdit = new Signature();
        /// <summary>
        /// FromSignature as it was when editing began; SaveSignature compares against it to decide
        /// whether a duplicate check and update are needed.
        /// </summary>
        public string originalFromSignature = string.Empty;

        
        int signatureCount = 0;


        [Inject] private ISnackbar Snackbar { set; get; }
        [Inject] private ISignatureService SignatureService { set; get; }
        [Inject] private IDialogService DialogService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Only the exact text "Add Signature" selects add mode; any other title loads
            // selectedSignature for editing.
            if (TitleText == "Add Signature")
            {
                //Create new signatureAddEdit to be able to fill the required TextFields, signatureAddEdit variable is defined above the overriden OnINitializedAsync
                signatureAddEdit = new Signature();
            }


            else if (TitleText != "Add Signature")
            {
                //Populate the required fields of signatureAddEdit with data of selectedSignature

                signatureAddEdit = selectedSignature;
                originalFromSignature = selectedSignature.FromSignature;

            }


        }


        protected async Task SaveSignature()
        {

            // A null or empty FromSignature stops the save before any service call, and the dialog
            // stays open after the warning.
            if (string.IsNullOrEmpty(signatureAddEdit.FromSignature))
            {
                var title = "Warning!";
                var text = "Signature is compulsory.";
                await WarningService.ShowWarningAsync(title, text);
                return;
            }

            



            // If the title matches neither mode, or an edit has selectedRowID 0, validation passes
            // but nothing is saved and the dialog stays open.
            if (TitleText == "Add Signature")
            {
                //Check if a similar signature exists in the database, then return with error message
                int count = await SignatureService.CountSignaturesByFromSignature(signatureAddEdit.FromSignature);

                // Any existing signature with this FromSignature, as counted by the service,
                // blocks the insert.
                if (count > 0)
                {
                    var title = "Warning!";
                    var text = "Signature '" + signatureAddEdit.FromSignature + "' already exists.";
                    await WarningService.ShowWarningAsync(title, text);
                    return;

                }


                //Proceed with Adding new signature

                try
                {
             

                    await SignatureService.SignatureInsert(signatureAddEdit);


                    Snackbar.Add("Signature added successfully.", Severity.Success);

                    MudDialog?.Close(DialogResult.Ok(signatureAddEdit));

                }
                catch (Exception ex)
                {

                    Snackbar.Add("Add Signature failed! " + "Error: " + ex.Message, Severity.Error);

                    // After a failure the dialog closes without the signature; the error is only
                    // reported in the snackbar.
                    MudDialog?.Close();
                }


            }
            else if (TitleText == "Edit Signature" && selectedRowID != 0)
            {
                // An unchanged FromSignature closes with Ok without calling SignatureUpdate, so no
                // update call runs on this path.
                if (signatureAddEdit.FromSignature == originalFromSignature)
                {
                    MudDialog?.Close(DialogResult.Ok(signatureAddEdit));
                    return;
                }



                if (signatureAddEdit.FromSignature != originalFromSignature)
                {
                    // Only a changed value is checked, so keeping the signature's own
                    // FromSignature is never reported as a duplicate.
                    signatureCount = await SignatureService.CountSignaturesByFromSignature(signatureAddEdit.FromSignature);

                    if (signatureCount > 0)
                    {

                        var title = "Warning!";
                        var text = "Signature '" + signatureAddEdit.FromSignature + "' already exists.";
                        await WarningService.ShowWarningAsync(title, text);
                        return;

                    }
                }


                //Proceed with Updating the selected signature

                try
                {
       

                    await SignatureService.SignatureUpdate(signatureAddEdit);


                    Snackbar.Add("Signature updated successfully.", Severity.Success);

                    MudDialog?.Close(DialogResult.Ok(signatureAddEdit));

                }

                catch (Exception ex)
                {
                    Snackbar.Add("Edit Signature failed! "+"Error: " +ex.Message, Severity.Error);

                    MudDialog?.Close();
                }



            }



           


        }


        /// <summary>
        /// Closes the dialog as cancelled, and nothing is saved.
        /// </summary>
        private void Cancel() => MudDialog?.Cancel();




    }

}
