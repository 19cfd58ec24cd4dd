/*
 * Provides data access for the Message table. Each method builds Dapper parameters with explicit
 * DbTypes, opens its own SQLite connection, runs one statement and disposes the connection. Writes
 * count as successful only when exactly one row is affected. The count by description lets callers
 * look for an existing description before saving.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class MessageService : IMessageService
	{
		private readonly string _connectionString;

		public MessageService(GreetingsPaths paths)
		{
			// The connection string is derived once from the database path and reused by every
			// call.
			_connectionString = new SQLiteConnectionStringBuilder() { DataSource = paths.DatabasePath }.ConnectionString;
		}

		public async Task<IEnumerable<Message>> MessageList()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Rows are sorted by description, not ID, so a new message appears in alphabetical
			// order rather than at the end.
			return await connection.QueryAsync<Message>("SELECT * FROM Message ORDER BY MessageDescription");
		}

		public async Task<bool> MessageInsert(Message message)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@MessageDescription", message.MessageDescription, DbType.String);
			parameters.Add("@MessageText", message.MessageText, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("INSERT INTO Message (MessageDescription, MessageText) VALUES(@MessageDescription, @MessageText)", parameters);
			// Only an insert that affects exactly one row succeeds, and the new MessageID is not
			// read back.
			return rows == 1;
		}

		public async Task<bool> MessageUpdate(Message message)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@MessageID", message.MessageID, DbType.Int32);
			parameters.Add("@MessageDescription", message.MessageDescription, DbType.String);
			parameters.Add("@MessageText", message.MessageText, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// A MessageID that matches no row updates nothing and returns false rather than
			// throwing.
			int rows = await connection.ExecuteAsync("UPDATE Message SET MessageDescription = @MessageDescription, MessageText = @MessageText WHERE MessageID = @MessageID", parameters);
			return rows == 1;
		}

		public async Task<bool> MessageDeleteByMessageID(int MessageID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@MessageID", MessageID, DbType.Int32);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("DELETE FROM Message WHERE MessageID = @MessageID", parameters);
			// An ID already gone returns false. The schema declares no foreign key, so contacts
			// still holding this MessageID do not block the delete.
			return rows == 1;
		}

		public async Task<int> CountMessagesByMessageDescription(string MessageDescription)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@MessageDescription", MessageDescription, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Under SQLite's default binary collation the match is exact and case-sensitive, so
			// "Birthday" and "birthday" are counted separately.
			return await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM Message WHERE MessageDescription = @MessageDescription", parameters);
		}

		public async Task<bool> MessageDeleteAll()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// This returns true regardless of how many rows went, including none.
			await connection.ExecuteAsync("DELETE FROM Message;");
			return true;
		}
	}
}
