/*
 * Defines the Occasion table's data access: list, add, rename, delete by ID, count rows with a
 * name, and delete all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Photino.Data
{
	public interface IOccasionService
	{
		Task<IEnumerable<Occasion>> OccasionList();
		Task<bool> OccasionInsert(Occasion occasion);
		Task<bool> OccasionUpdate(Occasion occasion);
		Task<bool> OccasionDeleteByOccasionID(int OccasionID);
		Task<int> CountOccasionsByOccasionName(string OccasionName);
		Task<bool> OccasionDeleteAll();
	}
}
