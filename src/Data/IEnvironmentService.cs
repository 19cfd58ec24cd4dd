/*
 * Exposes the folder path that the app uses as its web root.
 */
namespace Photino.Data
{
	public interface IEnvironmentService
	{
		string WebRootPath { get; }
	}
}
