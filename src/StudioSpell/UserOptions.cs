/*
 * Holds a set of user options as public fields and moves them between memory and one of two
 * stores: an XML settings file in the project directory or a registry key under
 * HKEY_LOCAL_MACHINE\SOFTWARE. Load prefers the file when it exists and records which store it
 * used in StoreOptionsInProject. Save reads that flag to choose where to write. Saving to the
 * registry also deletes the project file, so the next Load falls back to the registry. Any failure
 * while loading replaces the options with built-in defaults. The file extension list is kept as
 * one comma-separated string, with helpers that split and join it.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.Text;

namespace StudioSpell
{
    public class UserOptions
    {
        public bool ShowSummary;
        public bool ModalDialog;
        public bool PreCheckDocument;
        public bool CycleDocs;
        public bool StoreUserDictionaryInProject;
        public string UserDictionaryPath;
        public string FileExtensions;
        public bool StoreOptionsInProject;
        /// <summary>
        /// Set by Load and reused by Save. It is joined to the file name by plain concatenation, so
        /// it must already end with a path separator, as in "C:\Proj\".
        /// </summary>
        public string projectDir;
        public bool IgnoreWordsWithDigits;
        public bool CheckOnlyAPIComments;
        public bool IgnoreNonSenseStrings;
        public bool IgnoreURLs;
        public bool IgnoreCapitalized;
        public bool AllowMixedCase;
        public bool WarnDuplicates;
        public bool StoreIgnoreAlls;

        /// <summary>
        /// Fills every option from the project's XML file if it exists, else from the registry. A
        /// flag is true only when its stored text equals "TRUE" ignoring case. So "True" or "true"
        /// gives true, while "yes" or an empty value gives false.
        /// </summary>
        public void Load(string projectDir)
        {
            this.projectDir = projectDir;

            try
            {
                if (File.Exists(projectDir + "StudioSpellSettings.xml"))
                {
                    XmlDocument xdoc = new XmlDocument();
                    // Both the document and the reader have their resolver cleared, so no external
                    // DTD or entity that the file references is fetched while parsing.
                    xdoc.XmlResolver = null;
                    XmlTextReader reader = new XmlTextReader(projectDir + "StudioSpellSettings.xml");
                    reader.XmlResolver = null;
                    try
                    {
                        xdoc.Load(reader);
                    }
                    finally
                    {
                        // Closing in finally releases the file handle even when the XML is
                        // malformed; the parse error still reaches the outer catch.
                        reader.Close();
                    }
                    // SelectSingleNode returns null for a missing element. A file that lacks any
                    // one of these elements therefore throws here, and the whole load falls to the
                    // defaults in the catch block.
                    ShowSummary = (xdoc.SelectSingleNode("Settings/ShowSummary").InnerText.ToUpper() == "TRUE");
                    ModalDialog = (xdoc.SelectSingleNode("Settings/ModalDialog").InnerText.ToUpper() == "TRUE");
                    PreCheckDocument = (xdoc.SelectSingleNode("Settings/PreCheckDocument").InnerText.ToUpper() == "TRUE");
                    CycleDocs = (xdoc.SelectSingleNode("Settings/CycleDocs").InnerText.ToUpper() == "TRUE");
                    StoreUserDictionaryInProject = (xdoc.SelectSingleNode("Settings/StoreUserDictionaryInProject").InnerText.ToUpper() == "TRUE");
                    FileExtensions = (xdoc.SelectSingleNode("Settings/FileExtensions").InnerText);
                    UserDictionaryPath = (xdoc.SelectSingleNode("Settings/UserDictionaryPath").InnerText);
                    IgnoreWordsWithDigits = (xdoc.SelectSingleNode("Settings/IgnoreWordsWithDigits").InnerText.ToUpper() == "TRUE");
                    IgnoreURLs = (xdoc.SelectSingleNode("Settings/IgnoreURLs").InnerText.ToUpper() == "TRUE");
                    IgnoreCapitalized = (xdoc.SelectSingleNode("Settings/IgnoreCapitalized").InnerText.ToUpper() == "TRUE");
                    AllowMixedCase = (xdoc.SelectSingleNode("Settings/AllowMixedCase").InnerText.ToUpper() == "TRUE");
                    WarnDuplicates=(xdoc.SelectSingleNode("Settings/WarnDuplicates").InnerText.ToUpper() == "TRUE");
                    StoreIgnoreAlls = (xdoc.SelectSingleNode("Settings/StoreIgnoreAlls").InnerText.ToUpper() == "TRUE");
                    CheckOnlyAPIComments = xdoc.SelectSingleNode("Settings/CheckOnlyAPIComments").InnerText.ToUpper() == "TRUE";
                    IgnoreNonSenseStrings = xdoc.SelectSingleNode("Settings/IgnoreNonSenseStrings").InnerText.ToUpper() == "TRUE";
                    // Marks the file as the active store, so a later Save writes back to the file.
                    StoreOptionsInProject = true;
                }
                else 
                {
                    // OpenSubKey returns null for a missing key. An absent key makes the following
                    // call throw, and the defaults apply.
                    RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");
                    RegistryKey zallavioKey = softwareKey.OpenSubKey("Zallavio");
                    RegistryKey studioSpellKey = zallavioKey.OpenSubKey("StudioSpell");

                    // Each value is cast to string. A missing value gives null, and a non-string
                    // value such as a DWORD fails the cast; either case ends in the defaults.
                    ShowSummary = (((string)studioSpellKey.GetValue("ShowSummary")).ToUpper() == "TRUE");
                    ModalDialog = (((string)studioSpellKey.GetValue("ModalDialog")).ToUpper() == "TRUE");
                    PreCheckDocument = (((string)studioSpellKey.GetValue("PreCheckDocument")).ToUpper() == "TRUE");
                    CycleDocs = (((string)studioSpellKey.GetValue("CycleDocs")).ToUpper() == "TRUE");
                    StoreUserDictionaryInProject = (((string)studioSpellKey.GetValue("StoreUserDictionaryInProject")).ToUpper() == "TRUE");
                    FileExtensions = (string)studioSpellKey.GetValue("FileExtensions");
                    UserDictionaryPath = (string)studioSpellKey.GetValue("UserDictionaryPath");
                    StoreIgnoreAlls = (((string)studioSpellKey.GetValue("StoreIgnoreAlls")).ToUpper() == "TRUE");
                    // Marks the registry as the active store for Save.
                    StoreOptionsInProject = false;
                    IgnoreWordsWithDigits = (((string)studioSpellKey.GetValue("IgnoreWordsWithDigits")).ToUpper() == "TRUE");
                    IgnoreURLs = (((string)studioSpellKey.GetValue("IgnoreURLs")).ToUpper() == "TRUE");
                    IgnoreCapitalized = (((string)studioSpellKey.GetValue("IgnoreCapitalized")).ToUpper() == "TRUE");
                    AllowMixedCase = (((string)studioSpellKey.GetValue("AllowMixedCase")).ToUpper() == "TRUE");
                    WarnDuplicates = (((string)studioSpellKey.GetValue("WarnDuplicates")).ToUpper() == "TRUE");
                    CheckOnlyAPIComments = ((string)studioSpellKey.GetValue("CheckOnlyAPIComments")).ToUpper() == "TRUE";
                    IgnoreNonSenseStrings = ((string)studioSpellKey.GetValue("IgnoreNonSenseStrings")).ToUpper() == "TRUE";
                    studioSpellKey.Close();
                    zallavioKey.Close();
                    softwareKey.Close();
                }
            }
            catch (Exception)
            {
                // These defaults apply to a failure in either branch. UserDictionaryPath is not
                // assigned here, so it keeps its earlier value or one already read before the
                // failure.
                ShowSummary = true;
                CycleDocs = true;
                PreCheckDocument = false;
                ModalDialog = false;
                StoreUserDictionaryInProject = true;
                IgnoreWordsWithDigits = true;
                IgnoreURLs = true;
                IgnoreCapitalized = false;
                AllowMixedCase = false;
                WarnDuplicates = true;
                FileExtensions = DefaultFileExtensions;
				StoreOptionsInProject= false;
                StoreIgnoreAlls = true;
                CheckOnlyAPIComments = false;
                IgnoreNonSenseStrings = false;
            }

            // This runs after every path, including the defaults: whenever ShowSummary is false,
            // ModalDialog ends up true whatever was stored.
            if(ShowSummary==false)
			{
				ModalDialog =true;
			}
        }

        /// <summary>
        /// A comma-plus-space list in the same shape SetFileExtensions writes, so GetFileExtensions
        /// splits it into eleven trimmed entries.
        /// </summary>
        public string DefaultFileExtensions
        {
            get { return "aspx, cs, vb, jsl, ascx, htm, html, asp, cpp, resx, xml";}
        }

		/// <summary>
		/// Writes every option to the store chosen by StoreOptionsInProject. Booleans round-trip
		/// through Load's case-insensitive comparison: bool.ToString gives "True", which uppercases
		/// to "TRUE".
		/// </summary>
		public void Save()
		{
            if (StoreOptionsInProject == false)
            {
                RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE");
                RegistryKey zallavioKey = softwareKey.OpenSubKey("Zallavio");
                // Only the last key is opened writable, which is all SetValue needs. OpenSubKey
                // returns null for an absent key, so Save throws if the key does not exist.
                RegistryKey studioSpellKey = zallavioKey.OpenSubKey("StudioSpell", true);

                // SetValue stores a bool as its string form, such as "True", in a string value, so
                // Load's later cast to string succeeds.
                studioSpellKey.SetValue("ShowSummary", ShowSummary);
                studioSpellKey.SetValue("ModalDialog", ModalDialog);
                studioSpellKey.SetValue("PreCheckDocument", PreCheckDocument);
                studioSpellKey.SetValue("CycleDocs", CycleDocs);
                studioSpellKey.SetValue("StoreUserDictionaryInProject", StoreUserDictionaryInProject);
                studioSpellKey.SetValue("UserDictionaryPath", UserDictionaryPath);
                studioSpellKey.SetValue("FileExtensions", FileExtensions);
                studioSpellKey.SetValue("StoreIgnoreAlls", StoreIgnoreAlls);
                studioSpellKey.SetValue("IgnoreWordsWithDigits", IgnoreWordsWithDigits);
                studioSpellKey.SetValue("IgnoreURLs", IgnoreURLs);
                studioSpellKey.SetValue("IgnoreCapitalized", IgnoreCapitalized);
                studioSpellKey.SetValue("AllowMixedCase", AllowMixedCase);
                studioSpellKey.SetValue("WarnDuplicates", WarnDuplicates);
                studioSpellKey.SetValue("IgnoreNonSenseStrings", IgnoreNonSenseStrings);
                studioSpellKey.SetValue("CheckOnlyAPIComments", CheckOnlyAPIComments);
                studioSpellKey.Close();
                zallavioKey.Close();
                softwareKey.Close();

                // Removing the project file makes the registry the store Load finds next time;
                // otherwise the file would still win on the next Load.
                if (File.Exists(projectDir + "StudioSpellSettings.xml"))
                {
                    File.Delete(projectDir + "StudioSpellSettings.xml");
                }
            }
            else
            {
                // Creates or overwrites the file in UTF-8, and WriteStartDocument(true) marks the
                // declaration standalone. The element names must match the XPaths Load reads;
                // renaming one breaks loading until both sides change.
                XmlWriter writer = new XmlTextWriter(projectDir+ "StudioSpellSettings.xml", Encoding.GetEncoding("UTF-8"));
                try
                {
                    writer.WriteStartDocument(true);
                    writer.WriteStartElement("Settings");
                    writer.WriteElementString("ShowSummary", "", ShowSummary.ToString());
                    writer.WriteElementString("ModalDialog", "", ModalDialog.ToString());
                    writer.WriteElementString("PreCheckDocument", "", PreCheckDocument.ToString());
                    writer.WriteElementString("CycleDocs", "", CycleDocs.ToString());
                    writer.WriteElementString("StoreUserDictionaryInProject", "", StoreUserDictionaryInProject.ToString());
                    writer.WriteElementString("UserDictionaryPath", "", UserDictionaryPath.ToString());
                    writer.WriteElementString("FileExtensions", "", FileExtensions.ToString());
                    writer.WriteElementString("StoreIgnoreAlls", "", StoreIgnoreAlls.ToString());
                    writer.WriteElementString("IgnoreWordsWithDigits", "", IgnoreWordsWithDigits.ToString());
                    writer.WriteElementString("IgnoreURLs", "", IgnoreURLs.ToString());
                    writer.WriteElementString("IgnoreCapitalized", "", IgnoreCapitalized.ToString());
                    writer.WriteElementString("AllowMixedCase", "", AllowMixedCase.ToString());
                    writer.WriteElementString("WarnDuplicates", "", WarnDuplicates.ToString());
                    writer.WriteElementString("IgnoreNonSenseStrings", "", IgnoreNonSenseStrings.ToString());
                    writer.WriteElementString("CheckOnlyAPIComments", "", CheckOnlyAPIComments.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                finally
                {
                    // Close in finally releases the file even if a write throws.
                    writer.Close();
                }
            }
		}

        /// <summary>
        /// Splits on commas and trims each piece, so "aspx, cs" gives "aspx" and "cs". An empty
        /// string yields one empty entry, and a null FileExtensions throws.
        /// </summary>
        public ArrayList GetFileExtensions()
        {
            ArrayList exts = new ArrayList();
            foreach (string str in FileExtensions.Split(',')){
                exts.Add(str.Trim());
            }
            return exts;
        }

        public void SetFileExtensions(ArrayList l)
        {
            // Joins with ", " so the result splits back into the same entries. Every element must
            // be a string, or ToArray throws InvalidCastException.
            FileExtensions = string.Join(", ", (string[])l.ToArray(typeof(string)));
        }

        /// <summary>
        /// With StoreUserDictionaryInProject set, builds the path from the project's FullPath
        /// property, a backslash and a fixed file name. Otherwise it returns the stored
        /// UserDictionaryPath unchanged.
        /// </summary>
        public string GetUserDictionaryPath(EnvDTE.Project project)
        {
            if (StoreUserDictionaryInProject)
            {
                string dir = project.Properties.Item("FullPath").Value.ToString();
                return dir + "\\StudioSpell Custom Dictionary.txt";
            }else
                return UserDictionaryPath;
        }
    }
}
