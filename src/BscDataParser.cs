/*
 * Parses brace-delimited text into named actions, each holding typed tracks of per-frame records
 * with a frame time and up to five int, float and string parameters; e.g. attack = { hit = {
 * {frame=3,IP1=10} } } gives action "attack" with one Hit track holding one frame at 3 with IP1
 * 10. Parse walks the text block by block: _ParseOneFullData reads the name before '=' and finds
 * the matching outer brace with _FindScopeEnd, then calls _ParseOneData for each track inside.
 * _ParseOneData finds the track's braces, cuts them into frame strings with
 * _ParseFrameDataStringToList, and turns each string into a BscFrameData. The helpers share state
 * through fields: m_TempFullData is the action being built, and m_TempData is the track that
 * _ParseFrameData appends to, so it must be a new BscData before each _ParseOneData call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class BscFrameData
{
    /// <summary>
    /// Time of the record, read from the "frame" key with the invariant culture.
    /// </summary>
    public float Frame;

    /// <summary>
    /// IP1 to IP5, FP1 to FP5 and SP1 to SP5 are filled from keys of the same names; the number
    /// after the two-letter prefix picks the field and must be 1 to 5.
    /// </summary>
    public int IP1;
    public int IP2;
    public int IP3;
    public int IP4;
    public int IP5;

    public float FP1;
    public float FP2;
    public float FP3;
    public float FP4;
    public float FP5;

    public string SP1;
    public string SP2;
    public string SP3;
    public string SP4;
    public string SP5;
}

public class BscData
{
    /// <summary>
    /// Set from the text before the track's '='; only the seven names in _ParseType are accepted.
    /// </summary>
    public BscDataType m_DataType;
    /// <summary>
    /// Frames in text order; a frame with any bad key=value pair is left out.
    /// </summary>
    public List<BscFrameData> m_FrameDataList = new List<BscFrameData>();
}

public class BscFullData
{
    /// <summary>
    /// The text before the block's '=', trimmed of whitespace; it is the key in
    /// BscDataParser.m_FullDataList.
    /// </summary>
    public string m_ActionName;
    public List<BscData> m_DataList = new List<BscData>();
}

public class BscDataParser
{
    private BscFullData m_TempFullData;
    private BscData m_TempData;

    public List<BscData> m_DataList = new List<BscData>();
    /// <summary>
    /// Keyed by action name. Parse never clears it, so it accumulates across calls, and when a name
    /// repeats, the block parsed first keeps the slot.
    /// </summary>
    public Dictionary<string, BscFullData> m_FullDataList = new Dictionary<string, BscFullData>();

    private List<string> m_TempFrameDataStringList = new List<string>();


    private BscDataType _ParseType(string typeText)
    {
        string sTmp = typeText.Trim();
        BscDataType rType = BscDataType.None;

        // Matching is exact and case-sensitive after trimming: "SFX" is upper case while the
        // others are lower case, so "sfx" gives None and the caller fails the track.
        if (sTmp == "hit")
            rType = BscDataType.Hit;
        else if (sTmp == "sound")
            rType = BscDataType.Sound;
        else if (sTmp == "SFX")
            rType = BscDataType.SFX;
        else if (sTmp == "camera_shake")
            rType = BscDataType.CameraShake;
        else if (sTmp == "camera_zoom")
            rType = BscDataType.CameraZoom;
        else if (sTmp == "hold")
            rType = BscDataType.Hold;
        else if (sTmp == "hold_end")
            rType = BscDataType.HoldEnd;
        else
            rType = BscDataType.None;

        return rType;
    }

    private bool _ParseFrameDataStartAndEndIndex(string text,int stIndex,ref int dataStIndex,ref int dataEdIndex)
    {
        // Searches from just after the '=', so any text between it and the opening brace is
        // skipped unchecked.
        dataStIndex = text.IndexOf('{',stIndex);
        if(dataStIndex < 0)
        {
            Debug.Log("ERROR:Parser can't get frame data start");
            return false;
        }

        bool haveFinish = false;
        int tagCnt = 0;
        dataEdIndex = dataStIndex;
        // Scanning starts on the opening brace itself, so the count is 1 after the first step and
        // drops to 0 on its matching '}'; nested frame braces raise and lower it in between.
        while (dataEdIndex < text.Length)
        {
            if (text[dataEdIndex] == '{')
            {
                tagCnt++;
            }
            else if (text[dataEdIndex] == '}')
            {
                tagCnt--;
                if (tagCnt <= 0)
                {
                    haveFinish = true;
                    break;
                }
            }

            dataEdIndex++;
        }

        // With no matching '}' before the end of the text, the whole track fails.
        if (!haveFinish)
        {
            Debug.Log("ERROR:Parser can't get frame data end");
            return false;
        }

        return haveFinish;
    }

    /// <summary>
    /// Splits the inside of a track's braces into top-level "{...}" frame strings. stIndex and
    /// edIndex are both inclusive; empty braces give no frames.
    /// </summary>
    private bool _ParseFrameDataStringToList(string text,int stIndex,int edIndex)
    {
        if (edIndex + 1 < stIndex) return false;

        m_TempFrameDataStringList.Clear();

        // lastOneIsSemicolon is set once a frame is taken and cleared by the next comma, so a
        // second top-level group that follows without a comma is not added.
        bool findTagStart = false;
        bool lastOneIsSemicolon = false;
        int tagCnt = 0;
        int dataStringStIdx = stIndex;
        for (int i = stIndex; i <= edIndex; i++)
        {
            if (text[i] == '{')
            {
                findTagStart = true;
                tagCnt++;
            }
            else if (text[i] == '}')
            {
                tagCnt--;
                if (tagCnt == 0 && findTagStart && !lastOneIsSemicolon)
                {
                    // The substring runs from just after the last top-level comma (or from
                    // stIndex) to this '}', so leading whitespace is trimmed off; e.g. "
                    // {frame=1,IP1=2}, {frame=3}" yields "{frame=1,IP1=2}" and "{frame=3}". Commas
                    // inside a group sit at depth 1 and do not move the start.
                    string frame = text.Substring(dataStringStIdx, i - dataStringStIdx + 1).Trim();

                    m_TempFrameDataStringList.Add(frame);
                    lastOneIsSemicolon = true;
                }
            }
            else if (text[i] == ',')
            {
                lastOneIsSemicolon = false;
                if (tagCnt == 0)
                {
                    dataStringStIdx = i + 1;
                }
            }
        }

        return true;
    }

    private void _ParseFrameData(string text)
    {
        // Drops the first and last characters, which must be the braces, then splits on every
        // comma and each piece on '=', so a string value cannot itself hold ',' or '=';
        // "{frame=3,IP1=10}" gives the pairs frame/3 and IP1/10.
        string valueScope = text.Substring(1, text.Length - 2);
        string[] strArr = valueScope.Split(',');

        BscFrameData frameData = new BscFrameData();
        bool haveError = false;
        foreach (string str in strArr)
        {
            string[] sArr = str.Split('=');
            // A piece with no '=' or with more than one, including the empty piece left by a
            // trailing comma, stops this frame.
            if (sArr.Length != 2)
            {
                Debug.Log("Split error");
                haveError = true;
                break;
            }

            if (!_ParseFrameData(sArr[0].Trim(), sArr[1].Trim(), ref frameData))
            {
                Debug.Log("Parse frame data error");
                haveError = true;
                break;
            }
        }

        // A failed frame is only logged and dropped; _ParseOneData still returns true for its
        // track.
        if (!haveError)
        {
            m_TempData.m_FrameDataList.Add(frameData);
        }
    }

    private bool _ParseFrameDataIntValue(string strVar, string strValue,ref BscFrameData data)
    {
        // The index is the text after the two-letter prefix, so "IP3" gives 3. Both strings are
        // parsed before the range check, so a non-numeric index or value throws FormatException,
        // which no method of this class catches.
        int varIdx = int.Parse(strVar.Substring(2));
        int num = int.Parse(strValue);
        if (varIdx > 0 && varIdx <= 5)
        {
            switch (varIdx)
            {
                case 1:
                    data.IP1 = num;
                    break;
                case 2:
                    data.IP2 = num;
                    break;
                case 3:
                    data.IP3 = num;
                    break;
                case 4:
                    data.IP4 = num;
                    break;
                case 5:
                    data.IP5 = num;
                    break;
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    private bool _ParseFrameDataFloatValue(string strVar, string strValue, ref BscFrameData data)
    {
        int varIdx = int.Parse(strVar.Substring(2));
        // Same index rule as the int case; the value uses the invariant culture, so "1.5" reads as
        // 1.5 whatever the device locale.
        float num = float.Parse(strValue, CultureInfo.InvariantCulture);
        if (varIdx > 0 && varIdx <= 5)
        {
            switch (varIdx)
            {
                case 1:
                    data.FP1 = num;
                    break;
                case 2:
                    data.FP2 = num;
                    break;
                case 3:
                    data.FP3 = num;
                    break;
                case 4:
                    data.FP4 = num;
                    break;
                case 5:
                    data.FP5 = num;
                    break;
            }

            return true;
        }
        else
        {
            return false;
        }

    }

    private bool _ParseFrameDataStringValue(string strVar, string strValue, ref BscFrameData data)
    {
        int varIdx = int.Parse(strVar.Substring(2));
        // Drops the value's first and last characters, so a value written as "boom" with its
        // quotes is stored as boom; a value shorter than two characters throws.
        string str = strValue.Substring(1, strValue.Length - 2);
        if (varIdx > 0 && varIdx <= 5)
        {
            switch (varIdx)
            {
                case 1:
                    data.SP1 = str;
                    break;
                case 2:
                    data.SP2 = str;
                    break;
                case 3:
                    data.SP3 = str;
                    break;
                case 4:
                    data.SP4 = str;
                    break;
                case 5:
                    data.SP5 = str;
                    break;
            }

            return true;
        }
        else
        {
            Debug.Log("ERROR:" + varIdx);
            return false;
        }
    }

    private bool _ParseFrameData(string strVar,string strValue,ref BscFrameData data)
    {
        bool result = true;

        // Keys are case-sensitive. Any key other than "frame" is dispatched on its first two
        // characters; a key shorter than two characters throws, and one with any other prefix is
        // ignored while the result stays true.
        if (strVar == "frame")
        {
            float num = float.Parse(strValue, CultureInfo.InvariantCulture);
            data.Frame = num;
            result = true;
        }
        else if (strVar.Substring(0, 2) == "IP")
        {
            result = _ParseFrameDataIntValue(strVar, strValue, ref data);
            if (!result) Debug.Log("Parse int error");
        }
        else if (strVar.Substring(0, 2) == "FP")
        {
            result = _ParseFrameDataFloatValue(strVar, strValue, ref data);
            if (!result) Debug.Log("Parse float error");
        }
        else if (strVar.Substring(0, 2) == "SP")
        {
            result = _ParseFrameDataStringValue(strVar, strValue, ref data);
            if (!result) Debug.Log("Parse str error");
        }

        return result;
    }

    /// <summary>
    /// Example:hit ={frame,frame,......}
    /// </summary>
    private bool _ParseOneData(string text,int stIndex,ref int edIndex)
    {
        // Everything from stIndex up to this '=' becomes the type name, so only whitespace may sit
        // between tracks; a comma there would end up in the name and fail the lookup.
        int equalIdx = text.IndexOf('=',stIndex);
        if(equalIdx < 0)
        {
            Debug.Log("ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneData");
            return false;
        }

        string typeStr = text.Substring(stIndex,equalIdx - stIndex);
        BscDataType type = _ParseType(typeStr);
        if (type == BscDataType.None)
        {
            Debug.Log("ERROR:Parser can't get data type In " + stIndex + "at _ParseOneData");
            return false;
        }
        m_TempData.m_DataType = type;

        int frameDataStIdx = 0;
        int frameDataEdIdx = 0;
        if (!_ParseFrameDataStartAndEndIndex(text, equalIdx + 1, ref frameDataStIdx, ref frameDataEdIdx))
        {
            return false;
        }

        // On success the caller resumes scanning one past this closing brace.
        edIndex = frameDataEdIdx;
        if (!_ParseFrameDataStringToList(text, frameDataStIdx + 1, frameDataEdIdx - 1))
        {
            return false;
        }

        foreach (string str in m_TempFrameDataStringList)
        {
            _ParseFrameData(str);
        }

        return true;
    }

    /// <summary>
    /// Full data must start with {
    /// </summary>
    private bool _FindScopeEnd(string text,int stIndex,ref int tagStIndex,ref int tafEdIndex)
    {
        // Text before the first '{' is skipped. tagStIndex takes the first '{' and tafEdIndex its
        // matching '}'; if the braces never balance, false is returned and tafEdIndex keeps its
        // old value.
        bool findTagStart = false;
        bool findTagEnd = false;

        int tagStartIdx = stIndex;
        int tagCnt = 0;
        for(;tagStartIdx < text.Length; tagStartIdx++)
        {
            if (text[tagStartIdx] == '{')
            {
                if (tagCnt == 0 && !findTagStart)
                {
                    tagStIndex = tagStartIdx;
                }

                findTagStart = true;
                tagCnt++;
            }
            else if (text[tagStartIdx] == '}')
            {
                tagCnt--;
                if (tagCnt == 0 && findTagStart)
                {
                    tafEdIndex = tagStartIdx;
                    findTagEnd = true;
                    break;
                }
            }
        }

        return findTagEnd;
    }

    private bool _ParseOneFullData(string text,int stIndex,ref int edIndex)
    {
        int equalIdx = text.IndexOf('=',stIndex);
        if(equalIdx < 0)
        {
            Debug.Log("ERROR:Parser can't get a equal In " + stIndex + "at _ParseFullData.");
            return false;
        }

        bool result = true;

        // Parse reads the finished action back through m_TempFullData after this returns, so
        // nothing may replace it in between.
        m_TempFullData = new BscFullData();
        // The name is everything from stIndex to the '=' trimmed of whitespace, so only whitespace
        // may separate blocks.
        m_TempFullData.m_ActionName = text.Substring(stIndex,equalIdx - stIndex).Trim();

        int scopeStIndex = 0;
        int scopeEdIndex = 0;
        if (!_FindScopeEnd(text, equalIdx + 1, ref scopeStIndex, ref scopeEdIndex))
        {
            Debug.Log("ERROR:Parser can't get scopeEnd In " + stIndex + "at _ParseFullData.");
            return false;
        }

        // Parse resumes one past this closing brace when the block succeeds.
        edIndex = scopeEdIndex;

        m_TempData = new BscData();
        int tempStIndex = scopeStIndex + 1;
        int tempEdIndex = 0;
        while (true)
        {
            bool needParseData = false;
            // Stops when only spaces, tabs, newlines and braces are left before the closing brace.
            for (int i = tempStIndex; i < scopeEdIndex; i++)
            {
                if (text[i] != ' ' && text[i] != '}' && text[i] != '\r' && text[i] != '\n' && text[i] != '\t')
                {
                    needParseData = true;
                    break;
                }
            }

            if (!needParseData)
            {
                break;
            }

            m_TempData = new BscData();
            // One bad track stops the block with false; tracks already read stay in
            // m_TempFullData, but Parse then does not add the block.
            if (!_ParseOneData(text, tempStIndex, ref tempEdIndex))
            {
                result = false;
                break;
            }
            m_TempFullData.m_DataList.Add(m_TempData);
            tempStIndex = tempEdIndex + 1;

            if (tempStIndex >= scopeEdIndex) break;
        }

        return result;
    }

    private bool _HaveDataToParse(string text,int stIndex)
    {
        // True if any character from stIndex on is something other than a space, tab, CR, LF or
        // NUL.
        bool result = false;
        int stId = stIndex;
        for (; stId < text.Length; stId++)
        {
            if (text[stId] != ' ' && text[stId] != '\n' && text[stId] != 0 && text[stId] != '\r' && text[stId] != '\t')
            {
                result = true;
            }
        }

        return result;
    }

    public bool Parse(string text)
    {
        bool result = true;
        // Offset where the next block starts; it moves one past each block's closing brace.
        int haveParseLength = 0;
        int tempEdId = 0;


        m_DataList.Clear();

        while (haveParseLength < text.Length)
        {
            if (!_HaveDataToParse(text, haveParseLength))
            {
                break;
            }

            m_TempFullData = new BscFullData();
            // A failed block stops the whole parse with false; blocks before it are already in
            // m_FullDataList, and the failed one is not added.
            if(!_ParseOneFullData(text,haveParseLength,ref tempEdId))
            {
                result = false;
                break;
            }

            haveParseLength = tempEdId + 1;

            if(!m_FullDataList.ContainsKey(m_TempFullData.m_ActionName))
            {
                m_FullDataList.Add(m_TempFullData.m_ActionName, m_TempFullData);
            }
        }

        return result;
    }

    /// <summary>
    /// The name is that of a file in the Resources folder "bsc", without extension. This returns
    /// true whenever the asset exists, even if parsing fails.
    /// </summary>
    public bool ParseFromFile(string sFilename)
    {
        TextAsset data = (TextAsset)Resources.Load("bsc/" + sFilename);
        if (data == null)
        {
            Debug.Log("File was not exist! ... " + sFilename);
            return false;
        }

        Parse(data.text);

        return true;
    }
}
