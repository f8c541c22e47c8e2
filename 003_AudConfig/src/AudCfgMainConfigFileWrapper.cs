/*
 * Reads a configuration file into I:Variable tuples and named zone-editor sections, and writes
 * them back in the same layout. Lines before the first line that starts with '*' are variables.
 * Each '*' line opens a section whose following lines are kept as raw text, with the section names
 * in zoneNames and their lines in zoneSections at the same index. After reading, the first
 * ZoneLine section is split into six sections by a character in each line, and on writing those
 * six are merged back under one header. CreateWrapper caches one wrapper per file name and loads
 * its content once; Reload and UpdateToFile refresh or store it.
 */
using System;
using System.IO;
using System.Collections;

namespace AudConfig
{
	internal class AudCfgMainConfigFileWrapper
	{
		private string filename;
		private AudCfgMainConfigFileIO fileIO;
		/// <summary>
		/// When true, an existing file is read on load, and an empty variable set makes
		/// UpdateToFile delete the file.
		/// </summary>
		private bool openJob;
	
		#region static functions
		/// <summary>
		/// Cache keyed by file name; a later CreateWrapper call for the same name returns the
		/// cached wrapper and ignores its openJob argument, until ClearWrapper empties the cache.
		/// </summary>
		private static Hashtable wrappers = new Hashtable();
		public static AudCfgMainConfigFileWrapper CreateWrapper(
			string filename, bool openJob
		) 
		{
			if (wrappers.Contains(filename))
				return (AudCfgMainConfigFileWrapper)wrappers[filename];
			AudCfgMainConfigFileWrapper audCfgMainConfigFileWrapper = new AudCfgMainConfigFileWrapper(filename, openJob);
			audCfgMainConfigFileWrapper.loadContent();
			wrappers.Add(filename, audCfgMainConfigFileWrapper);
			return audCfgMainConfigFileWrapper;
		}
		
		public static void ClearWrapper()
		{
			wrappers.Clear();
		}
		#endregion

		#region contructors
		private AudCfgMainConfigFileWrapper(string filename)
		{
			this.filename = filename;
			this.openJob = true;
		}

		private AudCfgMainConfigFileWrapper(string filename, bool openJob)
		{
			this.filename = filename;
			this.openJob = openJob;
		}
		#endregion
		
		#region IVariable related functions
		/// <summary>
		/// Filled by readContent from the lines before the first section header, and cleared on
		/// load when the file is not read.
		/// </summary>
		private AudCfgIVariableCollection ivariables = new AudCfgIVariableCollection();
		public AudCfgIVariableWrapper CreateIVariableWrapper()
		{
			return new AudCfgIVariableWrapper(this);
		}
		#endregion
		
		#region ZoneEditor related functions
		/// <summary>
		/// Parallel lists: zoneNames[i] is the name of the section whose raw lines are the
		/// ArrayList at zoneSections[i].
		/// </summary>
		private ArrayList zoneNames = new ArrayList();
		private ArrayList zoneSections = new ArrayList();

		public AudCfgZoneEditorWrapper CreateZoneEditorWrapper(string tableName)
		{
			// Returns null when no section has that name; with duplicate names the first match is
			// used.
			for (int i=0; i<zoneNames.Count; i++)
				if (zoneNames[i].Equals(tableName))
					return new AudCfgZoneEditorWrapper(tableName, this);
			return null;
		}
		#endregion

		public bool IsMainCfg
		{
			get
			{
				// Exact, case-sensitive comparison with the path manager's main configuration
				// path.
				return filename== AudCfgPathManager.GlobalPathManager.MainCfgPath;
			}
		}

		internal AudCfgIVariableCollection Variables
		{
			get 
			{
				return ivariables;
			}
		}
		
		internal ArrayList GetZoneEditorSection(string tableName)
		{
			for (int i=0; i<zoneNames.Count; i++)
				if (zoneNames[i].Equals(tableName))
					return (ArrayList)zoneSections[i];
			return null;
		}

		public string[] ZoneEditorTableNames
		{
			get
			{
				return (string[])zoneNames.ToArray(typeof(string));
			}
		}

