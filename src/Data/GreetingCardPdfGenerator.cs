using QuestPDF.Fluent;
using QuestPDF.Helpers;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Photino.Data
{
	/// <summary>
	/// Writes a recipient's one-page greeting card as a PDF, in the Caladea fonts that Program
	/// registers.
	/// </summary>
	public class GreetingCardPdfGenerator
	{
		private readonly GreetingsPaths _paths;

		public GreetingCardPdfGenerator(GreetingsPaths paths)
		{
			_paths = paths;
		}

		/// <summary>
		/// Returns the full path of the new card, whose file name is unique and safe in a URL.
		/// </summary>
		public Task<string> GenerateAsync(GreetingCardData cardData, string outputDirectory)
		{
			return Task.Run(() =>
			{
				string mainImagePath = Path.Combine(_paths.MediaFolder, Path.GetFileName(cardData.MainImageFileName));
				string smallImagePath = Path.Combine(_paths.MediaFolder, Path.GetFileName(cardData.SmallImageFileName));
				string pdfPath = Path.Combine(outputDirectory, $"card-{Guid.NewGuid():N}.pdf");

				Document.Create(document => document.Page(page =>
				{
					page.Size(PageSizes.A5);
					page.Margin(30);
					page.DefaultTextStyle(style => style.FontFamily("Caladea").FontSize(13));
					page.Content().Column(column =>
					{
						column.Spacing(10);
						column.Item().AlignCenter().Text(cardData.GreetingHeading).FontSize(26).Bold();
						column.Item().Height(250).AlignCenter().Image(mainImagePath).FitArea();
						column.Item().Text($"Dear {cardData.RecipientName},").Bold();
						column.Item().Text(cardData.GreetingMessage);
						column.Item().Text(cardData.SenderName).Italic();
						column.Item().Text(cardData.SenderEmailAddress).FontSize(10);
						if (!string.IsNullOrWhiteSpace(cardData.ImageCredit))
						{
							column.Item().Text($"Image: {cardData.ImageCredit}").FontSize(9).Italic();
						}
						column.Item().AlignCenter().Height(40).Image(smallImagePath).FitArea();
					});
				})).GeneratePdf(pdfPath);

				return pdfPath;
			});
		}
	}
}
