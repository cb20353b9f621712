/*
 * Tapjoy ad enums. Each banner size holds its pixel dimensions in a Description attribute.
 */
using System.ComponentModel;

public enum TapjoyDisplayAdSize
{
	[Description("320x50")]
	SIZE_320X50,
	[Description("640x100")]
	SIZE_640X100,
	[Description("768x90")]
	SIZE_768X90,
}

public enum TapjoyViewType
{
	OFFERWALL,
	FULL_SCREEN_AD,
	DAILY_REWARD_AD,
	VIDEO_AD,
}

/// <summary>
/// A virtual good attribute given as a pair of type and value strings.
/// </summary>
public struct TapjoyVirtualGoodAttribute
{
	public string type;
	public string value;
}
