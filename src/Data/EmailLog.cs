/*
 * Holds one email log row: the from and to addresses and the Sent and Status text, with each
 * string defaulting to empty.
 */
namespace Photino.Data
{
	public class EmailLog
	{
		public int EmailLogID { get; set; }
		public string FromEmailAddress { get; set; } = string.Empty;
		public string ToEmailAddress { get; set; } = string.Empty;
		public string Sent { get; set; } = string.Empty;
		public string Status { get; set; } = string.Empty;
	}
}
