namespace AudConfig
{
	/// <summary>
	/// Tag for category node.
	/// </summary> 
	class AudCfgCategoryNodeTag
	{
	
        /// <summary>
        /// Plain data holder with no validation; every property is a direct field accessor, so null
        /// names, tooltips or panels are stored as given.
        /// </summary>
        private string		name;				// category node name
		private string		tooltip;			// category node brief information
		private AudCfgPanel panel;			// category node panel
        /// <summary>
        /// Default is zero until set; the comparison against a user's level is made by callers, not
        /// here.
        /// </summary>
        private int _securityLevel; //Level of security required to see,read or modify the configuration.
        /// <summary>
        /// Defaults to false, so a category is excluded from import and export unless enabled
        /// explicitly.
        /// </summary>
        private bool _allowImportAndExport; //Can export and import options be allowed for this option.

        public string Name
		{
        	get { return name; }
        	set { name = value; }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; }
        }

        public AudCfgPanel Panel
        {
            get { return panel; }
            set { panel = value; }
        }

        public int SecurityLevel
        {
            get { return _securityLevel; }
            set { _securityLevel = value; }
        }

        public bool AllowImportAndExport
        {
            get { return _allowImportAndExport; }
            set { _allowImportAndExport = value; }
        }
	}
}
