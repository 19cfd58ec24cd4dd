/*
 * Holds one row of the Sender table: the SMTP account, display name, host and port that mail is
 * sent from.
 */
namespace Photino.Data
{
	public class Sender
	{
		public int SenderID { get; set; }
		public string SmtpFriendlyName { get; set; } = string.Empty;
		public string SmtpEmailAddress { get; set; } = string.Empty;
		public string SmtpPassword { get; set; } = string.Empty;
		public string SmtpHost { get; set; } = string.Empty;
		public int SmtpPort { get; set; }
	}
}
