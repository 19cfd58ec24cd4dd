using Dapper;
using System;
using System.Data.SQLite;
using System.IO;

namespace Photino.Data
{
	/// <summary>
	/// Where the app keeps its database, its generated cards and its image library, all beside the
	/// program in its output folder.
	/// </summary>
	public class GreetingsPaths
	{
		private const string CreateTablesScript = @"
CREATE TABLE Occasion (OccasionID INTEGER PRIMARY KEY AUTOINCREMENT, OccasionName TEXT NOT NULL);
CREATE TABLE Message (MessageID INTEGER PRIMARY KEY AUTOINCREMENT, MessageDescription TEXT NOT NULL, MessageText TEXT NOT NULL);
CREATE TABLE Signature (SignatureID INTEGER PRIMARY KEY AUTOINCREMENT, FromSignature TEXT NOT NULL);
CREATE TABLE Sender (SenderID INTEGER PRIMARY KEY AUTOINCREMENT, SmtpFriendlyName TEXT NOT NULL, SmtpEmailAddress TEXT NOT NULL,
	SmtpPassword TEXT NOT NULL, SmtpHost TEXT NOT NULL, SmtpPort INTEGER NOT NULL);
CREATE TABLE Contact (ContactID INTEGER PRIMARY KEY AUTOINCREMENT, ContactName TEXT NOT NULL, ContactEmailAddress TEXT NOT NULL,
	Salutation TEXT NOT NULL, OccasionID INTEGER NOT NULL, MessageID INTEGER NOT NULL, SignatureID INTEGER NOT NULL,
	SenderID INTEGER NOT NULL, ExtraMessage TEXT, IsSelected INTEGER NOT NULL DEFAULT 0);
CREATE TABLE EmailLog (EmailLogID INTEGER PRIMARY KEY AUTOINCREMENT, FromEmailAddress TEXT, ToEmailAddress TEXT, Sent TEXT, Status TEXT);
CREATE TABLE Image (ImageID INTEGER PRIMARY KEY AUTOINCREMENT, ImageFileName TEXT NOT NULL, ImageDescription TEXT, IsSelected INTEGER NOT NULL DEFAULT 0);";

		public string DatabasePath { get; } = Path.Combine(AppContext.BaseDirectory, "Greetings.db");

		public string PdfFolder { get; } = Path.Combine(AppContext.BaseDirectory, "Cards");

		/// <summary>
		/// Inside the web root, so that the window can show the library's images.
		/// </summary>
		public string MediaFolder { get; } = Path.Combine(new EnvironmentService().WebRootPath, "Media");

		/// <summary>
		/// Creates the folders, and the database with every table when its file is missing.
		/// </summary>
		public void Initialise()
		{
			Directory.CreateDirectory(PdfFolder);
			Directory.CreateDirectory(MediaFolder);

			if (File.Exists(DatabasePath))
			{
				return;
			}

			using var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder() { DataSource = DatabasePath }.ConnectionString);
			connection.Open();
			connection.Execute(CreateTablesScript);
		}
	}
}
