/*
 * Keeps material columns in insertion order and finds them by position or by Id; Id lookups scan
 * the list and take the first match.
 */
using System;
using System.Collections;

namespace AudConfig
{
	internal class AudCfgXmlMaterialColumnCollection : IEnumerable
	{
		private ArrayList columns = new ArrayList();

		public AudCfgXmlMaterialColumnCollection()
		{
		}

		public int Count
		{
			get
			{
				return columns.Count;
			}
		}

		/// <summary>
		/// Returns null when no column has the Id.
		/// </summary>
		public AudCfgXmlMaterialColumn this[string colId]
		{
			get
			{
				foreach (AudCfgXmlMaterialColumn col  in columns)
				{
					if (col.Id.Equals(colId))
						return col;
				}
				return null;
			}
		}

		public AudCfgXmlMaterialColumn this[int index]
		{
			get
			{
				// An index at or past Count gives null; a negative index is passed on to
				// ArrayList, which throws.
				if (columns.Count > index)
					return (AudCfgXmlMaterialColumn)columns[index];
				return null;
			}
		}

		public void Add(AudCfgXmlMaterialColumn column)
		{
			columns.Add(column);
		}

		/// <summary>
		/// An absent Id leaves the list unchanged; only the first matching column is removed.
		/// </summary>
		public void RemoveById(string colId)
		{
			int pos = GetColumnIndex(colId);
			if (pos >= 0 && pos < columns.Count)
				columns.RemoveAt(pos);
		}

		public int GetColumnIndex(string colId)
		{
			for (int i=0; i<columns.Count; i++) 
			{
				AudCfgXmlMaterialColumn col = (AudCfgXmlMaterialColumn) columns[i];
				if (col.Id.Equals(colId))
					return i;
			}
			return -1;
		}

		public IEnumerator GetEnumerator()
		{
			return columns.GetEnumerator();
		}

		/// <summary>
		/// Counts the columns whose type is Number.
		/// </summary>
		public int GetQuantityColumnCount()
		{
			int num = 0;
			foreach (AudCfgXmlMaterialColumn col in columns) 
			{
				if (col.Type == AudCfgXmlMaterialColumn.ColumnType.Number)
					num ++;
			}
			return num;
		}
	}
}
