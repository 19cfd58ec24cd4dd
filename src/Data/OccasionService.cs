/*
 * Provides data access for the Occasion table, with each call opening and disposing its own SQLite
 * connection around a single Dapper statement. Occasions are listed by name, and a name count lets
 * callers detect a duplicate before inserting or renaming. Insert, update and single delete report
 * true only for exactly one affected row, while delete-all reports true unconditionally.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class OccasionService : IOccasionService
	{
		private readonly string _connectionString;

		public OccasionService(GreetingsPaths paths)
		{
			// This is the same database file that GreetingsPaths.Initialise creates with the
			// Occasion table.
			_connectionString = new SQLiteConnectionStringBuilder() { DataSource = paths.DatabasePath }.ConnectionString;
		}

		public async Task<IEnumerable<Occasion>> OccasionList()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Rows are ordered by name, so for example "Anniversary" is listed before "Birthday"
			// whatever their IDs.
			return await connection.QueryAsync<Occasion>("SELECT * FROM Occasion ORDER BY OccasionName");
		}

		public async Task<bool> OccasionInsert(Occasion occasion)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@OccasionName", occasion.OccasionName, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("INSERT INTO Occasion (OccasionName) VALUES(@OccasionName)", parameters);
			// The ID comes from AUTOINCREMENT and is not returned, so callers that need it must
			// list the rows again.
			return rows == 1;
		}

		public async Task<bool> OccasionUpdate(Occasion occasion)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@OccasionID", occasion.OccasionID, DbType.Int32);
			parameters.Add("@OccasionName", occasion.OccasionName, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("UPDATE Occasion SET OccasionName = @OccasionName WHERE OccasionID = @OccasionID", parameters);
			// Only the name changes, and a missing OccasionID affects zero rows and returns false.
			return rows == 1;
		}

		public async Task<bool> OccasionDeleteByOccasionID(int OccasionID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@OccasionID", OccasionID, DbType.Int32);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("DELETE FROM Occasion WHERE OccasionID = @OccasionID", parameters);
			// Contacts may still carry this OccasionID after the delete, since nothing in the
			// schema ties them to it.
			return rows == 1;
		}

		public async Task<int> CountOccasionsByOccasionName(string OccasionName)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@OccasionName", OccasionName, DbType.String);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// The comparison is exact and case-sensitive, and a count of zero means the name is
			// unused.
			return await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM Occasion WHERE OccasionName = @OccasionName", parameters);
		}

		public async Task<bool> OccasionDeleteAll()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			await connection.ExecuteAsync("DELETE FROM Occasion;");
			// This returns true even when the table was already empty.
			return true;
		}
	}
}
