/*
 * Reads and writes Sender rows in a SQLite database with Dapper. Each method opens its own
 * connection from the string built once from the database path, runs one statement and disposes
 * the connection on return, so no connection or transaction is shared between calls. Insert,
 * update and delete report success only when exactly one row changed, and SenderParameters
 * supplies the named values that insert and update bind.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class SenderService : ISenderService
	{
		private readonly string _connectionString;

		public SenderService(GreetingsPaths paths)
		{
			// Only DataSource is set, so every other connection option keeps the SQLite provider's
			// default.
			_connectionString = new SQLiteConnectionStringBuilder() { DataSource = paths.DatabasePath }.ConnectionString;
		}

		public async Task<IEnumerable<Sender>> SenderList()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Dapper maps columns to Sender properties by name, and an empty table gives an empty
			// sequence rather than null.
			return await connection.QueryAsync<Sender>("SELECT * FROM Sender ORDER BY SmtpFriendlyName");
		}

		public async Task<bool> SenderInsert(Sender sender)
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// SenderID is bound but not named in the statement, so the new row's key comes from
			// the database and the passed Sender keeps its old SenderID.
			int rows = await connection.ExecuteAsync("INSERT INTO Sender (SmtpFriendlyName, SmtpEmailAddress, SmtpPassword, SmtpHost, SmtpPort) "
				+ "VALUES(@SmtpFriendlyName, @SmtpEmailAddress, @SmtpPassword, @SmtpHost, @SmtpPort)", SenderParameters(sender));
			return rows == 1;
		}

		public async Task<bool> SenderUpdate(Sender sender)
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// An ID that matches no row updates nothing and gives false instead of throwing.
			int rows = await connection.ExecuteAsync("UPDATE Sender SET SmtpFriendlyName = @SmtpFriendlyName, SmtpEmailAddress = @SmtpEmailAddress, "
				+ "SmtpPassword = @SmtpPassword, SmtpHost = @SmtpHost, SmtpPort = @SmtpPort WHERE SenderID = @SenderID", SenderParameters(sender));
			return rows == 1;
		}

		public async Task<bool> SenderDeleteBySenderID(int SenderID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SenderID", SenderID, DbType.Int32);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("DELETE FROM Sender WHERE SenderID = @SenderID", parameters);
			return rows == 1;
		}

		public async Task<int> CountSendersBySmtpEmailAddress(string SmtpEmailAddress)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SmtpEmailAddress", SmtpEmailAddress, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// COUNT(*) always yields one row, so an address with no match gives 0.
			return await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM Sender WHERE SmtpEmailAddress = @SmtpEmailAddress", parameters);
		}

		public async Task<Sender> SenderGetOneByFromEmailAddress(string fromEmailAddress)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SmtpEmailAddress", fromEmailAddress, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// With several rows sharing the address the first one returned is taken; with none,
			// the null result becomes an InvalidOperationException below.
			var queryResult = await connection.QueryFirstOrDefaultAsync<Sender>("SELECT * FROM Sender WHERE SmtpEmailAddress = @SmtpEmailAddress", parameters);
			return queryResult ?? throw new InvalidOperationException("Sender not found");
		}

		public async Task<bool> SenderDeleteAll()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// The affected row count is ignored, so true comes back even for an already empty
			// table; a failure surfaces only as an exception.
			await connection.ExecuteAsync("DELETE FROM Sender;");
			return true;
		}

		/// <summary>
		/// Builds the named parameters shared by insert and update, each with an explicit DbType.
		/// </summary>
		private static DynamicParameters SenderParameters(Sender sender)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SenderID", sender.SenderID, DbType.Int32);
			parameters.Add("@SmtpFriendlyName", sender.SmtpFriendlyName, DbType.String);
			parameters.Add("@SmtpEmailAddress", sender.SmtpEmailAddress, DbType.String);
			parameters.Add("@SmtpPassword", sender.SmtpPassword, DbType.String);
			parameters.Add("@SmtpHost", sender.SmtpHost, DbType.String);
			parameters.Add("@SmtpPort", sender.SmtpPort, DbType.Int32);
			return parameters;
		}
	}
}
