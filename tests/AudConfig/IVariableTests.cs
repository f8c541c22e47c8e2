/*
 * These tests drive the I:Variables grids and the Passwords panel through MainFormSession, then
 * check what reaches the main configuration file and which passwords log in afterwards. Each
 * session resets the sample files and logs in with "pass" plus its level, so every test starts
 * from the same data. The first two tests edit a DataView taken from a panel, and the third
 * answers the change-password dialog through Dialogs handlers.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class IVariableTests
    {
        [Fact]
        public void AnEditedValueIsInAudCfgAfterApplyAndOK()
        {
            // Level 0 is enough to edit the General folder, whose view holds six rows.
            using (MainFormSession session = new MainFormSession(0))
            {
                AudCfgIVariablePanel panel = session.Select<AudCfgIVariablePanel>("I:Variables", "General");
                DataView view = Dialogs.Field<DataView>(panel, "dataView");
                Assert.Equal(6, view.Count);
                // The asserts tie row 3 to the 0UNITS line and row 5 to 0DESIGNER, so they depend
                // on the row order of the sample General folder.
                view[3]["value"] = "M";
                // Apply saves while the form stays open, so the file can be read back before OK.
                session.Click("buttonApply_Click");
                Assert.Contains("0UNITS=M", AudConfigFiles.ReadMainCfg());

                view[5]["value"] = "J. Smith";
                session.Click("buttonOK_Click");
                // OK closes the form, so the session's Dispose does not click Cancel on top of it.
                Assert.True(session.Form.IsDisposed);
            }
            // The edit saved by Apply is still there after the OK save.
            Assert.Contains("0DESIGNER=J. Smith", AudConfigFiles.ReadMainCfg());
            Assert.Contains("0UNITS=M", AudConfigFiles.ReadMainCfg());
        }

        [Fact]
        public void TheGridShowsTheFolderOfThePanelUpToTheCurrentLevel()
        {
            using (MainFormSession session = new MainFormSession(9))
            {
                AudCfgIVariablePanel panel = session.Select<AudCfgIVariablePanel>("I:Variables", "Material Titles");
                DataView view = Dialogs.Field<DataView>(panel, "dataView");
                // At level 9 the Material Titles folder lists five rows, starting with MATLTIT1.
                Assert.Equal(5, view.Count);
                Assert.Equal("MATLTIT1", view[0]["name"]);

                ComboBox combo = Dialogs.Field<ComboBox>(session.Form, "securityCombo");
                // Committing level 4 and selecting another folder leaves the view held from
                // Material Titles with no rows, because that folder is above the new level.
                combo.SelectedItem = "4";
                session.Click("securityCombo_SelectionChangeCommitted");
                session.Select<AudCfgIVariablePanel>("I:Variables", "General");
                Assert.Equal(0, view.Count);
            }
        }

        [Fact]
        public void AChangedPasswordLogsInNextTime()
        {
            using (MainFormSession session = new MainFormSession(3))
            {
                AudCfgPasswordPanel panel = session.Select<AudCfgPasswordPanel>("Passwords");
                Button[] buttons = Dialogs.Field<Button[]>(panel, "modifyButtons");
                // Logged in at level 3, the fifth modify button is hidden.
                Assert.False(buttons[4].Visible);
                // The first handler gets the change dialog: the unmatched confirmation raises a
                // message, the second handler presses OK on it, and the matching pair is accepted.
                // Seen[1] is therefore the mismatch text.
                using (Dialogs dialogs = new Dialogs(
                    delegate(Form form)
                    {
                        AudCfgChangePasswordDialog change = (AudCfgChangePasswordDialog)form;
                        change.newPasswordTextBox.Text = "new3";
                        change.confirmTextBox.Text = "other";
                        ((Button)change.AcceptButton).PerformClick();
                        change.confirmTextBox.Text = "new3";
                        ((Button)change.AcceptButton).PerformClick();
                    },
                    Dialogs.Press(DialogResult.OK)))
                {
                    buttons[3].PerformClick();
                    Assert.Equal("Change Password: The two passwords do not match.", dialogs.Seen[1]);
                }
                // The password is only kept after Apply.
                session.Click("buttonApply_Click");
            }
            AudConfigFiles.Clear();
            // After Clear, the login is checked against the saved files, so the old password fails
            // and the new one works.
            Assert.False(AudCfgSecurityManager.GlobalManager.Login(3, "pass3"));
            Assert.True(AudCfgSecurityManager.GlobalManager.Login(3, "new3"));
        }
    }
}
