/*
 * Reads the dictionary-names table from a Resources text asset or from a given TextAsset and
 * exposes the parsed entries. LoadFromResource loads the asset and passes it to LoadFromAsset.
 * LoadFromAsset parses the text with NGUIDictionaryNamesLoader and, on success, stores that
 * loader's entry map.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUILanguageDictionaryNames
{
    #region Private Member Data

    private Dictionary<string,NGUIDictionaryNamesEntry> mDictionaryEntries;

    private bool mIsLoading;
    private bool mLoadSucceed;

    private NGUIDictionaryNamesLoader mDictionaryNamesLoader = new NGUIDictionaryNamesLoader();

    #endregion // #region Private Member Data

    public bool LoadFromResource(string FilePath)
    {
        mIsLoading              = true;
        mLoadSucceed            = false;

		if (string.IsNullOrEmpty(FilePath))
		{
			mIsLoading = false;
			return false;
		}

		TextAsset FileAsset		= Resources.Load(FilePath, typeof(TextAsset)) as TextAsset;
		if (FileAsset == null)
		{
			mIsLoading = false;
			return false;
		}
		
		return LoadFromAsset(FileAsset);
    }

    public bool LoadFromAsset(TextAsset FileAsset)
    {
        mIsLoading              = true;
        mLoadSucceed            = false;

		if (FileAsset == null)
		{
			mIsLoading = false;
			return false;
		}
        
        if (!mDictionaryNamesLoader.ParseText(FileAsset.text))
        {
			mIsLoading = false;
            return false;
        }

        // Entries is the loader's own dictionary object, not a copy. After a failed parse it keeps
        // what the last successful load stored, or null before any load has succeeded.
        mDictionaryEntries      = mDictionaryNamesLoader.DictionaryNamesEntries;
        mIsLoading              = false;
		mLoadSucceed            = true;
        return true;       
    }


    public bool IsLoading
    {
        get { return mIsLoading; }
    }
    public bool LoadSucceed
    {
        get { return mLoadSucceed; }
    }

    public Dictionary<string, NGUIDictionaryNamesEntry> Entries
    {
        get { return mDictionaryEntries; }
    }

}
