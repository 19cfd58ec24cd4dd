/*
 * Reads and writes Signature rows in a SQLite database with Dapper, in the same way as
 * SenderService: one connection per call, opened from a string built once from the database path
 * and disposed on return. Insert, update and delete return true only when exactly one row changed,
 * so a missing ID gives false rather than an exception.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class SignatureService : ISignatureService
	{
		private readonly string _connectionString;

		public SignatureService(GreetingsPaths paths)
		{
			_connectionString = new SQLiteConnectionStringBuilder() { DataSource = paths.DatabasePath }.ConnectionString;
		}

		public async Task<IEnumerable<Signature>> SignatureList()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Rows are ordered by the signature text, and an empty table gives an empty sequence.
			return await connection.QueryAsync<Signature>("SELECT * FROM Signature ORDER BY FromSignature");
		}

		public async Task<bool> SignatureInsert(Signature signature)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@FromSignature", signature.FromSignature, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Only FromSignature is bound, so SignatureID is left for the database to assign.
			int rows = await connection.ExecuteAsync("INSERT INTO Signature (FromSignature) VALUES(@FromSignature)", parameters);
			return rows == 1;
		}

		public async Task<bool> SignatureUpdate(Signature signature)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SignatureID", signature.SignatureID, DbType.Int32);
			parameters.Add("@FromSignature", signature.FromSignature, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("UPDATE Signature SET FromSignature = @FromSignature WHERE SignatureID = @SignatureID", parameters);
			return rows == 1;
		}

		public async Task<bool> SignatureDeleteBySignatureID(int SignatureID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@SignatureID", SignatureID, DbType.Int32);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// An ID with no row deletes nothing and returns false.
			int rows = await connection.ExecuteAsync("DELETE FROM Signature WHERE SignatureID = @SignatureID", parameters);
			return rows == 1;
		}

		public async Task<int> CountSignaturesByFromSignature(string FromSignature)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@FromSignature", FromSignature, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// COUNT(*) always yields one row, so text with no match gives 0.
			return await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM Signature WHERE FromSignature = @FromSignature", parameters);
		}

		public async Task<bool> SignatureDeleteAll()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// True comes back whatever the row count, even for an already empty table.
			await connection.ExecuteAsync("DELETE FROM Signature;");
			return true;
		}
	}
}
