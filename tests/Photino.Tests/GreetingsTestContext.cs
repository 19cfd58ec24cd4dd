using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Photino.Data;
using QuestPDF.Drawing;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Photino.Tests;

/// <summary>
/// The services as Program joins them, over a fresh database that GreetingsPaths.Initialise made
/// and an emptied media folder, with MudBlazor's popover and dialog providers rendered.
/// </summary>
public abstract class GreetingsTestContext : BunitContext
{
    protected readonly GreetingsPaths Paths = new();
    protected readonly IRenderedComponent<MudDialogProvider> Dialogs;
    protected readonly IRenderedComponent<MudPopoverProvider> Popovers;

    static GreetingsTestContext()
    {
        // A machine with two busy cores renders more slowly than bUnit's one-second default allows.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        foreach (string face in new[] { "Regular", "Bold", "Italic", "BoldItalic" })
            FontManager.RegisterFontFromEmbeddedResource($"Photino.Resources.Fonts.Caladea-{face}.ttf");
    }

    /// <summary>MainLayout renders providers of its own, so its test renders none here.</summary>
    protected GreetingsTestContext(bool withProviders = true)
    {
        File.Delete(Paths.DatabasePath);
        if (Directory.Exists(Paths.MediaFolder))
        {
            foreach (string file in Directory.GetFiles(Paths.MediaFolder))
                File.Delete(file);
        }
        Paths.Initialise();

        IConfiguration configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: false)
            .AddJsonFile("appsettings.Private.json", optional: false)
            .Build();

        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddMudServices();
        Services.AddSingleton(Paths);
        Services.AddScoped<GreetingCardPdfGenerator>();
        Services.AddScoped<IContactService, ContactService>();
        Services.AddScoped<IOccasionService, OccasionService>();
        Services.AddScoped<IMessageService, MessageService>();
        Services.AddScoped<ISignatureService, SignatureService>();
        Services.AddScoped<ISenderService, SenderService>();
        Services.AddScoped<IEmailLogService, EmailLogService>();
        Services.AddScoped<IEnvironmentService, EnvironmentService>();
        Services.AddScoped<IImageService, ImageService>();
        Services.AddScoped<WarningService>();
        Services.AddOptions<FtpSettings>().Bind(configuration.GetSection("FtpSettings"));
        Services.AddSingleton<FtpUploader>();

        Popovers = withProviders ? Render<MudPopoverProvider>() : null!;
        Dialogs = withProviders ? Render<MudDialogProvider>() : null!;
    }

    /// <summary>MudBlazor's services dispose only asynchronously, and xunit disposes synchronously.</summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            DisposeAsync().AsTask().GetAwaiter().GetResult();
        else
            base.Dispose(false);
    }

    protected ContactService Contacts => new(Paths);
    protected OccasionService Occasions => new(Paths);
    protected MessageService Messages => new(Paths);
    protected SignatureService Signatures => new(Paths);
    protected SenderService Senders => new(Paths);
    protected ImageService Images => new(Paths);

    /// <summary>One of each lookup and a contact that uses them all; returns the contact.</summary>
    protected async Task<Contact> SeedContact(string name = "Alice", string occasion = "Happy Christmas")
    {
        await Occasions.OccasionInsert(new Occasion { OccasionName = occasion });
        await Messages.MessageInsert(new Message { MessageDescription = "Wishes", MessageText = "Best wishes" });
        await Signatures.SignatureInsert(new Signature { FromSignature = "Rob" });
        await Senders.SenderInsert(new Sender { SmtpFriendlyName = "Rob", SmtpEmailAddress = "sender@localhost", SmtpPassword = "secret", SmtpHost = "localhost", SmtpPort = 2525 });
        var contact = new Contact
        {
            ContactName = name, ContactEmailAddress = name.ToLowerInvariant() + "@example.com", Salutation = "Dear " + name,
            OccasionID = (await Occasions.OccasionList()).First().OccasionID, MessageID = (await Messages.MessageList()).First().MessageID,
            SignatureID = (await Signatures.SignatureList()).First().SignatureID, SenderID = (await Senders.SenderList()).First().SenderID
        };
        await Contacts.ContactInsert(contact);
        return (await Contacts.ContactList()).Single(c => c.ContactName == name);
    }

    /// <summary>The grid toolbar's icon buttons: Add, Edit, Delete (and Email on Contacts).</summary>
    protected static void Toolbar<T>(IRenderedComponent<T> page, int button) where T : IComponent =>
        page.FindAll(".mud-toolbar button")[button].Click();

    protected static void ClickRow<T>(IRenderedComponent<T> page, string text) where T : IComponent =>
        page.FindAll("tbody tr").First(row => row.TextContent.Contains(text)).Click();

    /// <summary>Clicks the open dialog's button with this text, once it is there.</summary>
    protected void DialogButton(string text) => Dialogs.WaitForAssertion(() =>
        Dialogs.FindAll(".mud-dialog").Last().QuerySelectorAll("button")
            .Last(button => button.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase) && !button.HasAttribute("disabled")).Click());

    /// <summary>
    /// Fills the newest dialog's fields in order; a null leaves a field as it is. A value typed
    /// while the dialog is still settling can be lost, so each is typed until the field shows it.
    /// </summary>
    protected void Fill(params object?[] values)
    {
        Dialogs.WaitForAssertion(() => Assert.NotEmpty(Dialogs.FindAll(".mud-dialog input")));
        AngleSharp.Dom.IElement Field(int index) =>
            Dialogs.FindAll(".mud-dialog").Last().QuerySelectorAll("input:not([type=hidden]):not([readonly]), textarea")[index];

        for (int i = 0; i < values.Length; i++)
        {
            string? text = values[i]?.ToString();
            for (int attempt = 0; text != null && Field(i).GetAttribute("value") != text; attempt++)
            {
                Assert.True(attempt < 50, $"The dialog's field {i} does not take '{text}'.");
                // A field bound with Immediate listens to input instead of change.
                try
                {
                    Field(i).Change(text);
                }
                catch (MissingEventHandlerException)
                {
                    Field(i).Input(text);
                }
                Thread.Sleep(attempt * 20);
            }
        }
    }

    /// <summary>Waits for a warning with this text, and dismisses it.</summary>
    protected void ExpectWarning(string text)
    {
        Dialogs.WaitForAssertion(() => Assert.Contains(text, Dialogs.Markup));
        DialogButton("OK");
        Dialogs.WaitForAssertion(() => Assert.DoesNotContain(text, Dialogs.Markup));
    }

    protected string[] Snackbars => Services.GetRequiredService<ISnackbar>().ShownSnackbars.Select(snackbar => snackbar.Message).ToArray();

    protected void ExpectNoDialog() => Dialogs.WaitForAssertion(() => Assert.Empty(Dialogs.FindAll(".mud-dialog")));
}
