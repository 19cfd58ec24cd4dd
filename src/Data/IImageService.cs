/*
 * Defines the image library's data access: list, add, select one, fetch the selection, and delete
 * all.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Photino.Data
{
	public interface IImageService
	{
		Task<IEnumerable<Image>> ImageList();
		Task<bool> ImageInsert(Image image);
		Task<bool> ImageSelect(int ImageID);
		Task<Image?> ImageGetSelected();
		Task<bool> ImageDeleteAll();
	}
}
