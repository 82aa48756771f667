/*
 * A Windows Forms window that lists the .odx XML files in a chosen folder and rewrites selected
 * ones so they are labelled with one subject name. Picking a folder fills the grid through
 * FillODXFiles, which parses each file to show whether it already holds subjects. The Label button
 * reloads the selected files and aborts if any already has subjects or uses the name. Otherwise it
 * adds a "Continuous Sampling" parent subject and a child subject with unused random IDs, adds one
 * channel per behavior, and prefixes event log names and variable labels with the subject name.
 * Each file is saved as a new file, and the grid is then refilled; every handler reads the folder
 * text box as its shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using Melbelor.Tools.VOS.OdxConverter.UI;
using Melbelor.Tools.VOS.OdxConverter.UI.Properties;

namespace Melbelor.Tools.VOS.OdxConverter
{
	/// <summary>
	/// The main form of the VOS component MelbelorODCConverter
	/// </summary>
	public class NCOdcMainForm : Form
	{
        /// <summary>
        /// These plain strings act as XML namespace names, so element lookups only match elements
        /// whose namespace is exactly one of these values.
        /// </summary>
        readonly XNamespace interChangeNamespace = "nxmlinterchange";
        readonly XNamespace codingSchemeNamespace = "nxmlvoscodingscheme";
        readonly XNamespace observationsNamespace = "nxmlvosobservations";
        readonly XNamespace variablelistNamespace = "nxmlvosvariablelist";

        /// <summary>
        /// Local element names; every coding-scheme lookup combines them with
        /// codingSchemeNamespace, so the same text in another namespace is not matched.
        /// </summary>
        readonly string codingSchemeTag = "CDS_VOSCODINGSCHEME";
        readonly string subjectsTag = "CDS_SUBJECTS";
        readonly string subjectTag = "CDS_SUBJECT";
        readonly string subjectNameTag = "CDS_ELE_NAME";
        readonly string subjectIsInactiveTag = "CDS_IS_INACTIVE";
        readonly string subjectIDTag = "CDS_ELE_ID";
        readonly string subjectParentNameTag = "CDS_ELE_PARENT_NAME";
        readonly string subjectParentIDTag = "CDS_ELE_PARENT_ID";
        readonly string subjectStartKeyCodeTag = "CDS_ELE_START_KEYCODE";
        readonly string subjectAddCommentTag = "CDS_ELE_ADD_COMMENT";
        readonly string subjectScoredTag = "CDS_ELE_SCORED";
        readonly string subjectGroupTag = "CDS_ELE_GROUP";
        readonly string subjectShowInCOOTag = "CDS_ELE_SHOW_IN_COO";
        readonly string subjectGroupMembershipTag = "CDS_ELE_GROUP_MEMBERSHIP";

        readonly string behaviorsTag = "CDS_BEHAVIORS";
        readonly string behaviorTag = "CDS_BEHAVIOR";
        /// <summary>
        /// Same text as subjectIDTag, so the Descendants search for subject IDs in BtnLabel_Click
        /// also collects behavior IDs, and new subject IDs avoid both.
        /// </summary>
        readonly string behaviorIDTag = "CDS_ELE_ID";

        readonly string variablesTag = "VL_VARIABLE_LIST";
        readonly string variableTag = "VL_VARIABLE";

        readonly string channelsTag = "CDS_CHANNELS";
        readonly string channelTag = "CDS_CHANNEL";
        readonly string channelSubjectIdAttTag = "CDS_SUBJECT_ID";
        readonly string channelBehaviorIdAttTag = "CDS_BEHAVIOR_ID";

        readonly string obsEventSubjectTag = "OBS_EVENT_SUBJECT";
        readonly string obsEventLogTag = "OBS_EVENT_LOG";
        /// <summary>
        /// Both NAME attributes are looked up with no namespace, unlike the elements that carry
        /// them.
        /// </summary>
        readonly string obsEventSubjectNameAttTag = "NAME";
        readonly string obsEventLogNameAttTag = "NAME";

        readonly string variableTypeTag = "VL_VARIABLE_TYPE";
        readonly string variableLabelTag = "VL_LABEL";

        /// <summary>
        /// Variables whose type text equals this exactly keep their label unprefixed; any other
        /// type gets the subject prefix.
        /// </summary>
        readonly string systemVariableTypeValue = "System";

        /// <summary>
        /// Name of the group subject that is added to every labelled file, and also the parent name
        /// stored on the child subject.
        /// </summary>
        readonly string continuousSamplingValue = "Continuous Sampling";

        #region Fields
        /// <summary>
        /// Source of the grid rows; the constructor and FillODXFiles address columns by index 0 and
        /// 1, relying on the column order this row type produces (file name first, subject flag
        /// second).
        /// </summary>
        private NCOdcSortableBindingList<NCOdcDataGridViewRow> m_odxFilesViewBindingList =
            new NCOdcSortableBindingList<NCOdcDataGridViewRow>();

        private IContainer components;
        private Label m_lblFolderLocation;
        private TextBox m_textBoxFolderLocation;
        private Button m_btnSelectFolder;
        private Button m_btnGoTo;
        private Label m_lblOdxFiles;
        private DataGridView m_dataGridViewOdxFiles;
        private Label m_lblSubjectName;
        private TextBox m_textBoxSubjectName;
        private Button m_btnLabel;
        private Button m_btnExit;
        #endregion

        #region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="NCOdcMainForm"/> class.
		/// </summary>
		public NCOdcMainForm()
		{
			InitializeComponent();

            // The column settings below index Columns[0] and [1], so they depend on this binding
            // having produced the columns.
            m_dataGridViewOdxFiles.DataSource = m_odxFilesViewBindingList;
            // With AutoSizeColumnsMode set to Fill, these weights split the width about 80/20
            // between the file name and the subject flag.
            m_dataGridViewOdxFiles.Columns[0].FillWeight = 80;
            m_dataGridViewOdxFiles.Columns[1].FillWeight = 20;
            foreach (DataGridViewColumn dataGridViewColumn in m_dataGridViewOdxFiles.Columns)
            {
                dataGridViewColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            }

            // Stays disabled until TextBoxSubjectName_TextChanged sees non-whitespace text.
            m_btnLabel.Enabled = false;
        }
		#endregion

        #region Private methods
        /// <summary>
        /// Rebuilds the grid from the .odx files directly in the folder shown in the text box. An
        /// unreadable file costs one error box but the remaining files are still listed; a
        /// folder-level failure such as an empty or missing path leaves the list empty and shows a
        /// single error.
        /// </summary>
        private void FillODXFiles()
        {
            m_odxFilesViewBindingList.Clear();
            try
            {
                // An empty or nonexistent folder path throws here and is handled by the outer
                // catch.
                string[] odxFiles = Directory.GetFiles(m_textBoxFolderLocation.Text, "*.odx");
                foreach (string file in odxFiles)
                {
                    try
                    {
                        string fileName = Path.GetFileName(file);
                        XElement xmlElement = XElement.Load(file);
                        // "Yes" only if some CDS_SUBJECTS element has a child element: an empty
                        // CDS_SUBJECTS, or none at all, gives "No".
                        string fileHasSubjectsText =
                            xmlElement.Descendants(codingSchemeNamespace + subjectsTag)
                                .Select(el => el.HasElements)
                                .Any(hasElements => hasElements) ? "Yes" : "No";
                        m_odxFilesViewBindingList.Add(
                            new NCOdcDataGridViewRow {FileName = fileName, Subject = fileHasSubjectsText});
                    }
                    catch (Exception)
                    {
                        // Shown once per bad file, so a folder with three unparsable files shows
                        // three boxes.
                        MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                            Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception)
            {
                // Clears rows added before the failure so no partial list remains.
                m_odxFilesViewBindingList.Clear();

                MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                    Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            // Re-sorts by file name after every refill, including after a failed one.
            m_dataGridViewOdxFiles.Sort(m_dataGridViewOdxFiles.Columns[0], ListSortDirection.Ascending);
        }
        #endregion

        #region Events handling
		/// <summary>
		/// Handles the Click event of the m_btnSelectFolder control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void BtnSelectFolder_Click(object sender, EventArgs e)
		{
            // The grid is refilled only when the dialog was confirmed and the chosen path passed
            // validation.
            if (SelectFolder())
            {
                FillODXFiles();
            }
		}
        #endregion

        #region Private Methods
        /// <summary>
        /// Shows a folder picker starting at the current folder and returns true only for a
        /// confirmed, usable path. Cancelling keeps the previous text; an empty or unparsable
        /// chosen path clears the text box and returns false.
        /// </summary>
        private bool SelectFolder()
        {
            using (var folderBrowserDialog = new CommonOpenFileDialog())
            {
                folderBrowserDialog.InitialDirectory = m_textBoxFolderLocation.Text;
                folderBrowserDialog.IsFolderPicker = true;
                folderBrowserDialog.Title = Resources.StrOdxConverterFileDialogTitle;
                if (folderBrowserDialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    m_textBoxFolderLocation.Text = folderBrowserDialog.FileName;
                }
                else
                {
                    return false;
                }
            }

            if (string.IsNullOrEmpty(m_textBoxFolderLocation.Text))
            {
                m_textBoxFolderLocation.Text = null;
                return false;
            }
            try
            {
                // The result is discarded; the call only serves to throw on a path it cannot
                // parse.
                Path.GetDirectoryName(m_textBoxFolderLocation.Text);
            }
            catch
            {
                m_textBoxFolderLocation.Text = null;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks run in order: folder chosen, rows selected, non-empty trimmed name. All selected
        /// files are loaded and checked before any is changed, and nothing is written until every
        /// file has been modified, so any early return leaves the files on disk untouched.
        /// </summary>
        private void BtnLabel_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_textBoxFolderLocation.Text))
            {
                MessageBox.Show(Resources.StrOdxConverterNoFolderSelected,
                    Resources.StrOdxConverterNoFolderSelectedTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (m_dataGridViewOdxFiles.SelectedRows.Count < 1)
            {
                MessageBox.Show(Resources.StrOdxConverterNoFilesSelected, Resources.StrOdxConverterNoFilesSelectedTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Leading and trailing spaces are dropped, so "  Rat3 " is written as "Rat3".
            var subjectName = m_textBoxSubjectName.Text?.Trim();
            if (string.IsNullOrEmpty(subjectName))
            {
                MessageBox.Show(Resources.StrOdxConverterNoSubjectNameEntered,
                    Resources.StrOdxConverterNoSubjectNameEnteredTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Writes the trimmed name back so the box shows exactly what goes into the files.
            if(m_textBoxSubjectName.Text != subjectName)
            {
                m_textBoxSubjectName.Text = subjectName;
            }

            if (m_dataGridViewOdxFiles.SelectedRows.Count > 0)
            {
                // Pairs the grid's file name with its parsed tree; the name is needed later to
                // build the output path.
                IList<Tuple<string, XElement>> selectedOdxFiles = new List<Tuple<string, XElement>>();
                foreach (DataGridViewRow row in m_dataGridViewOdxFiles.SelectedRows)
                {
                    try
                    {
                        // Reads the cell bound to the row's FileName property and resolves it
                        // against the current folder text.
                        string filename = row.Cells["FileName"].Value.ToString();
                        string filePath = Path.Combine(m_textBoxFolderLocation.Text, filename);
                        XElement xmlElement = XElement.Load(filePath);
                        selectedOdxFiles.Add(new Tuple<string, XElement>(filename, xmlElement));
                    }
                    catch (Exception)
                    {
                        // One unreadable selected file aborts the whole operation.
                        MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                            Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }
                }

                // If any selected file already has a non-empty CDS_SUBJECTS, the whole batch is
                // refused.
                bool subjectDefined =
                    selectedOdxFiles.SelectMany(re => re.Item2.Descendants(codingSchemeNamespace + subjectsTag))
                        .Select(el => el.HasElements)
                        .Any(hasElements => hasElements);

                if (subjectDefined)
                {
                    MessageBox.Show(Resources.StrOdxConverterSubjectDefinedAlready,
                        Resources.StrOdxConverterSubjectDefinedAlreadyTitle, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                // Collects every CDS_ELE_NAME anywhere in the selected files, which can include
                // behavior names, so the new name must differ from all of them; the comparison is
                // exact and case-sensitive.
                IList<string> subjectNames =
                    selectedOdxFiles.SelectMany(re => re.Item2.Descendants(codingSchemeNamespace + subjectNameTag))
                        .Select(el => el.Value)
                        .ToList();

                if (subjectNames.Contains(subjectName))
                {
                    MessageBox.Show(Resources.StrOdxConverterSubjectDefinedAlready,
                        Resources.StrOdxConverterSubjectDefinedAlreadyTitle, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }

                IList<string> subjectIds =
                    selectedOdxFiles.SelectMany(re => re.Item2.Descendants(codingSchemeNamespace + subjectIDTag))
                        .Select(el => el.Value)
                        .ToList();

                string newParentSubjectId;
                // Random.Next(1000, 100000) yields 1000 to 99999, compared as text such as "4821".
                // Each draw repeats until it is not among the collected IDs.
                int fromId = 1000;
                int toId = 100000;
                Random random = new Random();
                do
                {
                    newParentSubjectId = random.Next(fromId, toId).ToString();
                } while (subjectIds.Contains(newParentSubjectId));
                // Adding the parent ID before drawing the child ID guarantees the two differ; the
                // same pair of IDs is used in every selected file.
                subjectIds.Add(newParentSubjectId);

                string newSubjectId;
                do
                {
                    newSubjectId = random.Next(fromId, toId).ToString();
                } while (subjectIds.Contains(newSubjectId));
                subjectIds.Add(newSubjectId);

                foreach (Tuple<string, XElement> selectedOdxFile in selectedOdxFiles)
                {
                    // Element looks only at direct children, so CDS_VOSCODINGSCHEME must sit
                    // directly under the root and CDS_SUBJECTS directly under it, or the batch
                    // aborts before saving.
                    XElement codingSchemeElement = selectedOdxFile.Item2.Element(codingSchemeNamespace + codingSchemeTag);
                    XElement subjectsElement = codingSchemeElement?.Element(codingSchemeNamespace + subjectsTag);

                    if (subjectsElement == null)
                    {
                        MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                            Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    /*
                     * Creating and adding the parent subject to the CDS_SUBJECTS XML node
                     */
                    var parentSubjectElement = new XElement(codingSchemeNamespace + subjectTag,
                        new XElement(codingSchemeNamespace + subjectNameTag, continuousSamplingValue),
                        new XElement(codingSchemeNamespace + subjectIsInactiveTag, "N"),
                        new XElement(codingSchemeNamespace + subjectIDTag, newParentSubjectId),
                        new XElement(codingSchemeNamespace + subjectStartKeyCodeTag, "C"),
                        new XElement(codingSchemeNamespace + subjectAddCommentTag, "N"),
                        new XElement(codingSchemeNamespace + subjectScoredTag, "N"),
                        new XElement(codingSchemeNamespace + subjectGroupTag, "Y"),
                        new XElement(codingSchemeNamespace + subjectShowInCOOTag, "Y"),
                        new XElement(codingSchemeNamespace + subjectGroupMembershipTag, "0")
                        );
                    // CDS_SUBJECTS had no child elements (checked above), so the parent becomes
                    // its first subject: a group subject with start key "C" that is not scored.
                    subjectsElement.Add(parentSubjectElement);

                    /*
                     * Creating and adding the subject to the CDS_SUBJECTS XML node
                     */
                    var childSubjectElement = new XElement(codingSchemeNamespace + subjectTag,
                        new XElement(codingSchemeNamespace + subjectNameTag, subjectName),
                        new XElement(codingSchemeNamespace + subjectIsInactiveTag, "N"),
                        new XElement(codingSchemeNamespace + subjectIDTag, newSubjectId),
                        new XElement(codingSchemeNamespace + subjectParentNameTag, continuousSamplingValue),
                        new XElement(codingSchemeNamespace + subjectParentIDTag, newParentSubjectId),
                        new XElement(codingSchemeNamespace + subjectStartKeyCodeTag, ""),
                        new XElement(codingSchemeNamespace + subjectAddCommentTag, "N"),
                        new XElement(codingSchemeNamespace + subjectScoredTag, "Y"),
                        new XElement(codingSchemeNamespace + subjectGroupTag, "N"),
                        new XElement(codingSchemeNamespace + subjectShowInCOOTag, "Y"),
                        new XElement(codingSchemeNamespace + subjectGroupMembershipTag, "0")
                        );
                    // Placed directly after the parent it references by ID and name; this child is
                    // the scored subject that the channels point at.
                    parentSubjectElement.AddAfterSelf(childSubjectElement);

                    /*
                     * Adding channel elements
                     */
                    var behaviorsElement = codingSchemeElement.Element(codingSchemeNamespace + behaviorsTag);
                    if (behaviorsElement == null)
                    {
                        MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                            Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }
                    // Only CDS_ELE_ID elements directly inside each CDS_BEHAVIOR are taken, one ID
                    // per behavior.
                    List<string> behaviorIds =
                        behaviorsElement.Elements(codingSchemeNamespace + behaviorTag).Elements(codingSchemeNamespace + behaviorIDTag).Select(el => el.Value).ToList();
                    var channelsElement = codingSchemeElement.Element(codingSchemeNamespace + channelsTag);
                    if (channelsElement == null)
                    {
                        MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                            Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    // A channel with no child elements and no attributes counts as a placeholder
                    // and is removed before real channels are added. ToList takes the matches
                    // first so removal does not disturb the enumeration.
                    if (channelsElement.HasElements)
                    {
                        //remove dummy channel
                        channelsElement.Elements(codingSchemeNamespace + channelTag).Where(el => !el.HasElements && !el.HasAttributes).ToList().ForEach(el => { el.Remove(); });
                    }

                    // One channel per behavior, each linking the new child subject ID to that
                    // behavior; with 3 behaviors, 3 channels share the same subject ID, and the
                    // parent gets none.
                    behaviorIds.ForEach(behaviorId =>
                    {
                        var newChannelElement =
                            new XElement(codingSchemeNamespace + channelTag,
                                new XAttribute(channelSubjectIdAttTag, newSubjectId),
                                new XAttribute(channelBehaviorIdAttTag, behaviorId));
                        channelsElement.Add(newChannelElement);
                    });

                    /*
                     * Changing OBS_EVENT_SUBJECT and OBS_EVENT_LOG
                     */
                    foreach (XElement obsEventSubjectElement in selectedOdxFile.Item2.Descendants(observationsNamespace + obsEventSubjectTag))
                    {
                        var obsEventSubjectNameAtt = obsEventSubjectElement.Attributes(obsEventSubjectNameAttTag).FirstOrDefault();
                        if (obsEventSubjectNameAtt != null)
                        {
                            obsEventSubjectNameAtt.Value = subjectName;
                        }
                        else
                        {
                            obsEventSubjectElement.Add(new XAttribute(obsEventSubjectNameAttTag, subjectName));   
                        }
                    }

                    // Each event log NAME gains the subject prefix, for example "Session1" becomes
                    // "Rat3_Session1". ToList takes the elements before any are changed.
                    var obsEventLogElements = selectedOdxFile.Item2.Descendants(observationsNamespace + obsEventLogTag).ToList();
                    if (obsEventLogElements != null)
                    {
                        foreach (XElement obsEventLogElement in obsEventLogElements)
                        {
                            var obsEventLogNameAtt = obsEventLogElement.Attributes(obsEventLogNameAttTag).FirstOrDefault();
                            if (obsEventLogNameAtt != null)
                            {
                                obsEventLogNameAtt.Value = subjectName + "_" + obsEventLogNameAtt.Value;
                            }
                            else
                            {
                                // A log without NAME aborts the whole batch; changes already made
                                // in memory are dropped because nothing has been saved yet.
                                MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                                Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                                return;
                            }
                        }
                    }

                    /*
                     * Changing VL_VARIABLE_LIST, VL_VARIABLE
                     */
                    var variableElements = selectedOdxFile.Item2.Element(variablelistNamespace + variablesTag)?.Elements(variablelistNamespace + variableTag).ToList();
                    if (variableElements != null)
                    {
                        foreach (XElement variableElement in variableElements)
                        {
                            var variableTypeElement = variableElement.Element(variablelistNamespace + variableTypeTag);
                            var variableLabelElement = variableElement.Element(variablelistNamespace + variableLabelTag);

                            // Each variable needs both a type and a label, or the batch aborts.
                            // Non-System labels are prefixed, for example "Speed" becomes
                            // "Rat3_Speed".
                            if (variableTypeElement != null && variableLabelElement != null)
                            {
                                if (variableTypeElement.Value != systemVariableTypeValue)
                                {
                                    variableLabelElement.Value = subjectName + "_" + variableLabelElement.Value;
                                }
                            }
                            else
                            {
                                MessageBox.Show(Resources.StrOdxConverterInvalidFilesSelected,
                                Resources.StrOdxConverterInvalidFilesSelectedTitle, MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                                return;
                            }
                        }
                    }
                }

                // Save phase, reached only when every file was modified without error. The
                // originals are kept: "trial.odx" labelled "Rat3" is saved as "trial-Rat3.odx" in
                // the same folder.
                bool allWritten = true;
                foreach (Tuple<string, XElement> odxFile in selectedOdxFiles)
                {
                    string newOdxFilePath;
                    try
                    {
                        newOdxFilePath = Path.Combine(m_textBoxFolderLocation.Text, Path.GetFileNameWithoutExtension(odxFile.Item1)) + "-" +
                                         subjectName + ".odx";
                        odxFile.Item2.Save(newOdxFilePath);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(Resources.StrOdxConverterODXFileWriteError,
                            Resources.StrOdxConverterODXFileWriteErrorTitle, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        // A failed write shows its own error and the loop continues with the
                        // remaining files; the success message appears only if every file was
                        // written.
                        allWritten = false;
                    }
                }
                if (allWritten)
                {
                    MessageBox.Show(Resources.StrOdxConverterLabelSubjectSuccessful,
                        Resources.StrOdxConverterLabelSubjectSuccessfulTitle, MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
                // Refilling lists the new files, which now show "Yes" because their CDS_SUBJECTS
                // is no longer empty.
                FillODXFiles();
            }
        }

        /// <summary>
        /// Opens Explorer from the WINDIR folder with the folder text as its argument.
        /// </summary>
        private void BtnGoTo_Click(object sender, EventArgs e)
        {
            string sysRoot = Environment.GetEnvironmentVariable("WINDIR");
            var process = new System.Diagnostics.Process
            {
                StartInfo = { FileName = sysRoot + @"\explorer.exe", Arguments = m_textBoxFolderLocation.Text }
            };
            process.Start();
        }

        private void BtnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Only controls the button state; BtnLabel_Click still trims the name and checks it again
        /// itself.
        /// </summary>
        private void TextBoxSubjectName_TextChanged(object sender, EventArgs e)
        {
            m_btnLabel.Enabled = !string.IsNullOrWhiteSpace(m_textBoxSubjectName.Text);
        }
        #endregion

        #region Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Standard designer cleanup: the components container is disposed only when it exists
            // and when disposing managed resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, lays them out, and wires the Click and TextChanged handlers. The
        /// grid is read-only with full-row selection, which BtnLabel_Click's use of SelectedRows
        /// relies on, and the folder box is skipped in tab order.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NCOdcMainForm));
            m_lblFolderLocation = new Label();
            m_textBoxFolderLocation = new TextBox();
            m_btnSelectFolder = new Button();
            m_btnGoTo = new Button();
            m_lblOdxFiles = new Label();
            m_dataGridViewOdxFiles = new DataGridView();
            m_lblSubjectName = new Label();
            m_textBoxSubjectName = new TextBox();
            m_btnLabel = new Button();
            m_btnExit = new Button();
            ((ISupportInitialize)m_dataGridViewOdxFiles).BeginInit();
            SuspendLayout();
            // 
            // m_lblFolderLocation
            // 
            m_lblFolderLocation.AutoSize = true;
            m_lblFolderLocation.Location = new Point(16, 24);
            m_lblFolderLocation.Name = "m_lblFolderLocation";
            m_lblFolderLocation.Size = new Size(88, 13);
            m_lblFolderLocation.TabIndex = 0;
            m_lblFolderLocation.Text = "Folder location:";
            // 
            // m_textBoxFolderLocation
            // 
            m_textBoxFolderLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_textBoxFolderLocation.Location = new Point(112, 20);
            m_textBoxFolderLocation.Name = "m_textBoxFolderLocation";
            m_textBoxFolderLocation.Size = new Size(331, 22);
            m_textBoxFolderLocation.TabIndex = 1;
            m_textBoxFolderLocation.TabStop = false;
            // 
            // m_btnSelectFolder
            // 
            m_btnSelectFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            m_btnSelectFolder.Location = new Point(447, 19);
            m_btnSelectFolder.Name = "m_btnSelectFolder";
            m_btnSelectFolder.Size = new Size(24, 24);
            m_btnSelectFolder.TabIndex = 2;
            m_btnSelectFolder.Text = "...";
            m_btnSelectFolder.UseVisualStyleBackColor = true;
            m_btnSelectFolder.Click += BtnSelectFolder_Click;
            // 
            // m_btnGoTo
            // 
            m_btnGoTo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            m_btnGoTo.Image = Resources.ImgOpen;
            m_btnGoTo.Location = new Point(472, 19);
            m_btnGoTo.Name = "m_btnGoTo";
            m_btnGoTo.Size = new Size(24, 24);
            m_btnGoTo.TabIndex = 3;
            m_btnGoTo.UseVisualStyleBackColor = true;
            m_btnGoTo.Click += BtnGoTo_Click;
            // 
            // m_lblOdxFiles
            // 
            m_lblOdxFiles.AutoSize = true;
            m_lblOdxFiles.Location = new Point(47, 58);
            m_lblOdxFiles.Name = "m_lblOdxFiles";
            m_lblOdxFiles.Size = new Size(57, 13);
            m_lblOdxFiles.TabIndex = 4;
            m_lblOdxFiles.Text = "ODX files:";
            // 
            // m_dataGridViewOdxFiles
            // 
            m_dataGridViewOdxFiles.AllowUserToAddRows = false;
            m_dataGridViewOdxFiles.AllowUserToDeleteRows = false;
            m_dataGridViewOdxFiles.AllowUserToResizeRows = false;
            m_dataGridViewOdxFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_dataGridViewOdxFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_dataGridViewOdxFiles.BackgroundColor = Color.White;
            m_dataGridViewOdxFiles.BorderStyle = BorderStyle.Fixed3D;
            m_dataGridViewOdxFiles.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            m_dataGridViewOdxFiles.Location = new Point(112, 54);
            m_dataGridViewOdxFiles.Name = "m_dataGridViewOdxFiles";
            m_dataGridViewOdxFiles.ReadOnly = true;
            m_dataGridViewOdxFiles.RowHeadersVisible = false;
            m_dataGridViewOdxFiles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_dataGridViewOdxFiles.Size = new Size(383, 178);
            m_dataGridViewOdxFiles.TabIndex = 5;
            // 
            // m_lblSubjectName
            // 
            m_lblSubjectName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_lblSubjectName.AutoSize = true;
            m_lblSubjectName.Location = new Point(25, 248);
            m_lblSubjectName.Name = "m_lblSubjectName";
            m_lblSubjectName.Size = new Size(79, 13);
            m_lblSubjectName.TabIndex = 6;
            m_lblSubjectName.Text = "Subject name:";
            // 
            // m_textBoxSubjectName
            // 
            m_textBoxSubjectName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_textBoxSubjectName.Location = new Point(112, 244);
            m_textBoxSubjectName.Name = "m_textBoxSubjectName";
            m_textBoxSubjectName.Size = new Size(383, 22);
            m_textBoxSubjectName.TabIndex = 7;
            m_textBoxSubjectName.TextChanged += TextBoxSubjectName_TextChanged;
            // 
            // m_btnLabel
            // 
            m_btnLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnLabel.Location = new Point(350, 278);
            m_btnLabel.Name = "m_btnLabel";
            m_btnLabel.Size = new Size(70, 23);
            m_btnLabel.TabIndex = 8;
            m_btnLabel.Text = "Label";
            m_btnLabel.UseVisualStyleBackColor = true;
            m_btnLabel.Click += BtnLabel_Click;
            // 
            // m_btnExit
            // 
            m_btnExit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnExit.Location = new Point(426, 278);
            m_btnExit.Name = "m_btnExit";
            m_btnExit.Size = new Size(70, 23);
            m_btnExit.TabIndex = 9;
            m_btnExit.Text = "Exit";
            m_btnExit.UseVisualStyleBackColor = true;
            m_btnExit.Click += BtnExit_Click;
            // 
            // NCOdcMainForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(511, 316);
            Controls.Add(m_lblFolderLocation);
            Controls.Add(m_textBoxFolderLocation);
            Controls.Add(m_btnSelectFolder);
            Controls.Add(m_btnGoTo);
            Controls.Add(m_lblOdxFiles);
            Controls.Add(m_dataGridViewOdxFiles);
            Controls.Add(m_lblSubjectName);
            Controls.Add(m_textBoxSubjectName);
            Controls.Add(m_btnLabel);
            Controls.Add(m_btnExit);
            Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MinimumSize = new Size(527, 355);
            Name = "NCOdcMainForm";
            SizeGripStyle = SizeGripStyle.Show;
            Text = "Subject Labeler";
            ((ISupportInitialize)m_dataGridViewOdxFiles).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
