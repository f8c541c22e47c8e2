using System;
using System.Collections;

namespace AudConfig
{
	/// <summary>
	/// AudCfgDataCenter serves every data function by name from the provider that holds it: the
	/// embedded schemas, audconfiguration.xml, the I:Variables and the zone editor tables of
	/// aud.cfg, and one I:Variable provider per open job file. Providers are opened on first use,
	/// because static initialisers ask for functions.
	/// </summary>
	public class AudCfgDataCenter
	{
		/// <summary>
		/// Each embedded schema is the resource "AudConfig.{name}.xml" holding the function of that
		/// name.
		/// </summary>
		private static string[] embeddedNames = new string[]{"MainCategorySchema","JobSpecCategorySchema",
																"IVariableSchema","ZoneEditorTableSchema",
																"ZoneEditorSchema","ZoneEditorLabelSchema",
																"ZoneEditorView","CatalogView","SapPropSchema"};

		/// <summary>
		/// Declared after embeddedNames, which its constructor needs.
		/// </summary>
		public static AudCfgDataCenter GlobalDataCenter = new AudCfgDataCenter();

		/// <summary>
		/// Opened providers, in the order they are asked; a slot is null until first use, and is
		/// emptied again when opening fails, so a later call retries (for example with another
		/// aud.cfg path).
		/// </summary>
		private AudCfgDataProvider[] providers = new AudCfgDataProvider[embeddedNames.Length + 3];

		/// <summary>
		/// Job file name (upper case) to its opened I:Variable provider.
		/// </summary>
		private Hashtable jobProviders = new Hashtable();

		public AudCfgDataCenter()
		{
		}

		public AudCfgDataFunction GetFunction(string name)
		{
			return getProvider(name).GetFunction(name);
		}

		public void SetFunction(string name, AudCfgDataFunction dataFunction)
		{
			getProvider(name).SetFunction(name, dataFunction);
		}

		/// <summary>
		/// A new job file (openJob false) is not read; its function starts without variables.
		/// </summary>
		public AudCfgDataFunction GetJobSpecFunction(string jobFile, bool openJob)
		{
			string key = jobFile.ToUpper();
			AudCfgDataProvider provider = (AudCfgDataProvider)jobProviders[key];
			if (provider == null)
			{
				provider = new AudCfgIVariableProvider(jobFile, openJob);
				provider.Open();
				jobProviders.Add(key, provider);
			}
			return provider.GetFunction("IVariable");
		}

		public void SetJobSpecFunction(string jobFile, AudCfgDataFunction dataFunction)
		{
			AudCfgDataProvider provider = (AudCfgDataProvider)jobProviders[jobFile.ToUpper()];
			if (provider == null)
			{
				string message = String.Format("Job file \"{0}\" is not opened.", jobFile);
				throw new AudCfgException(message, null);
			}
			provider.SetFunction("IVariable", dataFunction);
		}

		public bool IsJobSpecExist(string jobFile)
		{
			return jobProviders.ContainsKey(jobFile.ToUpper());
		}

		/// <summary>
		/// Forgets every provider and job, so the next request reads the files again.
		/// </summary>
		public void ClearData()
		{
			foreach (AudCfgDataProvider provider in providers)
			{
				if (provider != null)
				{
					provider.Close();
				}
			}
			providers = new AudCfgDataProvider[providers.Length];
			jobProviders.Clear();
		}

		/// <summary>
		/// Saves every opened provider, then every job file.
		/// </summary>
		public void SaveAll()
		{
			foreach (AudCfgDataProvider provider in providers)
			{
				if (provider != null)
				{
					provider.Save();
				}
			}
			foreach (AudCfgDataProvider provider in jobProviders.Values)
			{
				provider.Save();
			}
		}

		/// <summary>
		/// Asks the providers in order (embedded schemas, audconfiguration.xml, I:Variables, zone
		/// tables), opening each only when the ones before it lack the name. An unknown name
		/// throws AudCfgException.
		/// </summary>
		private AudCfgDataProvider getProvider(string name)
		{
			int index = Array.IndexOf(embeddedNames, name);
			if (index >= 0)
			{
				return openProvider(index);
			}
			for (index = embeddedNames.Length; index < providers.Length; index++)
			{
				AudCfgDataProvider provider = openProvider(index);
				if (provider.ContainsKey(name))
				{
					return provider;
				}
			}
			string message = String.Format("function name: [{0}] doesnot exist in any configuration data.", name);
			throw new AudCfgException(message, null);
		}

		private AudCfgDataProvider openProvider(int index)
		{
			if (providers[index] == null)
			{
				AudCfgDataProvider provider;
				int slot = index - embeddedNames.Length;
				if (slot < 0)
				{
					provider = new AudCfgEmbeddedXmlProvider(embeddedNames[index]);
				}
				else if (slot == 0)
				{
					provider = new AudCfgXmlFileProvider("audconfiguration.xml");
				}
				else if (slot == 1)
				{
					provider = new AudCfgIVariableProvider(AudCfgPathManager.GlobalPathManager.MainCfgPath);
				}
				else
				{
					provider = new AudCfgZoneEditorProvider();
				}
				// Set before Open, since opening the I:Variables asks for their schema again.
				providers[index] = provider;
				try
				{
					provider.Open();
				}
				catch
				{
					providers[index] = null;
					throw;
				}
			}
			return providers[index];
		}
	}
}
