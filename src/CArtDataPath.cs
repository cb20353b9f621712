/*
 * Builds art-data paths: relative asset-bundle folders using the platform separator, and app
 * folders next to or under Application.dataPath.
 */
using UnityEngine;
using System;
using System.IO;

public class CArtDataPath
{
    public static string sArtDataFolderName { get { return "/ArtData/"; } }

    public static string sArtDataModelFolderName { get { return "/model/"; } }

    public static string sArtDataAssetbundleRootFolderPath { get { return "ArtData" + Path.DirectorySeparatorChar; } }

    /// <summary>
    /// E.g. sType "ui" gives "ArtData/ui/" where the separator is '/'.
    /// </summary>
    public static string sArtDataAssetbundleFolderPath(String sType) { return sArtDataAssetbundleRootFolderPath + sType + Path.DirectorySeparatorChar; }

    public static string sAppRootFolderPath()
    {
        if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
            Application.platform == RuntimePlatform.OSXWebPlayer)
        {
            return Application.dataPath + sArtDataFolderName + "/";
        }
        else
        {
            return "file://" + Application.dataPath + "/.." + sArtDataFolderName + "/";
        }
    }


    public static string sAppFolderPath(String sType )
    {
        if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
            Application.platform == RuntimePlatform.OSXWebPlayer)
        {
            return Application.dataPath + sArtDataFolderName + sType + "/";
        }
        else
        {
            return "file://" + Application.dataPath + "/.." + sArtDataFolderName + sType + "/";
        }
    }
}
