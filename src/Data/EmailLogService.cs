/*
 * Stores and reads email log rows in the same SQLite database as the contacts, through Dapper,
 * opening one connection per call. The public sqlCommand field is shared by the instance: three
 * methods assign their statement to it before running it, so it holds the last of those statements
 * run, while the insert passes its SQL inline. Reads return EmailLog objects mapped by column
 * name, and the delete clears the whole table.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class EmailLogService : IEmailLogService
	{
		private readonly string _connectionString;
		public string sqlCommand = "";

		public EmailLogService(GreetingsPaths paths)
		{
			_connectionString = new SQLiteConnectionStringBuilder() { DataSource = paths.DatabasePath }.ConnectionString;
		}

		public async Task<IEnumerable<EmailLog>> EmailLogListByDistinctFromEmailAddress()
		{
			// Only FromEmailAddress is selected, so each returned EmailLog has EmailLogID 0 and
			// empty ToEmailAddress, Sent and Status.
			sqlCommand = "SELECT DISTINCT FromEmailAddress FROM EmailLog ";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			return await connection.QueryAsync<EmailLog>(sqlCommand);
		}

		public async Task<IEnumerable<EmailLog>> EmailLogListByFromEmailAddress(string fromEmailAddress)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@FromEmailAddress", fromEmailAddress, DbType.String);
			// This is an exact match on FromEmailAddress, and it returns an empty sequence when no
			// row matches.
			sqlCommand = "SELECT * FROM EmailLog WHERE FromEmailAddress = @FromEmailAddress";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			return await connection.QueryAsync<EmailLog>(sqlCommand, parameters);
		}

		public async Task<bool> EmailLogInsert(EmailLog emaillog)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@FromEmailAddress", emaillog.FromEmailAddress, DbType.String);
			parameters.Add("@ToEmailAddress", emaillog.ToEmailAddress, DbType.String);
			parameters.Add("@Sent", emaillog.Sent, DbType.String);
			parameters.Add("@Status", emaillog.Status, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// EmailLogID is left out of the column list, and Sent is stored exactly as the string
			// supplied.
			int rows = await connection.ExecuteAsync("INSERT INTO EmailLog (FromEmailAddress, ToEmailAddress, Sent, Status) VALUES(@FromEmailAddress, @ToEmailAddress, @Sent, @Status)", parameters);
			return rows == 1;
		}

		public async Task<bool> EmailLogDelete()
		{
			sqlCommand = "DELETE FROM EmailLog ";
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			await connection.ExecuteAsync(sqlCommand);
			// Returns true regardless of how many rows were deleted.
			return true;
		}
	}
}
