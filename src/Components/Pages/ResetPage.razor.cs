/*
 * Renders a reset page with a heading, explanatory text and two action cards. One card's button
 * clears five data tables through injected services. The other clears the image library and
 * deletes image files from the web root's Media folder. Both handlers work the same way: they ask
 * for confirmation in a message box, run their deletions one after another, then show either a
 * single success snackbar or an error snackbar naming the first failed item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Photino.Data;

namespace Photino.Components.Pages;

[Route("/reset")]

public class ResetPage : ComponentBase
{
    /// <summary>
    /// SVG path markup, not a full svg element, passed to the reset card's button as its StartIcon.
    /// </summary>
    private const string ResetIcon = "<path d=\"M12 10a2 2 0 0 1 2 2a2 2 0 0 1-2 2a2 2 0 0 1-2-2a2 2 0 0 1 2-2m0 12c-1.95 0-3.78-.56-5.31-1.53l3.31-5a4.037 4.037 0 0 0 4 0l3.31 5A9.903 9.903 0 0 1 12 22M2 12c0-4.14 2.5-7.7 6.11-9.22l2.23 5.58A4.008 4.008 0 0 0 8 12H2m14 0c0-1.62-.96-3-2.34-3.64l2.23-5.58A9.985 9.985 0 0 1 22 12h-6z\"/>";

    /// <summary>
    /// Passed to the image-library card's button as its StartIcon, in the same path-only form as
    /// ResetIcon.
    /// </summary>
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// The integers given to the builder are sequence numbers that Blazor uses to diff render
    /// frames. They must stay fixed per call site rather than computed, so a new frame needs a
    /// number not already used in this method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h4);
        builder.AddComponentParameter(2, "GutterBottom", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, "Reset Database")));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n");

        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.body1);
        builder.AddComponentParameter(8, "GutterBottom", true);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(10,
            "\r\n    This will delete all data in the database and reset it to its initial state.\r\n    <br>")));
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\r\n");

        builder.OpenComponent<MudText>(12);
        builder.AddComponentParameter(13, "GutterBottom", true);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(text =>
        {
            text.AddMarkupContent(15, "<div style=\"font-weight:normal;padding:4px 24px 8px 24px\">\r\n        Specifically, it will delete all data from the following tables:\r\n    </div>\r\n    ");
            text.AddMarkupContent(16, "<div style=\"font-weight:normal;padding:4px 24px 8px 24px\"><ul><li>Contacts</li>\r\n            <li>Occasions</li>\r\n            <li>Messages</li>\r\n            <li>Signatures</li>\r\n            <li>Senders</li>\r\n            <li>Images</li></ul></div>\r\n    ");
            text.AddMarkupContent(17, "<div style=\"font-weight:normal;padding:4px 24px 8px 24px\">\r\n        Image files will also be deleted from the 'Media' folder.\r\n    </div>");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(18, "\r\n\r\n");

        // The region gives BuildActionCard its own sequence-number scope, so both cards can reuse
        // numbers 0 to 22 without clashing with this method's numbers or with each other.
        builder.OpenRegion(19);
        BuildActionCard(builder, "Reset Database", Typo.body1, ResetIcon, ResetDatabase);
        builder.CloseRegion();

        builder.AddMarkupContent(20, "\r\n<br>\r\n");

        builder.OpenRegion(21);
        BuildActionCard(builder, "Delete Image Library", Typo.body2, DeleteIcon, DeleteImageLibrary);
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one MudCard with a bold error-coloured title, a warning line in the given typography,
    /// and a filled error-coloured button showing the same title and icon.
    /// </summary>
    private void BuildActionCard(RenderTreeBuilder builder, string title, Typo warningTypo, string icon, Func<Task> onClick)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(2);
            card.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(4);
                content.AddComponentParameter(5, "Color", Color.Error);
                content.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(7, $"<strong>{title}</strong>")));
                content.CloseComponent();
                content.AddMarkupContent(8, "\r\n        ");
                content.OpenComponent<MudText>(9);
                content.AddComponentParameter(10, "Typo", warningTypo);
                content.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, "This action cannot be undone!")));
                content.CloseComponent();
            }));
            card.CloseComponent();
            card.AddMarkupContent(13, "\r\n    ");
            card.OpenComponent<MudCardActions>(14);
            card.AddAttribute(15, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(16);
                actions.AddComponentParameter(17, "Variant", Variant.Filled);
                actions.AddComponentParameter(18, "StartIcon", icon);
                actions.AddComponentParameter(19, "Color", Color.Error);
                // Wrapping onClick with this component as the receiver makes the page re-render
                // once the handler's task completes.
                actions.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                actions.AddAttribute(21, "ChildContent", (RenderFragment)(button => button.AddContent(22, title)));
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Clears the five data tables after the user confirms, then reports the outcome through the
    /// snackbar.
    /// </summary>
    private async Task ResetDatabase()
    {
        var confirm = await DialogService.ShowMessageBoxAsync(
            "Confirm Reset",
            "Are you sure you want to reset the database?",
            yesText: "Delete",
            cancelText: "Cancel");

        // ShowMessageBoxAsync returns a nullable bool, so only an explicit true continues;
        // cancelling or dismissing the box leaves the data untouched.
        if (confirm == true)
        {
            // Each delete is awaited in turn regardless of earlier results, so a failed table does
            // not stop the later ones from being cleared.
            var successContacts = await ContactService.ContactDeleteAll();
            var successOccasions = await OccasionService.OccasionDeleteAll();
            var successMessages = await MessageService.MessageDeleteAll();
            var successSignatures = await SignatureService.SignatureDeleteAll();
            var successSenders = await SenderService.SenderDeleteAll();

            // The tuples follow the same order as the awaits, so the error loop checks failures in
            // that order.
            List<(string Name, bool Success)> successList = [("Contacts", successContacts), ("Occasions", successOccasions),
                ("Messages", successMessages), ("Signatures", successSignatures), ("Senders", successSenders)];

            if (successContacts && successOccasions && successMessages 
                && successSignatures && successSenders)
            {
                Snackbar.Add("All data reset successfully", Severity.Success);
            }
            else
            {
                // Returning after the first false means at most one error snackbar appears. For
                // example, if Messages and Senders both fail, only "Deletion of data from Messages
                // failed" is shown.
                foreach(var (name, success) in successList){
                    if (!success){
                        Snackbar.Add($"Deletion of data from {name} failed", Severity.Error);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same confirm-then-delete flow as ResetDatabase, but for image records and image
    /// files.
    /// </summary>
    private async Task DeleteImageLibrary()
    {
        var confirm = await DialogService.ShowMessageBoxAsync(
            "Confirm Reset",
            "Are you sure you want to delete the Image Library?",
            yesText: "Delete",
            cancelText: "Cancel");

        if (confirm == true)
        {
            // The database deletion runs before the file loop, so image records are cleared even
            // when the Media folder cannot be read.
            var successLibrary = await ImageService.ImageDeleteAll();
            bool successFiles = false;
            var successList = new List<(string Name, bool Success)>{("Image Library", successLibrary), ("Media folder", successFiles)};

            try{
                // Resolves the Media folder beneath the web root supplied by EnvironmentService.
                sourceDir = Path.Combine(EnvironmentService.WebRootPath, "Media");
            
                // Three searches are needed because GetFiles takes one pattern per call. With no
                // SearchOption given, only files directly in Media are matched and subfolders are
                // not searched.
                string[] jpgfiles = Directory.GetFiles(sourceDir, "*.jpg");
                string[] pngfiles = Directory.GetFiles(sourceDir, "*.png");
                string[] giffiles = Directory.GetFiles(sourceDir, "*.gif");

                foreach (string file in jpgfiles.Concat(pngfiles).Concat(giffiles).ToArray())
                {
                    File.Delete(file);
                }
                // Reached only after every matched file was deleted. An exception from a missing
                // folder or an undeletable file goes to the catch instead, and files deleted
                // before it stay deleted.
                successFiles = true;
            }
            catch (Exception){
                successFiles = false;
            }
            
            // Success requires both the database call and the file loop to succeed.
            if (successLibrary && successFiles)
            {
                Snackbar.Add("Image Library and image files deleted successfully", Severity.Success);
            }
            else
            {
                // As in ResetDatabase, the loop stops at the first false entry, so at most one
                // error snackbar appears.
                foreach(var (name, success) in successList){
                    if (!success){
                        Snackbar.Add($"Deletion of data from {name} failed", Severity.Error);
                        return;
                    }
                }
            }
        }       
    }

    /// <summary>
    /// Holds the Media path computed by DeleteImageLibrary and stays empty until that handler runs.
    /// </summary>
    private string sourceDir = string.Empty;

    /// <summary>
    /// Filled by Blazor's dependency injection before the first render; default! only suppresses
    /// the nullable warning for the brief time before injection.
    /// </summary>
    [Inject]
    private IEnvironmentService EnvironmentService { get; set; } = default!;

    /// <summary>
    /// MudBlazor snackbar service used by both handlers to report success or the first failure.
    /// </summary>
    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private WarningService WarningService { get; set; } = default!;

    [Inject]
    private IImageService ImageService { get; set; } = default!;

    [Inject]
    private ISenderService SenderService { get; set; } = default!;

    [Inject]
    private IEmailLogService EmailLogService { get; set; } = default!;

    [Inject]
    private ISignatureService SignatureService { get; set; } = default!;

    [Inject]
    private IMessageService MessageService { get; set; } = default!;

    [Inject]
    private IOccasionService OccasionService { get; set; } = default!;

    [Inject]
    private IContactService ContactService { get; set; } = default!;

    /// <summary>
    /// Supplies the confirmation message boxes that gate both destructive handlers.
    /// </summary>
    [Inject]
    private IDialogService DialogService { get; set; } = default!;
}
