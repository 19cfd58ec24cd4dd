/*
 * Checks startup in two ways. Rendering the root App component at "/" must land on the Contacts
 * page inside the layout. Running the built program as a separate process, with a blank FTP server
 * setting, must make it exit with an error before the window title is set.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Photino.Components;

namespace Photino.Tests;

/// <summary>The Start job: the app's first page, and the settings check before the window.</summary>
public class StartTests() : GreetingsTestContext(withProviders: false)
{
    [Fact]
    public void TheAppOpensOnTheContactsPageInsideTheLayout()
    {
        // Navigation happens before rendering, so the router resolves the root route.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/");
        var app = Render<App>();

        // Retries until the Contacts text appears in the rendered markup.
        app.WaitForAssertion(() => Assert.Contains("Contacts are those people", app.Markup));
        Assert.NotEmpty(app.FindAll(".mud-appbar"));
        Assert.Contains("Image Library", app.Find(".mud-drawer").TextContent);
    }

    [Fact]
    public void ABlankFtpSettingStopsTheAppBeforeTheWindowOpens()
    {
        // The program beside a private settings file whose FTP server is blank.
        string folder = Directory.CreateTempSubdirectory("greetings-start").FullName;
        // Copies only the top-level files of the output folder. Subfolders are skipped, which is
        // why wwwroot is created empty below.
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        Directory.CreateDirectory(Path.Combine(folder, "wwwroot"));
        // Blanks the setting by replacing the quoted "localhost" value, which must appear in the
        // output's private settings file.
        File.WriteAllText(Path.Combine(folder, "appsettings.Private.json"),
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.Private.json")).Replace("\"localhost\"", "\"\""));

        var start = new ProcessStartInfo("dotnet", "Photino.dll") { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
        using Process program = Process.Start(start)!;
        // Stdout is drained asynchronously while stderr is read to the end, so neither pipe can
        // fill and stall the child.
        Task<string> output = program.StandardOutput.ReadToEndAsync();
        string error = program.StandardError.ReadToEnd();
        Assert.True(program.WaitForExit(60_000));

        Assert.NotEqual(0, program.ExitCode);
        Assert.Contains("The FTP server is required.", error);
        // "SetTitle(Greetings)" on stdout is taken as the sign that window setup had begun.
        Assert.DoesNotContain("SetTitle(Greetings)", output.Result);
        Directory.Delete(folder, recursive: true);
    }
}
