/*
 * Exercises the data services directly, without rendering any page, each test against the fresh
 * database the base context creates. SeedContact supplies one occasion, message, signature and
 * sender, plus a contact that uses them all. The tests check the joined contact list, the list of
 * contacts to send to, the usage and name counts that guard deletes and duplicates, image
 * selection, and sender lookup by address.
 */
using Photino.Data;

namespace Photino.Tests;

/// <summary>The rules of the data layer that the jobs rest on.</summary>
public class DataLayerTests : GreetingsTestContext
{
    [Fact]
    public async Task ContactListJoinsItsLookupsAndDropsAContactWhoseLookupIsGone()
    {
        // ContactList fills the lookup fields, so the seeded lookup values appear on the returned
        // contact.
        Contact alice = await SeedContact();

        Assert.Equal(("Happy Christmas", "Wishes", "Rob", "sender@localhost"),
            (alice.OccasionName, alice.MessageDescription, alice.FromSignature, alice.SmtpEmailAddress));

        // With its message gone, the contact drops out of the list altogether rather than
        // appearing with empty message fields.
        await Messages.MessageDeleteByMessageID(alice.MessageID);
        Assert.Empty(await Contacts.ContactList());
    }

    [Fact]
    public async Task OnlyContactsMarkedToSendAreListedForSending()
    {
        Contact alice = await SeedContact();
        Assert.Empty(await Contacts.ContactListIsSelected());

        Assert.True(await Contacts.ContactIsSelectedUpdate(alice.ContactID, true));
        Contact toSend = Assert.Single(await Contacts.ContactListIsSelected());
        // The sending list also carries the message text and the sender's SMTP host, port and
        // password.
        Assert.Equal(("Alice", "Best wishes", "localhost", 2525, "secret"),
            (toSend.ContactName, toSend.MessageText, toSend.SmtpHost, toSend.SmtpPort, toSend.SmtpPassword));

        Assert.True(await Contacts.ContactIsSelectedUpdate(alice.ContactID, false));
        Assert.Empty(await Contacts.ContactListIsSelected());
        // An unknown ID updates no row and returns false rather than throwing.
        Assert.False(await Contacts.ContactIsSelectedUpdate(9999, true));
    }

    [Fact]
    public async Task CountsGuardDeletesAndDuplicates()
    {
        Contact alice = await SeedContact();

        Assert.Equal(1, await Contacts.CountContactsByOccasionID(alice.OccasionID));
        Assert.Equal(1, await Contacts.CountContactsByMessageID(alice.MessageID));
        Assert.Equal(1, await Contacts.CountContactsBySignatureID(alice.SignatureID));
        Assert.Equal(1, await Contacts.CountContactsBySenderID(alice.SenderID));
        // The counts match on the exact ID, so a neighbouring ID counts nothing.
        Assert.Equal(0, await Contacts.CountContactsByOccasionID(alice.OccasionID + 1));

        Assert.Equal(1, await Occasions.CountOccasionsByOccasionName("Happy Christmas"));
        // Name counts match exactly: a change of case plus a trailing space counts as a different
        // name.
        Assert.Equal(0, await Occasions.CountOccasionsByOccasionName("happy christmas "));
        Assert.Equal(1, await Messages.CountMessagesByMessageDescription("Wishes"));
        Assert.Equal(1, await Signatures.CountSignaturesByFromSignature("Rob"));
        Assert.Equal(1, await Senders.CountSendersBySmtpEmailAddress("sender@localhost"));
    }

    [Fact]
    public async Task ImageGetSelectedIsNullUntilOneIsSelected()
    {
        await Images.ImageInsert(new Image { ImageFileName = "a.png", ImageDescription = "A" });
        // Inserting an image does not select it.
        Assert.Null(await Images.ImageGetSelected());

        int id = Assert.Single(await Images.ImageList()).ImageID;
        Assert.True(await Images.ImageSelect(id));
        Assert.Equal("a.png", (await Images.ImageGetSelected())!.ImageFileName);
    }

    [Fact]
    public async Task SenderLookupByAddressFailsForAnUnknownAddress()
    {
        await SeedContact();
        Assert.Equal("Rob", (await Senders.SenderGetOneByFromEmailAddress("sender@localhost")).SmtpFriendlyName);
        // An unknown address throws InvalidOperationException rather than returning null.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Senders.SenderGetOneByFromEmailAddress("nobody@localhost"));
    }
}
