/// <summary>
/// Draws a details panel for one achievement inside the group at m_Rect: its icon under two mask
/// layers, name, description, progress percent, reward and a claim button. The owner sets Skin,
/// m_Rect and MainPlayer, then calls SetAchievement whenever the picked row changes; nothing is
/// drawn until an achievement is set. SetAchievement caches the icon for suit and item rewards,
/// while reward types 1 to 3 use m_RewardTex slots 0 to 2. Claiming writes the received flag to
/// player prefs and passes the reward to CUIPrompt.PopupReward.
/// </summary>
public class UIAchevementInfo : KUIBase {
	public UnityEngine.Rect m_rBoxRect = new UnityEngine.Rect(0f, 0f, 440f, 370f);
	public UnityEngine.Rect m_rIconRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_rLabelRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_rContentRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_RateRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_rButtonRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_rRewardLabelRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_rRewardRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_rRewardContentRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Rect m_rReceivedRect = new UnityEngine.Rect(0f, 0f, 100f, 100f);
	public UnityEngine.Texture[] m_RewardTex;
	public UnityEngine.Texture m_MaskTex;
	public UnityEngine.Texture m_Mask2Tex;
	/// <summary>
	/// Both mask textures are drawn over the icon at this rect.
	/// </summary>
	public UnityEngine.Rect m_rMaskRect = new UnityEngine.Rect(35.33f, 76.34f, 100f, 100f);


	/// <summary>
	/// Only SetAchievement writes this, and only for reward type 8 or types 9 and up.
	/// </summary>
	private UnityEngine.Texture m_tRewardIcon;

	private CMainPlayer m_PC = null;
	/// <summary>
	/// These properties are write-only; the panel reads its private fields directly.
	/// </summary>
	public CMainPlayer MainPlayer
	{
		set
		{
			this.m_PC = value;
			return;
		}
	}

	private bool m_bComplete;
	public bool Complete
	{
		set
		{
			this.m_bComplete = value;
			return;
		}
	}

	private AchievementTableEntry m_CurAchievement;
	public AchievementTableEntry Achievement
	{
		set
		{
			this.m_CurAchievement = value;
			return;
		}
	}

	private UnityEngine.GUISkin m_Skin;
	public UnityEngine.GUISkin Skin
	{
		set
		{
			this.m_Skin = value;
			return;
		}
	}

