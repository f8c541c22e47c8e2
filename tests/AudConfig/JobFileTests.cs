/*
 * These tests create and open job configuration files from the main form's toolbar and check that
 * a job file keeps only the variables that differ from the main file. A session edits a job's
 * General folder, reverts rows from the Differences panel and saves. A later session reopens the
 * file and reads the saved value back. Opening the main file itself as a job is refused.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class JobFileTests
    {
        /// <summary>
        /// Invokes the form's toolbar handler with the button at this index, as a click would.
        /// Button 0 creates a new job file and button 1 opens one.
        /// </summary>
        private static void toolBar(MainFormSession session, int button)
        {
            ToolBar bar = (ToolBar)session.Form.GetControlByName("ToolBar");
            Dialogs.Call(session.Form, "toolBar_ButtonClick", bar, new ToolBarButtonClickEventArgs(bar.Buttons[button]));
        }

        [Fact]
        public void NewAndOpenedJobFilesHoldOnlyTheOverriddenVariables()
        {
            string job = Path.Combine(AudConfigFiles.Drawings, "job1.cfg");
            // The file is deleted first so that the new job starts without overrides.
            File.Delete(job);
            using (MainFormSession session = new MainFormSession(0))
            {
                // The file dialog is answered with the job path.
                using (new Dialogs(Dialogs.File(job)))
                {
                    toolBar(session, 0);
                }
                // After New, the current set is the job's tab.
                Assert.IsType<AudCfgJobSpecConfigSet>(session.CurrentSet);
                AudCfgJobSpecIVariablePanel general = session.Select<AudCfgJobSpecIVariablePanel>("I:Variables", "General");
                DataView variables = Dialogs.Field<DataView>(general, "dataView");
                variables[3]["value"] = "M";
                variables[4]["value"] = "N";
                variables[5]["value"] = "Job designer";

                AudCfgJobSpecDiffPanel diff = session.Select<AudCfgJobSpecDiffPanel>("Differences");
                DataView differences = Dialogs.Field<DataView>(diff, "dataView");
                // Each of the three edits appears as a difference; row 1 is FILECASE, the variable
                // changed from Y to N.
                Assert.Equal(3, differences.Count);
                Assert.Equal("FILECASE", differences[1]["name"]);
                // rightClickRow is set to the row a right click would mark, because
                // revertMenu_Click acts on it.
                typeof(AudCfgJobSpecDiffPanel).GetField("rightClickRow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(diff, 1);
                Dialogs.Call(diff, "revertMenu_Click", null, null);
                Assert.Equal(2, differences.Count);
                // Reverting FILECASE puts back the main file's value Y in the variables grid too.
                Assert.Equal("Y", variables[4]["value"]);
                session.Click("buttonApply_Click");
                // Only the two remaining overrides are written, one line each.
                Assert.Equal("0UNITS=M\n0DESIGNER=Job designer\n", AudConfigFiles.Lines(job));

                // After Revert All only the PATHDWG edit made next is an override, so it is the
                // only line written by OK.
                Dialogs.Call(diff, "revertAllMenu_Click", null, null);
                Assert.Equal(0, differences.Count);
                variables[0]["value"] = "/jobs/drawings";
                session.Click("buttonOK_Click");
            }
            Assert.Equal("0PATHDWG=/jobs/drawings\n", AudConfigFiles.Lines(job));
            // The job override does not reach the main file.
            Assert.DoesNotContain("/jobs/drawings", AudConfigFiles.ReadMainCfg());

            using (MainFormSession session = new MainFormSession(0))
            {
                using (new Dialogs(Dialogs.File(job)))
                {
                    toolBar(session, 1);
                }
                AudCfgJobSpecIVariablePanel general = session.Select<AudCfgJobSpecIVariablePanel>("I:Variables", "General");
                Assert.Equal("/jobs/drawings", Dialogs.Field<DataView>(general, "dataView")[0]["value"]);
                // A bare name is found in PATHDWG; a file already open is not opened again.
                using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
                {
                    // The bare name is resolved through PATHDWG to the file this tab already has
                    // open, so the open fails with a message.
                    session.Form.OpenJobConfigFile("job1");
                    Assert.StartsWith("Open Job Spec File Failed: Job file", dialogs.Seen[0]);
                }
            }
        }

        [Fact]
        public void OpenRefusesTheMainAudCfg()
        {
            using (MainFormSession session = new MainFormSession(0))
            {
                // The main file's path is offered with forward slashes, and the second handler
                // presses OK on the refusal.
                using (Dialogs dialogs = new Dialogs(Dialogs.File(AudConfigFiles.MainCfg.Replace('\\', '/')), Dialogs.Press(DialogResult.OK)))
                {
                    toolBar(session, 1);
                    Assert.StartsWith("Open Job Spec File Failed: File", dialogs.Seen[1]);
                }
                // The refused open adds no tab, so only the main set remains.
                Assert.Equal(1, Dialogs.Field<TabControl>(session.Form, "cfgSetTabControl").TabCount);
            }
        }
    }
}
