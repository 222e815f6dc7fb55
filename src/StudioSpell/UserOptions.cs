using System;
using System.Collections;
using Microsoft.Win32;
using System.Xml;
using System.IO;
using System.Text;

namespace StudioSpell
{
    /// <summary>
    /// The add-in's checking options. Load reads them from the project settings file when one
    /// exists, otherwise from the machine registry. Save writes to the store that
    /// StoreOptionsInProject selects.
    /// </summary>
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
        /// projectDir is joined to the file name with no separator, so it must end in one:
        /// "C:\Proj\" gives "C:\Proj\StudioSpellSettings.xml". Any exception while reading sends
        /// every option to the defaults in the catch block, even options already read.
        /// UserDictionaryPath is not set there and keeps its prior value.
        /// </summary>
        public void Load(string projectDir)
        {
            this.projectDir = projectDir;

            try
            {
                if (File.Exists(projectDir + "StudioSpellSettings.xml"))
                {
                    XmlDocument xdoc = new XmlDocument();
                    // With no resolver on the document or the reader, DTDs and external entities
                    // referenced by the file are not fetched.
                    xdoc.XmlResolver = null;
                    XmlTextReader textRead = new XmlTextReader(projectDir + "StudioSpellSettings.xml");
                    textRead.XmlResolver = null;
                    try
                    {
                        xdoc.Load(textRead);
                    }
                    finally
                    {
                        textRead.Close();
                    }
                    // Every element must exist. A missing one makes SelectSingleNode return null,
                    // and the load falls back to the defaults. ToUpper makes the match
                    // case-insensitive, so "True" written by Save reads back as true and any other
                    // text as false.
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
                    // The file's presence alone marks the options as project-stored, so the next
                    // Save rewrites the file.
                    StoreOptionsInProject = true;
                }
                else 
                {
                    // OpenSubKey returns null for a missing key, so the following call throws and
                    // the defaults apply. Each flag value must be present and be a string,
                    // otherwise ToUpper or the cast throws, with the same result.
                    RegistryKey baseRegistryKey = Registry.LocalMachine;
                    RegistryKey sk1 = baseRegistryKey.OpenSubKey("SOFTWARE");
                    RegistryKey sk2 = sk1.OpenSubKey("Zallavio");
                    RegistryKey sk3 = sk2.OpenSubKey("StudioSpell");

                    ShowSummary = (((string)sk3.GetValue("ShowSummary")).ToUpper() == "TRUE");
                    ModalDialog = (((string)sk3.GetValue("ModalDialog")).ToUpper() == "TRUE");
                    PreCheckDocument = (((string)sk3.GetValue("PreCheckDocument")).ToUpper() == "TRUE");
                    CycleDocs = (((string)sk3.GetValue("CycleDocs")).ToUpper() == "TRUE");
                    StoreUserDictionaryInProject = (((string)sk3.GetValue("StoreUserDictionaryInProject")).ToUpper() == "TRUE");
                    FileExtensions = (string)sk3.GetValue("FileExtensions");
                    UserDictionaryPath = (string)sk3.GetValue("UserDictionaryPath");
                    StoreIgnoreAlls = (((string)sk3.GetValue("StoreIgnoreAlls")).ToUpper() == "TRUE");
                    StoreOptionsInProject = false;
                    IgnoreWordsWithDigits = (((string)sk3.GetValue("IgnoreWordsWithDigits")).ToUpper() == "TRUE");
                    IgnoreURLs = (((string)sk3.GetValue("IgnoreURLs")).ToUpper() == "TRUE");
                    IgnoreCapitalized = (((string)sk3.GetValue("IgnoreCapitalized")).ToUpper() == "TRUE");
                    AllowMixedCase = (((string)sk3.GetValue("AllowMixedCase")).ToUpper() == "TRUE");
                    WarnDuplicates = (((string)sk3.GetValue("WarnDuplicates")).ToUpper() == "TRUE");
                    CheckOnlyAPIComments = ((string)sk3.GetValue("CheckOnlyAPIComments")).ToUpper() == "TRUE";
                    IgnoreNonSenseStrings = ((string)sk3.GetValue("IgnoreNonSenseStrings")).ToUpper() == "TRUE";
                    sk3.Close();
                    sk2.Close();
                    sk1.Close();
                }
            }
            catch (Exception)
            {
                // StoreOptionsInProject is false here, so the next Save goes to the registry.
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

            // This runs after every source, defaults included, so turning off the summary always
            // forces a modal dialog even when false was stored.
            if(ShowSummary==false)
			{
				ModalDialog =true;
			}
        }

        public string DefaultFileExtensions
        {
            get { return "aspx, cs, vb, jsl, ascx, htm, html, asp, cpp, resx, xml";}
        }

		/// <summary>
		/// The registry branch opens an existing key under HKEY_LOCAL_MACHINE for writing and needs
		/// write access there. Nothing here catches a failure. SetValue stores each bool as the
		/// string "True" or "False", which Load reads back.
		/// </summary>
		public void Save()
		{
            if (StoreOptionsInProject == false)
            {
                RegistryKey baseRegistryKey = Registry.LocalMachine;
                RegistryKey sk1 = baseRegistryKey.OpenSubKey("SOFTWARE");
                RegistryKey sk2 = sk1.OpenSubKey("Zallavio");
                RegistryKey sk3 = sk2.OpenSubKey("StudioSpell", true);

                sk3.SetValue("ShowSummary", ShowSummary);
                sk3.SetValue("ModalDialog", ModalDialog);
                sk3.SetValue("PreCheckDocument", PreCheckDocument);
                sk3.SetValue("CycleDocs", CycleDocs);
                sk3.SetValue("StoreUserDictionaryInProject", StoreUserDictionaryInProject);
                sk3.SetValue("UserDictionaryPath", UserDictionaryPath);
                sk3.SetValue("FileExtensions", FileExtensions);
                sk3.SetValue("StoreIgnoreAlls", StoreIgnoreAlls);
                sk3.SetValue("IgnoreWordsWithDigits", IgnoreWordsWithDigits);
                sk3.SetValue("IgnoreURLs", IgnoreURLs);
                sk3.SetValue("IgnoreCapitalized", IgnoreCapitalized);
                sk3.SetValue("AllowMixedCase", AllowMixedCase);
                sk3.SetValue("WarnDuplicates", WarnDuplicates);
                sk3.SetValue("IgnoreNonSenseStrings", IgnoreNonSenseStrings);
                sk3.SetValue("CheckOnlyAPIComments", CheckOnlyAPIComments);
                sk3.Close();
                sk2.Close();
                sk1.Close();

                // Load prefers the file, so it is removed to make the registry values take effect
                // next time.
                if (File.Exists(projectDir + "StudioSpellSettings.xml"))
                {
                    File.Delete(projectDir + "StudioSpellSettings.xml");
                }
            }
            else
            {
                // This overwrites the file. Element names must match those Load selects under
                // Settings. UserDictionaryPath and FileExtensions must not be null.
                XmlWriter xr = new XmlTextWriter(projectDir+ "StudioSpellSettings.xml", Encoding.GetEncoding("UTF-8"));
                try
                {
                    xr.WriteStartDocument(true);
                    xr.WriteStartElement("Settings");
                    xr.WriteElementString("ShowSummary", "", ShowSummary.ToString());
                    xr.WriteElementString("ModalDialog", "", ModalDialog.ToString());
                    xr.WriteElementString("PreCheckDocument", "", PreCheckDocument.ToString());
                    xr.WriteElementString("CycleDocs", "", CycleDocs.ToString());
                    xr.WriteElementString("StoreUserDictionaryInProject", "", StoreUserDictionaryInProject.ToString());
                    xr.WriteElementString("UserDictionaryPath", "", UserDictionaryPath.ToString());
                    xr.WriteElementString("FileExtensions", "", FileExtensions.ToString());
                    xr.WriteElementString("StoreIgnoreAlls", "", StoreIgnoreAlls.ToString());
                    xr.WriteElementString("IgnoreWordsWithDigits", "", IgnoreWordsWithDigits.ToString());
                    xr.WriteElementString("IgnoreURLs", "", IgnoreURLs.ToString());
                    xr.WriteElementString("IgnoreCapitalized", "", IgnoreCapitalized.ToString());
                    xr.WriteElementString("AllowMixedCase", "", AllowMixedCase.ToString());
                    xr.WriteElementString("WarnDuplicates", "", WarnDuplicates.ToString());
                    xr.WriteElementString("IgnoreNonSenseStrings", "", IgnoreNonSenseStrings.ToString());
                    xr.WriteElementString("CheckOnlyAPIComments", "", CheckOnlyAPIComments.ToString());
                    xr.WriteEndElement();
                    xr.WriteEndDocument();
                }
                finally
                {
                    xr.Close();
                }
            }
		}

        /// <summary>
        /// For example, "aspx, cs" gives "aspx" and "cs". An empty setting gives one empty entry.
        /// </summary>
        public ArrayList GetFileExtensions()
        {
            ArrayList exts = new ArrayList();
            foreach (string str in FileExtensions.Split(',')){
                exts.Add(str.Trim());
            }
            return exts;
        }

        /// <summary>
        /// Inverse of GetFileExtensions. Every item must be a string, or ToArray throws
        /// InvalidCastException.
        /// </summary>
        public void SetFileExtensions(ArrayList l)
        {
            FileExtensions = string.Join(", ", (string[])l.ToArray(typeof(string)));
        }

        /// <summary>
        /// When the dictionary is stored in the project, the file sits in the folder named by the
        /// project's FullPath property. Otherwise the configured UserDictionaryPath is returned.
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
