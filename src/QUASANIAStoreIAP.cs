/*
 * Drives purchases through an Android Java mediator. Initialize obtains the mediator from its
 * static StartWithUnity method with this GameObject's name, PurchaseItem calls its callAA method,
 * and the Java side answers through the jcb* methods with JSON. jcbBillingStatus tells the
 * "AppStore" object whether the purchase succeeded. Both result handlers pass uid, transaction ID,
 * product ID and desc to CWebAPI.QUASANIALog.
 */
using System;
using UnityEngine;


class QUASANIAStoreIAP : CDaemon<QUASANIAStoreIAP>
{
    const string TargetObjectName = "AppStore";

    private AndroidJavaObject mTWMIAP = null;
    /// <summary>
    /// Runs once while mTWMIAP is null. A failure is logged and leaves mTWMIAP null, which makes
    /// PurchaseItem return without doing anything.
    /// </summary>
    public void Initialize()
    {
        string iabStaticClass = "com.QualeZa.twmmarket.QUASANIAMediator";
        
        string gameTargetName = this.gameObject.name;        

        if (null == mTWMIAP)
        {
            try
            {
                AndroidJavaClass jb = new AndroidJavaClass(iabStaticClass);
                mTWMIAP = jb.CallStatic<AndroidJavaObject>("StartWithUnity", gameTargetName);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    public void PurchaseItem(string productID)
    {
        if (null == mTWMIAP)
        {
            return;
        }
        CommonData.GameCenterTitle = "INT080";
        mTWMIAP.Call("callAA", productID);
    }

    /// <summary>
    /// Missing uid and transid default to "-1", and desc is always logged as "0" here.
    /// </summary>
    void jcbAAResult(string js)
    {
        JSONObject json = new JSONObject(js);
        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(json);
        string uid = reader.ReadString("uid", "-1");
        string transid = reader.ReadString("transid", "-1");
        string productID = reader.ReadString("productID", string.Empty);
        string desc = "0";
        CWebAPI.QUASANIALog(uid, transid, productID, desc,null);
    }

    void jcbBillingStatus(string js)
    {
        JSONObject json = new JSONObject(js);
        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(json);
        string code = reader.ReadString("code", "-1");
        string uid = reader.ReadString("uid", "-1");
        string transid = reader.ReadString("transid", "-1");
        string productID = reader.ReadString("productID", string.Empty);
        string desc = reader.ReadString("desc", "0");

		Debug.Log(string.Format("Code: {0}, ProductID: {1}",code, productID));
        // Only code "0" counts as success, and a success without a product ID sends nothing to
        // "AppStore". Any other code, including the "-1" default, sends "RequestFailed". The log
        // call below runs in every case.
        if (code == "0")//success
        {
            if (productID != string.Empty)
            {               
                GameObject obj = GameObject.Find(TargetObjectName);
                if (obj)
                {
                    obj.SendMessage("PurchaseSuccessful", productID);
                }
            }
        }
        else
        {
            GameObject obj = GameObject.Find(TargetObjectName);
            if (obj)
            {
                obj.SendMessage("RequestFailed");
            }
        }
        CWebAPI.QUASANIALog(uid, transid, productID, desc, null);
    }

    void jcbCheckStatus(string js)
    {
        
    }
}
