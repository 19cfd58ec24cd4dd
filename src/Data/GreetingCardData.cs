namespace Photino.Data
{
	/// <summary>
	/// What one recipient's PDF card shows; image file names are looked up in the media folder.
	/// </summary>
	public class GreetingCardData
	{
		public string RecipientName { get; set; } = string.Empty;
		public string GreetingHeading { get; set; } = string.Empty;
		public string GreetingMessage { get; set; } = string.Empty;
		public string MainImageFileName { get; set; } = string.Empty;
		public string SmallImageFileName { get; set; } = string.Empty;
		public string SenderName { get; set; } = string.Empty;
		public string SenderEmailAddress { get; set; } = string.Empty;
		public string? ImageCredit { get; set; }
	}
}
