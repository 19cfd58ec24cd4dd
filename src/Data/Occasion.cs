/*
 * Holds one row of the Occasion table: its ID and its name.
 */
namespace Photino.Data
{
	public class Occasion
	{
		public int OccasionID { get; set; }
		public string OccasionName { get; set; } = string.Empty;
	}
}
