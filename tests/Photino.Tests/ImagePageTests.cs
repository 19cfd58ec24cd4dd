/*
 * Uploads two images through the page's InputFile and answers the description dialog that each
 * upload opens. It then checks the stored rows, the files in the media folder, and that clicking a
 * thumbnail makes that image the only selected one, with a blue-styled frame.
 */
using Microsoft.AspNetCore.Components.Forms;
using Photino.Components.Pages;

namespace Photino.Tests;

/// <summary>The Image library job: upload with a description, and select the image the greetings use.</summary>
public class ImagePageTests : GreetingsTestContext
{
    [Fact]
    public async Task UploadedImagesAreStoredAndTheLastClickedIsTheOnlySelection()
    {
        var page = Render<ImagePage>();
        foreach (var (file, description) in new[] { ("sunset.png", "Sunset"), ("forest.png", "Forest") })
        {
            // The upload waits for the description dialog, so it runs beside the test.
            var input = page.FindComponent<InputFile>();
            // Task.Run keeps UploadFiles from holding the test thread while the dialog waits for
            // Fill and OK; awaiting it afterwards surfaces any upload error.
            Task upload = Task.Run(() => input.UploadFiles(InputFileContent.CreateFromBinary(TestImages.Png(8, 6, 200, 80, 20), file)));
            Fill(description);
            DialogButton("OK");
            await upload;
            // The description becomes the img alt text, which the selectors below rely on.
            page.WaitForAssertion(() => Assert.Contains($"alt=\"{description}\"", page.Markup));
        }

        var images = (await Images.ImageList()).ToList();
        Assert.Equal(["Sunset", "Forest"], images.Select(image => image.ImageDescription));
        Assert.All(images, image => Assert.True(File.Exists(Path.Combine(Paths.MediaFolder, image.ImageFileName))));
        // The stored file names are distinct as well as present on disk.
        Assert.Equal(2, images.Select(image => image.ImageFileName).Distinct().Count());

        page.Find("img[alt=Sunset]").Click();
        // ImageGetSelected is re-read on each retry until the click has been saved.
        page.WaitForAssertion(() => Assert.Equal("Sunset", Images.ImageGetSelected().Result!.ImageDescription));
        page.Find("img[alt=Forest]").Click();
        page.WaitForAssertion(() => Assert.Equal("Forest", Images.ImageGetSelected().Result!.ImageDescription));
        // Selecting Forest cleared Sunset's mark, leaving exactly one selected image.
        Assert.Single(await Images.ImageList(), image => image.IsSelected);
        Assert.Contains("blue", page.Find("img[alt=Forest]").ParentElement!.GetAttribute("style"));
        Assert.DoesNotContain("blue", page.Find("img[alt=Sunset]").ParentElement!.GetAttribute("style"));
    }
}
