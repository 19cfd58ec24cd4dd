/*
 * Reads and writes Contact rows in the SQLite database at the path given by GreetingsPaths, using
 * Dapper to bind named parameters and map result columns onto Contact by name. Only the connection
 * string built in the constructor is shared. Each method opens its own connection, runs one
 * statement and disposes the connection when it returns, so calls keep no state between them. The
 * list queries join each contact to its Occasion, Sender, Signature and Message rows to fill
 * display fields. The count methods report how many contacts reference a given lookup row, and the
 * single-row writes report success as exactly one affected row.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class ContactService : IContactService
	{
		private readonly string _connectionString;

		public ContactService(GreetingsPaths paths)
		{
			// The builder turns the database path into a connection string once, and every method
			// reuses it.
			_connectionString = new SQLiteConnectionStringBuilder() { DataSource = paths.DatabasePath }.ConnectionString;
		}

		public async Task<IEnumerable<Contact>> ContactList()
		{
			// These are inner joins, so a contact whose OccasionID, SenderID, SignatureID or
			// MessageID has no matching row is left out of the list. Dapper maps the joined
			// columns to Contact properties of the same name and ignores columns with no matching
			// property.
			string sqlCommand = @"Select contact.*, Sender.SmtpEmailAddress, Signature.FromSignature, Message.MessageDescription, Occasion.OccasionName "
								+ "From Contact "
								+ "JOIN Occasion ON Contact.OccasionID = Occasion.OccasionID "
								+ "JOIN Sender ON Contact.SenderID = Sender.SenderID "
								+ "JOIN Signature on Contact.SignatureID = Signature.SignatureID "
								+ "JOIN Message on Contact.MessageID = Message.MessageID "
								+ "ORDER BY Contact.ContactName";
			// The using declaration disposes the connection at the end of the method, after the
			// awaited query has finished.
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Dapper buffers QueryAsync results by default, so the caller can enumerate them after
			// the connection is disposed.
			return await connection.QueryAsync<Contact>(sqlCommand);
		}

		public async Task<bool> ContactInsert(Contact contact)
		{
			// IsSelected is sent as an Int32 parameter, which matches the "= 1" test in
			// ContactListIsSelected.
			var parameters = new DynamicParameters();
			parameters.Add("@ContactName", contact.ContactName, DbType.String);
			parameters.Add("@ContactEmailAddress", contact.ContactEmailAddress, DbType.String);
			parameters.Add("@Salutation", contact.Salutation, DbType.String);
			parameters.Add("@OccasionID", contact.OccasionID, DbType.Int32);
			parameters.Add("@MessageID", contact.MessageID, DbType.Int32);
			parameters.Add("@SignatureID", contact.SignatureID, DbType.Int32);
			parameters.Add("@SenderID", contact.SenderID, DbType.Int32);
			parameters.Add("@ExtraMessage", contact.ExtraMessage, DbType.String);
			parameters.Add("@IsSelected", contact.IsSelected, DbType.Int32);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// ContactID is not in the column list, so its value comes from the table's own key or
			// default rules and not from contact.
			int rows = await connection.ExecuteAsync("INSERT INTO Contact (ContactName, ContactEmailAddress, Salutation, OccasionID, MessageID, SignatureID, SenderID, ExtraMessage, IsSelected) VALUES(@ContactName, @ContactEmailAddress, @Salutation, @OccasionID, @MessageID, @SignatureID, @SenderID, @ExtraMessage, @IsSelected)", parameters);
			// True only when exactly one row was inserted. A failed statement throws rather than
			// returning false.
			return rows == 1;
		}

		/// <summary>
		/// Overwrites every editable column of the row with the given ContactID, so any property
		/// left at its default replaces the stored value.
		/// </summary>
		public async Task<bool> ContactUpdate(Contact contact)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@ContactID", contact.ContactID, DbType.Int32);
			parameters.Add("@ContactName", contact.ContactName, DbType.String);
			parameters.Add("@ContactEmailAddress", contact.ContactEmailAddress, DbType.String);
			parameters.Add("@Salutation", contact.Salutation, DbType.String);
			parameters.Add("@OccasionID", contact.OccasionID, DbType.Int32);
			parameters.Add("@MessageID", contact.MessageID, DbType.Int32);
			parameters.Add("@SignatureID", contact.SignatureID, DbType.Int32);
			parameters.Add("@SenderID", contact.SenderID, DbType.Int32);
			parameters.Add("@ExtraMessage", contact.ExtraMessage, DbType.String);
			parameters.Add("@IsSelected", contact.IsSelected, DbType.Int32);
			string sqlCommand = "UPDATE Contact "
								+ "SET ContactName = @ContactName, "
								+ "ContactEmailAddress = @ContactEmailAddress, "
								+ "Salutation = @Salutation, "
								+ "OccasionID = @OccasionID, "
								+ "MessageID = @MessageID, "
								+ "SignatureID = @SignatureID, "
								+ "SenderID = @SenderID, "
								+ "ExtraMessage = @ExtraMessage, "
								+ "IsSelected = @IsSelected "
								+ "WHERE Contact.ContactID  = @ContactID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync(sqlCommand, parameters);
			// An unknown ContactID matches no rows, so this returns false and does not throw.
			return rows == 1;
		}

		/// <summary>
		/// Selects from Contact alone with no joins, so the joined display fields such as
		/// OccasionName are not filled on the result.
		/// </summary>
		public async Task<Contact> ContactGetOneByContactID(int ContactID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@ContactID", ContactID, DbType.Int32);
			string sqlCommand = "SELECT * FROM Contact WHERE Contact.ContactID = @ContactID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			var queryResult = await connection.QueryFirstOrDefaultAsync<Contact>(sqlCommand, parameters);
			// A missing row throws InvalidOperationException instead of returning null.
			return queryResult ?? throw new InvalidOperationException("Contact not found");
		}

		public async Task<bool> ContactDeleteByContactID(int ContactID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@ContactID", ContactID, DbType.Int32);
			string sqlCommand = "DELETE FROM Contact "
								+ "WHERE Contact.ContactID= @ContactID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync(sqlCommand, parameters);
			// Returns false when no contact has that ID.
			return rows == 1;
		}

		public async Task<bool> ContactIsSelectedUpdate(int ContactID, bool isSelected)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@ContactID", ContactID, DbType.Int32);
			// The bool is stored as 1 or 0. For example, true becomes 1, which is the value
			// ContactListIsSelected filters on.
			parameters.Add("@IsSelected", isSelected ? 1 : 0, DbType.Int32);
			string sqlCommand = "UPDATE Contact "
								+ "SET IsSelected = @IsSelected "
								+ "WHERE Contact.ContactID  = @ContactID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync(sqlCommand, parameters);
			return rows == 1;
		}

		/// <summary>
		/// Uses the same joins as ContactList, adds the sender's SMTP host, port, friendly name and
		/// password and the message text, and keeps only rows with IsSelected = 1.
		/// </summary>
		public async Task<IEnumerable<Contact>> ContactListIsSelected()
		{
			string sqlCommand = @"Select contact.*, Sender.SmtpEmailAddress, Signature.FromSignature, "
								+ "Sender.SmtpFriendlyName, Sender.SmtpHost, Sender.SmtpPort, Sender.SmtpPassword, "
								+ "Message.MessageDescription, Message.MessageText, Occasion.OccasionName "
								+ "From Contact "
								+ "JOIN Occasion ON Contact.OccasionID = Occasion.OccasionID "
								+ "JOIN Sender ON Contact.SenderID = Sender.SenderID "
								+ "JOIN Signature on Contact.SignatureID = Signature.SignatureID "
								+ "JOIN Message on Contact.MessageID = Message.MessageID "
								+ "WHERE Contact.IsSelected = 1 "
								+ "ORDER BY Contact.ContactName";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			return await connection.QueryAsync<Contact>(sqlCommand);
		}

		/// <summary>
		/// ExecuteScalarAsync&lt;int&gt; converts SQLite's COUNT result to int. It returns 0 when
		/// no contact uses the ID, and the other three count methods work the same way on their own
		/// column.
		/// </summary>
		public async Task<int> CountContactsByOccasionID(int OccasionID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@OccasionID", OccasionID, DbType.Int32);
			string sqlCommand = "SELECT COUNT(*) FROM Contact WHERE OccasionID = @OccasionID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			var contactCount = await connection.ExecuteScalarAsync<int>(sqlCommand, parameters);
			return contactCount;
		}

		public async Task<int> CountContactsByMessageID(int MessageID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@MessageID", MessageID, DbType.Int32);
			string sqlCommand = "SELECT COUNT(*) FROM Contact WHERE MessageID = @MessageID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			var contactCount = await connection.ExecuteScalarAsync<int>(sqlCommand, parameters);
			return contactCount;
		}

		public async Task<int> CountContactsBySignatureID(int SignatureID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SignatureID", SignatureID, DbType.Int32);
			string sqlCommand = "SELECT COUNT(*) FROM Contact WHERE SignatureID = @SignatureID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			var contactCount = await connection.ExecuteScalarAsync<int>(sqlCommand, parameters);
			return contactCount;
		}

		public async Task<int> CountContactsBySenderID(int SenderID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SenderID", SenderID, DbType.Int32);
			string sqlCommand = "SELECT COUNT(*) FROM Contact WHERE SenderID = @SenderID";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			var contactCount = await connection.ExecuteScalarAsync<int>(sqlCommand, parameters);
			return contactCount;
		}

		public async Task<bool> ContactDeleteAll()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			await connection.ExecuteAsync("DELETE FROM Contact;");
			// Returns true whatever number of rows was removed, including zero. A failure surfaces
			// as an exception.
			return true;
		}
	}
}
