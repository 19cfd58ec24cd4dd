using System;
using System.IO;

namespace Photino.Data
{
	/// <summary>
	/// The window serves the wwwroot folder of the app's output, so that is the web root.
	/// </summary>
	public class EnvironmentService : IEnvironmentService
	{
		public string WebRootPath { get; } = Path.Combine(AppContext.BaseDirectory, "wwwroot");
	}
}
