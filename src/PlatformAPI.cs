/*
 * Wraps a Java plugin class for Android services: version name, screenshots saved to the photo
 * album, text rendered into textures, email, camera capture and album picking. The public static
 * methods pass through to private Android* helpers. Camera and album requests keep the caller's
 * GameObject and two callback method names on one lazily created component. The reply arrives
 * through onImageSelect or onImageCancel, which relay it with SendMessage and clear the listener.
 * Only one request is held at a time, so a new request replaces any earlier listener. Screenshots
 * run as a coroutine on that same component.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System;
using System.IO;
using System.Collections;

public class PlatformAPI : MonoBehaviour {
    /// <summary>
    /// Singleton component, created on first use by platformAPI(); every static entry point that
    /// needs instance state or coroutines goes through it.
    /// </summary>
    private static PlatformAPI _platformAPI = null;
    /// <summary>
    /// Listener for the pending camera or album request; null when nothing is pending.
    /// </summary>
    private GameObject listenerStamp;
    /// <summary>
    /// Method name called on the listener on success, with the loaded Texture2D or null.
    /// </summary>
    private string stringStamp01;
    /// <summary>
    /// Method name called on the listener on cancel or when no camera is available.
    /// </summary>
    private string stringStamp02;

    public static string getGameVersion() {
        return AndroidVersion();
    }

    public static void takeScreenShotAndSaveToAlbum(string fileNameWithExtension) {
        // Zero width and height are replaced by the screen size in the coroutine, so this captures
        // the whole screen from the origin.
        takeScreenShotAndSaveToAlbum(fileNameWithExtension,0, 0, 0, 0);
    }

    public static void takeScreenShotAndSaveToAlbum(string fileNameWithExtension, float screenX,float screenY,float screenWidth,float screenHeight) {
        AndroidScreenShot(fileNameWithExtension, screenX, screenY, screenWidth, screenHeight);
    }

    public static Texture2D dynamicFont(string text, int size) {
        // Defaults the font to "Arial"; the getStringWidth and getStringHeight overloads below do
        // the same.
        return dynamicFont(text, size, "Arial");
    }

    public static Texture2D dynamicFont(string text, int size,string fontName) {
        return AndroidDynamicFont(text, size, fontName);
    }

    public static float getStringWidth(string text, int size) {
        return getStringWidth(text, size, "Arial");
    }

    public static float getStringWidth(string text, int size,string fontName) {
        return AndroidGetStringWidth(text, size);
    }

    public static float getStringHeight(string text, int size) {
        return getStringHeight(text, size, "Arial");
    }

    public static float getStringHeight(string text, int size,string fontName) {
        return AndroidGetStringHeight(text, size);
    }

    public static bool sendEMail(string address, string subject, string body) {
        return sendEMail(address, subject, body, null);
    }

    public static bool sendEMail(string address, string subject, string body, string imageName) {
        // With a null imageName no attachment path is sent; otherwise AndroidEMail resolves the
        // name inside the album folder.
        return AndroidEMail(address, subject, body, imageName);
    }

    public static bool isCameraAvailable() {
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        return cls.CallStatic<bool>("isCameraAvailable");
    }

    public static void takeCameraShot(GameObject listener, string doneCallback, string cancelCallback) {
        // The listener and callbacks are stored before the plugin call, so the reply finds them in
        // place.
        platformAPI().listenerStamp = listener;
        platformAPI().stringStamp01 = doneCallback;
        platformAPI().stringStamp02 = cancelCallback;

        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        if (cls.CallStatic<bool>("isCameraAvailable")) {
            // The plugin receives the save folder and the larger screen side, for example 1920 on
            // a 1080x1920 screen.
            cls.CallStatic("shotCameraPicture", Application.persistentDataPath, Mathf.Max(Screen.width,Screen.height));
        } else {
            // With no camera, the cancel callback fires at once and the pending request is
            // dropped.
            if (platformAPI().listenerStamp != null) {
                platformAPI().listenerStamp.SendMessage(platformAPI().stringStamp02, SendMessageOptions.DontRequireReceiver);
            }
            platformAPI().listenerStamp = null;
        }
    }

    public static void selectAlbum(GameObject listener, string doneCallback, string cancelCallback) {
        platformAPI().listenerStamp = listener;
        platformAPI().stringStamp01 = doneCallback;
        platformAPI().stringStamp02 = cancelCallback;
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        // Unlike takeCameraShot there is no availability check; the outcome comes back through
        // onImageSelect or onImageCancel.
        cls.CallStatic("selectAlbumImage");
    }

    private static string AndroidVersion() {
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        return cls.CallStatic<string>("getVersionName");
    }

    private static void AndroidScreenShot(string fileNameWithExtension,float screenX,float screenY,float screenWidth,float screenHeight) {
        // StartCoroutine needs a MonoBehaviour instance, so the singleton is created here if it
        // does not exist.
        platformAPI().StartCoroutine(screenShot(fileNameWithExtension,screenX, screenY, screenWidth, screenHeight));
    }

    private static IEnumerator screenShot(string fileNameWithExtension, float screenX, float screenY, float screenWidth, float screenHeight) {
        // ReadPixels copies from the current render target, so the capture waits until the frame
        // has finished rendering.
        yield return new WaitForEndOfFrame();
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        
        // Without an album path from the plugin nothing is saved.
        string path = cls.CallStatic<string>("getAlbumPath");
        if (path != null) {
            path += "/" + fileNameWithExtension;
            if (screenWidth <= 0) {
                screenWidth = Screen.width;
            }

            if (screenHeight <= 0) {
                screenHeight = Screen.height;
            }
           
            // CeilToInt rounds fractional sizes up, for example 640.5 becomes 641, so the texture
            // is large enough for the read rectangle. RGB24 drops alpha.
            Texture2D tex = new Texture2D(Mathf.CeilToInt(screenWidth), Mathf.CeilToInt(screenHeight), TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(screenX, screenY, screenWidth, screenHeight), 0, 0);
            tex.Apply();
            byte[] bytes = tex.EncodeToPNG();
            // The texture is destroyed once it is encoded; only the PNG bytes are kept for the
            // write.
            Destroy(tex);

            File.WriteAllBytes(path, bytes);
            bytes = null;
            // After the file is written, the plugin is asked to refresh storage.
            cls.CallStatic("refreshSDCard");
        }
    }

    private static Texture2D AndroidDynamicFont(string text, int size,string fontName = "Arial") {
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        byte[] bytes = cls.CallStatic<byte[]>("getDrawStringPNGData", text, size);
        // The 4x4 size is only a placeholder; LoadImage resizes the texture to the PNG's
        // dimensions. Clamp keeps edge pixels from wrapping when the texture is sampled. The
        // caller owns the returned texture.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        tex.LoadImage(bytes);
        tex.wrapMode = TextureWrapMode.Clamp;
        bytes = null;
        return tex;
    }

    private static float AndroidGetStringWidth(string text, int size) {
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        return cls.CallStatic<float>("getDrawStringWidth", text, size);
    }

    private static float AndroidGetStringHeight(string text, int size) {
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        return cls.CallStatic<float>("getDrawStringHeight", text, size);
    }

    private static bool AndroidEMail(string address, string subject, string body, string imageName) {
        AndroidJavaClass cls = new AndroidJavaClass("android.plugin.AndroidPlugin");
        string path = imageName;
        if (imageName != null) {
            // The image is looked up in the same album folder that screenShot writes into, so a
            // screenshot saved under this name can be attached.
            path = cls.CallStatic<string>("getAlbumPath") + "/" + imageName;
        }
        Debug.Log("EMail path = " + path);
        return cls.CallStatic<bool>("sendEmail", address, subject, body, path);
    }

    private static IEnumerator editorScreenShot(string fileNameWithExtension,float screenX,float screenY,float screenWidth,float screenHeight) {
        yield return new WaitForEndOfFrame();
        // Writes one level above Application.dataPath instead of asking the plugin for a path; the
        // sizing rules match screenShot.
        string path = Application.dataPath + "/../" + fileNameWithExtension;

        if (screenWidth <= 0) {
            screenWidth = Screen.width;
        }

        if (screenHeight <= 0) {
            screenHeight = Screen.height;
        }

        Texture2D tex = new Texture2D(Mathf.CeilToInt(screenWidth), Mathf.CeilToInt(screenHeight), TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(screenX, screenY, screenWidth, screenHeight), 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);
        File.WriteAllBytes(path, bytes);
        bytes = null;
    }

    private static PlatformAPI platformAPI() {
        if (_platformAPI == null) {
            // The object is given a fixed name, and the component is added to it so it can receive
            // callbacks and run coroutines.
            GameObject obj = new GameObject("PlatformAPIListener");
            _platformAPI = obj.AddComponent<PlatformAPI>();
        }
        return _platformAPI;
    }

    void onImageSelect(string filePath) {
        // A null path leaves the pending listener in place; with no listener the reply is ignored.
        if (filePath == null || listenerStamp == null) {
            return;
        }
        Texture2D tex = null;
        // If the file is missing, tex stays null and the done callback receives null.
        if (File.Exists(filePath)) {
            byte[] bytes = File.ReadAllBytes(filePath);
            tex = new Texture2D(4, 4, TextureFormat.RGB24, false);
            tex.LoadImage(bytes);
            tex.wrapMode = TextureWrapMode.Clamp;
            bytes = null;
            System.GC.Collect();
        }

        listenerStamp.SendMessage(stringStamp01, tex, SendMessageOptions.DontRequireReceiver);
        // Clearing the listener keeps a later reply from reaching an earlier requester.
        listenerStamp = null;
    }

    void onImageCancel(string message) {
        Debug.Log("onImageCancel");
        if (listenerStamp != null) {
            listenerStamp.SendMessage(stringStamp02, SendMessageOptions.DontRequireReceiver);
        }
        listenerStamp = null;
    }
}
