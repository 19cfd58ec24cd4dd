/*
 * Sends greetings end to end through the Contacts page's Email button, against SMTP and FTPS
 * servers run outside the tests whose files land under the Stubs folder. It then reads the
 * received mail files, the uploaded cards and the email log. Setup seeds a selected image, two
 * occasions, one message, one signature and a sender. AddContact adds contacts tied to a chosen
 * occasion and sender, and Send answers the dialogs and collects the mail files that appeared
 * since the test object was constructed. The three facts cover a good send, a sender whose
 * password is refused, and a card host that offers no TLS.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MimeKit;
using Photino.Components.Pages;
using Photino.Data;

namespace Photino.Tests;

/// <summary>
/// The Send greetings job through the Contacts page, against the SMTP and FTPS stand-ins that
/// stubs/servers/start.sh runs (sender@localhost / secret on port 2525).
/// </summary>
public class SendGreetingsTests : GreetingsTestContext
{
    /// <summary>
    /// The servers' output folder, which GREETINGS_STUBS can override.
    /// </summary>
    private static readonly string Stubs = Environment.GetEnvironmentVariable("GREETINGS_STUBS") ?? "/tmp/greetings-stubs";
    /// <summary>
    /// Captured at construction, before any send, so Send returns only the mail this test produced.
    /// </summary>
    private readonly string[] mailBefore = Directory.Exists(Path.Combine(Stubs, "mail")) ? Directory.GetFiles(Path.Combine(Stubs, "mail")) : [];

    private async Task<int> AddContact(string name, string occasion, Sender sender, bool send)
    {
        int occasionId = (await Occasions.OccasionList()).Single(o => o.OccasionName == occasion).OccasionID;
        // Senders are told apart by password because two senders in a test can share an address;
        // Single throws if two share a password.
        int senderId = (await Senders.SenderList()).Single(s => s.SmtpPassword == sender.SmtpPassword).SenderID;
        await Contacts.ContactInsert(new Contact
        {
            ContactName = name, ContactEmailAddress = name.ToLowerInvariant() + "@example.com", Salutation = "Dear " + name,
            OccasionID = occasionId, MessageID = (await Messages.MessageList()).First().MessageID,
            SignatureID = (await Signatures.SignatureList()).First().SignatureID, SenderID = senderId,
            ExtraMessage = "Extra for " + name, IsSelected = send
        });
        return senderId;
    }

    private async Task<Sender> Setup(string password = "secret")
    {
        // The image is stored already selected, so a send has one to embed.
        File.WriteAllBytes(Path.Combine(Paths.MediaFolder, "snow.png"), TestImages.Png(40, 30, 240, 240, 255));
        await Images.ImageInsert(new Photino.Data.Image { ImageFileName = "snow.png", ImageDescription = "Snow", IsSelected = true });
        await Occasions.OccasionInsert(new Occasion { OccasionName = "Happy Christmas" });
        await Occasions.OccasionInsert(new Occasion { OccasionName = "Happy Birthday" });
        await Messages.MessageInsert(new Message { MessageDescription = "Wishes", MessageText = "Best wishes" });
        await Signatures.SignatureInsert(new Signature { FromSignature = "Rob and Sue" });
        var sender = new Sender { SmtpFriendlyName = "Rob", SmtpEmailAddress = "sender@localhost", SmtpPassword = password, SmtpHost = "localhost", SmtpPort = 2525 };
        await Senders.SenderInsert(sender);
        return sender;
    }

    /// <summary>Presses Email and answers the dialogs; returns the messages the SMTP stand-in took.</summary>
    private List<MimeMessage> Send(bool christmas)
    {
        var page = Render<ContactPage>();
        // Index 3 is the Email button, which only the Contacts toolbar has.
        Toolbar(page, 3);
        DialogButton("Yes");
        // Two confirmations come in turn, and both are answered Yes.
        DialogButton("Yes");
        if (christmas)
        {
            // With a Christmas contact selected, a further dialog takes extra text; the first fact
            // checks that it appears only in Alice's Christmas greeting.
            Dialogs.WaitForAssertion(() => Dialogs.Find(".mud-dialog textarea").Input("A gift to charity."));
            DialogButton("OK");
        }
        // Sending shows an overlay, and waiting up to a minute for it to go lets every send and
        // upload finish.
        page.WaitForAssertion(() => Assert.DoesNotContain("mud-overlay", page.Markup), TimeSpan.FromSeconds(60));
        // Sorting the new file names keeps the list in a stable order.
        return Directory.GetFiles(Path.Combine(Stubs, "mail")).Except(mailBefore).Order().Select(file => MimeMessage.Load(file)).ToList();
    }

    [Fact]
    public async Task EachSelectedContactGetsTheirGreetingWithImageAndCardAndTheSenderAReport()
    {
        Sender sender = await Setup();
        await AddContact("Alice", "Happy Christmas", sender, send: true);
        await AddContact("Bob", "Happy Birthday", sender, send: true);
        // Carol is not selected, so two greetings and one report are expected.
        await AddContact("Carol", "Happy Birthday", sender, send: false);

        List<MimeMessage> mail = Send(christmas: true);

        Assert.Contains("Email sent to 2 recipients.", Snackbars);
        Assert.Equal(["alice@example.com", "bob@example.com", "sender@localhost"], mail.Select(m => m.To.Mailboxes.Single().Address).Order());
        foreach (MimeMessage greeting in mail.Where(m => m.Subject != "Auto Greetings - Successes and failures"))
        {
            string name = greeting.To.Mailboxes.Single().Name;
            string html = greeting.HtmlBody;
            Assert.Contains($"Dear {name}", html);
            Assert.Contains("Best wishes", html);
            Assert.Contains($"Extra for {name}", html);
            // Only Alice has the Christmas occasion, so only her greeting carries the charity
            // text.
            Assert.Equal(name == "Alice", html.Contains("A gift to charity."));

            MimePart image = greeting.BodyParts.OfType<MimePart>().Single(part => part.ContentType.MediaType == "image");
            // The image goes in as a MIME part that the HTML references by its Content-ID.
            Assert.Contains($"cid:{image.ContentId}", html);

            // The card link is read from the HTML; that file must be on the FTP side and no longer
            // in the local PDF folder.
            string card = System.Text.RegularExpressions.Regex.Match(html, @"http://localhost/cards/([\w-]+\.pdf)").Groups[1].Value;
            Assert.True(File.Exists(Path.Combine(Stubs, "ftp", "cards", card)), card);
            Assert.False(File.Exists(Path.Combine(Paths.PdfFolder, card)));
        }

        MimeMessage report = mail.Single(m => m.Subject == "Auto Greetings - Successes and failures");
        Assert.Contains("alice@example.com at", report.HtmlBody);
        Assert.Contains("bob@example.com at", report.HtmlBody);
        // The report lists each success with a time and has no failure section.
        Assert.DoesNotContain("could not be sent", report.HtmlBody);
        var log = await new EmailLogService(Paths).EmailLogListByFromEmailAddress("sender@localhost");
        Assert.Equal(["Success", "Success"], log.Select(entry => entry.Status));
    }

    [Fact]
    public async Task ARefusedPasswordIsLoggedAsFailedAndReportedAsAFailure()
    {
        Sender sender = await Setup();
        // A second sender with the same address but a password the server refuses; Dave's greeting
        // goes through it.
        var oldPassword = new Sender { SmtpFriendlyName = "Rob (old)", SmtpEmailAddress = "sender@localhost", SmtpPassword = "wrong", SmtpHost = "localhost", SmtpPort = 2525 };
        await Senders.SenderInsert(oldPassword);
        await AddContact("Bob", "Happy Birthday", sender, send: true);
        await AddContact("Dave", "Happy Birthday", oldPassword, send: true);

        List<MimeMessage> mail = Send(christmas: false);

        // Dave gets no mail, yet the report still reaches sender@localhost.
        Assert.Equal(["bob@example.com", "sender@localhost"], mail.Select(m => m.To.Mailboxes.Single().Address).Order());
        var log = await new EmailLogService(Paths).EmailLogListByFromEmailAddress("sender@localhost");
        Assert.Equal(["bob@example.com Success", "dave@example.com Failed"], log.Select(entry => $"{entry.ToEmailAddress} {entry.Status}"));
        string report = mail.Single(m => m.Subject == "Auto Greetings - Successes and failures").HtmlBody;
        // The failure section lists Dave's address after its heading.
        Assert.Contains("Greetings could not be sent to:<br /><br />dave@example.com", report);
    }

    [Fact]
    public async Task ACardHostWithoutTlsIsGivenNoPasswordAndEachContactIsLoggedAsFailed()
    {
        // A plain FTP host on another loopback address: it refuses AUTH TLS and notes each command.
        using var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Parse("127.0.0.2"), 21);
        // Listening starts before the settings point at this host, so the first connection is not
        // refused.
        listener.Start();
        var commands = new System.Collections.Concurrent.ConcurrentQueue<string>();
        // Serves one connection at a time in a loop. Disposing the listener at the end of the test
        // makes the pending accept fail, which ends the loop.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                using var connection = await listener.AcceptTcpClientAsync();
                using var reader = new StreamReader(connection.GetStream());
                using var writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                await writer.WriteLineAsync("220 Plain FTP");
                for (string? line; (line = await reader.ReadLineAsync()) != null;)
                {
                    // Only the command word is kept, so the queue records that PASS was sent but
                    // never a password.
                    commands.Enqueue(line.Split(' ')[0]);
                    // USER and PASS are accepted, and every other command, AUTH TLS included, gets
                    // 502.
                    await writer.WriteLineAsync(line.StartsWith("USER") ? "331 Password" : line.StartsWith("PASS") ? "230 In" : "502 No");
                }
            }
        });
        // The bound options are changed in place before Send renders the page, pointing card
        // uploads at this host.
        Services.GetRequiredService<IOptions<FtpSettings>>().Value.Server = "127.0.0.2";
        Sender sender = await Setup();
        await AddContact("Bob", "Happy Birthday", sender, send: true);
        await AddContact("Dave", "Happy Birthday", sender, send: true);
        // The PDF folder's contents before the send; the same list afterwards shows that failed
        // cards leave no PDF behind.
        string[] cardsBefore = Directory.GetFiles(Paths.PdfFolder);

        List<MimeMessage> mail = Send(christmas: false);

        Assert.Contains("AUTH", commands);
        // AUTH was tried and refused, and no PASS followed, so no password went over the plain
        // connection.
        Assert.DoesNotContain("PASS", commands);
        // When no card can be uploaded, no mail is sent at all, not even the report.
        Assert.Empty(mail);
        Assert.Contains("No emails have been sent.", Snackbars);
        var log = await new EmailLogService(Paths).EmailLogListByFromEmailAddress("sender@localhost");
        Assert.Equal(["bob@example.com Failed", "dave@example.com Failed"], log.Select(entry => $"{entry.ToEmailAddress} {entry.Status}"));
        Assert.Equal(cardsBefore, Directory.GetFiles(Paths.PdfFolder));
    }
}
