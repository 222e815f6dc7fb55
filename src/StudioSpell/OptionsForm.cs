/*
 * Lets the user edit a UserOptions object in a fixed-size dialog. The constructor copies each
 * setting into its check box or text box, and okButton_Click copies every control back, so a
 * setting added on one side must be added on the other. The only link between controls is that the
 * store-in-project box makes the dictionary path read-only. After the dialog closes, the caller
 * reads cancelled to learn whether the options were written.
 */
using System;
using System.Windows.Forms;

namespace StudioSpell
{
	/// <summary>
	/// The options dialog, with one control for each setting. OK writes them back to the
	/// options and clears cancelled; Cancel or closing the window changes nothing.
	/// </summary>
	public class OptionsForm : System.Windows.Forms.Form
	{
		private CheckBox showSummaryCheckBox;
		private CheckBox modalDialogCheckBox;
		private CheckBox cycleDocsCheckBox;
		private CheckBox preCheckDocumentCheckBox;
		private CheckBox storeOptionsInProjectCheckBox;
		private CheckBox storeUserDictionaryInProjectCheckBox;
		private CheckBox storeIgnoreAllsCheckBox;
		private CheckBox ignoreWordsWithDigitsCheckBox;
		private CheckBox ignoreURLsCheckBox;
		private CheckBox ignoreCapitalizedCheckBox;
		private CheckBox allowMixedCaseCheckBox;
		private CheckBox warnDuplicatesCheckBox;
		private CheckBox ignoreNonSenseStringsCheckBox;
		private CheckBox checkOnlyAPICommentsCheckBox;
		private Label userDictionaryPathLabel;
		private TextBox userDictionaryPathText;
		private Label fileExtensionsLabel;
		private TextBox fileExtensionsText;
		private Button okButton;
		private Button cancelButton;
		private UserOptions options;
		/// <summary>
		/// Starts true and only okButton_Click clears it, so Cancel, the Esc key (through
		/// CancelButton) and the close box all leave it set without handlers of their own.
		/// </summary>
		public bool cancelled = true;

