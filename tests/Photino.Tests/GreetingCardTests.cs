/*
 * Builds greeting card PDFs with GreetingCardPdfGenerator from a fixed card whose image file name
 * varies, first writing an image into the media folder where one is needed. The tests check the
 * output name and folder, the page count read back with PdfSharp, and the errors raised for a
 * missing image and an unsupported character.
 */
using Photino.Data;
using PdfSharp.Pdf.IO;

namespace Photino.Tests;

public class GreetingCardTests : GreetingsTestContext
{
    /// <summary>
    /// One file name serves both images, and the message includes a line break.
    /// </summary>
    private GreetingCardData Card(string image) => new()
    {
        RecipientName = "Alice", GreetingHeading = "Happy Christmas", GreetingMessage = "Best wishes\nfrom us both",
        MainImageFileName = image, SmallImageFileName = image, SenderName = "Rob", SenderEmailAddress = "sender@localhost", ImageCredit = "Snow"
    };

    [Fact]
    public async Task ACardIsAOnePagePdfUnderANewUrlSafeName()
    {
        File.WriteAllBytes(Path.Combine(Paths.MediaFolder, "snow.png"), TestImages.Png(60, 40, 200, 220, 255));

        string first = await new GreetingCardPdfGenerator(Paths).GenerateAsync(Card("snow.png"), Paths.PdfFolder);
        string second = await new GreetingCardPdfGenerator(Paths).GenerateAsync(Card("snow.png"), Paths.PdfFolder);

        // Two runs with the same card give different paths, so the file name does not come from
        // the card's content alone.
        Assert.NotEqual(first, second);
        Assert.Equal(Paths.PdfFolder, Path.GetDirectoryName(first));
        // Letters, digits and hyphens only, so the name can appear in a URL without escaping.
        Assert.Matches("^[A-Za-z0-9-]+\\.pdf$", Path.GetFileName(first));
        using var pdf = PdfReader.Open(first, PdfDocumentOpenMode.Import);
        Assert.Equal(1, pdf.PageCount);
    }

    [Fact]
    public async Task ACardWhoseImageIsMissingFailsNamingIt()
    {
        var error = await Assert.ThrowsAnyAsync<Exception>(() => new GreetingCardPdfGenerator(Paths).GenerateAsync(Card("gone.png"), Paths.PdfFolder));
        Assert.Contains("gone.png", error.Message);
    }

    [Fact]
    public async Task ACharacterTheFontLacksFails()
    {
        File.WriteAllBytes(Path.Combine(Paths.MediaFolder, "snow.png"), TestImages.Png(60, 40, 200, 220, 255));
        GreetingCardData card = Card("snow.png");
        // The error is expected to name this character's code point, since the embedded Caladea
        // faces do not supply it.
        card.GreetingMessage = "Merry \u4E16";

        var error = await Assert.ThrowsAnyAsync<Exception>(() => new GreetingCardPdfGenerator(Paths).GenerateAsync(card, Paths.PdfFolder));
        Assert.Contains("U+4E16", error.Message);
    }
}