		public bool Reload()
		{
			// The zone lists are cleared here because readContent appends to them.
			zoneNames.Clear();
			zoneSections.Clear();
			return loadContent();
		}
		
		public bool UpdateToFile()
		{
			if (fileIO != null) 
			{
				// For a job file with no variables, the file is deleted if present, no zone
				// sections are written, and true is returned.
				if (openJob && ivariables.Count < 1)
				{
					// remove it if nothing is saved
					FileInfo fi = new FileInfo(filename);
					if (fi.Exists)
						fi.Delete();
					return true;
				}

				// Returns false if the file can't be opened for writing; variables are written
				// before sections because readContent treats everything before the first '*'
				// header as variables.
				if (!fileIO.OpenWrite())
					return false;
				writeIVariable();
				writeZoneEditor();
				fileIO.Close();
				return true;
			}
			return false;
		}
		
		private bool loadContent()
		{ 
			fileIO = new AudCfgMainConfigFileIO(filename);
			FileInfo fi = new FileInfo(filename);
			// A missing file or a non-job wrapper leaves the lists empty, clears ivariables and
			// still returns true; false only means that an existing file couldn't be opened.
			if (fi.Exists && openJob) 
			{
				if (!fileIO.OpenRead())
					return false;
				readContent();
				fileIO.Close();
			}
			else
			{	// if the file isn't read, reset ivariables
				ivariables.Clear();
			}
			return true;
		}

		private void readContent()
		{
			// For the main configuration, the variable collection first gets its schema.
			if (IsMainCfg) 
				ivariables.InitSchema();

			int lineSectionNo = -1;

			string line;
			while ((line=fileIO.ReadLine()) != null)
			{
				if (line.StartsWith("*")) 
				{
					lineSectionNo ++;
					zoneNames.Add(getZESectionName(line));
					zoneSections.Add(new ArrayList());
				} 
				else 
				{
					if (lineSectionNo == -1)
					{
						// Lines before any header that contain no '=' are dropped.
						if (line.IndexOf("=")>=0)
						{
							AudCfgIVariableTuple ivt = new AudCfgIVariableTuple(line);
							ivariables.Add(ivt);
						}
					}
					else
					{
						ArrayList als = (ArrayList)zoneSections[lineSectionNo];
						als.Add(line);
					}
				}
			}
			// Splitting has to wait until every section is read, since it replaces the ZoneLine
			// entry in both lists.
			splitLineZones();
		}

		private void splitLineZones()
		{
			int pos = 0;
			// pos stops at the index of the first section whose name starts with ZoneLine, or
			// reaches Count when there is none, in which case nothing is split.
			foreach (string name in zoneNames)
				if (name.StartsWith("ZoneLine"))
					break;
				else pos++;
			if (pos < zoneNames.Count) 
			{
				ArrayList lineSections = (ArrayList)zoneSections[pos];
				zoneNames.RemoveAt(pos);
				zoneSections.RemoveAt(pos);
				insertLineZones(lineSections, pos);
			}
		}

		private void insertLineZones(ArrayList lineSections, int index)
		{
			ArrayList overheadWire = new ArrayList();
			ArrayList undergroundCable = new ArrayList();
			ArrayList conduit = new ArrayList();
			ArrayList gasPipe = new ArrayList();
			ArrayList waterPipe = new ArrayList();
			ArrayList sewer = new ArrayList();
			foreach (string line in lineSections)
			{
				// The character at index 10 of each line picks its group: 'O' overhead wire, 'W'
				// underground cable, 'C' conduit, 'G' gas pipe, 'A' water pipe, and any other
				// character sewer.
				switch (line[10]) 
				{
					case 'O':
						overheadWire.Add(line);
						break;
					case 'W':
						undergroundCable.Add(line);
						break;
					case 'C':
						conduit.Add(line);
						break;
					case 'G':
						gasPipe.Add(line);
						break;
					case 'A':
						waterPipe.Add(line);
						break;
					default:
						sewer.Add(line);
						break;
				}
			}

			// The six groups take the removed section's place in a fixed order; [Structure,
			// ZoneLine, Guys] becomes [Structure, UndergroundCable, GasPipe, WaterPipe, Conduit,
			// OverheadWire, Sewer, Guys].
			zoneNames.Insert(index, "UndergroundCable");
			zoneSections.Insert(index++, undergroundCable);

			zoneNames.Insert(index, "GasPipe");
			zoneSections.Insert(index++, gasPipe);

			zoneNames.Insert(index, "WaterPipe");
			zoneSections.Insert(index++, waterPipe);

			zoneNames.Insert(index, "Conduit");
			zoneSections.Insert(index++, conduit);

			zoneNames.Insert(index, "OverheadWire");
			zoneSections.Insert(index++, overheadWire);

			zoneNames.Insert(index, "Sewer");
			zoneSections.Insert(index++, sewer);
		}
		