		/// <summary>
		/// The dictionary box shows the dictionary the options give for the project: the
		/// project's own file, not editable, while it is kept in the project.
		/// </summary>
		public OptionsForm(UserOptions options, EnvDTE.Project project)
		{
			InitializeComponent();
			this.options = options;
			showSummaryCheckBox.Checked = options.ShowSummary;
			modalDialogCheckBox.Checked = options.ModalDialog;
			cycleDocsCheckBox.Checked = options.CycleDocs;
			preCheckDocumentCheckBox.Checked = options.PreCheckDocument;
			storeOptionsInProjectCheckBox.Checked = options.StoreOptionsInProject;
			// InitializeComponent has already attached the CheckedChanged handler, so setting true
			// here fires it and makes the path box read-only. Setting false changes nothing, which
			// matches the box's default editable state.
			storeUserDictionaryInProjectCheckBox.Checked = options.StoreUserDictionaryInProject;
			storeIgnoreAllsCheckBox.Checked = options.StoreIgnoreAlls;
			ignoreWordsWithDigitsCheckBox.Checked = options.IgnoreWordsWithDigits;
			ignoreURLsCheckBox.Checked = options.IgnoreURLs;
			ignoreCapitalizedCheckBox.Checked = options.IgnoreCapitalized;
			allowMixedCaseCheckBox.Checked = options.AllowMixedCase;
			warnDuplicatesCheckBox.Checked = options.WarnDuplicates;
			ignoreNonSenseStringsCheckBox.Checked = options.IgnoreNonSenseStrings;
			checkOnlyAPICommentsCheckBox.Checked = options.CheckOnlyAPIComments;
			userDictionaryPathText.Text = options.GetUserDictionaryPath(project);
			// The extension list is joined with a comma and a space, so a list of cs and vb shows
			// as "cs, vb".
			fileExtensionsText.Text = string.Join(", ", (string[])options.GetFileExtensions().ToArray(typeof(string)));
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.showSummaryCheckBox = new System.Windows.Forms.CheckBox();
			this.modalDialogCheckBox = new System.Windows.Forms.CheckBox();
			this.cycleDocsCheckBox = new System.Windows.Forms.CheckBox();
			this.preCheckDocumentCheckBox = new System.Windows.Forms.CheckBox();
			this.storeOptionsInProjectCheckBox = new System.Windows.Forms.CheckBox();
			this.storeUserDictionaryInProjectCheckBox = new System.Windows.Forms.CheckBox();
			this.storeIgnoreAllsCheckBox = new System.Windows.Forms.CheckBox();
			this.ignoreWordsWithDigitsCheckBox = new System.Windows.Forms.CheckBox();
			this.ignoreURLsCheckBox = new System.Windows.Forms.CheckBox();
			this.ignoreCapitalizedCheckBox = new System.Windows.Forms.CheckBox();
			this.allowMixedCaseCheckBox = new System.Windows.Forms.CheckBox();
			this.warnDuplicatesCheckBox = new System.Windows.Forms.CheckBox();
			this.ignoreNonSenseStringsCheckBox = new System.Windows.Forms.CheckBox();
			this.checkOnlyAPICommentsCheckBox = new System.Windows.Forms.CheckBox();
			this.userDictionaryPathLabel = new System.Windows.Forms.Label();
			this.userDictionaryPathText = new System.Windows.Forms.TextBox();
			this.fileExtensionsLabel = new System.Windows.Forms.Label();
			this.fileExtensionsText = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// showSummaryCheckBox
			// 
			this.showSummaryCheckBox.Location = new System.Drawing.Point(8, 8);
			this.showSummaryCheckBox.Name = "showSummaryCheckBox";
			this.showSummaryCheckBox.Size = new System.Drawing.Size(240, 24);
			this.showSummaryCheckBox.Text = "Show the error summary";
			// 
			// modalDialogCheckBox
			// 
			this.modalDialogCheckBox.Location = new System.Drawing.Point(8, 32);
			this.modalDialogCheckBox.Name = "modalDialogCheckBox";
			this.modalDialogCheckBox.Size = new System.Drawing.Size(240, 24);
			this.modalDialogCheckBox.Text = "Show the spell-check dialog modally";
			// 
			// cycleDocsCheckBox
			// 
			this.cycleDocsCheckBox.Location = new System.Drawing.Point(8, 56);
			this.cycleDocsCheckBox.Name = "cycleDocsCheckBox";
			this.cycleDocsCheckBox.Size = new System.Drawing.Size(240, 24);
			this.cycleDocsCheckBox.Text = "Offer the project's other files";
			// 
			// preCheckDocumentCheckBox
			// 
			this.preCheckDocumentCheckBox.Location = new System.Drawing.Point(8, 80);
			this.preCheckDocumentCheckBox.Name = "preCheckDocumentCheckBox";
			this.preCheckDocumentCheckBox.Size = new System.Drawing.Size(240, 24);
			this.preCheckDocumentCheckBox.Text = "Offer only files with errors";
			// 
			// storeOptionsInProjectCheckBox
			// 
			this.storeOptionsInProjectCheckBox.Location = new System.Drawing.Point(8, 104);
			this.storeOptionsInProjectCheckBox.Name = "storeOptionsInProjectCheckBox";
			this.storeOptionsInProjectCheckBox.Size = new System.Drawing.Size(240, 24);
			this.storeOptionsInProjectCheckBox.Text = "Store the options in the project";
			// 
			// storeUserDictionaryInProjectCheckBox
			// 
			this.storeUserDictionaryInProjectCheckBox.Location = new System.Drawing.Point(8, 128);
			this.storeUserDictionaryInProjectCheckBox.Name = "storeUserDictionaryInProjectCheckBox";
			this.storeUserDictionaryInProjectCheckBox.Size = new System.Drawing.Size(240, 24);
			this.storeUserDictionaryInProjectCheckBox.Text = "Store the dictionary in the project";
			this.storeUserDictionaryInProjectCheckBox.CheckedChanged += new System.EventHandler(this.storeUserDictionaryInProjectCheckBox_CheckedChanged);
			// 
			// storeIgnoreAllsCheckBox
			// 
			this.storeIgnoreAllsCheckBox.Location = new System.Drawing.Point(8, 152);
			this.storeIgnoreAllsCheckBox.Name = "storeIgnoreAllsCheckBox";
			this.storeIgnoreAllsCheckBox.Size = new System.Drawing.Size(240, 24);
			this.storeIgnoreAllsCheckBox.Text = "Store Ignore Alls in the dictionary";
			// 
			// ignoreWordsWithDigitsCheckBox
			// 
			this.ignoreWordsWithDigitsCheckBox.Location = new System.Drawing.Point(252, 8);
			this.ignoreWordsWithDigitsCheckBox.Name = "ignoreWordsWithDigitsCheckBox";
			this.ignoreWordsWithDigitsCheckBox.Size = new System.Drawing.Size(240, 24);
			this.ignoreWordsWithDigitsCheckBox.Text = "Ignore words with digits";
			// 
			// ignoreURLsCheckBox
			// 
			this.ignoreURLsCheckBox.Location = new System.Drawing.Point(252, 32);
			this.ignoreURLsCheckBox.Name = "ignoreURLsCheckBox";
			this.ignoreURLsCheckBox.Size = new System.Drawing.Size(240, 24);
			this.ignoreURLsCheckBox.Text = "Ignore URLs and e-mail addresses";
			// 
			// ignoreCapitalizedCheckBox
			// 
			this.ignoreCapitalizedCheckBox.Location = new System.Drawing.Point(252, 56);
			this.ignoreCapitalizedCheckBox.Name = "ignoreCapitalizedCheckBox";
			this.ignoreCapitalizedCheckBox.Size = new System.Drawing.Size(240, 24);
			this.ignoreCapitalizedCheckBox.Text = "Ignore capitalized words";
			// 
			// allowMixedCaseCheckBox
			// 
			this.allowMixedCaseCheckBox.Location = new System.Drawing.Point(252, 80);
			this.allowMixedCaseCheckBox.Name = "allowMixedCaseCheckBox";
			this.allowMixedCaseCheckBox.Size = new System.Drawing.Size(240, 24);
			this.allowMixedCaseCheckBox.Text = "Allow mixed case";
			// 
			// warnDuplicatesCheckBox
			// 
			this.warnDuplicatesCheckBox.Location = new System.Drawing.Point(252, 104);
			this.warnDuplicatesCheckBox.Name = "warnDuplicatesCheckBox";
			this.warnDuplicatesCheckBox.Size = new System.Drawing.Size(240, 24);
			this.warnDuplicatesCheckBox.Text = "Warn of repeated words";
			// 
			// ignoreNonSenseStringsCheckBox
			// 
			this.ignoreNonSenseStringsCheckBox.Location = new System.Drawing.Point(252, 128);
			this.ignoreNonSenseStringsCheckBox.Name = "ignoreNonSenseStringsCheckBox";
			this.ignoreNonSenseStringsCheckBox.Size = new System.Drawing.Size(240, 24);
			this.ignoreNonSenseStringsCheckBox.Text = "Ignore words with no suggestions";
			// 
			// checkOnlyAPICommentsCheckBox
			// 
			this.checkOnlyAPICommentsCheckBox.Location = new System.Drawing.Point(252, 152);
			this.checkOnlyAPICommentsCheckBox.Name = "checkOnlyAPICommentsCheckBox";
			this.checkOnlyAPICommentsCheckBox.Size = new System.Drawing.Size(240, 24);
			this.checkOnlyAPICommentsCheckBox.Text = "Check only documentation comments";
			// 
			// userDictionaryPathLabel
			// 
			this.userDictionaryPathLabel.Location = new System.Drawing.Point(8, 184);
			this.userDictionaryPathLabel.Name = "userDictionaryPathLabel";
			this.userDictionaryPathLabel.Size = new System.Drawing.Size(484, 16);
			this.userDictionaryPathLabel.Text = "User dictionary:";
			// 
			// userDictionaryPathText
			// 
			this.userDictionaryPathText.Location = new System.Drawing.Point(8, 200);
			this.userDictionaryPathText.Name = "userDictionaryPathText";
			this.userDictionaryPathText.Size = new System.Drawing.Size(484, 20);
			// 
			// fileExtensionsLabel
			// 
			this.fileExtensionsLabel.Location = new System.Drawing.Point(8, 228);
			this.fileExtensionsLabel.Name = "fileExtensionsLabel";
			this.fileExtensionsLabel.Size = new System.Drawing.Size(484, 16);
			this.fileExtensionsLabel.Text = "File extensions to check:";
			// 
			// fileExtensionsText
			// 
			this.fileExtensionsText.Location = new System.Drawing.Point(8, 244);
			this.fileExtensionsText.Name = "fileExtensionsText";
			this.fileExtensionsText.Size = new System.Drawing.Size(484, 20);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(336, 276);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(416, 276);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Text = "Cancel";
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(500, 308);
			this.Controls.Add(this.showSummaryCheckBox);
			this.Controls.Add(this.modalDialogCheckBox);
			this.Controls.Add(this.cycleDocsCheckBox);
			this.Controls.Add(this.preCheckDocumentCheckBox);
			this.Controls.Add(this.storeOptionsInProjectCheckBox);
			this.Controls.Add(this.storeUserDictionaryInProjectCheckBox);
			this.Controls.Add(this.storeIgnoreAllsCheckBox);
			this.Controls.Add(this.ignoreWordsWithDigitsCheckBox);
			this.Controls.Add(this.ignoreURLsCheckBox);
			this.Controls.Add(this.ignoreCapitalizedCheckBox);
			this.Controls.Add(this.allowMixedCaseCheckBox);
			this.Controls.Add(this.warnDuplicatesCheckBox);
			this.Controls.Add(this.ignoreNonSenseStringsCheckBox);
			this.Controls.Add(this.checkOnlyAPICommentsCheckBox);
			this.Controls.Add(this.userDictionaryPathLabel);
			this.Controls.Add(this.userDictionaryPathText);
			this.Controls.Add(this.fileExtensionsLabel);
			this.Controls.Add(this.fileExtensionsText);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "StudioSpell Options";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void storeUserDictionaryInProjectCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only editability follows the box; its text is left alone. Unticking it keeps the
			// project's path in the box, and okButton_Click writes whatever the box holds either
			// way.
			userDictionaryPathText.ReadOnly = storeUserDictionaryInProjectCheckBox.Checked;
		}

