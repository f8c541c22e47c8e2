/*
 * Static string helpers that build SQL fragments with ? parameter placeholders from DataTable
 * columns, escape quoted filter literals, and reject blank names or file names with forbidden
 * characters.
 */
using System;
using System.Data;

namespace AudConfig
{

	public class AudCfgStringHelper
	{
		public AudCfgStringHelper()
		{
		}
		public static string InvalidFileNameString
		{
			get
			{
				return @"/ \ : * ? "" < > |";
			}
		}

		public static string GetEscapedFilterString(string str){
			// Doubles each single quote so the text can sit inside a quoted filter literal, e.g.
			// O'Neil becomes O''Neil.
			return str.Replace("'", "''");
		}

		/// <summary>
		/// Only space characters count as blank here, so a string made only of tabs passes.
		/// </summary>
		public static bool IsValidString(string str){
			if(str.Length == 0){
				return false;
			}else if(str.Trim(new Char[] { ' ' }).Length == 0){
				return false;
			}
			return true;
		}
		public static string GetColumnString(DataColumnCollection columns, 
			int count)
		{
			string strRes = "";
			for(int i=0 ; (i < count) && (i < columns.Count) ; i++){
				strRes = strRes + columns[i].ColumnName;
				if(i == count - 1){
					strRes = strRes +"";
				}else{
					strRes = strRes + ", ";
				}
			}

			return strRes;
		}

		public static string GetColumnSetString(DataColumnCollection columns, 
			int count)
		{
			string strRes = "";
			for(int i=0 ; (i < count) && (i < columns.Count) ; i++){
				// With columns A and B and a count of 2 this gives "A=?, B=?". The loop also stops
				// at the number of columns.
				strRes = strRes + columns[i].ColumnName + "=?";
				if(i == count - 1){
					strRes = strRes +"";
				}else{
					strRes = strRes + ", ";
				}
			}

			return strRes;
		}

		public static string GetColumnValueString(int count)
		{
			string strRes = "";
			// A count of 3 gives "?, ?, ?" and a count of 0 gives "".
			for(int i=0 ; i < count ; i++){
				strRes = strRes + "?";
				if(i == count - 1){
					strRes = strRes +"";
				}else{
					strRes = strRes + ", ";
				}
			}

			return strRes;
		}

		public static string GetColumnConditionString(DataColumnCollection columns,
			int count)
		{
			string strRes = "";
			for(int i=0 ; (i < count) && (i < columns.Count) ; i++){
				// Each column matches when it is null or equal to its parameter, e.g. "(IsNull(A)
				// or A=?) AND (IsNull(B) or B=?)".
				strRes = strRes + "(IsNull(" + columns[i].ColumnName + 
					") or " + columns[i].ColumnName + 
					"=?)";
				if(i == count - 1){
					strRes = strRes +"";
				}else{
					strRes = strRes + " AND ";
				}
			}

			return strRes;
		}

		/// <summary>
		/// 查看是否是有效的文件名
		/// </summary>
		public static bool IsValidFileName(string fileName)
		{
			//first, it must be a valid string
			if(!IsValidString(fileName))
			{
				return false;
			}

			char[] invalidChars = 
				new char[]{'\\', '/', ':', '*', '?', '"', '<', '>', '|'};
			foreach(char chItem in invalidChars)
			{
				if(fileName.IndexOf(chItem) >= 0)
				{
					return false;
				}
			}
			return true;
		}
	}
}
