/*
 * Base types for reading comma-separated table text into entries. ParseText calls BeforeLoad,
 * cleans the text and reads the header lines. For each data row it gets an entry from _MakeEntry,
 * gives it the columns through _Update, then passes it to _Loaded. AfterLoad runs after the last
 * row.
 */
using UnityEngine;


/// <summary>
/// entry of table loader
/// </summary>
public class GUtTableEntry
{
    public GUtTableEntry()
    {
    }

    /// <summary>
    /// Receives the row's columns after escape handling, with column 0 as the key. The base version
    /// ignores them.
    /// </summary>
    public virtual void _Update(string[] sRow)
    {
    }
}


/// <summary>
/// simple file loader for *.csv
/// </summary>
public abstract class GUtTableLoader
{
    protected abstract void BeforeLoad();
    protected virtual void AfterLoad() { }

    public GUtTableLoader()
    {
    }

    public  bool ParseText(string data)
    {
        return ParseText(data, false);
    }
    /// <summary>
    /// BeforeLoad runs even for empty data, which then returns false without calling AfterLoad.
    /// Quotes are dropped and each row is split on every comma, so a field cannot hold an ASCII
    /// comma. With replace_comma, full-width commas become ASCII commas after the split.
    /// </summary>
    public bool ParseText(string data, bool replace_comma)
    {
        BeforeLoad();

        if (data.Length == 0)
            return false;

        // remove " and \r
        data = data.Replace("\"", string.Empty);
        data = data.Replace("\r", string.Empty);

        // split data
        string[] rows = data.Split('\n');

        foreach (string r in rows)
        {
            //Table:NP.csv
            if (r.StartsWith("Table:"))
            {
            }
            //RawData:<path>\NP.csv
            else if (r.StartsWith("RawData:"))
            {
            }
            //Dimension:61,64,3
            else if (r.StartsWith("Dimension:"))
            {

                string sDimensionFullString = r.Substring(10);
                string[] dims = sDimensionFullString.Split(',');
                m_iDimension = int.Parse(dims[0]);
                m_iRows = int.Parse(dims[1]);
                m_iNum = int.Parse(dims[2]);
            }
            else if (r.Length > 0)
            {
                // cut columns
                string[] cols = r.Split(',');

                // make entry (try int first)
                GUtTableEntry entry = null;
                int key;
                // A key like 12 uses the int overload and abc uses the string one. A null entry
                // skips the row.
                if (int.TryParse(cols[0], out key))
                    entry = _MakeEntry(key);
                else
                    entry = _MakeEntry(cols[0]);

                if (entry != null)
                {
                    // add line break
                    for (int col = 0; col < cols.Length; col++)
                    {
                        cols[col] = cols[col].Replace("\\n", "\n");
                        if (replace_comma)
                            cols[col] = cols[col].Replace("，", ",");
                    }
                    entry._Update(cols);
                    _Loaded(entry);
                }
            }
        }
        AfterLoad();
        return true;
    }

    public int m_iDimension;
    public int m_iRows;
    public int m_iNum;

    protected virtual GUtTableEntry _MakeEntry(int iKey) { return new GUtTableEntry(); }
    protected virtual GUtTableEntry _MakeEntry(string sKey) { return new GUtTableEntry(); }
    protected virtual void _Loaded(GUtTableEntry entry) {}
}
