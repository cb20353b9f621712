/*
 * Shows a news bulletin: News sends a database request with the current language, and the response
 * yields either a JSON bulletin or a plain message. A JSON bulletin picks one random item from its
 * "data" list and shows an image, taken either from an asset bundle or from a web URL that is then
 * cached on disk. A plain message goes to a check dialog. Every dialog waits until no check dialog
 * is open. The chosen item's url or scene is kept in fields so that _OnBulltinClick can open the
 * link or load the scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;

public class CBulltinSystem : MonoBehaviour {

    /// <summary>
    /// Shared by _LoadAssetbundle and _LoadPic; starting either one disposes whatever request this
    /// still holds.
    /// </summary>
    WWW m_pWWW;

    enum BULLTIN_TYPE
    {
        MSG_NEWS,
        ASSETBUNDLE,
        PIC
    };

    private string m_sAssetbundle = string.Empty;
    private string m_sAssetbundlePath = string.Empty;
    private int m_iVersion = 0;
    private string m_sUrl = string.Empty;
    private string m_sScene = string.Empty;


    private static CBulltinSystem m_Instance;
    private static GameObject m_ObjAttached;

    /// <summary>
    /// Created on first use: a GameObject named "BulltinSystem" is made if none is held, and a new
    /// component is added to it.
    /// </summary>
    public static CBulltinSystem Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("BulltinSystem");
                }

                m_Instance = m_ObjAttached.AddComponent<CBulltinSystem>();
            }

            return m_Instance;
        }
    }

    void OnDestroy()
    {
        Clear();

        MRelease.ClearAllObjectPoint(this);
    }

    public void News()
    {
        // 載入消息文本
        string sLang = MutiLanguage.GetCurLanguage();
        CWebService.DBRequest("LoadNewsData_20130222.php", new string[] { sLang }, _OnNewsResponse);
    }

    private void Clear()
    {
        m_sAssetbundle = string.Empty;
        m_sAssetbundlePath = string.Empty;
        m_sUrl = string.Empty;
        m_sScene = string.Empty;
        m_iVersion = 0;
    }

    private void _OnNewsResponse(DBResultSet rs)
    {
        if (rs.FetchRow())
        {
            // Only the first row is read: field 2 holds JSON, field 0 a plain message and field 1
            // its link; JSON wins when both are present.
            string json_news = rs.GetField<string>(2);
            string msg_news = rs.GetField<string>(0);

            // Cleared whenever a row comes back, before either branch runs.
            CommonData.DownloadBulletin = false;

            if (!string.IsNullOrEmpty(json_news))
            {
                // Json消息
                _JsonNews(json_news);
            }
            else if (!string.IsNullOrEmpty(msg_news))
            {
                // 公告消息
                string url = rs.GetField<string>(1);
                StartCoroutine(_MessageNews(msg_news, url));
            }
        }
    }

    /// <summary>
    /// 解析Json消息
    /// </summary>
    private void _JsonNews(string json_news)
    {
        var dict = Json.Deserialize(json_news) as Dictionary<string, object>;

        if (dict == null)
            return;

        var jList = dict["data"] as List<object>;

        if (jList == null)
            return;

        // The int overload of Random.Range excludes its upper bound, so the index is 0 to Count -
        // 1.
        int i = UnityEngine.Random.Range(0, jList.Count);

        var jDict = jList[i] as Dictionary<string, object>;

        if (jDict != null)
        {
            // The whole JSON text is stored, not just the chosen item.
            MPlayerPrefab.SetStringUnique("News", json_news);

            if (jDict.ContainsKey("url"))
            {
                m_sUrl = jDict["url"].ToString();
            }

            if (jDict.ContainsKey("scene"))
            {
                m_sScene = jDict["scene"].ToString();
            }

            // An asset-bundle image is chosen over "Pic" when an item has both.
            if (jDict.ContainsKey("Assetbundle") && jDict.ContainsKey("AssetbundlePath"))
            {
                m_sAssetbundle = jDict["Assetbundle"].ToString();
                m_sAssetbundlePath = jDict["AssetbundlePath"].ToString();
                StartCoroutine(_OpenBulltinDialog(BULLTIN_TYPE.ASSETBUNDLE,string.Empty));
            }
            else if (jDict.ContainsKey("Pic"))
            {
                StartCoroutine(_OpenBulltinDialog(BULLTIN_TYPE.PIC, jDict["Pic"].ToString()));
            }
        }
    }

    private IEnumerator _MessageNews(string msg_news,string url)
    {
        while (true)
        {
            // Polls once a second, so this bulletin waits for any open check dialog to close.
            if (!CUICheckDialog.IsPoping()) break;
            yield return new WaitForSeconds(1.0f);
        }

        if (string.IsNullOrEmpty(url))
        {
            // Without a link, the dialog has one button and no click handler; the texts come from
            // UI content ids.
            CUICheckDialog.Popup(
                CommonData.m_pUIContentTable.m_mapEntry[205001].m_Text,
                msg_news,
                null,
                CommonData.m_pUIContentTable.m_mapEntry[205002].m_Text,
                null);
        }
        else
        {
            // Stored so that _OnBulltinClick opens this link when the player confirms.
            m_sUrl = url;
            CUICheckDialog.Popup(
                CommonData.UIContent(205001),
                msg_news,
                CommonData.UIContent(205003),
                CommonData.UIContent(205004), _OnBulltinClick);
            CUICheckDialog.SetButtonPosType(1);
        }
    }

    private IEnumerator _OpenBulltinDialog(BULLTIN_TYPE type,string param)
    {
        while (true)
        {
            if (!CUICheckDialog.IsPoping()) break;
            yield return new WaitForSeconds(1.0f);
        }

        // With no connection, the image bulletin is dropped.
        if (CWebCommon.IsConnectedToInternet)
        {
            switch (type)
            {
                case BULLTIN_TYPE.ASSETBUNDLE:
                    StartCoroutine(_LoadAssetbundle());
                    break;
                case BULLTIN_TYPE.PIC:
                    StartCoroutine(_LoadPic(param));
                    break;
            }
        }
    }

    /// <summary>
    /// Load assetbundle image
    /// </summary>
    private IEnumerator _LoadAssetbundle()
    {
        // A new request is made on each load. m_iVersion is
        // always 0 in the shown code.
        if (m_pWWW != null)
            m_pWWW.Dispose();
        m_pWWW = WWW.LoadFromCacheOrDownload(m_sAssetbundlePath, m_iVersion);

        yield return m_pWWW;

        if (m_pWWW.error == null)
        {
            // The texture is found in the bundle under the name from the "Assetbundle" key;
            // nothing is shown if the load gives no texture.
            Texture pic = (Texture)m_pWWW.assetBundle.Load(m_sAssetbundle, typeof(Texture));

            if (pic)
            {
                CUIBulltinDialog.PopUp(pic, _OnBulltinClick);
            }
        }
    }

    /// <summary>
    /// Load image from web
    /// </summary>
    private IEnumerator _LoadPic(string pic_url)
    {
        Texture2D pic = null;

        // The cache is keyed by the URL's file name: a URL ending in banner.png gives banner.png
        // plus bannerW.txt and bannerH.txt, which hold the width and height. The name must contain
        // a dot, and a later URL with the same file name reuses the cached copy.
        string file = Path.GetFileName(pic_url);
        string filename = file.Substring(0, file.IndexOf("."));
        string texturePath = Application.persistentDataPath + "/" + file;
        string textPathW = Application.persistentDataPath + "/" + filename + "W.txt";
        string textPathH = Application.persistentDataPath + "/" + filename + "H.txt";
        // The cache is used only when all three files exist; otherwise the image is downloaded and
        // all three files are written again.
        if (File.Exists(texturePath) && File.Exists(textPathW) && File.Exists(textPathH))
        {
            StreamReader sr = new StreamReader(textPathW);
            int w = int.Parse(sr.ReadToEnd());
            sr.Close();
            sr = new StreamReader(textPathH);
            int h = int.Parse(sr.ReadToEnd());
            sr.Close();

            pic = new Texture2D(w, h);
            byte[] datas = File.ReadAllBytes(texturePath);
            pic.LoadImage(datas);
        }
        else
        {
            if (m_pWWW != null)
                m_pWWW.Dispose();
            m_pWWW = new WWW(pic_url);

            yield return m_pWWW;

            if (m_pWWW.error == null)
            {
                pic = m_pWWW.texture;

                if (pic)
                {
                    File.WriteAllBytes(texturePath, m_pWWW.bytes);
                    StreamWriter sw = new StreamWriter(textPathW);
                    sw.Write(pic.width.ToString());
                    sw.Flush();
                    sw.Close();
                    sw = new StreamWriter(textPathH);
                    sw.Write(pic.height.ToString());
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        if (pic)
        {
            CUIBulltinDialog.PopUp(pic, _OnBulltinClick);
        }

        yield break;
    }

    /// <summary>
    /// On click bulltin picture
    /// </summary>
    private void _OnBulltinClick(bool result)
    {
        if (result)
        {
            // A link wins over a scene; the scene reaches the loading page through the
            // "NextLoadingPage" preference.
            if (m_sUrl.Length > 0)
            {
                ServerInterface.OpenURL(m_sUrl);
            }
            else if(m_sScene.Length > 0)
            {
                MPlayerPrefab.SetString("NextLoadingPage", m_sScene);
                CommonData.LoadScene("LoadingPage");
            }
        }
    }
}
