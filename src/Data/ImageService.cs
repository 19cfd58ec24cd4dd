/*
 * Reads and writes the Image table of the SQLite file that GreetingsPaths names, with Dapper
 * mapping columns onto Image properties by name. Each method opens its own connection and disposes
 * it on return, so the connection string is the only state shared between calls. ImageSelect
 * clears the selected flag on every other row as it sets it on one.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace Photino.Data
{
	public class ImageService : IImageService
	{
		private readonly string _connectionString;

		public ImageService(GreetingsPaths paths)
		{
			// The string is built once from the database path, and every method opens a fresh
			// connection with it.
			_connectionString = new SQLiteConnectionStringBuilder() { DataSource = paths.DatabasePath }.ConnectionString;
		}

		public async Task<IEnumerable<Image>> ImageList()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			return await connection.QueryAsync<Image>("SELECT * FROM Image ORDER BY ImageID");
		}

		public async Task<bool> ImageInsert(Image image)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@ImageFileName", image.ImageFileName, DbType.String);
			parameters.Add("@ImageDescription", image.ImageDescription, DbType.String);
			// The column is an INTEGER, so the flag is stored as 1 or 0.
			parameters.Add("@IsSelected", image.IsSelected ? 1 : 0, DbType.Int32);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			int rows = await connection.ExecuteAsync("INSERT INTO Image (ImageFileName, ImageDescription, IsSelected) VALUES(@ImageFileName, @ImageDescription, @IsSelected)", parameters);
			return rows == 1;
		}

		/// <summary>
		/// Makes this image the only selected one in a single statement.
		/// </summary>
		public async Task<bool> ImageSelect(int ImageID)
		{
			var parameters = new DynamicParameters();
			parameters.Add("@ImageID", ImageID, DbType.Int32);
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// Every row is rewritten, with the target set to 1 and all others set to 0, so an ID
			// that matches no row leaves nothing selected.
			await connection.ExecuteAsync("UPDATE Image SET IsSelected = CASE WHEN ImageID = @ImageID THEN 1 ELSE 0 END", parameters);
			// Success is read back rather than taken from the update's row count. For example,
			// ImageID 7 with no such row counts 0 and returns false.
			return await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM Image WHERE ImageID = @ImageID AND IsSelected = 1", parameters) == 1;
		}

		/// <summary>
		/// The selected image, or null when none is.
		/// </summary>
		public async Task<Image?> ImageGetSelected()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			// The query has no ORDER BY, so if several rows carry the flag, SQLite decides which
			// one comes first.
			return await connection.QueryFirstOrDefaultAsync<Image>("SELECT * FROM Image WHERE IsSelected = 1");
		}

		public async Task<bool> ImageDeleteAll()
		{
			using var connection = new SQLiteConnection(_connectionString);
			await connection.OpenAsync();
			await connection.ExecuteAsync("DELETE FROM Image;");
			// This returns true whatever the number of rows deleted, including none, and a
			// database error surfaces as an exception instead.
			return true;
		}
	}
}
