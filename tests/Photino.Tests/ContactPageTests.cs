/*
 * Drives the Contacts page through bUnit as a user would: it presses toolbar buttons by index,
 * fills dialogs and clicks rows. After each step it checks both the rendered markup and what the
 * data services read back from the database. Each test starts from the fresh database that the
 * base context builds, so lookups must be seeded before the contact dialog will open. The three
 * tests cover the add, edit, select, search and delete path, the order of the dialog's validation
 * warnings, and the dialog closing when a lookup list is empty.
 */
using Photino.Components.Pages;
using Photino.Data;

namespace Photino.Tests;

/// <summary>The Contacts job, and the checks of DialogContact.</summary>
public class ContactPageTests : GreetingsTestContext
{
    /// <summary>
    /// Reads the whole list and picks the one contact with this name; Single throws if the name is
    /// absent or repeated, so names within a test must stay unique. ContinueWith runs only after
    /// the list task has completed, so list.Result does not block.
    /// </summary>
    private Task<Contact> Stored(string name) => Contacts.ContactList().ContinueWith(list => list.Result.Single(c => c.ContactName == name));

    [Fact]
    public async Task ContactsAreAddedEditedToggledSearchedAndDeleted()
    {
        await SeedContact("Alice");
        // A second occasion gives the select two items, so choosing Happy Christmas below is a
        // real choice.
        await Occasions.OccasionInsert(new Occasion { OccasionName = "Happy Birthday" });
        var page = Render<ContactPage>();

        Toolbar(page, 0);
        // The values land in dialog order: name, email address, salutation, extra message. Rob and
        // sender@localhost, asserted below, come from the single seeded signature and sender, not
        // from typing.
        Fill("Bob", "bob@example.com", "Hi Bob", "See you soon");
        // MudSelect opens its list on mouse-down of its input container, and the items render in
        // the popover provider rather than inside the dialog.
        Dialogs.Find(".mud-dialog .mud-select .mud-input-control-input-container").MouseDown();
        Popovers.WaitForAssertion(() => Popovers.FindAll(".mud-list-item").First(item => item.TextContent.Contains("Happy Christmas")).Click());
        DialogButton("Save");
        page.WaitForAssertion(() => Assert.Contains("bob@example.com", page.Markup));
        Contact bob = await Stored("Bob");
        // A new contact is not marked for sending; only the chip clicked further down changes
        // that.
        Assert.Equal(("Hi Bob", "Happy Christmas", "Rob", "sender@localhost", "See you soon", false),
            (bob.Salutation, bob.OccasionName, bob.FromSignature, bob.SmtpEmailAddress, bob.ExtraMessage, bob.IsSelected));

        ClickRow(page, "Bob");
        Toolbar(page, 1);
        // The nulls leave the name and email address as they are, so only the salutation changes.
        Fill(null, null, "Hello Bob");
        DialogButton("Save");
        page.WaitForAssertion(() => Assert.Contains("Hello Bob", page.Markup));
        Assert.Equal("Hello Bob", (await Stored("Bob")).Salutation);

        page.FindAll("tbody tr").First(row => row.TextContent.Contains("Bob")).QuerySelector(".mud-chip")!.Click();
        // Stored is read with .Result inside the retried assertion, so each retry queries the
        // database afresh.
        page.WaitForAssertion(() => Assert.True(Stored("Bob").Result.IsSelected));
        Assert.Contains("Yes", page.FindAll("tbody tr").First(row => row.TextContent.Contains("Bob")).TextContent);

        // alice@ matches only Alice's row, so the search takes in email addresses.
        page.Find("input[placeholder=Search]").Input("alice@");
        page.WaitForAssertion(() => Assert.Single(page.FindAll("tbody tr")));
        Assert.Contains("Alice", page.Find("tbody tr").TextContent);
        page.Find("input[placeholder=Search]").Input("");

        // Clearing the search brings Bob's row back, and the click is retried until that row has
        // rendered.
        page.WaitForAssertion(() => ClickRow(page, "Bob"));
        Toolbar(page, 2);
        DialogButton("Delete");
        page.WaitForAssertion(() => Assert.DoesNotContain("Bob", page.Markup));
        Assert.Equal(["Alice"], (await Contacts.ContactList()).Select(c => c.ContactName));
    }

    [Fact]
    public async Task TheContactDialogChecksNameEmailFormatAndSalutationInThatOrder()
    {
        await SeedContact("Alice");
        var page = Render<ContactPage>();

        Toolbar(page, 0);
        // Saving the empty dialog gives the name warning first. Each later Fill supplies just
        // enough to reach the next check, which is what proves the order.
        DialogButton("Save");
        ExpectWarning("Name is compulsory.");
        Fill("Bob");
        DialogButton("Save");
        ExpectWarning("Email Address is compulsory.");
        Fill(null, "bob@example");
        DialogButton("Save");
        ExpectWarning("Invalid Email format.");
        Fill(null, "bob@example.com");
        DialogButton("Save");
        ExpectWarning("Salutation is compulsory.");
        DialogButton("Cancel");
        ExpectNoDialog();
        // Cancel after the failed saves leaves only the seeded Alice.
        Assert.Single(await Contacts.ContactList());
    }

    [Fact]
    public async Task TheContactDialogClosesWithAWarningWhenAListItNeedsIsEmpty()
    {
        // Nothing is seeded yet, so the occasion list is empty and Add closes the dialog at once
        // with a snackbar.
        var page = Render<ContactPage>();
        Toolbar(page, 0);
        ExpectNoDialog();
        Assert.Contains("No occasions found. Please add an occasion first.", Snackbars);

        Contact alice = await SeedContact("Alice");
        // Deleting the sender leaves occasions present but senders empty, so the sender check is
        // the one reached next.
        await Senders.SenderDeleteBySenderID(alice.SenderID);
        Toolbar(page, 0);
        ExpectNoDialog();
        Assert.Contains("No senders found. Please add a sender first.", Snackbars);
    }
}
