using System;
using System.Text;
using System.Data;

namespace AudConfig
{
	/// <summary>
	/// internal class; used as Tag of TreeNode in order to keep IVariable information
	/// in the TreeNode; AudCfgIVariableTuple also serializes information from IVariable
	/// lines.
	/// </summary>
	internal class AudCfgIVariableTuple
	{
		private string name;
		private string val;
		private string desc;
		private int level;

		public AudCfgIVariableTuple (string name, string desc)
		{
			this.name = name;
			this.desc = desc;
			this.val = "";
			this.level = 0;
		}

		public AudCfgIVariableTuple CreateCopy()
		{
			AudCfgIVariableTuple newOne = new AudCfgIVariableTuple(name, desc);
			newOne.val = this.val;
			newOne.level = this.level;

			return newOne;
		}

		public AudCfgIVariableTuple(string line)
		{
			Parse(line);
		}

		/// <summary>
		/// Missing name or value columns leave those fields null. A missing securitylevel column
		/// or an empty securitylevel cell gives level 9.
		/// </summary>
		public AudCfgIVariableTuple(DataRow row)
		{
			if (row.Table.Columns.Contains("name"))
			{
				this.Name = row["name"].ToString();
			}
			if (row.Table.Columns.Contains("value"))
			{
				this.Value = row["value"].ToString();
			}
			if (row.Table.Columns.Contains("securitylevel") && !row.IsNull("securitylevel"))
			{
				this.Level = Convert.ToInt32(row["securitylevel"].ToString());
			}
			else
			{
				this.Level = 9;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

		public string Value
		{
			get
			{
				return val;
			}

			set
			{
				val = value;
			}
		}

		public string Description
		{
			get
			{
				return desc;
			}

			set
			{
				desc = value;
			}
		}

		public int Level
		{
			get
			{
				return level;
			}

			set
			{
				level = value;
			}
		}

		/// <summary>
		/// Writes the form "{level}{name}={value}", e.g. level 2, name "A", value "x" gives "2A=x".
		/// A negative level is left out.
		/// </summary>
		public string GetLine()
		{
			StringBuilder sb = new StringBuilder();
			
			if (level>=0)
			{
				sb.Append(level);
			}
			
			sb.Append(name);
			sb.Append('=');
			sb.Append(val);

			return sb.ToString();
		}

		/// <summary>
		/// Lines without '=' are ignored and leave the fields unchanged. Only one leading digit is
		/// read as the level, so "12A=x" gives level 1 and name "2A". With no digit the level is 0.
		/// The value may itself contain '='.
		/// </summary>
		public void Parse(string line)
		{
			if (line.IndexOf('=') == -1)
			{
				return;
			}

			string levelStr;
			if (char.IsDigit(line[0]))
			{
				levelStr = line.Substring(0, 1);
				Level = Convert.ToInt32(levelStr);
				line = line.Remove(0, 1);
			}
			else
			{
				Level = 0;
			}
			
			int equalIndex = line.IndexOf('=');
			Name = line.Substring(0, equalIndex);
			Value = line.Substring(equalIndex+1, line.Length-equalIndex-1);
		}
	}
}
