using System;
using System.IO;
using AudConfig;

namespace Tests.AudConfig
{
    /// <summary>
    /// Puts fresh copies of the sample aud.cfg and audconfiguration.xml where AudCfgPathManager finds
    /// them (the registry and links that 003_AudConfig/setup.sh made) and forgets what the part's
    /// singletons read before, as the main form does when it closes.
    /// </summary>
    static class AudConfigFiles
    {
        /// <summary>A file of 003_AudConfig/sample; the checkout is three folders above the run registry.</summary>
        public static string Sample(string name)
        {
            string root = Path.GetFullPath(Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "../../.."));
            return Path.Combine(root, "003_AudConfig", "sample", name);
        }

        public static string MainCfg
        {
            get { return AudCfgPathManager.GlobalPathManager.MainCfgPath; }
        }

        public static string ConfigurationXml
        {
            get { return AudCfgPathManager.GlobalPathManager.AudConfigurationXmlPath; }
        }

        public static string Drawings
        {
            get { return Path.GetDirectoryName(MainCfg.Replace('\\', '/')) + "/Drawings"; }
        }

        /// <summary>The lines of a .cfg file after the flag line, decoded as the part reads them.</summary>
        public static string Lines(string path)
        {
            AudCfgMainConfigFileIO file = new AudCfgMainConfigFileIO(path);
            file.OpenRead();
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (string line = file.ReadLine(); line != null; line = file.ReadLine())
            {
                text.Append(line + "\n");
            }
            file.Close();
            return text.ToString();
        }

        public static string ReadMainCfg()
        {
            return Lines(MainCfg);
        }

        public static void Reset()
        {
            Clear();
            Directory.CreateDirectory(Drawings);
            string cfg = File.ReadAllText(Sample("aud.cfg")).Replace("0PATHDWG=Drawings", "0PATHDWG=" + Drawings);
            File.WriteAllText(MainCfg, cfg);
            File.WriteAllText(ConfigurationXml, File.ReadAllText(Sample("audconfiguration.xml")));
            AudCfgSecurityManager.GlobalManager.DefaultLogin();
        }

        public static void Clear()
        {
            AudCfgMatOdbcProvider.CloseOdbcProvider();
            AudCfgMainConfigFileWrapper.ClearWrapper();
            AudCfgIVariableTable.GlabalIVariableTable.ClearDataTable();
            AudCfgDataCenter.GlobalDataCenter.ClearData();
        }
    }
}
