/*
 * Walks a JSON result set shaped as a list of results. Each result is a list of rows: entry 0
 * holds the column names and entries 1 to n hold values. The cursor (result index, row index)
 * starts on the header row, so FetchRow must be called before the first data row can be read.
 * HasMoreResult moves to the next result and puts the row back on the header. Fields are read by
 * position, or by a column name looked up in the header row, and converted to the requested type.
 */
using System;
using System.Collections.Generic;

public class DBResultSet
{
	public DBResultSet()
	{
	}

	public DBResultSet(List<object> resultSet)
	{
		m_resultSet = resultSet;
	}

	/// <summary>
	/// Reads the "DataSet" of a JSON answer (as CWebServiceResult does); empty text, from a failed
	/// or timed-out request, gives an empty result.
	/// </summary>
	public DBResultSet(string sJson, string[] sCustomInfos, DBRequest request)
	{
		if (!string.IsNullOrEmpty(sJson))
		{
			m_resultSet = new CJsonValue(sJson).Get<object>("DataSet") as List<object>;
		}
	}

	/// <summary>
	/// Example: a result with a header and 2 rows has Count 3. Two calls move the row index 0→1 and
	/// then 1→2; the third returns false, since 3 is not below 3.
	/// </summary>
	public bool FetchRow()
	{
		if (m_resultSet != null && m_iResultIdx < m_resultSet.Count)
		{
			// 0: column name, 1~n: row
			var lstRows = m_resultSet[m_iResultIdx] as List<object>;

			// Fetch the next row
			if (m_iRowIdx + 1 < lstRows.Count)
			{
				++m_iRowIdx;
				return true;
			}
		}

		return false;
	}
	
	public T GetField<T>(int iIndex)
	{
		object objField = _GetField(iIndex);
		// A missing column (index -1), an out-of-range index or a JSON null gives default(T).
		if (objField == null) { return default(T); }

		// Dispatches on the type name, so int, long, double, bool and string are converted from
		// whatever numeric or text form the JSON parser produced. Other types are cast directly
		// and throw if the stored object is of another type.
		switch(typeof(T).Name)
		{
			case "Int32"  : { return (T)(object)Convert.ToInt32(objField);  }
			case "Int64"  : { return (T)(object)Convert.ToInt64(objField);  }
			case "Double" : { return (T)(object)Convert.ToDouble(objField); }
			case "Boolean": { return (T)(object)Convert.ToBoolean(objField);}
			case "String" : { return (T)(object)objField.ToString();        }
			default       : { return (T)objField;                           }
		}
	}

	public T GetField<T>(string sColumnName)
	{
		return GetField<T>(_GetFieldIndexByName(sColumnName));
	}

	private object _GetField(int iIndex)
	{
		if (m_resultSet != null && m_iResultIdx < m_resultSet.Count)
		{
			// 0: column name, 1~n: row
			var lstRows = m_resultSet[m_iResultIdx] as List<object>;

			if (m_iRowIdx < lstRows.Count)
			{
				var lstField = lstRows[m_iRowIdx] as List<object>;

				if (iIndex >= 0 && iIndex < lstField.Count)
				{
					return lstField[iIndex];
				}
			}
		}

		return null;
	}

	private int _GetFieldIndexByName(string sColumnName)
	{
		if (m_resultSet != null && m_iResultIdx < m_resultSet.Count)
		{
			// 0: column name, 1~n: row
			var lstRows = m_resultSet[m_iResultIdx] as List<object>;

			if (m_iRowIdx < lstRows.Count)
			{
				var lstColumn = lstRows[0] as List<object>;

				// Column names must match exactly, including case; no match gives -1.
				return lstColumn.FindIndex(name => (string)name == sColumnName);
			}
		}

		return -1;
	}

	public bool HasMoreResult()
	{
		if (m_resultSet != null && m_iResultIdx + 1 < m_resultSet.Count)
		{
			// The row index returns to the header row, so FetchRow is needed again before reading.
			++m_iResultIdx; m_iRowIdx = 0; // Begin from 0 index

			return true;
		}

		return false;
	}

	public int RowCount()
	{
		if (m_resultSet != null && m_iResultIdx < m_resultSet.Count)
		{
			// 0: column name, 1~n: row
			var lstRows = m_resultSet[m_iResultIdx] as List<object>;

			// The count includes the header row, so a result with 2 data rows reports 3.
			return lstRows.Count;
		}

		return 0;
	}

	public int ColumnCount()
	{
		if (m_resultSet != null && m_iResultIdx < m_resultSet.Count)
		{
			// 0: column name, 1~n: row
			var lstRows = m_resultSet[m_iResultIdx] as List<object>;

			if (0 < lstRows.Count)
			{
				var lstColumn = lstRows[0] as List<object>;
				return lstColumn.Count;
			}
		}

		return 0;
	}

	public int ResultCount()
	{
		return (m_resultSet != null) ? m_resultSet.Count : 0;
	}

	private List<object> m_resultSet = null;
	private int m_iResultIdx = 0;
	private int m_iRowIdx = 0;
}
