/*
 * Loads a set of language dictionaries listed in a names table and tracks which one is current.
 * Load reads the table through NGUILanguageDictionaryNames and clears the collection. It then
 * loads each listed dictionary in turn and keeps, in table order, only those whose load succeeds.
 * The first kept dictionary becomes current; CurrentDictionaryName switches it, and
 * CurrentDictionary and GetFromCurrent read from it. While a load runs the name indexer returns
 * null, so CurrentDictionary and GetFromCurrent return null as well.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class NGUILanguageDictionaryCollection
{
    #region Private Member Data

    /// <summary>
    /// True only while a Load call is running; the indexer checks it.
    /// </summary>
    private bool mIsLoading;

    private Dictionary<string, NGUILanguageDictionary> mDictionaryCollection = new Dictionary<string, NGUILanguageDictionary>();
    private NGUILanguageDictionaryNames mDictionaryNames    = new NGUILanguageDictionaryNames();
    /// <summary>
    /// Names of the dictionaries that loaded successfully, in load order; index 0 is the fallback
    /// current dictionary.
    /// </summary>
    private List<string> mDictionaryNameFA                  = new List<string>();

    private string mCurrentDictionaryName                   = string.Empty;

    #endregion // #region Private Member Data

    public NGUILanguageDictionaryCollection()
    {
    }

    public void Load(string CollectionConfigFilePath)
    {
        mIsLoading              = true;

        if (string.IsNullOrEmpty(CollectionConfigFilePath))
        {
            mIsLoading          = false;
            return;
        }

        // A missing or unparseable names table returns before ClearCollection, so the dictionaries
        // already loaded and the current name stay in place.
        if (!mDictionaryNames.LoadFromResource(CollectionConfigFilePath))
        {
            mIsLoading          = false;
            return;
        }

        ClearCollection();

        Dictionary<string, NGUIDictionaryNamesEntry> nameEntries = mDictionaryNames.Entries;
        foreach (KeyValuePair<string, NGUIDictionaryNamesEntry> pair in nameEntries)
        {
            NGUIDictionaryNamesEntry nameEntry = pair.Value;
            // Names are upper-cased here, so an entry named "tw" is stored and looked up as "TW".
            NGUILanguageDictionary dictionary  = new NGUILanguageDictionary(nameEntry.DictionaryName.ToUpper());
            dictionary.LoadFromResource(nameEntry.FilePath);

            // Waits in place until the dictionary stops reporting IsLoading, so LoadSucceed is
            // read only after that load has ended.
            while (dictionary.IsLoading)
            {
            }

            if (dictionary.LoadSucceed)
            {
                // Dictionary.Add throws if two entries give the same language name, for example
                // "en" and "EN" once both are upper-cased.
                mDictionaryCollection.Add(dictionary.LanguageName, dictionary);
                mDictionaryNameFA.Add(dictionary.LanguageName);
            }
        }

        // With no dictionary loaded, the current name stays empty, as ClearCollection left it.
        if (mDictionaryNameFA.Count > 0)
        {
            mCurrentDictionaryName = mDictionaryNameFA[0];
        }

        mIsLoading              = false;
    }

    public void Load(string CollectionConfigFileName, string RelativeFolder)
    {
        mIsLoading              = true;

        if (string.IsNullOrEmpty(CollectionConfigFileName))
        {
            mIsLoading          = false;
            return;
        }

        // The config file is looked up under RelativeFolder, and each dictionary file it lists is
        // resolved against the same folder.
        TextAsset FileAsset     = Resources.Load(RelativeFolder + "//" + CollectionConfigFileName, typeof(TextAsset)) as TextAsset;
        if (FileAsset == null)
        {
            mIsLoading          = false;
            return;
        }

        if (!mDictionaryNames.LoadFromAsset(FileAsset))
        {
            mIsLoading          = false;
            return;
        }

        ClearCollection();

        Dictionary<string, NGUIDictionaryNamesEntry> nameEntries = mDictionaryNames.Entries;
        foreach (KeyValuePair<string, NGUIDictionaryNamesEntry> pair in nameEntries)
        {
            NGUIDictionaryNamesEntry nameEntry = pair.Value;
            // This overload keeps dictionary names in the case they have in the table.
            NGUILanguageDictionary dictionary  = new NGUILanguageDictionary(nameEntry.DictionaryName);
            dictionary.LoadFromResource(RelativeFolder + "//" + nameEntry.FilePath);

            while (dictionary.IsLoading)
            {
            }

            if (dictionary.LoadSucceed)
            {
                mDictionaryCollection.Add(dictionary.LanguageName, dictionary);
                mDictionaryNameFA.Add(dictionary.LanguageName);
            }
        }

        if (mDictionaryNameFA.Count > 0)
        {
            mCurrentDictionaryName = mDictionaryNameFA[0];
        }

        mIsLoading              = false;
    }

    protected void ClearCollection()
    {
        mCurrentDictionaryName  = string.Empty;
        mDictionaryCollection.Clear();
        mDictionaryNameFA.Clear();
    }

    public bool IsLoading
    {
        get { return mIsLoading; }
    }

    /// <summary>
    /// Returns null when no dictionary is current or a load is in progress; otherwise looks iKey up
    /// in the current dictionary.
    /// </summary>
    public string GetFromCurrent(int iKey)
    {
        if (CurrentDictionary != null)
        {
            return CurrentDictionary[iKey];
        }
        return null;
    }

    public string CurrentDictionaryName
    {
        get { return mCurrentDictionaryName; }
        set
        {
            // A null or empty value is ignored and leaves the current name unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // The lookup is case-sensitive. After the single-path Load has stored "EN" and "TW",
            // setting "tw" falls back to "EN", the first loaded name; with nothing loaded the name
            // becomes empty.
            if (mDictionaryCollection.ContainsKey(value))
            {
                mCurrentDictionaryName = value;
            }
            else if (mDictionaryNameFA.Count > 0)
            {
                mCurrentDictionaryName = mDictionaryNameFA[0];
            }
            else
            {
                mCurrentDictionaryName = string.Empty;
            }
        }
    }

    public NGUILanguageDictionary CurrentDictionary
    {
        get
        {
            if (string.IsNullOrEmpty(mCurrentDictionaryName))
            {
                return null;
            }
            return this[mCurrentDictionaryName];
        }
    }

    public NGUILanguageDictionary this [string languageName]
    {
        get
        {
            // Returns null during Load, so the collection is not read while Load is rebuilding it.
            if (IsLoading)
            {
                return null;
            }

            if (mDictionaryCollection.ContainsKey(languageName))
            {
                return mDictionaryCollection[languageName];
            }
            return null;
        }
    }
}
