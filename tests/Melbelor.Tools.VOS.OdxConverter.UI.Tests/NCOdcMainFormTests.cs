/*
 * Drives the labeler's main window through its controls. Each test gets a fresh temporary folder
 * and writes small ODX documents there with WriteOdx. Fill then shows the form and lists that
 * folder through the private FillODXFiles, and the test acts on controls found by name. It checks
 * grid rows, message box titles and the files written. Message boxes and Application.Run block, so
 * CatchMessages and RunProgram use Windows Forms timers whose ticks still fire inside those loops.
 * Tests run one at a time because they share Application.OpenForms and the process-wide WINDIR
 * variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Melbelor.Tools.VOS.OdxConverter.UI.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melbelor.Tools.VOS.OdxConverter.UI.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test has its
    /// own folder and form.
    /// </summary>
    public class NCOdcMainFormTests : IDisposable
    {
        /// <summary>
        /// Two behaviors with ids 11 and 12; the labelling test checks that the ids it generates
        /// differ from these and that one channel is written per behavior.
        /// </summary>
        const string Behaviors = "<C:CDS_BEHAVIORS><C:CDS_BEHAVIOR><C:CDS_ELE_NAME>Walk</C:CDS_ELE_NAME><C:CDS_ELE_ID>11</C:CDS_ELE_ID></C:CDS_BEHAVIOR>" +
            "<C:CDS_BEHAVIOR><C:CDS_ELE_NAME>Rest</C:CDS_ELE_NAME><C:CDS_ELE_ID>12</C:CDS_ELE_ID></C:CDS_BEHAVIOR></C:CDS_BEHAVIORS>";
        /// <summary>
        /// A System variable and a User variable: after labelling only the User label gets the
        /// subject prefix, so Time stays and Speed becomes Rat1_Speed.
        /// </summary>
        const string Variables = "<V:VL_VARIABLE_LIST><V:VL_VARIABLE><V:VL_VARIABLE_TYPE>System</V:VL_VARIABLE_TYPE><V:VL_LABEL>Time</V:VL_LABEL></V:VL_VARIABLE>" +
            "<V:VL_VARIABLE><V:VL_VARIABLE_TYPE>User</V:VL_VARIABLE_TYPE><V:VL_LABEL>Speed</V:VL_LABEL></V:VL_VARIABLE></V:VL_VARIABLE_LIST>";
        /// <summary>
        /// A file whose subject list holds this element is listed with Subject "Yes" and is refused
        /// by Label.
        /// </summary>
        const string OldSubject = "<C:CDS_SUBJECT><C:CDS_ELE_NAME>Old</C:CDS_ELE_NAME></C:CDS_SUBJECT>";
        /// <summary>
        /// Namespace URIs matching the C, V and O prefixes that WriteOdx declares, used to query
        /// labelled files with LINQ to XML.
        /// </summary>
        static readonly XNamespace Cds = "nxmlvoscodingscheme", Vl = "nxmlvosvariablelist", Obs = "nxmlvosobservations";

        readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        /// <summary>
        /// Only Fill sets this; tests that run the program leave it null, which is why Dispose uses
        /// ?.
        /// </summary>
        NCOdcMainForm m_form;

        public void Dispose()
        {
            m_form?.Dispose();
            // A recursive delete removes the folder along with every file the test wrote into it.
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void ProgramOpensTheMainWindow()
        {
            string text = null;
            string[] columns = null;
            int iconWidth = 0;
            bool hasOpenImage = false, labelEnabled = true;
            // The window is read inside the callback, while the message loop is running, and
            // asserted only after RunProgram returns; closing the main window ends
            // Application.Run.
            RunProgram(form =>
            {
                text = form.Text;
                columns = Grid(form).Columns.Cast<DataGridViewColumn>().Select(column => column.Name).ToArray();
                iconWidth = form.Icon.Width;
                hasOpenImage = ((Button)form.Controls["m_btnGoTo"]).Image != null;
                labelEnabled = form.Controls["m_btnLabel"].Enabled;
                form.Close();
            });

            Assert.Equal("Subject Labeler", text);
            Assert.Equal(new[] { "FileName", "Subject" }, columns);
            Assert.Equal(16, iconWidth);
            Assert.True(hasOpenImage);
            Assert.False(labelEnabled);
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            // RunProgram reports true only when the click itself closed the window, so no later
            // tick had to.
            Assert.True(RunProgram(form => ((Button)form.Controls["m_btnExit"]).PerformClick()));
        }

        [Fact]
        public void ListingShowsOdxFilesSortedWithTheirSubjectStateAndReportsInvalidOnes()
        {
            WriteOdx("b.odx", OldSubject);
            WriteOdx("a.odx");
            // Not XML, so listing shows one invalid-files message and leaves this file out of the
            // grid; a.odx still comes first although b.odx was written first.
            File.WriteAllText(Path.Combine(m_folder, "c.odx"), "not xml");

            Assert.Equal(new[] { Resources.StrOdxConverterInvalidFilesSelectedTitle }, CatchMessages(() => Fill()));
            Assert.Equal(new[] { "a.odx No", "b.odx Yes" }, Rows());
        }

        [Fact]
        public void ColumnHeaderClicksSortBothWays()
        {
            WriteOdx("a.odx", OldSubject);
            WriteOdx("b.odx");
            Fill();

            // A click on the Subject header sorts ascending ("No" before "Yes"); a second click on
            // the same header reverses it.
            ClickHeader(1);
            Assert.Equal(new[] { "b.odx No", "a.odx Yes" }, Rows());
            ClickHeader(1);
            Assert.Equal(new[] { "a.odx Yes", "b.odx No" }, Rows());
        }

        [Fact]
        public void LabelIsEnabledOnlyWhileTheSubjectNameHasText()
        {
            Fill();
            Control label = m_form.Controls["m_btnLabel"], name = m_form.Controls["m_textBoxSubjectName"];

            // Whitespace alone counts as no text.
            name.Text = " \t ";
            Assert.False(label.Enabled);
            name.Text = "Rat1";
            Assert.True(label.Enabled);
            name.Text = "";
            Assert.False(label.Enabled);
        }

        [Fact]
        public void LabelWritesLabelledCopiesOfTheSelectedFiles()
        {
            WriteOdx("trial.odx");
            // This copy has no variable list, yet it still labels successfully.
            WriteOdx("second.odx", variables: "");
            string source = File.ReadAllText(Path.Combine(m_folder, "trial.odx"));
            Fill();
            Grid(m_form).SelectAll();
            // The surrounding spaces are trimmed, and the trimmed name is written back to the box.
            m_form.Controls["m_textBoxSubjectName"].Text = " Rat1 ";

            Assert.Equal(new[] { Resources.StrOdxConverterLabelSubjectSuccessfulTitle }, CatchMessages(((Button)m_form.Controls["m_btnLabel"]).PerformClick));

            Assert.Equal("Rat1", m_form.Controls["m_textBoxSubjectName"].Text);
            // Compared ordinally because the grid order is not under test here; '-' sorts before
            // '.', so "second-Rat1.odx" comes before "second.odx".
            Assert.Equal(new[] { "second-Rat1.odx Yes", "second.odx No", "trial-Rat1.odx Yes", "trial.odx No" }, Rows().OrderBy(row => row, StringComparer.Ordinal));
            // The source file is left unchanged; labelling writes a new copy named with "-Rat1".
            Assert.Equal(source, File.ReadAllText(Path.Combine(m_folder, "trial.odx")));
            XElement trial = XElement.Load(Path.Combine(m_folder, "trial-Rat1.odx")), second = XElement.Load(Path.Combine(m_folder, "second-Rat1.odx"));
            // The coding scheme, including its generated ids, comes out identical in both copies
            // even though only one had variables.
            Assert.Equal(second.Element(Cds + "CDS_VOSCODINGSCHEME").ToString(), trial.Element(Cds + "CDS_VOSCODINGSCHEME").ToString());

            var subjects = trial.Descendants(Cds + "CDS_SUBJECT").ToList();
            // A "Continuous Sampling" parent subject is written first, followed by the new
            // subject.
            Assert.Equal(new[] { "Continuous Sampling", "Rat1" }, subjects.Select(subject => (string)subject.Element(Cds + "CDS_ELE_NAME")));
            string parentId = (string)subjects[0].Element(Cds + "CDS_ELE_ID"), subjectId = (string)subjects[1].Element(Cds + "CDS_ELE_ID");
            // Four distinct values: the two new ids differ from each other and from behavior ids
            // 11 and 12.
            Assert.Equal(4, new[] { parentId, subjectId, "11", "12" }.Distinct().Count());
            Assert.Equal("Continuous Sampling", (string)subjects[1].Element(Cds + "CDS_ELE_PARENT_NAME"));
            Assert.Equal(parentId, (string)subjects[1].Element(Cds + "CDS_ELE_PARENT_ID"));
            // The one empty channel in the source becomes exactly one channel per behavior, each
            // tied to the new subject, as in subjectId + ":11".
            Assert.Equal(new[] { subjectId + ":11", subjectId + ":12" },
                trial.Descendants(Cds + "CDS_CHANNEL").Select(channel => (string)channel.Attribute("CDS_SUBJECT_ID") + ":" + (string)channel.Attribute("CDS_BEHAVIOR_ID")));
            // Both event subjects, the one named Old and the unnamed one, end up named Rat1.
            Assert.Equal(new[] { "Rat1", "Rat1" }, trial.Descendants(Obs + "OBS_EVENT_SUBJECT").Select(subject => (string)subject.Attribute("NAME")));
            // The event log name is prefixed: Session becomes Rat1_Session.
            Assert.Equal("Rat1_Session", (string)trial.Descendants(Obs + "OBS_EVENT_LOG").Single().Attribute("NAME"));
            Assert.Equal(new[] { "Time", "Rat1_Speed" }, trial.Descendants(Vl + "VL_LABEL").Select(label => label.Value));
        }

        [Fact]
        public void LabelRefusesWithItsMessageAndWritesNoFile()
        {
            WriteOdx("plain.odx");
            WriteOdx("labelled.odx", OldSubject);
            WriteOdx("nobehaviors.odx", behaviors: "");
            File.WriteAllText(Path.Combine(m_folder, "noscheme.odx"), "<IC:INTERCHANGE xmlns:IC='nxmlinterchange'/>");
            Fill();
            // Each case sets the folder text, the selected row and the subject name, then expects
            // exactly one message with the given title. "Walk" collides with an existing behavior
            // name.
            var cases = new[]
            {
                (folder: "", file: "plain.odx", name: "Rat1", title: Resources.StrOdxConverterNoFolderSelectedTitle),
                (folder: m_folder, file: null, name: "Rat1", title: Resources.StrOdxConverterNoFilesSelectedTitle),
                (folder: m_folder, file: "labelled.odx", name: "Rat1", title: Resources.StrOdxConverterSubjectDefinedAlreadyTitle),
                (folder: m_folder, file: "plain.odx", name: "Walk", title: Resources.StrOdxConverterSubjectDefinedAlreadyTitle),
                (folder: m_folder, file: "nobehaviors.odx", name: "Rat1", title: Resources.StrOdxConverterInvalidFilesSelectedTitle),
                (folder: m_folder, file: "noscheme.odx", name: "Rat1", title: Resources.StrOdxConverterInvalidFilesSelectedTitle),
            };

            foreach (var refusal in cases)
            {
                m_form.Controls["m_textBoxFolderLocation"].Text = refusal.folder;
                foreach (DataGridViewRow row in Grid(m_form).Rows)
                {
                    // A null file selects no row at all.
                    row.Selected = (string)row.Cells[0].Value == refusal.file;
                }
                m_form.Controls["m_textBoxSubjectName"].Text = refusal.name;

                Assert.Equal(new[] { refusal.title }, CatchMessages(((Button)m_form.Controls["m_btnLabel"]).PerformClick));
                // Still only the four files written above, so no refusal left a file behind.
                Assert.Equal(4, Directory.GetFiles(m_folder).Length);
            }
        }

        [Fact]
        public void GoToFolderStartsExplorerFromWindirWithTheFolder()
        {
            string record = Path.Combine(m_folder, "opened.txt"), explorer = Path.Combine(m_folder, "explorer.exe");
            File.WriteAllText(explorer, "#!/bin/sh\necho \"$1\" > '" + record + "'\n");
            // The script must be marked executable before it can be started.
            Process.Start("chmod", "+x " + explorer).WaitForExit();
            string windir = Environment.GetEnvironmentVariable("WINDIR");
            Environment.SetEnvironmentVariable("WINDIR", m_folder);
            try
            {
                Fill();
                ((Button)m_form.Controls["m_btnGoTo"]).PerformClick();
                // The process runs on its own, so this polls for at most 100 × 100 ms, which is 10
                // seconds.
                for (int wait = 0; wait < 100 && !File.Exists(record); wait++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // Trim drops the newline that echo appends.
                Assert.Equal(m_folder, File.ReadAllText(record).Trim());
            }
            finally
            {
                // WINDIR is process-wide, so it is restored even when the assertion fails.
                Environment.SetEnvironmentVariable("WINDIR", windir);
            }
        }

        /// <summary>
        /// Runs the program's entry point; act gets the shown main window. Returns false when the
        /// window was still open afterwards and had to be closed here.
        /// </summary>
        static bool RunProgram(Action<NCOdcMainForm> act)
        {
            bool closed = true;
            int ticks = 0;
            // A Windows Forms timer ticks on the UI thread inside the message loop that the entry
            // point starts.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Takes the most recently opened main window.
                    var form = Application.OpenForms.OfType<NCOdcMainForm>().Last();
                    if (ticks++ == 0)
                    {
                        act(form);
                    }
                    else
                    {
                        // A later tick means the action left the window open; closing it here lets
                        // Main return.
                        closed = false;
                        form.Close();
                    }
                };
                timer.Start();
                // Invokes the parameterless static Main, which blocks in Application.Run until the
                // window closes.
                typeof(NCOdcMainForm).Assembly.EntryPoint.Invoke(null, null);
            }
            return closed;
        }

        /// <summary>
        /// Runs action and returns the titles of the message boxes that it showed, closing each.
        /// </summary>
        static List<string> CatchMessages(Action action)
        {
            var titles = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Every open form other than the main window is treated as a message box. The
                    // list is copied first because closing a form removes it from OpenForms.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => !(form is NCOdcMainForm)).ToList())
                    {
                        titles.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();
                // The action blocks while a box is shown; closing the box from the tick lets it
                // continue.
                action();
            }
            return titles;
        }

        /// <summary>
        /// Writes a minimal interchange document with no subjects, two behaviors, two variables and
        /// one empty channel by default; passing "" drops a section. The event log is named Session
        /// and holds one subject named Old and one unnamed.
        /// </summary>
        void WriteOdx(string name, string subjects = "", string behaviors = Behaviors, string variables = Variables)
        {
            File.WriteAllText(Path.Combine(m_folder, name),
                "<IC:INTERCHANGE xmlns:IC='nxmlinterchange' xmlns:C='nxmlvoscodingscheme' xmlns:V='nxmlvosvariablelist' xmlns:O='nxmlvosobservations'>" +
                "<C:CDS_VOSCODINGSCHEME><C:CDS_SUBJECTS>" + subjects + "</C:CDS_SUBJECTS>" + behaviors + "<C:CDS_CHANNELS><C:CDS_CHANNEL/></C:CDS_CHANNELS></C:CDS_VOSCODINGSCHEME>" + variables +
                "<O:OBS_EVENT_LOG NAME='Session'><O:OBS_EVENT_SUBJECT NAME='Old'/><O:OBS_EVENT_SUBJECT/></O:OBS_EVENT_LOG></IC:INTERCHANGE>");
        }

        /// <summary>
        /// Shows the main window and lists the test folder, as "..." does once the picker returns OK.
        /// </summary>
        void Fill()
        {
            // A fresh form per call, shown so that its controls and grid are live.
            m_form = new NCOdcMainForm();
            m_form.Show();
            m_form.Controls["m_textBoxFolderLocation"].Text = m_folder;
            // FillODXFiles is private, so it is invoked through reflection after the folder text
            // is set.
            typeof(NCOdcMainForm).GetMethod("FillODXFiles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(m_form, null);
        }

        void ClickHeader(int column)
        {
            // The protected header-click handler is invoked with row index -1, the header row, so
            // the grid sorts as it would for a real left click.
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Grid(m_form), new object[] { new DataGridViewCellMouseEventArgs(column, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
        }

        IEnumerable<string> Rows()
        {
            // Each row becomes "FileName Subject", for example "a.odx No"; ToList takes a snapshot
            // of the current order.
            return Grid(m_form).Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value + " " + row.Cells[1].Value).ToList();
        }

        static DataGridView Grid(Form form)
        {
            // Looks the grid up by name among the form's top-level controls.
            return (DataGridView)form.Controls["m_dataGridViewOdxFiles"];
        }
    }
}
