/*
 * These tests cover logging in and moving between security levels. The first runs the loader's
 * login form and main form through Dialogs handlers, the second calls the global security manager
 * directly, and the third changes the level from the main form's combo and checks which panels
 * stay visible. Each starts from reset sample files, where level n has the password "pass" plus n.
 */
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class SecurityTests
    {
        [Fact]
        public void LoginAtStartRefusesAWrongPasswordAndCancelClosesQuietly()
        {
            // Resetting the files first leaves no one logged in, so the loader shows its login
            // form.
            AudConfigFiles.Reset();
            bool mainFormShown = false;
            // The handlers answer the dialogs in order: the login form, the message box raised by
            // the wrong password, then the main form.
            using (Dialogs dialogs = new Dialogs(
                delegate(Form form)
                {
                    AudCfgLoginForm login = (AudCfgLoginForm)form;
                    Dialogs.Field<ComboBox>(login, "levelCombo").SelectedItem = "3";
                    // "pass9" is wrong for level 3 and raises the message; "pass3" is accepted.
                    login.passwordTextBox.Text = "pass9";
                    ((Button)login.AcceptButton).PerformClick();
                    login.passwordTextBox.Text = "pass3";
                    ((Button)login.AcceptButton).PerformClick();
                },
                Dialogs.Press(DialogResult.OK),
                delegate(Form form)
                {
                    // Records that the main form appeared, then cancels it so the call returns.
                    mainFormShown = form is AudCfgMainForm4;
                    Dialogs.Call(form, "buttonCancel_Click", null, null);
                }))
            {
                new AudCfgLoader().OpenCfgDialog();
                Assert.Equal("Login Failed: The password is wrong.", dialogs.Seen[1]);
            }
            Assert.True(mainFormShown);
            // Closing the main form leaves the login level at 3.
            Assert.Equal(3, AudCfgSecurityManager.GlobalManager.LoginLevel);

            using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.Cancel)))
            {
                string err;
                // Load still returns true when the login form is cancelled. Only the login dialog
                // is seen, and the login level becomes -1.
                Assert.True(new AudCfgLoader().Load(out err, null));
                Assert.Single(dialogs.Seen);
            }
            Assert.Equal(-1, AudCfgSecurityManager.GlobalManager.LoginLevel);
        }

        [Fact]
        public void TheLoginLevelBoundsTheLevelsReachedWithoutPassword()
        {
            AudConfigFiles.Reset();
            AudCfgSecurityManager security = AudCfgSecurityManager.GlobalManager;
            Assert.Equal(-1, security.LoginLevel);
            // A lower level's password does not log in at level 5.
            Assert.False(security.Login(5, "pass4"));
            Assert.True(security.Login(5, "pass5"));
            Assert.True(security.ChangeCurrentLevel(2));
            Assert.Equal(2, security.CurrentLevel);
            // The current level may go down to 2 and back up to 5, but not above the login level.
            Assert.False(security.ChangeCurrentLevel(6));
            Assert.True(security.ChangeCurrentLevel(5));

            // A level whose password is empty is logged in without asking: the highest one.
            AudCfgIVariableTable.GlabalIVariableTable.IVariableTable.Select("name='PASSW4'")[0]["value"] = "";
            security.DefaultLogin();
            Assert.Equal(4, security.LoginLevel);
            Assert.Equal(4, security.CurrentLevel);
        }

        [Fact]
        public void CategoriesOpenFromTheirLevelAndRaisingTheLevelAsksForTheLogin()
        {
            using (MainFormSession session = new MainFormSession(5))
            {
                // Logged in at 5, the current level drops to 3.
                Assert.True(AudCfgSecurityManager.GlobalManager.ChangeCurrentLevel(3));
                using (Dialogs dialogs = new Dialogs(Dialogs.Press(DialogResult.OK)))
                {
                    // The Zone Editor category needs level 5: its panel stays hidden and one error
                    // message is shown, while the Scale Menu panel shows at level 3.
                    Control zone = session.Select<Control>("Zone Editor", "Underground Cable");
                    Assert.False(zone.Visible);
                    Control scale = session.Select<Control>("Configuration File", "Scale Menu");
                    Assert.True(scale.Visible);
                    Assert.Equal(new[] { "Security Level Error: You must login with security level not less than 5 to see this panel." }, dialogs.Seen);
                }

                ComboBox combo = Dialogs.Field<ComboBox>(session.Form, "securityCombo");
                combo.SelectedItem = "5";
                // Raising the current level back to 5 stays within the login level, so no dialog
                // appears.
                using (Dialogs dialogs = new Dialogs())
                {
                    session.Click("securityCombo_SelectionChangeCommitted");
                    Assert.Empty(dialogs.Seen);
                }
                Assert.Equal(5, AudCfgSecurityManager.GlobalManager.CurrentLevel);

                combo.SelectedItem = "7";
                // Level 7 is above the login level of 5, so the login form asks for the password,
                // and accepting "pass7" raises the login level to 7.
                using (Dialogs dialogs = new Dialogs(Dialogs.Accept<AudCfgLoginForm>(f => f.passwordTextBox.Text = "pass7")))
                {
                    session.Click("securityCombo_SelectionChangeCommitted");
                    Assert.Single(dialogs.Seen);
                }
                Assert.Equal(7, AudCfgSecurityManager.GlobalManager.LoginLevel);
                Assert.Equal("7", combo.Text);

                // Lowering the level on a job's tab hides the panel shown on the main tab too.
                Control cable = session.Select<Control>("Zone Editor", "Underground Cable");
                Assert.True(cable.Visible);
                string job = System.IO.Path.Combine(AudConfigFiles.Drawings, "job4.cfg");
                // The job file holds only a header line.
                System.IO.File.WriteAllText(job, "IntelliCADD configuration file.\r\n");
                session.Form.OpenJobConfigFile(job);
                combo.SelectedItem = "3";
                // The level is lowered while the job's tab is current; the hide shows on the main
                // tab once it is selected again.
                session.Click("securityCombo_SelectionChangeCommitted");
                Dialogs.Field<TabControl>(session.Form, "cfgSetTabControl").SelectedIndex = 0;
                Application.DoEvents();
                Assert.False(cable.Visible);

                // A panel of any kind is hidden when the level drops below its category's.
                combo.SelectedItem = "5";
                session.Click("securityCombo_SelectionChangeCommitted");
                // Material Titles shows at level 5 and is hidden at 3.
                Control titles = session.Select<Control>("I:Variables", "Material Titles");
                Assert.True(titles.Visible);
                combo.SelectedItem = "3";
                session.Click("securityCombo_SelectionChangeCommitted");
                Assert.False(titles.Visible);
            }
        }
    }
}
