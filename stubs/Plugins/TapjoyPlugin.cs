// Stand-in for the Tapjoy ad plug-in's bridge (TapjoyPlugin), written from its callers in ITapjoyAD.cs and
// iOSUIK2MainPageUIManager.cs. There is no ad network here: the calls do nothing, no event is ever raised and
// no points are ever earned. The plug-in's enums are the project's own (TapjoyDefine.cs).
using System;
using UnityEngine;

public class TapjoyPlugin : MonoBehaviour
{
	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action getTapPointsFailed;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action spendTapPointsFailed;
	public static event Action awardTapPointsSucceeded;
	public static event Action awardTapPointsFailed;
	public static event Action<int> tapPointsEarned;
	public static event Action getFullScreenAdSucceeded;
	public static event Action getFullScreenAdFailed;
	public static event Action getDailyRewardAdSucceeded;
	public static event Action getDailyRewardAdFailed;
	public static event Action getDisplayAdSucceeded;
	public static event Action getDisplayAdFailed;
	public static event Action videoAdStarted;
	public static event Action videoAdFailed;
	public static event Action videoAdCompleted;
	public static event Action<TapjoyViewType> viewOpened;
	public static event Action<TapjoyViewType> viewClosed;
	public static event Action showOffersFailed;

	public static void EnableLogging(bool enable)
	{
	}

	public static void RequestTapjoyConnect(string appID, string secretKey)
	{
	}

	public static void SetDisplayAdSize(TapjoyDisplayAdSize size)
	{
	}

	public static void GetDisplayAd()
	{
	}

	public static void MoveDisplayAd(int x, int y)
	{
	}

	public static void HideDisplayAd()
	{
	}

	public static void GetFullScreenAd()
	{
	}

	public static void ShowFullScreenAd()
	{
	}

	public static void ShowDailyRewardAd()
	{
	}

	public static void ShowOffers()
	{
	}

	public static void ShowDefaultEarnedCurrencyAlert()
	{
	}

	public static void GetTapPoints()
	{
	}

	// The points last reported by the network: always 0.
	public static int QueryTapPoints()
	{
		return 0;
	}

	public static void SpendTapPoints(int points)
	{
	}
}
