/*
 * Holds static settings for a tool window add-in: window GUID, caption, DLL names, a control name
 * and a tab bitmap ID.
 */
namespace StudioSpell
{
	public class ResConst
	{
		public ResConst()
		{
		}

        public static string ToolWinGUID = "{295CA653-2AE5-4ef8-9AC5-CA79C78C42EA}";
		public static string ToolWinCaption = "StudioSpell";
        public static string SatelliteDLL = "";
		public static string AddInName = "StudioSpell.DLL";
        public static string GoogleCtlName="";
		public static int TabBitmapID=1;
	}
}
