/*
 * Supplies the paths to the main configuration file, the drawings folder and the configuration XML
 * through one lazily created instance. On first access the field defaults are replaced with paths
 * found in the registry. The current project's directory gives the .cfg file and the Drawings
 * folder, and the project's "configuration" value names the XML file under the common application
 * data folder. Any registry key that cannot be opened raises AudCfgException.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;
using System.IO;

namespace AudConfig {
	/// <summary>
	/// Summary description for AudCfgPathManager.
	/// </summary>
	public class AudCfgPathManager	{
		#region Global PathManager
		private static AudCfgPathManager globalPathManager;
		public static AudCfgPathManager GlobalPathManager {
			get {
				// The instance is built and given its registry-based defaults only on first
				// access; after that, the setters can change single paths.
				if (globalPathManager==null) {
					globalPathManager = new AudCfgPathManager();
					globalPathManager.setDefault();
				}
				return globalPathManager;
			}
		}
		#endregion

		#region Path Variables

		private string mainCfgPath = @"aud.cfg";
		private string audConfigurationXmlPath = @"audconfiguration.xml";
		private string mainDrawingsPath = @"C:\AUD2005\Drawings\";

		private AudCfgPathManager() {
			// private constructor:
			// do not use open construcotr, only use 'GlobalPathManager' to access.
		}

		#endregion
		
		#region Path Properties
		public string MainCfgPath {
			get {return mainCfgPath;}
			set {mainCfgPath = value;}
		}

		public string AudConfigurationXmlPath {
			get {
				return audConfigurationXmlPath;
			}
			set {
				audConfigurationXmlPath = value;
			}
		}

		/// <summary>
		/// Returns only the file name, for example "a.xml" for "C:\x\a.xml".
		/// </summary>
		public string AudConfigurationXmlFileName {
			get {
				return Path.GetFileName(audConfigurationXmlPath);
			}
		}

		public string MainDrawingsPath {
			get {return mainDrawingsPath;}
			set {mainDrawingsPath = value;}
		}
		#endregion

		#region Private Methods
		private void setDefault() {
			// MainCfgPath

			// Retrieve from registry
			string curmainCfgPath = getMainCfgPath();
			
			// Assign
			mainCfgPath = curmainCfgPath;

			// Retrieve from mainCfgPath (Main Directory + "Drawings/")
			mainDrawingsPath = getMainDrawingsDirectory();
			
			// Set default for audConfigurationXmlPath
			string defaultConfigurationXmlPath = getAudConfigurationXmlPath();
			audConfigurationXmlPath = defaultConfigurationXmlPath;
		}

		/// <summary>
		/// Does two lookups under LocalMachine. The "Project" value of the current-project key
		/// names a subkey under Projects, and that subkey's "Directory" value is returned with a
		/// trailing backslash.
		/// </summary>
		private string getMainDirectory() {
			string[] currPath = new string[] {"Software", "Autodesk", "AUD", "2009", "Current Project"};

			Microsoft.Win32.RegistryKey currProjKey = getRegistryKey(currPath);
			string project = (string)currProjKey.GetValue("Project");
			currProjKey.Close();

			string[] projPath = new string[] {"Software", "Autodesk", "AUD", "2009", "Projects", project};
			Microsoft.Win32.RegistryKey projKey = getRegistryKey(projPath);
			string dir = (string)projKey.GetValue("Directory");
			projKey.Close();
			dir = checkTrailingSlash(dir);
			
			return dir;
		}

		private string getMainCfgPath() {
			string mainDir = getMainDirectory();
			return (mainDir + "aud.cfg");
		}
		
		private string getMainDrawingsDirectory() {
			// This calls getMainDirectory again, so the registry is read a second time.
			string mainDir = getMainDirectory();
			return (mainDir + @"Drawings\");
		}

		private static Microsoft.Win32.RegistryKey getRegistryKey(string[] paths) {
			// Walks down from LocalMachine one segment at a time; the error message lists every
			// segment followed by a dot.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
			for (int i=0;i<paths.Length;i++) {
				Microsoft.Win32.RegistryKey subKey = key.OpenSubKey(paths[i]);
				if (subKey==null) {
					string pathString = "";
					for (int j=0;j<paths.Length;j++) {
						pathString += paths[j];
						pathString += ".";
					}										
					pathString = string.Format("The Registry Key: {0} does not exist, the default path to aud.cfg cannot be retrieved.",pathString);
					throw new AudCfgException(pathString, null);
				}
				// Each key on the way is closed once its subkey is open.
				if (i > 0) key.Close();
				key = subKey;
			}
			// The caller owns the returned key and closes it.
			return key;
		}

		private string getConfigurationFileName()
        {
			string[] currPath = new string[] {"Software", "Autodesk", "AUD", "2009", "Current Project"};

			Microsoft.Win32.RegistryKey currProjKey = getRegistryKey(currPath);
			string project = (string)currProjKey.GetValue("Project");
			currProjKey.Close();

			string[] projPath = new string[] {"Software", "Autodesk", "AUD", "2009", "Projects", project};
			Microsoft.Win32.RegistryKey projKey = getRegistryKey(projPath);
			string config = (string)projKey.GetValue("configuration");
			projKey.Close();

			return config;
		}
		private string getAudConfigurationXmlPath() {
			string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			defaultPath = checkTrailingSlash(defaultPath);
			
			string configFileName = getConfigurationFileName();
			// The project's configuration value is appended to a fixed subfolder of the common
			// application data folder.
			defaultPath = defaultPath + @"Autodesk\Autodesk Utility Design 2009\configuration\" + configFileName;
			
			return defaultPath;
		}

		private string checkTrailingSlash(string path) {
			// An empty path becomes "\", and "C:\Proj" becomes "C:\Proj\"; a path that already
			// ends in a backslash is returned as it is.
			if (path.Length==0) {
				path = @"\";
			}
			if (path[path.Length-1]!='\\') {
				path += @"\";
			}
			return path;			
		}
		#endregion
		
	}
}