		/// <summary>
		/// Maps a header line to a section name by its prefix; unmatched headers give "Unknow",
		/// which getZETitleName does not recognise.
		/// </summary>
		private string getZESectionName(string line)
		{
			if (line.StartsWith("*ZONELIN"))return "ZoneLine";
			if (line.StartsWith("*ZONEBLK"))return "Structure";
			if (line.StartsWith("*ZONEXMF"))return "Transformer";
			if (line.StartsWith("*ZONEPOL"))return "OverheadPole";
			if (line.StartsWith("*ZONECRS"))return "Crossarms";
			if (line.StartsWith("*ZONEGUY"))return "Guys";
			return "Unknow";
		}

		/// <summary>
		/// Fixed header for each section name; the header text read from the file is not kept, so
		/// only these titles are written back.
		/// </summary>
		private string getZETitleName(string sectionName)
		{
			if (sectionName.Equals("UndergroundCable"))return "*ZONELIN,DI,2";
			if (sectionName.Equals("GasPipe"))return "*ZONELIN,DI,2";
			if (sectionName.Equals("WaterPipe"))return "*ZONELIN,DI,2";
			if (sectionName.Equals("Conduit"))return "*ZONELIN,DI,2";
			if (sectionName.Equals("OverheadWire"))return "*ZONELIN,DI,2";
			if (sectionName.Equals("Sewer"))return "*ZONELIN,DI,2";
			if (sectionName.Equals("Structure"))return "*ZONEBLK,00,1";
			if (sectionName.Equals("Transformer"))return "*ZONEXMF,00,1";
			if (sectionName.Equals("OverheadPole"))return "*ZONEPOL,00";
			if (sectionName.Equals("Crossarms"))return "*ZONECRS,00,1";
			if (sectionName.Equals("Guys"))return "*ZONEGUY,00";
			return "*Unknown";
		}

		private void writeIVariable()
		{
			foreach (AudCfgIVariableTuple ivt in ivariables)
			{
				string line = ivt.GetLine();
				writeLineToFile(line);
			}
		}

		private void writeZoneEditor()
		{
			string line;
			// The six line groups share the *ZONELIN title, and this flag writes it only once,
			// before the first of them; since the groups sit next to each other, their lines form
			// a single block again.
			bool isZoneLine = false;
			for (int i=0; i<zoneSections.Count && i<zoneNames.Count; i++)
			{
				string name = (string)zoneNames[i];
				string title = getZETitleName(name);

				if (title.StartsWith("*ZONELIN")) 
				{
					if (!isZoneLine)
					{
						writeLineToFile(title);
						isZoneLine = true;
					}
				}
				else 
				{
					// Sections with an unrecognised name are skipped together with their lines.
					if (title.StartsWith("*Unknown"))
						continue; 
					writeLineToFile(title);
				}

				ArrayList lines = (ArrayList)zoneSections[i];
				for (int j=0; j<lines.Count; j++)
				{
					line = (string)lines[j];
					writeLineToFile(line);
				}
			}
		}

		private void writeLineToFile(string line)
		{
			if (fileIO != null)
				fileIO.WriteLine(line);
		}
	}
}
