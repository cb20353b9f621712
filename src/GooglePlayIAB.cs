/*
 * Connects Unity to an Android in-app billing wrapper written in Java. Initialize builds the Java
 * helper with the public key and this GameObject's name, and the helper reports back by calling
 * the jcb* methods with JSON strings. A finished setup triggers an inventory query. Every purchase
 * found there, like every successful purchase, is announced to the "AppStore" object with
 * SendMessage and then consumed. Product queries send prices to the same object as
 * "QueryItemSuccess".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class GooglePlayIAB : CDaemon<GooglePlayIAB>{

	private const string _targetObjectName = "AppStore";
    /// <summary>
    /// Current Android activity, fetched once from UnityPlayer in Awake.
    /// </summary>
    private AndroidJavaObject currentActivity;
    /// <summary>
    /// Raised from _SetupResult after the inventory query has been requested.
    /// </summary>
    public Action onEventSetupFinished;
    /// <summary>
    /// Callback shape for Java results: an object array whose first item is the success flag.
    /// </summary>
    public delegate void cbFunc(object[] retarr);
    cbFunc iabSetupCB = null;
    cbFunc iabPurchaseCB = null;
    cbFunc iabConsumeCB = null;
	#region GooglePlayFunctionality

	static bool _PrintDebug = true;
	

	/// <summary>
	/// Passed to the Java helper's constructor, so PublicKey has to be set before Initialize.
	/// </summary>
	static string PUBLE_KEY = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	public static string PublicKey {
		set {
			PUBLE_KEY = value;
		}
	}
	
	/// <summary>
	/// Looked up by name on every access; null when no "AppStore" object exists.
	/// </summary>
	GameObject targetGameObject {
		get{
			GameObject go = GameObject.Find (_targetObjectName);
			return go;
		}
	}
    
    /// <summary>
    /// The package and class names are joined into the Java class name that Initialize
    /// instantiates.
    /// </summary>
    private string _bundleName = "com.QualeZa.tools";
    private string _className = "iabWrapper";

    private AndroidJavaObject mIABHelper = null;

    private bool _Initiailized = false;
	private bool _getInventoryCall = false;

    /// <summary>
    /// Decodes the bytes that come out of Base64 decoding into strings as UTF-8.
    /// </summary>
    private Encoding _Base64Encode = Encoding.UTF8;
    private Dictionary<string, string> _mapInventory = new Dictionary<string, string>();

    void Awake()
    {
        if (null == this.currentActivity)
        {
            AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						this.currentActivity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
				}
    }

    // Use this for initialization
    void Start ()
    {
        if (null == this.mIABHelper)
        {
        }
    }

	/// <summary>
	/// Setup callback from jcbOnIabSetupFinishedListener. It does not read args, so both a true and
	/// a false setup result query the inventory, raise onEventSetupFinished and mark the wrapper
	/// initialized.
	/// </summary>
	private void _SetupResult(object[] args)
	{
        UnityEngine.Debug.Log("=== setup result ===");
        mIABHelper.Call("queryInventory");
        if (onEventSetupFinished != null)
        {
            onEventSetupFinished();
        }

		_Initiailized = true;
	}
    /// <summary>
    /// Asks the helper for product details; the answer arrives in jcbOnQueryProductFinished. The
    /// helper is used without a null check, so Initialize must have succeeded first.
    /// </summary>
    public void QueryProduct(string productID)
    {
        if (_PrintDebug)
        {
            UnityEngine.Debug.Log("query product:" + productID);
        }
        mIABHelper.Call("queryProducts",productID);
    }
    /// <summary>
    /// Creates the Java helper once; later calls do nothing while it exists. If construction
    /// throws, the exception is only logged and mIABHelper stays null, which makes PurchaseItem and
    /// Consume_InApp do nothing.
    /// </summary>
    public void Initialize()
    {
        iabSetupCB = _SetupResult;

        string gameTargetName = this.gameObject.name;

        string iabStaticClass = _bundleName + "." + _className;

        if (null == mIABHelper)
        {
            try
            {
                mIABHelper = new AndroidJavaObject(iabStaticClass, PUBLE_KEY, gameTargetName);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(ex.ToString());
            }
        }
    }
	

	void Update()
	{
		if( null != mIABHelper && _Initiailized)
		{
			if(!_getInventoryCall)
			{
				_getInventoryCall = true;
			}
		}		
	}

    /// <summary>
    /// Tells the Java side to dispose, releases the JNI reference and clears the field so that
    /// Initialize can create a new helper.
    /// </summary>
    void Dispose()
    {
        if (null != this.mIABHelper)
        {
            this.mIABHelper.Call("dispose");
            this.mIABHelper.Dispose();
            this.mIABHelper = null;
        }
    }

    void PurchaseResult(string result)
    {
    }

    /// <summary>
    /// Sends "PurchaseSuccessful" with the product ID to the "AppStore" object; if that object is
    /// not found, nothing is sent.
    /// </summary>
    void _NotifyPurchaseSuccess(string pid)
    {
		GameObject obj = GameObject.Find(_targetObjectName);
		if(obj)
		{
			obj.SendMessage("PurchaseSuccessful", pid);
		}
		
    }

    /// <summary>
    /// Sends "RequestFailed" with no argument; pid is not forwarded.
    /// </summary>
    void _NotifyPurchaseFailed(string pid)
    {
        GameObject obj = GameObject.Find(_targetObjectName);
		if(obj)
		{
        	obj.SendMessage("RequestFailed");
		}
    }

	/// <summary>
	/// Sets CommonData.GameCenterTitle, then starts a purchase through the helper; the result
	/// arrives in jcbOnIabPurchaseFinished. Does nothing before Initialize has succeeded.
	/// </summary>
	public void PurchaseItem(string productID)
	{
        if (null != mIABHelper)
        {
			CommonData.GameCenterTitle = "m2i";
            string strGoodsCount = "0";
            string sponsorId = string.Empty;
            mIABHelper.Call("purchase", productID, strGoodsCount.ToString(), sponsorId);
        }		
	}

    /// <summary>
    /// Stores the callback before calling Java so that jcbOnConsumeFinishedListener can report to
    /// it. Internal callers pass null, which leaves no consume callback.
    /// </summary>
    public void Consume_InApp(string strPurchaseJsonInfo, string strSignature, cbFunc tmpIabConsumeCBFunc)
    {
        iabConsumeCB = tmpIabConsumeCBFunc;
        if (null != mIABHelper)
        {
            mIABHelper.Call("consume","inapp", strPurchaseJsonInfo, strSignature);
        }
        if (_PrintDebug)
        {
            UnityEngine.Debug.Log("Consuming Purchase===");
        }
    }

    /// <summary>
    /// Expects JSON whose "ret" is the string "true" or "false" and passes the result to the setup
    /// callback. A missing "ret" is ignored, and any other value is only logged.
    /// </summary>
    void jcbOnIabSetupFinishedListener(string msg)
    {
        System.Console.WriteLine("jcbOnIabSetupFinishedListener +++ " + msg);

        Dictionary<string, object> dictJS = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);
        if (dictJS.ContainsKey("ret"))
        {
            string retVal = (string)dictJS["ret"];
            if (retVal == "true")
            {
                if (iabSetupCB != null)
                    iabSetupCB(new object[] { true });
            }
            else if (retVal == "false")
            {
                if (iabSetupCB != null)
                    iabSetupCB(new object[] { false });
            }
            else
            {
                if (_PrintDebug)
                {
                    Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=1");
                }
            }
        }
    }
    /// <summary>
    /// Handles a purchase result. The success flag comes from "ret", but any exception while
    /// decoding "purchaseJs" from Base64 or reading "sign" forces it to false.
    /// </summary>
    void jcbOnIabPurchaseFinished(string msg)
    {
        System.Console.WriteLine("jcbOnIabPurchaseFinished +++ " + msg);
        CJsonValue json = new CJsonValue(msg);
        if (_PrintDebug)
        {
            Debug.Log("jcbOnIabPurchaseFinished Js:" + msg);
        }
        if (_PrintDebug)
        {
            Debug.Log("jcbOnIabPurchaseFinished ====1");
        }
        bool bret = json.Get<bool>("ret", false);

        string strSignature = string.Empty;
        string strPurchaseInfo = string.Empty;

        try
        {
            strPurchaseInfo = _Base64Encode.GetString(System.Convert.FromBase64String((string)json["purchaseJs"]));
            if (_PrintDebug)
            {
                Debug.Log("jcbOnIabPurchaseFinished ====2");
            }
            strSignature = (string)json["sign"];
        }catch(Exception ex)
        {
            Debug.LogError(ex.ToString());
            bret = false;
        }

        if (_PrintDebug)
        {
            Debug.Log("Purchase Result Js:" + strPurchaseInfo);
            Debug.Log("Purchase Result sign:" + strSignature);
        }

        // A purchase is consumed after success, and also after a failure whose "responseCode" is
        // 7. In that second case the product is first reported as failed and then, below, as
        // successful.
        bool bNeedCOnsume = false;
        if (bret)
        {
            if (iabPurchaseCB != null)
                iabPurchaseCB(new object[] { true, (string)json["desc"] , strSignature });

            bNeedCOnsume = true;
        }
        else if (bret == false)
        {
            if (iabPurchaseCB != null)
                iabPurchaseCB(new object[] { false, string.Empty, string.Empty});

            string strPID = json.Get<string>("productID", string.Empty);
			if(strPID != string.Empty)
			{
            	this._NotifyPurchaseFailed(strPID.ToString());
			}

            int resultCode = json.Get<int>("responseCode", 0);
            if (resultCode == 7)//ITEM_ALREADY_OWNED
            {
                bNeedCOnsume = true;
            }
        }
        else
        {
            if (_PrintDebug)
            {
                Debug.Log("Unity-iabWrapper  :cannot parse cache[ret], code=2");
            }
        }

        // Consuming needs the product ID: with an empty "productID" nothing is announced or
        // consumed. Success is announced before the consume request, which uses the decoded
        // purchase JSON and its signature.
        if (bNeedCOnsume)
        {
            string strPID = json.Get<string>("productID", string.Empty);
            if (strPID != string.Empty)
            {
                this._NotifyPurchaseSuccess(strPID.ToString());

                this.Consume_InApp(strPurchaseInfo, strSignature, null);
            }
        }
    }

    /// <summary>
    /// Works like the setup handler, but on "true" it also passes "desc" and "sign" to the consume
    /// callback, which is null for the consumes this class starts itself.
    /// </summary>
    void jcbOnConsumeFinishedListener(string msg)
    {
        if (_PrintDebug)
        {
            Debug.Log("jcbOnConsumeFinishedListener +++" + msg);
        }

        Dictionary<string, object> dictData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);
        if (dictData.ContainsKey("ret"))
        {
            string retVal = (string)dictData["ret"];
            if (retVal == "true")
            {
                if (iabConsumeCB != null)
                    iabConsumeCB(new object[] {true,(string)dictData["desc"],(string)dictData["sign"] });
            }
            else if (retVal == "false")
            {
                if (iabConsumeCB != null)
                    iabConsumeCB(new object[] { false,string.Empty,string.Empty });
            }
            else
            {
				if(_PrintDebug)
				{
	                Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=3");
				}
            }
        }
    }

    /// <summary>
    /// Reads {"inventory":{"sku":[...],"purchase":[...]}}; the SKU entries are only decoded and
    /// logged.
    /// </summary>
    void jcbOnQueryInventoryFinished(string msg)
    {
		if(_PrintDebug)
        {
        	Debug.Log("Unity-iabWrapper : get Inventory.. " + msg);
		}

        JSONObject obj = new JSONObject(msg);
        JSONObject objData = obj.GetField("inventory");
        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(objData);
        JSONObject skuArr = reader.ReadObject("sku");
        JSONObject purchaseArr = reader.ReadObject("purchase");

		int iIndex = 0;
        foreach (JSONObject skuJs in skuArr.list)
        {
            JSONObject skuItemData = skuJs.GetField("JsData");
            if (skuItemData && skuItemData.IsString())
            {
                string raw = _Base64Encode.GetString(System.Convert.FromBase64String(skuItemData.str));
				iIndex++;
				if(_PrintDebug)
				{
                	Debug.Log(iIndex.ToString() + " :: " + raw);
				}
                JSONObject skuJsData =  new JSONObject(raw);
            }
        }


		iIndex = 0;
        // Each purchase entry carries Base64 JSON in "JsData" plus a "sign". Its productId is
        // announced as a successful purchase, and the purchase is sent for consumption. The
        // consume request is made for every entry, even when JsData or productId is empty.
        foreach (JSONObject purJs in purchaseArr.list)
        {
            GLib.GUtJsSerializeRead RedrSub = new GLib.GUtJsSerializeRead(purJs);
            string RawJson = RedrSub.ReadString("JsData", string.Empty);
            string Sig = RedrSub.ReadString("sign", string.Empty);
            string itemType = RedrSub.ReadString("ItemType", string.Empty);
            if (RawJson != string.Empty)
            {
                RawJson = _Base64Encode.GetString(System.Convert.FromBase64String(RawJson));
				iIndex++;
				if(_PrintDebug)
				{
                	Debug.Log(iIndex.ToString() + " :: " + RawJson);
				}
                JSONObject purJs2 = new JSONObject(RawJson);
            }
            
            JSONObject purRawJs = new JSONObject(RawJson);
            
            GLib.GUtJsSerializeRead reader2 = new GLib.GUtJsSerializeRead(purRawJs);

            string productId = reader2.ReadString("productId", string.Empty);
            if (productId != string.Empty)
            {
                this._NotifyPurchaseSuccess(productId);
            }
            this.Consume_InApp(RawJson,Sig,null);
        }
    }
    
    /// <summary>
    /// Uses the same envelope as the inventory handler. For each SKU, the decoded JSON's
    /// "productId" and "price" are sent to the "AppStore" object as "productId:price:currency".
    /// </summary>
    void jcbOnQueryProductFinished(string msg)
    { 
		if(_PrintDebug)
		{
        	Debug.Log("Unity-iabWrapper : get Products.. " + msg);
		}

        GameObject targetObj = GameObject.Find(_targetObjectName);
        JSONObject json = new JSONObject(msg);
        JSONObject objData = json.GetField("inventory");
        GLib.GUtJsSerializeRead reader = new GLib.GUtJsSerializeRead(objData);
        JSONObject skuArr = reader.ReadObject("sku");
        JSONObject purchaseArr = reader.ReadObject("purchase");

		int iIndex = 0;

        foreach (JSONObject skuJs in skuArr.list)
        {
            JSONObject skuItemData =  skuJs.GetField("JsData");
            if (skuItemData && skuItemData.IsString())
            {
                string raw = _Base64Encode.GetString(System.Convert.FromBase64String(skuItemData.str));
				iIndex ++;
				if(_PrintDebug)
				{
                	Debug.Log(iIndex.ToString() +" :: " + raw);
				}
                JSONObject skuJsData =  new JSONObject(raw);
                GLib.GUtJsSerializeRead reader2 = new GLib.GUtJsSerializeRead(skuJsData);

                string priceString = reader2.ReadString("price", string.Empty);

                string strCurrencyCode = string.Empty;
                string strPriceNo = string.Empty;
				
                // Splits the price into number characters (digits, ',' and '.') and the remaining
                // non-whitespace characters, which become the currency part; "$1.99" gives "1.99"
                // and "$".
                char[] numbers = new char[12] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ',', '.' };
				
                foreach(char c in priceString)
                {
                    bool bFind = false;
                    foreach (char num in numbers)
                    {
                        if (num == c)
                        {
                            bFind = true;
                            break;
                        }
                    }

                    if (bFind)
                    {
                        strPriceNo += c;
                    }
                    else if (char.IsWhiteSpace(c) == false)
                    {
                        strCurrencyCode += c;
                    }
                }
                
                
                string productID = reader2.ReadString("productId",string.Empty);
                if (targetObj != null)
                { 
                    // The message carries the full price string, not just the number part; for
                    // example, "sku_a:$1.99:$".
                    string packedParam = string.Format("{0}:{1}:{2}", productID,priceString, strCurrencyCode);
                    targetObj.SendMessage("QueryItemSuccess", packedParam);
                }
            }
        }
    }
    #endregion

}
