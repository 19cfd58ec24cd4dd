/*
 * Renders the layout, Help and Reset pages and checks them through their markup. The drawer links
 * must match the page routes found by reflection, and the app-bar button must flip the drawer.
 * Every Help screenshot must exist on disk. Each Reset button clears only its own data once its
 * dialog is confirmed.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Photino.Components.Layout;
using Photino.Components.Pages;
using Photino.Data;

namespace Photino.Tests;

/// <summary>The Navigate job.</summary>
public class NavigateTests() : GreetingsTestContext(withProviders: false)
{
    [Fact]
    public void TheMenuLinksEveryPageAndItsButtonTogglesTheDrawer()
    {
        // A fixed body fragment lets the layout render on its own, without a routed page inside
        // it.
        var layout = Render<MainLayout>(parameters => parameters.Add(p => p.Body, (RenderFragment)(body => body.AddContent(0, "Body"))));

        // Takes every route template in the layout's assembly and strips the leading slash. The
        // root route "/" becomes "" and is dropped, so it is not expected as a drawer link.
        var routes = typeof(MainLayout).Assembly.GetTypes()
            .SelectMany(type => type.GetCustomAttributes<RouteAttribute>()).Select(route => route.Template.TrimStart('/'))
            .Where(route => route != "").ToHashSet();
        // Hrefs are trimmed the same way, so "/Help" and "Help" compare equal.
        var links = layout.FindAll(".mud-drawer a[href]").Select(link => link.GetAttribute("href")!.TrimStart('/')).ToHashSet();
        // Both sides are sets, so duplicates collapse, but any missing or extra link fails.
        Assert.Equal(routes.Order(), links.Order());
        Assert.Contains("Settings", layout.Find(".mud-drawer").TextContent);

        // Queries the drawer afresh on each call, so it reads the state after the latest click.
        bool Open() => layout.Find(".mud-drawer").ClassList.Contains("mud-drawer--open");
        // Records the starting state instead of assuming closed, so the test holds either way.
        bool wasOpen = Open();
        layout.Find(".mud-appbar button").Click();
        Assert.NotEqual(wasOpen, Open());
        layout.Find(".mud-appbar button").Click();
        Assert.Equal(wasOpen, Open());
    }
}

/// <summary>The Help and Reset jobs.</summary>
public class ShellPageTests : GreetingsTestContext
{
    [Fact]
    public void HelpShowsItsSectionsAndEveryScreenshotShips()
    {
        var page = Render<HelpPage>();

        foreach (string section in new[] { "Summary", "Contacts", "Settings", "Image Library" })
            Assert.Contains(section, page.FindAll(".mud-expand-panel-header").Select(header => header.TextContent.Trim()));
        var screenshots = page.FindAll("img").Select(image => image.GetAttribute("src")!).ToList();
        Assert.NotEmpty(screenshots);
        Assert.All(screenshots, source => Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "wwwroot", source)), source));
    }

    [Fact]
    public async Task ResetEmptiesTheTablesAndTheImageLibraryButNotTheHelpScreenshots()
    {
        await SeedContact();
        await Images.ImageInsert(new Photino.Data.Image { ImageFileName = "snow.png", ImageDescription = "Snow", IsSelected = true });
        string image = Path.Combine(Paths.MediaFolder, "snow.png");
        File.WriteAllBytes(image, TestImages.Png(2, 2, 0, 0, 0));
        // Takes a Help screenshot that exists beforehand; First throws if that folder is empty.
        string help = Directory.GetFiles(Path.Combine(Paths.MediaFolder, "Help")).First();
        var page = Render<ResetPage>();

        page.FindAll("button").First(button => button.TextContent.Contains("Reset Database")).Click();
        DialogButton("Delete");
        // The reset finishes asynchronously, so the check is retried; .Result blocks inside each
        // retry.
        page.WaitForAssertion(() => Assert.Empty(Contacts.ContactList().Result));
        Assert.Empty(await Occasions.OccasionList());
        Assert.Empty(await Messages.MessageList());
        Assert.Empty(await Signatures.SignatureList());
        Assert.Empty(await Senders.SenderList());
        // The image row seeded above must survive the database reset.
        Assert.Single(await Images.ImageList());

        page.FindAll("button").First(button => button.TextContent.Contains("Delete Image Library")).Click();
        DialogButton("Delete");
        page.WaitForAssertion(() => Assert.Empty(Images.ImageList().Result));
        Assert.False(File.Exists(image));
        // The second reset removes the library's files but must leave the Help folder alone.
        Assert.True(File.Exists(help));
        Assert.Contains("Image Library and image files deleted successfully", Snackbars);
    }
}
