using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using System.IO;
using System.Collections;
using Microsoft.VisualStudio.CommandBars;
using System.Threading;
using System.ComponentModel;
using Zallavio.RapidSpell;

using Zallavio.RapidSpell.Event;
using System.Diagnostics;

namespace StudioSpell
{
	#region "NEW" Style Macro Template

	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("F606784A-F02B-4d30-891C-7C418FFDE302"), ProgId("StudioSpell.Connect")]
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		private Zallavio.RapidSpell.RapidSpellDialog rsd;
		private Zallavio.RapidSpell.RapidSpellChecker rs;
		private _DTE applicationObject;
		private AddIn addInInstance;
		private BadWordUI bwu;
		private ErrorSummary summary;
		private bool summaryClosed;
		private System.Threading.Thread summaryCreatorThread;
		private Hashtable documentErrors;
		private int numberChecked;
		private UserOptions options = new UserOptions();
		private ErrorSummary.Progress progress = new ErrorSummary.Progress();
		private Window m_TheToolWindow;

		/// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
		public Connect()
		{
		}

		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			applicationObject = (_DTE)application;
			addInInstance = (AddIn)addInInst;

			if(connectMode == ext_ConnectMode.ext_cm_UISetup || connectMode == ext_ConnectMode.ext_cm_AfterStartup)
			{
				object []contextGUIDS = new object[] { };
				Commands commands = applicationObject.Commands;
				_CommandBars commandBars = (_CommandBars)applicationObject.CommandBars;

				try
				{
					// This registers the named command, which QueryStatus and Exec match as
					// "StudioSpell.Connect.StudioSpell", and puts it first on the Tools menu.
					Command command = commands.AddNamedCommand(addInInstance, "StudioSpell", "StudioSpell", "Executes the command for StudioSpell", true, 2, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported+(int)vsCommandStatus.vsCommandStatusEnabled);
					CommandBar toolsBar = commandBars["Tools"];
					command.AddControl(toolsBar, 1);
					
				}
				catch(System.Exception ex)
				{
					MessageBox.Show(ex.Message+" "+ex.StackTrace);
				}	
			}
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
		}
		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification that the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}
		
		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref Array custom)
		{
		}
		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref Array custom)
		{
		}
		
		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			if(neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
			{
				if(commandName == "StudioSpell.Connect.StudioSpell")
				{
					status = vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
					return;
				}
			}
		}

		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
		/// <param term='commandName'>The name of the command to execute.</param>
		/// <param term='executeOption'>Describes how the command should be run.</param>
		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
		/// <seealso class='Exec' />
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			try{
				handled = false;
				if(executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
				{
					if(commandName == "StudioSpell.Connect.StudioSpell")
					{
						
						EvalSplash splash = new EvalSplash();
						
						// The splash is shown only when the stored license key fails validation.
						if(!splash.processKey(splash.getCurrentLicenseKey())){
							splash.ShowDialog();
						}
						
						if(CurrentProject!=null){
							// The options are loaded from the project folder on every invocation,
							// so each project keeps its own settings.
							string path = CurrentProject.Properties.Item("FullPath").Value.ToString()+"\\";
							
							options.Load(path);

							if(options.ShowSummary)
								handled = ShowSummaryPage();


							else
								handled = dialogSpell();
						}
						else{
							handled = true;
						}
					
						
						return;
					}
				}
			}
			catch(Exception ex){
				MessageBox.Show(ex.Message+" "+ex.StackTrace);
			}
		}

		private void OnCancelClicked(object s, EventArgs e){
			summaryClosed = true;
			summary.ShowInterrupt();
		}

		/// <summary>
		/// The tool window is created once. Later calls only show it again. The first refresh runs
		/// either now, if the control's handle already exists, or from HandleCreated. Invoke needs
		/// a handle, which is why a refresh has to wait for one.
		/// </summary>
		private bool ShowSummaryPage()
		{
			try{
				if(m_TheToolWindow!=null){
					m_TheToolWindow.Visible = true;
					summaryClosed = false;
				}
				else{
					ConstructWindow();
					
					
					summary.progress = progress;
					summary.optionsButton.Click += new EventHandler(OnOptionsClicked);
					summary.cancelButton.Click += new EventHandler(OnCancelClicked);
					summary.RefreshClicked += new EventHandler(OnSummaryRefresh);
					summary.UserOptions = options;
					summary.CheckDocumentClicked += new ErrorSummary.CheckDocumentEventHandler(OnCheckDocumentClicked);
			
					
					summaryClosed = false;
					if(summary.IsHandleCreated){
						OnSummaryRefresh(null,null);
					}
					summary.HandleCreated += new EventHandler(summary_HandleCreated);
				}
			}
			catch(Exception ex){
				MessageBox.Show(ex.Message+" "+ex.StackTrace);
			}

			return true;
		}

		private void summary_HandleCreated(object sender, EventArgs e) {
			OnSummaryRefresh(null,null);
		}

		/// <summary>
		/// Each refresh starts a new worker thread. An earlier worker still running is told to stop,
		/// and the new one waits for it to end before it starts a new table.
		/// </summary>
		private void OnSummaryRefresh(object s, EventArgs e){
			System.Threading.Thread previous = summaryCreatorThread;
			summaryClosed = true;
			summaryCreatorThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(CreateSummary));
			summary.ShowCheckingMessage();
			
			summaryCreatorThread.Start(previous);
		}


		private void OnCheckDocumentClicked(object s, CheckDocumentEventArgs e){
			openInTextView((ProjectItem)e.Document);
			checkDocument(((ProjectItem)e.Document).Document);

			if(options.ModalDialog)
				summary.Focus();
		}

		private void OnSummaryClosing(object s, CancelEventArgs e)
		{
			summaryClosed = true;
		}


		public delegate void UpdateSummaryDelegate(Hashtable documentErrors);

		private void updateSummaryPage(Hashtable documentErrors){
			summary.SetErrors(documentErrors);
			summary.Focus(); // so  it's in front of the solution explorer again if they lost it
		}

		private int countProjectItems(ProjectItems projectItems, int count){
			foreach (ProjectItem projectItem in projectItems)
			{
				count++;
				if(projectItem.ProjectItems!=null){
					count = countProjectItems(projectItem.ProjectItems, count);
				}
			}
			return count;
		}

		/// <summary>
		/// Runs on its own thread, started by OnSummaryRefresh, once the previous worker has ended.
		/// It fills documentErrors for every checkable project item and then hands the table to the
		/// tool window through Invoke. The window must only be touched through Invoke from here.
		/// </summary>
		private void CreateSummary(object previous)
		{
			if(previous != null)
				((System.Threading.Thread)previous).Join();
			documentErrors = new Hashtable();
			summaryClosed = false;
			try{
				progress.Value = 1;
				
				if(CurrentProject != null)
				{
					
					IEnumerator projectItemsEnumerator = CurrentProject.ProjectItems.GetEnumerator();
					int count = countProjectItems(CurrentProject.ProjectItems, 0);
					
					progress.Value = 4;
					numberChecked = 0;

					Document activeDoc = applicationObject.ActiveDocument;

					
					silentCheck(projectItemsEnumerator, documentErrors,count);
					
					if(activeDoc!= null)
						activeDoc.Activate();

					// summaryClosed is set by Cancel or by closing the summary. In that case the
					// results are dropped rather than pushed to a window the user has left.
					if(!summaryClosed){
						try{
							summary.Invoke(new UpdateSummaryDelegate(updateSummaryPage), new Object[] { documentErrors });
						}
						catch(Exception){}
					}
					summaryClosed = false;

					if(projectItemsEnumerator is IDisposable) {
						((IDisposable) projectItemsEnumerator).Dispose();
					}

					documentErrors = null;// so nobody updates the ui while we're not looking (and potentially causes a crash)
				}
				else{
					MessageBox.Show("Sorry, current project couldn't be accessed, please reopen the solution and try again.");
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message+" "+ex.StackTrace);
			}
		}

		private void silentCheck(IEnumerator projectItems, Hashtable documentErrors, int numberToCheck)
		{
			try
			{
			// The summary loop stops between items once summaryClosed is set. The item being
			// checked still finishes.
			while (projectItems.MoveNext() && !summaryClosed)
			{
				ProjectItem projectItem = (ProjectItem)projectItems.Current;
						
				//	recurse
				if(projectItem.ProjectItems!=null)
				{
					silentCheck(projectItem.ProjectItems.GetEnumerator(), documentErrors, numberToCheck);
				}
						
				string[] nameParts = projectItem.Name.Split('.');

				// The type is the text after the last dot. A name with no dot yields the whole
				// name, which then only matches if it appears in the options list.
				if(isCheckableType(nameParts[nameParts.Length-1]))
				{
					// The XML-type check comes first. Web pages, resx and xml are never treated as
					// code files.
					CheckerEngine.IsCodeFile = !isXMLType(nameParts[nameParts.Length-1]);
					CheckerEngine.IsCodeFileVB = false;
					if(CheckerEngine.IsCodeFile)
					{
						// Any extension that contains "vb", in any case, is treated as VB code
						// rather than C-style code.
						if(nameParts[nameParts.Length-1].ToLower().IndexOf("vb") > -1)
						{
							CheckerEngine.IsCodeFile = false;
							CheckerEngine.IsCodeFileVB = true;
						}
					}
					CheckerEngine.IsRESXFile = nameParts[nameParts.Length-1] == "resx";
					CheckerEngine.IsWebPage = isWebPageType(nameParts[nameParts.Length-1]);
					CheckerEngine.IgnoreXML = isXMLType(nameParts[nameParts.Length-1]);
					// All options are copied onto the shared checker before every file, because
					// the previous file's type flags are still set on it.
					CheckerEngine.SetUserDictionary(getUserDictionaryPath(projectItem.ContainingProject));
					CheckerEngine.SetIgnoreCapitalizedWords(options.IgnoreCapitalized);
					CheckerEngine.IgnoreURLsAndEmailAddresses = options.IgnoreURLs;
					CheckerEngine.AllowMixedCase = options.AllowMixedCase;
					CheckerEngine.WarnDuplicates = options.WarnDuplicates;
					CheckerEngine.IgnoreWordsWithDigits = options.IgnoreWordsWithDigits;
					CheckerEngine.StoreIgnoreAlls = options.StoreIgnoreAlls;
					CheckerEngine.IgnoreWordsWithNoSuggestions = options.IgnoreNonSenseStrings;
					CheckerEngine.CheckOnlyAPIComments = options.CheckOnlyAPIComments;
					preCheck(projectItem, CheckerEngine, documentErrors);
					numberChecked++;
					// Progress starts at 4 after the item count. With 10 items, the third one
					// checked gives 4+3*100/10 = 34, and the last gives 104. numberToCheck counts
					// every item, checkable or not, so the bar may never reach the end. A count of
					// zero cannot get here, because the loop body needs at least one item.
					progress.Value = 4+numberChecked*100/numberToCheck;
				}

				
			}
			}catch(Exception ex){
				MessageBox.Show(ex.ToString()+" : "+ex.Message+" @ "+ex.StackTrace);
			}

			if(projectItems is IDisposable) {
				((IDisposable) projectItems).Dispose();
			}
		}

		/// <summary>
		/// The summary is focused again after a delay on a separate thread, because the editor
		/// takes focus back when the dialog finishes.
		/// </summary>
		private void OnSpellCheckFinished(object sender, SpellCheckEventArgs e)
		{
			if(options.ShowSummary && summary!=null){
				summary.Focus();
				System.Threading.Thread refocuser = new System.Threading.Thread(new ThreadStart(Refocuser));
				refocuser.Start();
			}
		}

		private void Refocuser() {

			System.Threading.Thread.Sleep(1000);

			try{
				if(summary != null){
					summary.Invoke(new NoArgsDelegate(focusSummary));
				}
			}
			catch(Exception){}

		}

		private void focusSummary()
		{
			summary.Focus();
		}

		private bool continuousSpell()
		{
			Document doc = applicationObject.ActiveDocument;
			if(doc==null)
				return false;

			Zallavio.RapidSpell.RapidSpellGUIQuickClick guiClick = new RapidSpellGUIQuickClick();
			DocumentInterface docInter = new DocumentInterface((TextDocument)doc.Object("TextDocument"));
			guiClick.ThirdPartyTextComponentToCheck = docInter;
			docInter.SelectionStart = 0;
			docInter.SelectionLength = 0;
			guiClick.Check();
			guiClick.Show();

			return true;
		}

		private delegate void NoArgsDelegate();

		/// <summary>
		/// Project item indexes are 1-based in the automation model. 0 means not found or an error.
		/// </summary>
		private int getIndexOfProjectItem(ProjectItem item, Project project){
			try{
				for (int i=1;i<=project.ProjectItems.Count;i++)
				{
					if(project.ProjectItems.Item(i).Equals(item))
						return i;
				}
			}catch(Exception e){
				MessageBox.Show(e.Message+" @ "+e.StackTrace);
			}
			return 0;
		}

		private bool openInTextView(ProjectItem projectItem)
		{
			string viewKind = EnvDTE.Constants.vsViewKindTextView;
			projectItem.Open(viewKind);
			projectItem.Document.Activate();
			return true;
		}

		internal Zallavio.RapidSpell.RapidSpellChecker CheckerEngine
		{
			get{
				if(rs == null)
				{
					rs = new Zallavio.RapidSpell.RapidSpellChecker();
				}
				return rs;
			}
		}

		internal Zallavio.RapidSpell.RapidSpellDialog RSD
		{
			get{
				if(rsd == null)
				{
					rsd = new Zallavio.RapidSpell.RapidSpellDialog();
					rsd.SpellCheckFinished += new Zallavio.RapidSpell.RapidSpellDialog.SpellCheckEventHandler(OnSpellCheckFinished);
					rsd.OptionsButtonClicked += new EventHandler(OnOptionsClicked);
				}
				return rsd;
			}
		}

		private void OnOptionsClicked(object s, System.EventArgs e)
		{
			ShowOptions();
		}

		private void ShowOptions()
		{
			OptionsForm optionsForm = new OptionsForm(options, CurrentProject);
			optionsForm.ShowDialog();
			if (!optionsForm.cancelled){
				options.Save();
			}
			optionsForm.Dispose();
		}

		/// <summary>
		/// Prefers the project of the active document. It falls back to the first selected project
		/// in Solution Explorer, and returns null after a message if none is selected.
		/// </summary>
		internal Project CurrentProject
		{
			get{

				Project currentProject=null;
				// Documents outside any project have a containing project with an empty FullName.
				if(applicationObject.ActiveDocument == null || applicationObject.ActiveDocument.ProjectItem.ContainingProject.FullName == "")
				{
					
					Array projects = (Array)applicationObject.ActiveSolutionProjects;
					if(projects.Length > 0)
						currentProject = (Project)projects.GetValue(0);
					else
					{
						MessageBox.Show("Please select a project first in the solution explorer.");
						return null;
					}
				}
				else
				{
					currentProject  = applicationObject.ActiveDocument.ProjectItem.ContainingProject;
				}
				return currentProject;
			}
		}

		private bool isCheckableType(String type){
			foreach(string fileType in options.GetFileExtensions())
			{
				if(type == fileType)
					return true;
			}return false;
		}

		private bool isXMLType(String type){
			return (type == "aspx" || type == "ascx" || type == "htm" || type == "html" || type == "asp" || type == "resx" || type == "xml");
		}

		private bool isWebPageType(String type){
			return (type == "aspx" || type == "asp" || type == "html" || type == "htm");
		}



		private void CreateToolWindow(System.Windows.Forms.UserControl control, String caption, String guid)
		{
			try
			{
				int height = control.Height;
				int width = control.Width;
				object controlObject = null;
				string guidPosition = "{F5C58CE3-FC44-4809-9838-61553E45CD26}";
				
				Windows2 win2 = (Windows2) applicationObject.Windows;
				
				Assembly objAssembly =  Assembly.GetExecutingAssembly();

				//Create Window
				try
				{					
					// The created control comes back through controlObject. The summary field is
					// replaced by that instance, so the one built in ConstructWindow is not the
					// one shown.
					m_TheToolWindow = win2.CreateToolWindow2(addInInstance, objAssembly.Location, "StudioSpell.ErrorSummary", ResConst.ToolWinCaption, guidPosition, ref controlObject);
					this.summary = (ErrorSummary)(controlObject);
				}
				catch(Exception e)
				{
					MessageBox.Show("An exception occurred while creating the tool window: "+e.Message);
				}

			
				// If creation failed above, m_TheToolWindow is still null here, and the outer
				// catch reports it.
				m_TheToolWindow.SetTabPicture(Resource.ToolWindowBmp.GetHbitmap());
				m_TheToolWindow.Visible = true;
				try{
					m_TheToolWindow.Width = width;
				    m_TheToolWindow.Height = height;
				}
				catch{}
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message+" "+e.StackTrace);
			}
		}

		private void ConstructWindow(){
			summary = new ErrorSummary();
			CreateToolWindow(summary, "Error Summary", StudioSpell.ResConst.ToolWinGUID);
		}

		/// <summary>
		/// Checks the active document, then, if CycleDocs is set, offers the other project files. A
		/// cancel suppresses the final "finished" dialog. Always returns true, so the command
		/// counts as handled.
		/// </summary>
		private bool dialogSpell()
		{
			bool showFinished = true;
			bool cancelled = false;
			Document doc = null;
			try{
				doc = applicationObject.ActiveDocument;
				doc.Activate();
				string[] nameParts = doc.ProjectItem.Name.Split('.');

				// doc is dereferenced on the line above, so a missing active document ends up in
				// the catch and the active file is skipped.
				if(doc != null && isCheckableType(nameParts[nameParts.Length-1]))
					cancelled = checkDocument(doc);
				
				if(cancelled)
					showFinished = false;

			}catch(Exception ){
				// no active document probably...
			}

			if(options.CycleDocs)
			{
				try{
					IEnumerator projectItemsEnumerator = CurrentProject.ProjectItems.GetEnumerator();
					checkProjectItems(projectItemsEnumerator, doc, cancelled, out showFinished, CurrentProject);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.ToString()+" : "+ex.Message+":"+ex.StackTrace);
				}
			}
			
			bool showOptions = false;
			if(showFinished)
				showOptions = FinishedDialog.ShowMesgDialog();
			if(showOptions)
				ShowOptions();
				
			
			return true;
		}

		private bool preCheck(ProjectItem projectItem, Zallavio.RapidSpell.RapidSpellChecker engine)
		{
			return preCheck(projectItem, engine, null);
		}
		/// <summary>
		/// Reads an item's text and runs the checker over it. An unsaved open document is read from
		/// the editor, so unsaved edits are checked. Anything else is read from disk. If docErrors
		/// is null, returns whether any misspelling exists. Otherwise it adds each distinct
		/// misspelt word to the item's list. Returns false when the file is missing on disk.
		/// Returns true on any exception, so a failing file counts as having errors.
		/// </summary>
		private bool preCheck(ProjectItem projectItem, Zallavio.RapidSpell.RapidSpellChecker engine, Hashtable docErrors)
		{
			try
			{
				string documentText;
				if(projectItem.get_IsOpen(EnvDTE.Constants.vsViewKindCode) || projectItem.get_IsOpen(EnvDTE.Constants.vsViewKindDesigner))
				{
					if(!projectItem.Document.Saved)
					{
						// A document open in a designer has no usable text until it is switched to
						// its source or code view.
						if(projectItem.get_IsOpen(EnvDTE.Constants.vsViewKindDesigner))
						{
							openInTextView(projectItem);
							if(applicationObject.ActiveWindow.Object is HTMLWindow)
							{
								if(((HTMLWindow)applicationObject.ActiveWindow.Object).CurrentTab != vsHTMLTabs.vsHTMLTabsSource)
								{
									((HTMLWindow)applicationObject.ActiveWindow.Object).CurrentTab = vsHTMLTabs.vsHTMLTabsSource;
								}
							}
							else if(projectItem.get_IsOpen(EnvDTE.Constants.vsViewKindDesigner))
							{
								applicationObject.ExecuteCommand("View.ViewCode","");
							}
						}

						DocumentInterface docInt = new DocumentInterface((TextDocument)projectItem.Document.Object("TextDocument"));
					
						documentText = docInt.Text;
						
						

					}
					else{
						if(!File.Exists(projectItem.get_FileNames(0)))
							return false;
						// The second argument makes StreamReader detect the encoding from the byte
						// order mark.
						StreamReader stream = new StreamReader(projectItem.get_FileNames(0),true);

						documentText = stream.ReadToEnd();
						stream.Close();
					}
				}
				else { 
					if(!File.Exists(projectItem.get_FileNames(0)))
						return false;

						StreamReader stream = new StreamReader(projectItem.get_FileNames(0),true);
						documentText = stream.ReadToEnd();
						stream.Close();
				}

				engine.Check(documentText);
				if(docErrors==null){
					
				// Only the first bad word matters for the yes/no answer.
				if(engine.NextBadWord()!=null)
						return true;
				else 
					return false;
				}
				else{
					BadWord word;
					bool error= false;
					while((word = engine.NextBadWord()) != null){
						error= true;
						if(docErrors[projectItem]==null)
							docErrors[projectItem] = new System.Collections.ArrayList();

						if(!((System.Collections.ArrayList)docErrors[projectItem]).Contains(word.Word))
							((System.Collections.ArrayList)docErrors[projectItem]).Add(word.GetWord());
					}
					return error;
				}

			}catch(Exception ex){
				MessageBox.Show("Sorry, couldn't check "+projectItem.Name+" for errors.("+ex.Message+" "+ex.StackTrace+")");
				return true;
			}
		}

		/// <summary>
		/// Asks, item by item, whether to check each checkable file, skipping the active document
		/// that was already checked. Returns true once the user cancels. showFinished is false
		/// whenever a cancel happened, including one inside a nested call.
		/// </summary>
		private bool checkProjectItems(IEnumerator projectItems, Document activeDoc, bool cancelled, out bool showFinished, Project project)
		{
			if(cancelled)
				showFinished = false;
			else showFinished = true;

			try{
			while (projectItems.MoveNext() && !cancelled)
			{
					ProjectItem projectItem = (ProjectItem)projectItems.Current;
						
					//	recurse
					if(projectItem.ProjectItems!=null)
					{
						// The cancel result from the child items is carried forward, so cancelling
						// inside a folder also stops the outer loop.
						cancelled = checkProjectItems(projectItem.ProjectItems.GetEnumerator(), activeDoc,cancelled, out showFinished, project);
						
					}
						
					string[] nameParts = projectItem.Name.Split('.');

					if(activeDoc == null || !activeDoc.ProjectItem.Equals(projectItem))//already checked active one
					{
						
						if(isCheckableType(nameParts[nameParts.Length-1]))
						{
							if(!cancelled)
							{
								bool mayHaveErrors = true;
								if(options.PreCheckDocument)
								{
									// do a pre-check, see if they'd like us to parse it
									CheckerEngine.IsCodeFile = !isXMLType(nameParts[nameParts.Length-1]);
									CheckerEngine.IsCodeFileVB = false;
									if(CheckerEngine.IsCodeFile)
									{
										if(nameParts[nameParts.Length-1].ToLower().IndexOf("vb") > -1)
										{
											CheckerEngine.IsCodeFile = false;
											CheckerEngine.IsCodeFileVB = true;
										}
									}
									CheckerEngine.IsRESXFile = nameParts[nameParts.Length-1] == "resx";
									CheckerEngine.IsWebPage = isWebPageType(nameParts[nameParts.Length-1]);
									CheckerEngine.IgnoreXML = isXMLType(nameParts[nameParts.Length-1]);
									CheckerEngine.SetIgnoreCapitalizedWords(options.IgnoreCapitalized);
									CheckerEngine.IgnoreURLsAndEmailAddresses = options.IgnoreURLs;
									CheckerEngine.AllowMixedCase = options.AllowMixedCase;
									CheckerEngine.WarnDuplicates = options.WarnDuplicates;
									CheckerEngine.IgnoreWordsWithDigits = options.IgnoreWordsWithDigits;
									CheckerEngine.SetUserDictionary(getUserDictionaryPath(projectItem.ContainingProject));
									CheckerEngine.StoreIgnoreAlls = options.StoreIgnoreAlls;
									CheckerEngine.IgnoreWordsWithNoSuggestions = options.IgnoreNonSenseStrings;
									CheckerEngine.CheckOnlyAPIComments = options.CheckOnlyAPIComments;

									mayHaveErrors = preCheck(projectItem, CheckerEngine);
								}
								
								// Without a pre-check, mayHaveErrors stays true and every checkable
								// file is offered. With a pre-check, only files that have errors
								// are offered.
								if(mayHaveErrors)
								{
									DialogResult result = MessageBox.Show("Spell check: "+projectItem.Name+"?"+ (options.PreCheckDocument?" It has errors.":""),"Continue Checking?", MessageBoxButtons.YesNoCancel);
									if(result == DialogResult.Cancel)
									{
										showFinished = false;
										cancelled = true;
										break;
									}
									if(result == DialogResult.Yes)
									{
										openInTextView(projectItem);
										cancelled = checkDocument(projectItem.Document);
										if(cancelled)
											showFinished = false;
									}
								}
							}
						}
					}
					
				}
			}catch(Exception ex){
				MessageBox.Show(ex.ToString()+" : "+ex.Message+" @ "+ex.StackTrace);
			}

			if(projectItems is IDisposable) {
				((IDisposable) projectItems).Dispose();
			}

			return cancelled;

		}

		/// <summary>
		/// Checks one document in the dialog and returns true if the user cancelled. A null
		/// document returns false. The caret is moved to the start for the check and put back
		/// afterwards.
		/// </summary>
		private bool checkDocument(Document doc)
		{
			if(doc != null)
			{
				// HTML pages are switched to the Source tab, and designer views to code, so the
				// dialog checks the markup or code text.
				if(applicationObject.ActiveWindow.Object is HTMLWindow)
				{
					if(((HTMLWindow)applicationObject.ActiveWindow.Object).CurrentTab != vsHTMLTabs.vsHTMLTabsSource)
					{
						((HTMLWindow)applicationObject.ActiveWindow.Object).CurrentTab = vsHTMLTabs.vsHTMLTabsSource;
					}
				}
				else if(doc.ProjectItem.get_IsOpen(EnvDTE.Constants.vsViewKindDesigner))
				{
					applicationObject.ExecuteCommand("View.ViewCode","");
				}
						
				string fileName = doc.FullName;

				string[] nameParts = fileName.Split('.');
				RSD.IsCodeFile = !isXMLType(nameParts[nameParts.Length-1]);
				RSD.IsCodeFileVB = false;
				if(RSD.IsCodeFile)
				{
					if(nameParts[nameParts.Length-1].ToLower().IndexOf("vb") > -1)
					{
						RSD.IsCodeFile = false;
						RSD.IsCodeFileVB = true;
					}
				}
				RSD.IsRESXFile = nameParts[nameParts.Length-1] == "resx";
				RSD.IsWebPage = isWebPageType(nameParts[nameParts.Length-1]);
				RSD.IgnoreXML = isXMLType(nameParts[nameParts.Length-1]);

				DocumentInterface docInter = new DocumentInterface((TextDocument)doc.Object("TextDocument"));
				RSD.ThirdPartyTextComponentToCheck = docInter;
				int oldPos = docInter.SelectionStart;
				docInter.SelectionStart = 0;
				docInter.SelectionLength = 0;
				RSD.UserDictionaryFile = getUserDictionaryPath(doc.ProjectItem.ContainingProject);
				RSD.IncludeUserDictionaryInSuggestions = true;
				RSD.IgnoreCapitalizedWords = options.IgnoreCapitalized;
				RSD.IgnoreURLsAndEmailAddresses = options.IgnoreURLs;
				RSD.AllowMixedCase = options.AllowMixedCase;
				RSD.WarnDuplicates = options.WarnDuplicates;
				RSD.IgnoreWordsWithDigits = options.IgnoreWordsWithDigits;
				RSD.StoreIgnoreAlls = options.StoreIgnoreAlls;
				RSD.IgnoreNonSenseStrings = options.IgnoreNonSenseStrings;
				RSD.CheckOnlyAPIComments = options.CheckOnlyAPIComments;
				
				RSD.Modal = options.ModalDialog;
				// The add-in shows its own finished dialog once all documents are done, so the
				// per-document box is turned off.
				RSD.ShowFinishedBoxAtEnd = false;
				bool cancelled = RSD.Check();
				docInter.SelectionStart = oldPos;

				return cancelled;
			}
			return false;
		}

		private String getUserDictionaryPath(Project p)
		{
			return options.GetUserDictionaryPath(p);
		}

	}

	#endregion
}
