using System;
using System.IO;
using System.Windows.Forms;
using AudConfig;
using Xunit;

namespace Tests.AudConfig
{
    public class HostAndDatabaseLoginTests
    {
        [Fact]
        public void TheJobFileStartOpensTheJobWithItsDialogsShownThroughTheHost()
        {
            AudConfigFiles.Reset();
            string job = Path.Combine(AudConfigFiles.Drawings, "job2.cfg");
            File.WriteAllText(job, "IntelliCADD configuration file.\r\n0UNITS=M\r\n");
            string tabs = null;
            using (Dialogs dialogs = new Dialogs(
                Dialogs.Accept<AudCfgLoginForm>(f => { Assert.False(f.ShowInTaskbar); f.passwordTextBox.Text = "pass9"; }),
                delegate(Form form)
                {
                    Assert.False(form.ShowInTaskbar);
                    TabControl tabControl = Dialogs.Field<TabControl>(form, "cfgSetTabControl");
                    tabs = tabControl.TabPages[0].Text + "," + tabControl.SelectedTab.Text;
                    Dialogs.Call(form, "buttonCancel_Click", null, null);
                }))
            {
                new AudCfgLoader().OpenCfgDialogWithJobFile(job);
                Assert.Equal(2, dialogs.Seen.Count);
            }
            Assert.Equal("Main,job2.cfg", tabs);
        }

        [Fact]
        public void ARefusedStoredUserAsksForTheDatabaseLogin()
        {
            string odbcIni = Environment.GetEnvironmentVariable("ODBCINI");
            string refused = Path.Combine(Path.GetDirectoryName(odbcIni), "odbc-norights.ini");
            File.WriteAllText(refused, File.ReadAllText(odbcIni).Replace("User=aud\nPassword=aud", "User=norights\nPassword=norights"));
            AudCfgMatOdbcProvider.CloseOdbcProvider();
            typeof(AudCfgMatOdbcProvider).GetField("odbcProvider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Environment.SetEnvironmentVariable("ODBCINI", refused);
            try
            {
                MaterialDatabaseTests.ResetDatabase();
                Assert.Fail("the stored user must be refused");
            }
            catch (System.Data.Odbc.OdbcException e)
            {
                Assert.Equal("42000", e.Errors[0].SQLState);
            }
            try
            {
                using (Dialogs dialogs = new Dialogs(Dialogs.Accept<AudCfgLoginDialog>(d => { d.usernameTextBox.Text = "aud"; d.passwordTextBox.Text = "aud"; })))
                {
                    AudCfgMatOdbcProvider provider = AudCfgMatOdbcProvider.GetOdbcProvider();
                    Assert.Equal(new[] { "Database Login: " }, dialogs.Seen);
                    Assert.Contains("Cable", provider.GetUdsMatCategories());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("ODBCINI", odbcIni);
                AudCfgMatOdbcProvider.CloseOdbcProvider();
            }
        }
    }
}
