/*
 * Uploads one local file to the FTP server described by FtpSettings, which arrive through
 * IOptions. It checks that the path is present and the file exists. It then builds the remote path
 * from RemoteDirectory and the file name, connects over explicit TLS, uploads with overwrite and
 * disconnects, and the client is disposed when the method ends.
 */
using FluentFTP;
using Microsoft.Extensions.Options;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class FtpUploader
	{
		private readonly FtpSettings _ftpSettings;

		public FtpUploader(IOptions<FtpSettings> ftpOptions)
		{
			_ftpSettings = ftpOptions.Value;
		}

		public async Task UploadFileAsync(string localFilePath)
		{
			if (string.IsNullOrWhiteSpace(localFilePath))
				throw new System.ArgumentException("A local file path must be supplied.", nameof(localFilePath));

			if (!System.IO.File.Exists(localFilePath))
				throw new System.IO.FileNotFoundException("The file to upload could not be found.", localFilePath);

			string fileName = System.IO.Path.GetFileName(localFilePath);
			// For example, RemoteDirectory "cards/" and file name "a.png" give "cards/a.png",
			// while an empty RemoteDirectory gives "/a.png". Any backslashes are turned into
			// forward slashes.
			string remoteFilePath = (_ftpSettings.RemoteDirectory.TrimEnd('/') + "/" + fileName).Replace("\\", "/");

			// The await using declaration disposes the client asynchronously at method exit, also
			// when Connect or UploadFile throws.
			await using var client = new AsyncFtpClient(_ftpSettings.Server, _ftpSettings.Username, _ftpSettings.Password);

			client.Config.EncryptionMode = FtpEncryptionMode.Explicit;
			// The server certificate is accepted only when validation reports no SSL policy
			// errors.
			client.ValidateCertificate += (control, e) => e.Accept = e.PolicyErrors == System.Net.Security.SslPolicyErrors.None;

			await client.Connect();
			// FtpRemoteExists.Overwrite replaces an existing remote file, and the final true lets
			// FluentFTP create missing remote directories.
			await client.UploadFile(localFilePath, remoteFilePath, FtpRemoteExists.Overwrite, true);
			await client.Disconnect();
		}
	}
}
