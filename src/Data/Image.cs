namespace Photino.Data
{
	/// <summary>
	/// One picture of the image library; the file lies in GreetingsPaths.MediaFolder under
	/// ImageFileName, and at most one image is selected for sending.
	/// </summary>
	public class Image
	{
		public int ImageID { get; set; }
		public string ImageFileName { get; set; } = string.Empty;
		public string ImageDescription { get; set; } = string.Empty;
		public bool IsSelected { get; set; }
	}
}
