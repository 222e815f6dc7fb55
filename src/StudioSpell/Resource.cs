using System.Drawing;

namespace StudioSpell
{
	/// <summary>
	/// The pictures embedded in the add-in.
	/// </summary>
	internal class Resource
	{
		/// <summary>
		/// The tool window's tab picture, a blank 16x16 placeholder.
		/// </summary>
		public static Bitmap ToolWindowBmp
		{
			get
			{
				return new Bitmap(typeof(Resource).Assembly.GetManifestResourceStream("StudioSpell.ToolWindow.bmp"));
			}
		}
	}
}
