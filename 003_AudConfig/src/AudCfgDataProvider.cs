namespace AudConfig
{
	/// <summary>
	/// Interface of data provider.
	/// </summary>
	interface AudCfgDataProvider
	{
		/// <summary>
		/// Open configuration data base.
		/// </summary>
		void Open();

		/// <summary>
		/// Close configuration data base.
		/// </summary>
		void Close();

		/// <summary>
		/// Save configuration data base.
		/// </summary>
		void Save();

		/// <summary>
		/// Get all keys.
		/// </summary>
		string[] Keys
		{
			// Returns a fresh array of key names; contents reflect the store as last opened or
			// set.
			get;
		}

		/// <summary>
		/// Check specifying key exist.
		/// </summary>
		bool ContainsKey(string key);

		/// <summary>
		/// Get configuration value by key.
		/// </summary>
		string GetValue(string key);

		/// <summary>
		/// Set configuration value by key.
		/// </summary>
		void SetValue(string key, string xml);

		/// <summary>
		/// Get configuration value function by key.
		/// </summary>
		AudCfgDataFunction GetFunction(string key);

		/// <summary>
		/// Set configuration value function by key.
		/// </summary>
		void SetFunction(string key, AudCfgDataFunction dataFunction);
	}
}
