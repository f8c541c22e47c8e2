using System;
using System.Data;

namespace AudConfig
{
	/// <summary>
	/// Security levels 0 to 9. The password of level n is the I:Variable PASSWn of aud.cfg; a login
	/// at level n lets the user work at any level up to n without another password.
	/// </summary>
	internal class AudCfgSecurityManager
	{
		public static AudCfgSecurityManager GlobalManager = new AudCfgSecurityManager();

		public const int MaxLevel = 9;

		private int loginLevel = -1;
		private int currentLevel = -1;

		public AudCfgSecurityManager()
		{
		}

		/// <summary>
		/// The level of the last successful login, -1 when nobody is logged in.
		/// </summary>
		public int LoginLevel
		{
			get {return loginLevel;}
		}

		/// <summary>
		/// The level the dialog works at, never above LoginLevel.
		/// </summary>
		public int CurrentLevel
		{
			get {return currentLevel;}
		}

		/// <summary>
		/// Logs in at the highest level whose password is empty; if every level has a password,
		/// nobody is logged in afterwards.
		/// </summary>
		public void DefaultLogin()
		{
			loginLevel = -1;
			currentLevel = -1;
			for (int level = MaxLevel; level >= 0; level--)
			{
				if ("".Equals(GetPassword(level)))
				{
					loginLevel = level;
					currentLevel = level;
					return;
				}
			}
		}

		/// <summary>
		/// Succeeds when the text equals the password of the level.
		/// </summary>
		public bool Login(int level, string password)
		{
			string levelPassword = GetPassword(level);
			if (levelPassword != null && levelPassword.Equals(password))
			{
				loginLevel = level;
				currentLevel = level;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moving to a level not above the login level needs no password; a higher level needs a
		/// login first, so false is returned.
		/// </summary>
		public bool ChangeCurrentLevel(int level)
		{
			if (level >= 0 && level <= loginLevel)
			{
				currentLevel = level;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The PASSWn value of the I:Variable table, or null when the level has no such variable.
		/// </summary>
		public string GetPassword(int level)
		{
			if (level < 0 || level > MaxLevel)
			{
				return null;
			}
			DataTable ivTable = AudCfgIVariableTable.GlabalIVariableTable.IVariableTable;
			DataRow[] rows = ivTable.Select(string.Format("name='PASSW{0}'", level));
			if (rows.Length == 0)
			{
				return null;
			}
			return rows[0]["value"].ToString();
		}
	}
}
