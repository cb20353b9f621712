/*
 * Wraps a parsed JSON reply with its custom infos and pulls its "DataSet" entry into a
 * DBResultSet. It can be built from a CWebResponse or from a JSON literal such as a
 * connection-failure message.
 */
using System.Collections.Generic;

public class CWebServiceResult
{
	public CWebServiceResult(CWebResponse resp)
	{
		_Create(resp.jsonValue, resp.sCustomInfos);
	}

	public CWebServiceResult(string sJson, params string[] sCustomInfos)
	{
		_Create(new CJsonValue(sJson), sCustomInfos);
	}

	public CJsonValue jsonValue   { get { return m_jsonValue;   } }
	public DBResultSet dbResultSet { get { return m_dbResultSet; } }
	public string[]    sCustomInfos { get { return m_sCustomInfos; } }

	private void _Create(CJsonValue jsonValue, params string[] sCustomInfos)
	{
		// A null CJsonValue is replaced with an empty one, so the Get call never runs on null. A
		// missing or non-list DataSet gives a DBResultSet with a null list, which reports zero
		// results.
		m_jsonValue   = (jsonValue != null) ? jsonValue : new CJsonValue();
		m_dbResultSet = new DBResultSet(m_jsonValue.Get<object>("DataSet") as List<object>);
		m_sCustomInfos = sCustomInfos;
	}

	public override string ToString ()
	{
		return string.Format ("JSON={0}\nCustomInfos=[{1}]", m_jsonValue, m_sCustomInfos);
	}

	private CJsonValue m_jsonValue;
	private DBResultSet m_dbResultSet;
	private string[] m_sCustomInfos;
}
