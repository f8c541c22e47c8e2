/*
 * Runs the loader and the ODBC provider while Dialogs answers their modal dialogs, checking which
 * dialogs open and what state follows. The second test puts a provider built by reflection into
 * the provider singleton and removes it again in finally, so later tests build their own.
 */
using System;
using System.Data.Odbc;
using System.IO;
using System.Reflection;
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
            // A minimal job file: the flag line with the CRLF endings the reader needs, plus one
            // variable.
            File.WriteAllText(job, "IntelliCADD configuration file.\r\n0UNITS=M\r\n");
            string tabs = null;
            using (Dialogs dialogs = new Dialogs(
                Dialogs.Accept<AudCfgLoginForm>(f => { Assert.False(f.ShowInTaskbar); f.passwordTextBox.Text = "pass9"; }),
                delegate(Form form)
                {
                    Assert.False(form.ShowInTaskbar);
                    // The tab control is private, so Field reads it by walking the form's base
                    // types.
                    TabControl tabControl = Dialogs.Field<TabControl>(form, "cfgSetTabControl");
                    tabs = tabControl.TabPages[0].Text + "," + tabControl.SelectedTab.Text;
                    Dialogs.Call(form, "buttonCancel_Click", null, null);
                }))
            {
                new AudCfgLoader().OpenCfgDialogWithJobFile(job);
                // Exactly the login form and the configuration dialog opened; any further dialog
                // would also have been cancelled and counted.
                Assert.Equal(2, dialogs.Seen.Count);
            }
            Assert.Equal("Main,job2.cfg", tabs);
        }

        [Fact]
        public void ARefusedUserAsksForTheDatabaseLogin()
        {
            // The data source's user is the one without rights on the database (db/start.sh): the server
            // refuses it with SQLSTATE 42000, and the login dialog's user is added to the connection.
            string refused = "DSN=AUD Material;UID=norights;PWD=norights;";
            MaterialDatabaseTests.ResetDatabase();
            AudCfgMatOdbcProvider.CloseOdbcProvider();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            // Clearing the singleton field keeps an earlier provider from being reused; the
            // instance is then made through the non-public constructor.
            typeof(AudCfgMatOdbcProvider).GetField("odbcProvider", flags).SetValue(null, null);
            AudCfgMatOdbcProvider provider = (AudCfgMatOdbcProvider)Activator.CreateInstance(typeof(AudCfgMatOdbcProvider), true);
            typeof(AudCfgOdbcWrapper).GetField("connectionString", flags).SetValue(provider, refused);
            OdbcConnection connection = (OdbcConnection)typeof(AudCfgOdbcWrapper).GetField("odbcConn", flags).GetValue(provider);
            // Both the stored string and the live connection carry the refused user, so the first
            // open fails.
            connection.ConnectionString = refused;
            typeof(AudCfgMatOdbcProvider).GetField("odbcProvider", flags).SetValue(null, provider);
            try
            {
                using (Dialogs dialogs = new Dialogs(Dialogs.Accept<AudCfgLoginDialog>(d => { d.usernameTextBox.Text = "aud"; d.passwordTextBox.Text = "aud"; })))
                {
                    Assert.Same(provider, AudCfgMatOdbcProvider.GetOdbcProvider());
                    // Only one dialog opened, so the accepted login was enough to connect.
                    Assert.Equal(new[] { "Database Login: " }, dialogs.Seen);
                    Assert.Contains("Cable", provider.GetUdsMatCategories());
                }
            }
            finally
            {
                // Closing the provider and then nulling the field leaves no provider tied to the
                // refused data source for later tests.
                AudCfgMatOdbcProvider.CloseOdbcProvider();
                typeof(AudCfgMatOdbcProvider).GetField("odbcProvider", flags).SetValue(null, null);
            }
        }
    }
}
