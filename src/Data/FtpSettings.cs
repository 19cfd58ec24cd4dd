/*
 * Holds the FTP server, login, remote directory and public URL values that FtpUploader reads
 * through IOptions.
 */
namespace Photino.Data
{
	public class FtpSettings
	{
		public string Server { get; set; } = string.Empty;
		public string Username { get; set; } = string.Empty;
		public string Password { get; set; } = string.Empty;
		public string RemoteDirectory { get; set; } = string.Empty;
		public string PublicUrl { get; set; } = "";
	}
}