		/// <summary>
		/// Writes every setting back. The dictionary path is written too while the project's own
		/// file is shown, so the options always hold a path to save.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			options.ShowSummary = showSummaryCheckBox.Checked;
			options.ModalDialog = modalDialogCheckBox.Checked;
			options.CycleDocs = cycleDocsCheckBox.Checked;
			options.PreCheckDocument = preCheckDocumentCheckBox.Checked;
			options.StoreOptionsInProject = storeOptionsInProjectCheckBox.Checked;
			options.StoreUserDictionaryInProject = storeUserDictionaryInProjectCheckBox.Checked;
			options.StoreIgnoreAlls = storeIgnoreAllsCheckBox.Checked;
			options.IgnoreWordsWithDigits = ignoreWordsWithDigitsCheckBox.Checked;
			options.IgnoreURLs = ignoreURLsCheckBox.Checked;
			options.IgnoreCapitalized = ignoreCapitalizedCheckBox.Checked;
			options.AllowMixedCase = allowMixedCaseCheckBox.Checked;
			options.WarnDuplicates = warnDuplicatesCheckBox.Checked;
			options.IgnoreNonSenseStrings = ignoreNonSenseStringsCheckBox.Checked;
			options.CheckOnlyAPIComments = checkOnlyAPICommentsCheckBox.Checked;
			options.UserDictionaryPath = userDictionaryPathText.Text;
			// Stored back through the list, so the extensions are trimmed as the options read them.
			options.FileExtensions = fileExtensionsText.Text;
			options.SetFileExtensions(options.GetFileExtensions());
			// This is cleared only after every write above, so if a setter throws, cancelled stays
			// true.
			cancelled = false;
		}
	}
}
