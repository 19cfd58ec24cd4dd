/*
 * Starts the desktop app. It loads required JSON settings and configures QuestPDF to draw text
 * only with four embedded Caladea fonts. It registers MudBlazor, the data services and the FTP
 * settings in the container, then builds the Photino host, checks the FTP options, sizes the
 * window and runs it. Options validation has to run between Build and Run, and the crash handler
 * is attached only after Build.
 */
using System;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

using Photino.Components;
using Photino.Data;

using Photino.Blazor;
using QuestPDF.Drawing;
using QuestPDF.Infrastructure;
using MudBlazor;
using MudBlazor.Services;

namespace Photino;

class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		var appBuilder = PhotinoBlazorAppBuilder.CreateDefault(args);

		// Both files are required, so a missing one throws at Build. Keys in the private file
		// override the same keys from appsettings.json.
		IConfiguration configuration = new ConfigurationBuilder()
			.SetBasePath(AppContext.BaseDirectory)
			.AddJsonFile("appsettings.json", optional: false, reloadOnChange: false)
			.AddJsonFile("appsettings.Private.json", optional: false, reloadOnChange: false)
			.Build();

		appBuilder.Services.AddSingleton(configuration);

		QuestPDF.Settings.License = LicenseType.Community;
		// With system fonts turned off, text can use only the fonts registered below.
		// ThrowOnMissingTextGlyphs makes any character none of them covers raise an exception
		// during PDF generation.
		QuestPDF.Settings.UseSystemFonts = false;
		QuestPDF.Settings.ThrowOnMissingTextGlyphs = true;

		FontManager.RegisterFontFromEmbeddedResource("Photino.Resources.Fonts.Caladea-Regular.ttf");
		FontManager.RegisterFontFromEmbeddedResource("Photino.Resources.Fonts.Caladea-Bold.ttf");
		FontManager.RegisterFontFromEmbeddedResource("Photino.Resources.Fonts.Caladea-Italic.ttf");
		FontManager.RegisterFontFromEmbeddedResource("Photino.Resources.Fonts.Caladea-BoldItalic.ttf");

		appBuilder.Services
			.AddLogging();

		// Mounts App into the host page element matched by the selector app.
		appBuilder.RootComponents.Add<App>("app");

		appBuilder.Services.AddMudServices();

		// The factory runs on first resolve, so Initialise has finished before any consumer
		// receives the shared instance.
		appBuilder.Services.AddSingleton<GreetingsPaths>(sp =>
		{
			var paths = new GreetingsPaths();
			paths.Initialise();
			return paths;
		});

		appBuilder.Services.AddScoped<GreetingCardPdfGenerator>();
		appBuilder.Services.AddScoped<IContactService, ContactService>();
		appBuilder.Services.AddScoped<IOccasionService, OccasionService>();
		appBuilder.Services.AddScoped<IMessageService, MessageService>();
		appBuilder.Services.AddScoped<ISignatureService, SignatureService>();
		appBuilder.Services.AddScoped<ISenderService, SenderService>();
		appBuilder.Services.AddScoped<IEmailLogService, EmailLogService>();
		appBuilder.Services.AddScoped<IEnvironmentService, EnvironmentService>();
		appBuilder.Services.AddScoped<IImageService, ImageService>();
		appBuilder.Services.AddScoped<WarningService>();

		// ValidateOnStart registers a check of these five fields, which runs right after Build
		// below, so a blank FTP value stops the app before the window opens.
		appBuilder.Services.AddOptions<FtpSettings>()
			.Bind(configuration.GetSection("FtpSettings"))
			.Validate(settings => !string.IsNullOrWhiteSpace(settings.Server), "The FTP server is required.")
			.Validate(settings => !string.IsNullOrWhiteSpace(settings.Username), "The FTP username is required.")
			.Validate(settings => !string.IsNullOrWhiteSpace(settings.Password), "The FTP password is required.")
			.Validate(settings => !string.IsNullOrWhiteSpace(settings.RemoteDirectory), "The FTP remote directory is required.")
			.Validate(settings => !string.IsNullOrWhiteSpace(settings.PublicUrl), "The FTP public URL is required.")
			.ValidateOnStart();
		
		appBuilder.Services.AddSingleton<FtpUploader>();


		var app = appBuilder.Build();

		// Photino's builder is no generic host, so nothing else runs the startup validator.
		app.Services.GetRequiredService<IStartupValidator>().Validate();

		// Window setup comes after Build because MainWindow belongs to the built app.
		app.MainWindow
			.SetSize(1920, 1080)
			.SetDevToolsEnabled(true)
			.SetLogVerbosity(0)
			.SetIconFile("favicon.ico")
			.SetTitle("Greetings");

		// Shows the full exception text, stack trace included, in a message box. Exceptions thrown
		// earlier in Main, such as a failed FTP check, happen before this handler exists.
		AppDomain.CurrentDomain.UnhandledException += (sender, error) =>
		{
			app.MainWindow.ShowMessage("Fatal Exception", error.ExceptionObject.ToString());
		};

		// Run blocks until the main window closes.
		app.Run();
	}
}
