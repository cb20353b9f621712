/*
 * Wraps one language's text table. LoadFromResource loads a TextAsset by Resources path and passes
 * it to LoadFromAsset, which parses it with NGUIDictionaryLoader and keeps a reference to the
 * loader's map. Get and the indexer look up a word by key and return null while loading, after a
 * failed load, or for an unknown key.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUILanguageDictionary
{
    private NGUIDictionaryLoader mDictionaryLoader = new NGUIDictionaryLoader();
    private Dictionary<int, NGUIDictionaryEntry> mDictionaryEntries;

    private string mLanguageName;

    private bool mIsLoading;
    private bool mLoadSucceed;

    #region Constructor
    public NGUILanguageDictionary()
    {
        mLanguageName = "NGUILanguageDictionary";
    }

    public NGUILanguageDictionary(string languageName)
    {
        // Goes through the setter, so a null or empty name leaves mLanguageName null.
        LanguageName = languageName;
    }
    #endregion

    #region Function
    public bool LoadFromResource(string FilePath)
    {
        mIsLoading = true;   
        // Each attempt clears LoadSucceed first, so after a failed reload lookups return null even
        // though the earlier map is still referenced.
        mLoadSucceed = false;
   
        if (string.IsNullOrEmpty(FilePath))
        {
            mIsLoading = false;
            return false;
        }

        TextAsset FileAsset = Resources.Load(FilePath, typeof(TextAsset)) as TextAsset;

        if (null == FileAsset)
        {
            mIsLoading = false;
            return false;
        }

        return LoadFromAsset(FileAsset);
    }

    public bool LoadFromAsset(TextAsset FileAsset)
    {
        mIsLoading = true;
        mLoadSucceed = false;

        if (null == FileAsset)
        {
            mIsLoading = false;
            return false;
        }

        if (!mDictionaryLoader.ParseText(FileAsset.text))
        {
            mIsLoading = false;
            return false;
        }

        mIsLoading = false;
        mLoadSucceed = true;

        //to speed up , we use direct rel
        mDictionaryEntries = mDictionaryLoader.DictionaryEntries;

        return true;
    }
    #endregion

    #region Propertiy
    public string LanguageName
    {
        get
        {
            return mLanguageName;
        }
        set
        {
            // Null and empty names are ignored and the current name is kept.
            if (null != value && ("" != value))
            {
                mLanguageName = value;
            }
        }
    }

    public bool IsLoading
    {
        get
        {
            return mIsLoading;
        }
    }

    public bool LoadSucceed
    {
        get
        {
            return mLoadSucceed;
        }
    }

    /// <summary>
    /// Same rules as the indexer: null unless the last load succeeded and the key exists.
    /// </summary>
    public string Get(int key)
    {
        if (IsLoading || !LoadSucceed)
        {
            return null;
        }

        if (null != mDictionaryEntries)
        {
            if ( mDictionaryEntries.ContainsKey(key) )
            {
                return mDictionaryEntries[key].Word;
            }
            else
            {
                return null;
            }
        }
        return null;
    }

    public string this[int key]
    {
        get
        {
            if (IsLoading || !LoadSucceed)
            {
                return null;
            }

            if (null != mDictionaryEntries)
            {
                if (mDictionaryEntries.ContainsKey(key))
                {
                    return mDictionaryEntries[key].Word;
                }
                else
                {
                    return null;
                }
            }

            return null;
        }
    }
    #endregion
}
