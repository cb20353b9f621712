/*
 * Starts web requests for bulletin and shop data and routes each reply into the scene by
 * SendMessage, using a method name the caller stored beforehand. Each kind of request keeps one
 * static callback name, so a new request replaces the name the next reply of that kind will use. A
 * bulletin reply uses only its first row. A shop reply goes to the TheMain object only while
 * ShopPage is loaded.
 */
using System;
using System.Reflection;
using UnityEngine;
using MiniJSON;

public class MNetDelegate
{
    //bulletin
    static string fnMainCallback = string.Empty;
    static string fnStoreCallback = string.Empty;
    public static void BulletinRequest(string fnCallback)
    {
        fnMainCallback = fnCallback;

        CWebAPI.BulletinRequest( new Action<DBResultSet>(_OnLoadedBulletin));
    }
    private static void _OnLoadedBulletin(DBResultSet rs)
    {
        // Only the first row is read; an empty result does nothing, and DownloadBulletin stays as
        // it was.
        if (rs.FetchRow())
        {
            string message = rs.GetField<string>("message");
            CommonData.DownloadBulletin = false;

            //message box
            if (fnMainCallback == string.Empty ||
                fnMainCallback == string.Empty)
            {
                // With no callback name stored, the message is shown in a message box together
                // with UI text entry 205001 instead of being sent to a scene object.
                ServerInterface.MessageBox(CommonData.m_pUIContentTable.m_mapEntry[205001].m_Text, message);
            }
            else
            {
                GameObject obj = GameObject.Find("Logo");
                if (obj)
                {
                    // The whole result set is passed to the named method; nothing happens if no
                    // object called Logo exists.
                    obj.SendMessage(fnMainCallback, rs);
                }
            }
        }
    }


    //shop
    public static void DownloadShopData(string fnCallback)
    {
        fnStoreCallback = fnCallback;

        CWebAPI.DownloadShopData(new Action<DBResultSet>(_OnLoadedShopData));        
    }

    private static void _OnLoadedShopData(DBResultSet rs)
    {
        // The scene is checked when the reply arrives, so a reply that comes after leaving the
        // shop is dropped.
        if (Application.loadedLevelName != "ShopPage")
        {
            return;
        }

        GameObject obj = GameObject.Find("TheMain");
        if (obj)
        {
            obj.SendMessage(fnStoreCallback, rs);
        }
    }
}
