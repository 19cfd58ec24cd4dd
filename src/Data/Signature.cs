/*
 * One row of the Signature table: its key and text.
 */
namespace Photino.Data
{
	public class Signature
	{
		public int SignatureID { get; set; }
		public string FromSignature { get; set; } = string.Empty;
	}
}
