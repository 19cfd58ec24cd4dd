/*
 * Runs the four lookup pages through generic helpers. AddEditDelete walks one row through toolbar
 * Add, Edit and Delete, comparing the page markup and the stored values after each step.
 * DialogRules checks a dialog's empty and duplicate warnings and that saving an unchanged edit
 * shows one update message. The theories render a page from its Type to check that a row used by a
 * contact cannot be deleted, and that Edit and Delete warn when no row is selected. Toolbar
 * buttons are addressed by index: 0 Add, 1 Edit, 2 Delete.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Photino.Components.Pages;

namespace Photino.Tests;

/// <summary>
/// The Occasions, Messages, Signatures and Senders jobs: add, edit and delete through each page and
/// its dialog, then the rules those dialogs and pages keep.
/// </summary>
public class LookupPageTests : GreetingsTestContext
{
    /// <summary>Adds a row through the page's dialog, edits it, then deletes it after confirmation.</summary>
    private async Task AddEditDelete<TPage>(object?[] add, object?[] edit, string added, string edited, Func<Task<IEnumerable<string>>> stored)
        where TPage : IComponent
    {
        var page = Render<TPage>();

        Toolbar(page, 0);
        // The array goes whole into Fill's params, so each element fills the next dialog field,
        // and a null in edit keeps the added value.
        Fill(add);
        DialogButton("Save");
        page.WaitForAssertion(() => Assert.Contains(added, page.Markup));
        // stored projects the one column that identifies the row; a one-element list shows the add
        // made exactly one row.
        Assert.Equal([added], await stored());

        ClickRow(page, added);
        Toolbar(page, 1);
        Fill(edit);
        DialogButton("Save");
        page.WaitForAssertion(() => Assert.Contains(edited, page.Markup));
        // Still one element, so the edit replaced the row instead of adding another.
        Assert.Equal([edited], await stored());

        ClickRow(page, edited);
        Toolbar(page, 2);
        // Delete opens a confirmation, and only its Delete button removes the row.
        DialogButton("Delete");
        page.WaitForAssertion(() => Assert.DoesNotContain(edited, page.Markup));
        Assert.Empty(await stored());
    }

    [Fact]
    public Task OccasionsAreAddedEditedAndDeleted() => AddEditDelete<OccasionPage>(
        ["Happy Christmas"], ["Happy New Year"], "Happy Christmas", "Happy New Year",
        async () => (await Occasions.OccasionList()).Select(o => o.OccasionName));

    [Fact]
    public Task MessagesAreAddedEditedAndDeleted() => AddEditDelete<MessagePage>(
        ["Wishes", "Best wishes"], ["Love", "With love"], "Best wishes", "With love",
        async () => (await Messages.MessageList()).Select(m => m.MessageText));

    [Fact]
    public Task SignaturesAreAddedEditedAndDeleted() => AddEditDelete<SignaturePage>(
        ["Rob"], ["Rob and Sue"], "Rob", "Rob and Sue",
        async () => (await Signatures.SignatureList()).Select(s => s.FromSignature));

    [Fact]
    public Task SendersAreAddedEditedAndDeleted() => AddEditDelete<SenderPage>(
        ["Rob", "rob@localhost", "secret", "localhost", 2525], [null, "robert@localhost", null, "mail.localhost", 587], "rob@localhost", "robert@localhost",
        async () => (await Senders.SenderList()).Select(s => s.SmtpEmailAddress));

    /// <summary>
    /// In the dialog of a row that SeedContact made: an empty field and a duplicate are refused with
    /// a warning while the dialog stays open, and saving an unchanged edit closes it without an update.
    /// </summary>
    private async Task DialogRules<TPage>(string row, object?[] duplicate, string emptyWarning, string duplicateWarning) where TPage : IComponent
    {
        // Seeding gives the dialog an existing row to collide with and gives the page a row to
        // edit.
        await SeedContact();
        var page = Render<TPage>();

        Toolbar(page, 0);
        // Saving the blank dialog gives the empty-field warning; dismissing it leaves the dialog
        // open for the duplicate attempt.
        DialogButton("Save");
        ExpectWarning(emptyWarning);
        // duplicate repeats the seeded row's identifying value, with any other fields filled so
        // that only the duplicate check can fail.
        Fill(duplicate);
        DialogButton("Save");
        ExpectWarning(duplicateWarning);
        DialogButton("Cancel");
        ExpectNoDialog();

        // The page and the dialog both report an update with the same words; only the page's may show.
        Services.GetRequiredService<ISnackbar>().Configuration.PreventDuplicates = false;
        ClickRow(page, row);
        Toolbar(page, 1);
        // Nothing was changed, so Save just closes the dialog.
        DialogButton("Save");
        ExpectNoDialog();
        // EndsWith lets one check cover the update wording of all four pages.
        page.WaitForAssertion(() => Assert.Single(Snackbars, message => message.EndsWith("updated successfully.")));
    }

    [Fact]
    public Task OccasionDialogRules() => DialogRules<OccasionPage>("Happy Christmas", ["Happy Christmas"],
        "Occasion Name is compulsory", "Occasion 'Happy Christmas' already exists.");

    [Fact]
    public Task MessageDialogRules() => DialogRules<MessagePage>("Wishes", ["Wishes", "Other text"],
        "Message Description is compulsory.", "Message Description 'Wishes' already exists.");

    [Fact]
    public Task SignatureDialogRules() => DialogRules<SignaturePage>("Rob", ["Rob"],
        "Signature is compulsory.", "Signature 'Rob' already exists.");

    [Fact]
    public Task SenderDialogRules() => DialogRules<SenderPage>("sender@localhost", ["Other", "sender@localhost", "pw", "localhost", 25],
        "Name is compulsory.", "Sender 'sender@localhost' already exists.");

    [Theory]
    [InlineData(typeof(OccasionPage), "Happy Christmas", "Occasion is being used!")]
    [InlineData(typeof(MessagePage), "Wishes", "Message is being used!")]
    [InlineData(typeof(SignaturePage), "Rob", "Signature is being used!")]
    [InlineData(typeof(SenderPage), "sender@localhost", "Sender is being used!")]
    public async Task ADeleteIsRefusedWhileAContactUsesTheRow(Type pageType, string row, string warning)
    {
        await SeedContact();
        // A render fragment opens the page from a runtime Type, which Render<T> cannot take.
        var page = Render(builder => { builder.OpenComponent(0, pageType); builder.CloseComponent(); });

        ClickRow(page, row);
        Toolbar(page, 2);
        // The refusal comes as a warning, not a confirmation; afterwards the row is still shown
        // and the contact remains.
        ExpectWarning(warning);
        Assert.Contains(row, page.Markup);
        Assert.Single(await Contacts.ContactList());
    }

    [Theory]
    [InlineData(typeof(OccasionPage), 1)]
    [InlineData(typeof(OccasionPage), 2)]
    [InlineData(typeof(MessagePage), 1)]
    [InlineData(typeof(MessagePage), 2)]
    [InlineData(typeof(SignaturePage), 1)]
    [InlineData(typeof(SignaturePage), 2)]
    [InlineData(typeof(SenderPage), 1)]
    [InlineData(typeof(SenderPage), 2)]
    [InlineData(typeof(ContactPage), 1)]
    [InlineData(typeof(ContactPage), 2)]
    public async Task EditAndDeleteWarnWhenNoRowIsSelected(Type pageType, int button)
    {
        await SeedContact();
        // No row is clicked after rendering, so nothing is selected.
        var page = Render(builder => { builder.OpenComponent(0, pageType); builder.CloseComponent(); });

        Toolbar(page, button);
        // A substring match, so one check covers each page's own wording after Please select.
        ExpectWarning("Please select");
    }
}
