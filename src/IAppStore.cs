/*
 * Unity component that receives store and payment callbacks and routes purchases. It holds a fixed
 * table, built in the constructor, from game product IDs to QUASANIA product IDs, plus the game
 * product ID chosen before payment. When the payment choice arrives, the chosen ID goes to
 * QUASANIAStoreIAP under its mapped ID or to GooglePlayIAB with the "m2i" prefix. Purchase results
 * go to the StorePage set through SetStorePage, or to the suggestion pop-up when no store page is
 * set and its object exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAppStore : MonoBehaviour 
{
    private StorePage mStorePage;
	private string mGameProductID;
	
	/// <summary>
	/// Keys are game product IDs and values are QUASANIA IDs. Lookups by key are direct, while the
	/// reverse lookup scans every entry.
	/// </summary>
	private Dictionary<string, string> mTWNMappingID;

	public IAppStore()
	{
		Dictionary<string, string> aMappingIDTable = new Dictionary<string, string>();

		aMappingIDTable.Add("10001", "INT08220000060");
		aMappingIDTable.Add("10002", "INT08220000090");
		aMappingIDTable.Add("10003", "INT08220000150");
		aMappingIDTable.Add("10004", "INT08220000300");
		aMappingIDTable.Add("10005", "INT08220000590");
		aMappingIDTable.Add("10006", "INT08220001050");
		aMappingIDTable.Add("10007", "INT08220001790");

		aMappingIDTable.Add("10101", "INT08210000060");
		aMappingIDTable.Add("10102", "INT08210000090");
		aMappingIDTable.Add("10103", "INT08210000150");
		aMappingIDTable.Add("10104", "INT08210000300");
		aMappingIDTable.Add("10105", "INT08210000590");
		aMappingIDTable.Add("10106", "INT08210001050");
		aMappingIDTable.Add("10107", "INT08210001790");

		this.mTWNMappingID = aMappingIDTable;
	}


	public string GameProductID
	{
		get { return this.mGameProductID; }
		set { this.mGameProductID = value; }
	}

	// Use this for initialization
	private void Start ()
	{
	}

	public bool HasQUASANIAProductID(string gameProductID)
	{
		return (mTWNMappingID.ContainsKey(gameProductID));
	}

	/// <summary>
	/// Returns the first key whose value matches, or an empty string when none does.
	/// </summary>
	public string GetGameProductIDForQUASANIA(string productID)
	{
		foreach (KeyValuePair<string, string> kvMappingTable in mTWNMappingID)
		{
			if (kvMappingTable.Value == productID)
			{
				// note: the key is our game productID, value is QUASANIA productID
				return kvMappingTable.Key;
			}
		}

		return string.Empty;
	}
	  
    public void SetStorePage(StorePage page)
    {
        mStorePage = page;
    }

    public void RequestFailed()
    {
        // Unity's bool test on an object is false for a null or destroyed StorePage, so nothing is
        // shown then.
        if (mStorePage)
        {
            mStorePage.BuyMoneyItemFailed();
            CUICheckDialog.Close();
        }
    }

    public void PurchaseSuccessful(string productID)
    {
        Debug.Log(string.Format("PurchaseSuccessful(). ProductID: {0}", productID));
        if (mStorePage)
        {
            mStorePage.BuyMoneyItemSuccess(productID);
            CUICheckDialog.Close();
        }
        else if (GameObject.Find("SuggestObj"))
        {
            // The suggestion pop-up buys outside the store page.
            CUISuggest.Instance.BuyMoneyItemSuccess(productID);
        }
    }

    // GooglePlayIAB sends "productID:price:currencyCode" for each product that LogoPage queried.
    // The store pages show the table's prices, so the queried price is only logged.
    public void QueryItemSuccess(string packedParam)
    {
        Debug.Log(string.Format("QueryItemSuccess(). {0}", packedParam));
    }

	public void RateRequest()
	{
	    // RateReward is set only while GotRateReward is not yet stored.
	    if (!MPlayerPrefab.HasKey("GotRateReward"))
        {
            MPlayerPrefab.SetIntUnique("RateReward", 1);
		}
	}

	// Called by Java code
	public void ChoosePaymentJavaCallback(string payWith)
	{
		Debug.Log ("payWith = " + payWith);
		// int.Parse throws on text that is not an integer. 0 chooses the QUASANIA path, 1 chooses
		// Google Play, and any other number is logged as an error.
		int payCode = int.Parse(payWith);
		if(payCode == 0)
		{
			// QUASANIA payment
			CDaemon<QUASANIAStoreIAP>.Instance.Initialize();

			// Products without a mapping are bought through Google Play even when QUASANIA payment
			// was chosen. Example: "10003" is bought under its table value, while "20001" is
			// bought as "m2i20001".
			if (mTWNMappingID.ContainsKey(this.GameProductID))
			{
				var quasaniaProductID = this.mTWNMappingID[this.GameProductID];
				CDaemon<QUASANIAStoreIAP>.Instance.PurchaseItem(quasaniaProductID);
			}
			else
			{
				var googlePlayProductID = "m2i" + this.GameProductID;  // append prefix
				CDaemon<GooglePlayIAB>.Instance.PurchaseItem(googlePlayProductID);
			}
		}
		else if (payCode == 1)
		{
			// Google payment
			var googlePlayProductID = "m2i" + this.GameProductID;  // append prefix
			CDaemon<GooglePlayIAB>.Instance.PurchaseItem(googlePlayProductID);
		}
		else
		{
			Debug.LogError(string.Format("Unknown PayCode: {0}", payCode));
		}
	}
}
