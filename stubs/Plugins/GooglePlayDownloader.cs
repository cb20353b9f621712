// Stand-in for the Google Play expansion-file (OBB) plug-in (GooglePlayDownloader), written from its callers
// in OBBLoader.cs and VersionCheck.cs. This is not Android: there is no expansion storage, no OBB file to
// find or fetch, and no installed package whose version code could be read (0).
public static class GooglePlayDownloader
{
	public static bool IsRunningOnAndroid()
	{
		return false;
	}

	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
	}

	public static int GetVersionCode()
	{
		return 0;
	}
}