	/// <summary>
	/// Resolves the reward icon once here rather than on every OnGUI frame. Type 8 looks up the
	/// suit by m_iRewardValue, while types 9 and up look up the item by the reward type itself.
	/// </summary>
	public void SetAchievement(AchievementTableEntry entry, bool bComplete)
	{
		m_CurAchievement = entry;
		m_bComplete = bComplete;

		if (entry.m_iRewardType == 8)
		{
			if (CommonData.m_pItemSuitTable.m_mapEntry.ContainsKey(entry.m_iRewardValue))
			{
				m_tRewardIcon = (UnityEngine.Texture)UnityEngine.Resources.Load(CommonData.m_pItemSuitTable.m_mapEntry[m_CurAchievement.m_iRewardValue].IconPath);
			}
		}
		else if (entry.m_iRewardType >= 9)
		{
			if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_CurAchievement.m_iRewardType))
			{
				m_tRewardIcon = (UnityEngine.Texture)UnityEngine.Resources.Load(CommonData.m_pItemTable.m_mapEntry[m_CurAchievement.m_iRewardType].m_sIcon);
			}
		}
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	private void _ReceiveReward(AchievementTableEntry AchievementEntry)
	{
		// Without a player nothing is written and no popup is shown.
		if (m_PC == null)
		{
			return;
		}
		if (AchievementEntry != null)
		{
			string strKey = "AchievementReceived" + AchievementEntry.m_iID;

			// Uses the same "AchievementReceived" plus id key that the claim-all path writes.
			MPlayerPrefab.SetInt(strKey, 1);
			CUIPrompt.PopupReward(m_PC, AchievementEntry.m_iRewardType, AchievementEntry.m_iRewardValue);
		}

	}


	/// <summary>
	/// Returns false when no achievement is set.
	/// </summary>
	private bool _IsReceive()
	{
		if (m_CurAchievement != null)
		{
			return CommonData.m_pAchievementTable.IsAchievementReceived(m_CurAchievement.m_iID);
		}
		return false;
	}

	/// <summary>
	/// A missing key, a negative stored value or no achievement all give 0.
	/// </summary>
	private int _GetRate()
	{
		if (m_CurAchievement != null)
		{
			string strKey = "Achievement" + m_CurAchievement.m_iID;
			int iValue = MPlayerPrefab.GetInt(strKey, 0);
			
			if (iValue >= 0)
			{
				return iValue;
			}
		}			
		return 0;
	}

	void OnGUI()
	{
		if (m_Skin)
		{
			UnityEngine.GUI.skin = m_Skin;
		}
		UnityEngine.GUI.matrix = CUICommon.GUIMatrix;
		if (m_CurAchievement != null)
		{
			// Every rect below is relative to the panel's origin because of this group.
			UnityEngine.GUI.BeginGroup(this.m_Rect);
			UnityEngine.GUI.Box(m_rBoxRect, string.Empty, "Info");
			UnityEngine.Texture t = (UnityEngine.Texture2D)UnityEngine.Resources.Load("AchievementIcon/" + m_CurAchievement.m_strIconName, typeof(UnityEngine.Texture2D));

			UnityEngine.GUI.DrawTexture(m_rIconRect, t);
			UnityEngine.GUI.DrawTexture (m_rMaskRect, m_MaskTex);
			UnityEngine.GUI.DrawTexture (m_rMaskRect, m_Mask2Tex);
			CUICommon.DrawLabel(m_rLabelRect, m_CurAchievement.m_strAchievementName, "InfoTitleText");
			CUICommon.DrawLabel(m_rContentRect, m_CurAchievement.m_strComment, "ContentText");
			
			// The skin must be set before drawing, since FindStyle is called on it without a null
			// check.
			UnityEngine.GUIStyle rateStyle = m_Skin.FindStyle("InfoRateText");
			if (rateStyle != null)
			{
				string key = "Achievement" + m_CurAchievement.m_iID;
				int rate = MPlayerPrefab.GetInt(key, 0);
				
				// Green only when the stored value is exactly 100; a negative value shows as 0% in
				// red.
				if (rate == 100)
					rateStyle.normal.textColor = UnityEngine.Color.green;
				else
					rateStyle.normal.textColor = UnityEngine.Color.red;

				string strTemp = _GetRate().ToString() + "%";
				CUICommon.DrawLabel(m_RateRect, strTemp, rateStyle);
			}
			
			// The claim button appears only for a finished achievement that is not yet claimed.
			if (m_bComplete && !_IsReceive())
			{
				if (UnityEngine.GUI.Button(m_rButtonRect, CommonData.UIContent(15005), "Received"))
				{
					_ReceiveReward(m_CurAchievement);

					PlaySound.PlayUIButtonSound();
				}
				
			}
			
			if (_IsReceive())
			{
				CUICommon.DrawLabel(m_rReceivedRect, CommonData.UIContent(15001), "ReceivedText");
			}
			

			// Types 1 to 3 show the amount next to a fixed texture; type 8 shows the suit name and
			// types 9 and up the item name, each with the cached icon.
			UnityEngine.Texture tReward = null;
			string strReward = string.Empty;
			if (m_CurAchievement.m_iRewardType == 1)
			{
				tReward = m_RewardTex[0];
				strReward = m_CurAchievement.m_iRewardValue.ToString();
			}
			else if (m_CurAchievement.m_iRewardType == 2)
			{
				tReward = m_RewardTex[1];
				strReward = m_CurAchievement.m_iRewardValue.ToString();
			}
			else if (m_CurAchievement.m_iRewardType == 3)
			{
				tReward = m_RewardTex[2];
				strReward = m_CurAchievement.m_iRewardValue.ToString();
			}
			else if (m_CurAchievement.m_iRewardType == 8)
			{
				tReward = m_tRewardIcon;
				strReward = CommonData.ItemSuitName(m_CurAchievement.m_iRewardValue);
			}
			else if (m_CurAchievement.m_iRewardType >= 9)
			{
				tReward = m_tRewardIcon;
				strReward = CommonData.ItemName(m_CurAchievement.m_iRewardType);
			}
			_DrawReward(m_Skin.GetStyle("RewardText"), m_rRewardLabelRect, CommonData.UIContent(15004), m_rRewardRect, tReward, m_rRewardContentRect, strReward);
			UnityEngine.GUI.EndGroup();
		}
	}

	/// <summary>
	/// Lays out the text, icon and label right to left from rContent's right edge. With rContent at
	/// x 300 and width 100, the edge is 400; text 60 wide goes to 340, a 50-wide icon to 290, and
	/// an 80-wide label to 210.
	/// </summary>
	private void _DrawReward(UnityEngine.GUIStyle Style, UnityEngine.Rect rLabel, string sLabel, UnityEngine.Rect rIcon, UnityEngine.Texture tIcon, UnityEngine.Rect rContent, string sContent)
	{
		float fLeft = rContent.x + rContent.width;
		rContent.width = Style.CalcSize(new UnityEngine.GUIContent(sContent)).x;
		rContent.x = fLeft - rContent.width;
		CUICommon.DrawLabel(rContent, sContent, Style);
		rIcon.x = rContent.x - rIcon.width;
		if (tIcon != null)
		{
			UnityEngine.GUI.DrawTexture(rIcon, tIcon);
		}

		rLabel.width = Style.CalcSize(new UnityEngine.GUIContent(sLabel)).x;
		rLabel.x = rIcon.x - rLabel.width;
		CUICommon.DrawLabel(rLabel, sLabel, Style);
	}

}
