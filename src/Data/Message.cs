/*
 * Holds one row of the Message table: a short description and the full text.
 */
namespace Photino.Data
{
	public class Message
	{
		public int MessageID { get; set; }
		public string MessageDescription { get; set; } = string.Empty;
		public string MessageText { get; set; } = string.Empty;
	}
}
