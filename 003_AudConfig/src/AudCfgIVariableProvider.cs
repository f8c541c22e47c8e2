using System;

namespace AudConfig
{
    /// <summary>
    /// Summary description for AudCfgIVariableProvider.
    /// </summary>
    internal class AudCfgIVariableProvider : AudCfgDataProvider
    {
        //This is a private data member.
        private string fileName;

        //This is a private data member.
        private bool openJob = true;

        //This is a private data member.
        private string funcName = "IVariable";

        //This is a private data member.
        private string xml;

        /// <summary>
        /// Construct an AudCfgIVariableProvider instance.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        public AudCfgIVariableProvider(string fileName)
        {
            this.fileName = fileName;
            // The single-argument form always opens as a job.
            this.openJob = true;
        }

        /// <summary>
        /// Construct an AudCfgIVariableProvider instance.
        /// </summary>
        /// <param name="fileName">The configure file's name.</param>
        /// <param name="openJob">Open a job or a config file.</param>
        public AudCfgIVariableProvider(string fileName, bool openJob)
        {
            this.fileName = fileName;
            this.openJob = openJob;
        }

        /// <summary>
        /// Provide the open and load action.
        /// </summary>
        public void Open()
		{
            loadIVariable();
		}

        /// <summary>
        /// Provide the close and free resources action.
        /// </summary>
        public void Close()
		{
            // do nothing now.
		}

        /// <summary>
        /// Provide the save and store the data action.
        /// </summary>
        public void Save()
		{
            // EndProgress is reached only if saveIVariable returns normally.
            AudCfgProgressReporter.GlobalReporter.StartProgress(
                string.Format("Saving I: Variables to {0}...", fileName));
            saveIVariable();
            AudCfgProgressReporter.GlobalReporter.EndProgress(
                string.Format("Saving I: Variables to {0} completed", fileName));
		}

        /// <summary>
        /// Get the supported functions names.
        /// </summary>
        public string[] Keys
        {
            get
            {
                // This provider serves only the one function name.
                return new string[1]{funcName};
            }
        }

        /// <summary>
        /// Indicating whether there is a specified key-value.
        /// </summary>
        /// <param name="key">The function name.</param>
        /// <returns>True if the specified function name matches,
        /// otherwise false.</returns>
        public bool ContainsKey(string key)
        {
            // The comparison is exact and case-sensitive.
            return funcName.Equals(key);
        }

        /// <summary>
        /// Get value with the specified name.
        /// </summary>
        /// <param name="key">The function name.</param>
        /// <returns>The function xml data.</returns>
        public string GetValue(string key)
        {
            checkFunctionName(key);
            // This is null if loading found no config file or I: Variable wrapper.
            return xml;
        }

        /// <summary>
        /// Set a specified function name-value pair.
        /// </summary>
        /// <param name="key">The function name.</param>
        /// <param name="xml">The function xml data.</param>
        public void SetValue(string key, string xml)
        {
            checkFunctionName(key);
            this.xml = xml;
        }

        /// <summary>
        /// Get a function specified by the function name.
        /// </summary>
        /// <param name="key">The function name.</param>
        /// <returns>The specified function.</returns>
        public AudCfgDataFunction GetFunction(string key)
        {
            string funcText = GetValue(key);
            return new AudCfgDataFunction(funcText);
        }

        /// <summary>
        /// Set a specified function name-value pair.
        /// </summary>
        /// <param name="key">The function name.</param>
        /// <param name="dataFunction">The function data.</param>
        public void SetFunction(string key, AudCfgDataFunction dataFunction)
        {
            // The function is stored as its ToString text and parsed again on each GetFunction
            // call.
            SetValue(key, dataFunction.ToString());
        }

        //This is a private method.
        private void checkFunctionName(string functionName)
        {
            // Any other name throws AudCfgException, so callers should check ContainsKey first.
            if(!funcName.Equals(functionName))
            {
                string message =
                    string.Format("function name:[{0}] doesnot exist in {1}", functionName, funcName);
                throw new AudCfgException(message, null);
            }
        }

        //This is a private method.
        private void loadIVariable()
        {
            // Load and save each create a new wrapper from the file. If either wrapper is null,
            // nothing is loaded or written, and no error is raised.
            AudCfgMainConfigFileWrapper configFile =
                AudCfgMainConfigFileWrapper.CreateWrapper(fileName, openJob);
            if(configFile != null)
            {
                AudCfgIVariableWrapper IVWrapper = configFile.CreateIVariableWrapper();
                if(IVWrapper != null)
                {
                    xml = IVWrapper.GetXml();
                }
            }
        }

        //This is a private method.
        private void saveIVariable()
        {
            AudCfgMainConfigFileWrapper configFile =
                AudCfgMainConfigFileWrapper.CreateWrapper(fileName, openJob);
            if(configFile != null)
            {
                AudCfgIVariableWrapper IVWrapper = configFile.CreateIVariableWrapper();
                if(IVWrapper != null)
                {
                    // The text is set before UpdateToFile so that the file gets the current xml.
                    IVWrapper.SetXml(xml);
                    IVWrapper.UpdateToFile();
                }
            }
        }
    }
}
