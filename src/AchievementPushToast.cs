/*
 * Shows the player's pending notifications as a toast panel that slides down from the top of the
 * screen, stays, and slides back up, one entry at a time. Update drives a per-frame state machine
 * held in m_AnimateUpdate. AnimateNoneUpdate fills the panel from the head of the first non-empty
 * list: achievements first, then completed quests, then level tips. AnimatePushUpdate slides the
 * panel in and AnimateKeepUpdate holds it. AnimatePopUpdate slides it out, removes the shown entry
 * and returns to AnimateNoneUpdate. Nothing runs until SetPlayer supplies the player and Start has
 * found the child widgets.
 */
using UnityEngine;
using System;

public class AchievementPushToast : MonoBehaviour
{
    private CMainPlayer m_PC;

    /// <summary>
    /// Phase lengths are counted in Update calls, not seconds: the slide-in takes 30 frames and the
    /// hold takes 120, so the timing follows the frame rate. AnimatePopUpdate uses both values: it
    /// ends after m_iMaxKeepAnimateCon frames and moves by height / m_iMaxPushAnimateCon per frame.
    /// </summary>
    private int m_iMaxPushAnimateCon = 30,
                m_iMaxKeepAnimateCon = 120;
    /// <summary>
    /// Frame counter within the current phase; every phase change resets it to 0 before handing
    /// over.
    /// </summary>
    private int m_iCurAnimateCon;

    /// <summary>
    /// Handler for the current phase. Update calls it once per frame, and each handler replaces it
    /// with the next phase when its counter runs out.
    /// </summary>
    private AnimateUpdate m_AnimateUpdate;

    /// <summary>
    /// Kind of entry being shown. The push and pop phases use it to pick which panel to move, and
    /// the pop phase uses it to pick the player list from which the shown entry is removed.
    /// </summary>
    private DisplayType m_DisplayType = DisplayType.None;

    //Achievement
    private KUIBase uiAchiBackend;

    private KUITexture uiAchiIcon;

    private KUILabel uiAchiName;
    private KUILabel uiAchiLabel;

    //Quest
    private KUIBase uiBackend;

    private KUITexture uiIcon;

    private KUILabel uiName;
    private KUILabel uiLabel;

    private delegate void AnimateUpdate();

    private enum DisplayType
    {
        None,
        Achievement,
        Quest,
        LevelTip,
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	/// <summary>
	/// Picks the achievement table for the current language code: "TW" and "CN" have their own
	/// tables, and any other code falls back to the English one.
	/// </summary>
	private AchievementTable _GetCurAchievementTable()
	{
		string lang = MutiLanguage.GetCurLanguage();
		if( lang == "TW")
		{
			return CommonData.m_pAchievementTableTW;
		}
		else if( lang == "CN")
		{
			return CommonData.m_pAchievementTableCN;
		}
		
		return CommonData.m_pAchievementTableENG;
		
	}

    /// <summary>
    /// Same language choice as _GetCurAchievementTable, applied to the quest text tables.
    /// </summary>
    private QuestTextTable _GetCurQuestTextTable()
    {
        string lang = MutiLanguage.GetCurLanguage();
        if (lang == "TW")
        {
            return CommonData.m_pQuestTextTableTW;
        }
        else if (lang == "CN")
        {
            return CommonData.m_pQuestTextTableCN;
        }

        return CommonData.m_pQuestTextTable;
    }

    /// <summary>
    /// Same language choice for the UI content table, which supplies the fixed second line of the
    /// quest toast.
    /// </summary>
    private CUIContentTable _GetCurUIContentTable()
    {
        string lang = MutiLanguage.GetCurLanguage();
        if (lang == "TW")
        {
            return CommonData.m_pUIContentTableTW;
        }
        else if (lang == "CN")
        {
            return CommonData.m_pUIContentTableCN;
        }

        return CommonData.m_pUIContentTable;
    }

    /// <summary>
    /// Swaps the label's font for the current language's font, loaded from Resources under "Font/".
    /// A label with no font or with the "arial" font gets "0_" plus the current font name.
    /// </summary>
    private void _UseCurrentLanguage(KUILabel label)
    {
        if (label.m_CustomStyle.font == null 
            || label.m_CustomStyle.font.name == "arial")
        {

            string PropName = "0_" + MutiLanguage.GetCurFontName();
            label.m_CustomStyle.font = (Font)Resources.Load("Font/" + PropName);
        }
        else
        {
            // For any other font, the second underscore-separated part of its name is replaced by
            // the current font name and the parts are joined again, so "2_Old_Bold" becomes
            // "2_<current>_Bold". A name with no underscore is reloaded unchanged. If no asset
            // matches, Resources.Load returns null and the label is left with no font.
            string[] strs = label.m_CustomStyle.font.name.Split(new char[] { '_' });
            string newPropName = string.Empty;
            if (strs.Length >= 2)
            {
                strs[1] = MutiLanguage.GetCurFontName();
            }

            for (int i = 0; i != strs.Length; i++)
            {
                if (i != strs.Length - 1)
                {
                    newPropName += strs[i] + "_";
                }
                else
                {
                    newPropName += strs[i];
                }
            }

            label.m_CustomStyle.font = (Font)Resources.Load("Font/" + newPropName);
        }
    }

    /// <summary>
    /// Entered only after Update has seen at least one pending entry. It reads the head of the
    /// chosen list but does not remove it; AnimatePopUpdate removes it after the toast leaves, so
    /// that entry keeps Update running for the whole animation. The phase switches to push
    /// immediately, so the slide starts on the next frame.
    /// </summary>
    void AnimateNoneUpdate()
    {
        m_iCurAnimateCon = 0;
        m_AnimateUpdate = AnimatePushUpdate;

        KUILabel label = null,
                 label2 = null;
		if( m_PC != null)
		{
            if (m_PC.NewAchievementList.Count != 0)
            {
                // Achievements are matched on m_iID, not on the table key. If no row matches, the
                // type is still Achievement and the panel keeps whatever icon and text it showed
                // before.
                AchievementTableEntry tag = _GetCurAchievementTable().FindEntryByID(m_PC.NewAchievementList[0].m_iID);
                m_DisplayType = DisplayType.Achievement;
                if (tag != null)
                {
                    if (uiAchiIcon != null)
                    {
                        uiAchiIcon.m_Texture = (Texture2D)Resources.Load("AchievementIcon/" + tag.m_strIconName);
                    }

                    label = uiAchiName;
                    if (label != null)
                    {
                        label.m_strCaption = tag.m_strAchievementName;
                    }

                    label2 = uiAchiLabel;
                    if (label2 != null)
                    {
                        label2.m_strCaption = tag.m_strComment;
                    }

                    m_DisplayType = DisplayType.Achievement;
                }
                

            }
            else if (m_PC.NewCompletedQuestList.Count != 0)
            {
                if (uiIcon != null)
                {
                    uiIcon.m_Texture = (Texture2D)Resources.Load("AchievementIcon/k11_p06");
                }

                label = uiName;
                if (label != null)
                {
                    // The quest name takes two lookups: the quest ID finds a quest table row, and
                    // that row's m_iQuestTextID is then looked up in the current language's quest
                    // text table. If either lookup fails, an error is logged and the name label
                    // keeps its previous caption.
                    int iQuestID = m_PC.NewCompletedQuestList[0].m_iQuestID;
                    QuestTableEntry questTableTag = CommonData.m_pQuestTable.FindEntryByID(iQuestID);
                    QuestTextTableEntry questTextTableTag = questTableTag != null ? _GetCurQuestTextTable().FindEntryByID(questTableTag.m_iQuestTextID) : null;
                    if (questTableTag != null && questTextTableTag != null)
                    {
                        label.m_strCaption = questTextTableTag.m_strQuestName;
                    }
                    else
                    {
                        Debug.Log("ERROR:Can't get quest text ID_" + iQuestID);
                    }

                    // m_DisplayType is set to Quest only inside this block, that is, only when
                    // uiName was found.
                    m_DisplayType = DisplayType.Quest;
                }


                label2 = uiLabel;
                if (label2 != null)
                {
                    // The second line is the fixed UI content entry 6002 of the current language's
                    // table, the same for every quest.
                    label2.m_strCaption = _GetCurUIContentTable().m_mapEntry[6002].m_Text;
                }
            }
            else if (m_PC.NewLevelTipList.Count != 0)
            {
                if (uiIcon != null)
                {
                    // Level tip icons load from "Icon/Resources/" by the entry's icon name. The
                    // name and comment come straight from the entry, not from a language table.
                    uiIcon.m_Texture = (Texture2D)Resources.Load("Icon/Resources/" + m_PC.NewLevelTipList[0].m_strIconName);
                }

                label = uiName;
                if (label != null)
                {
                    label.m_strCaption = m_PC.NewLevelTipList[0].m_strTipName;
                }

                label2 = uiLabel;
                if (label2 != null)
                {
                    label2.m_strCaption = m_PC.NewLevelTipList[0].m_strComment;
                }

                m_DisplayType = DisplayType.LevelTip;
            }


            //Set font
            if (label != null && label2 != null)
            {
                // Fonts are changed only when both labels of the chosen panel exist.
                _UseCurrentLanguage(label);
                _UseCurrentLanguage(label2);
            }
		}
    }

    /// <summary>
    /// Slides the chosen panel down and hides the other one. Over frames 0 to 29, y rises linearly
    /// from -height toward 0; for example, height 60 at frame 15 gives 60 / 30 * 15 - 60 = -30. At
    /// frame 30 it switches to the hold phase without moving the panel again.
    /// </summary>
    void AnimatePushUpdate()
    {
        if (m_iCurAnimateCon >= m_iMaxPushAnimateCon)
        {
            m_iCurAnimateCon = 0;
            m_AnimateUpdate = AnimateKeepUpdate;
        }
        else
        {
            if (m_DisplayType == DisplayType.Achievement)
            {
                // Both panels are dereferenced here and in the pop phase, so Start must have found
                // both "AchiBackend" and "Backend".
                uiAchiBackend.m_bVisible = true;
                uiAchiBackend.m_Rect.y = uiAchiBackend.m_Rect.height / m_iMaxPushAnimateCon * m_iCurAnimateCon - uiAchiBackend.m_Rect.height;
                // On 960x640 screens the whole path is shifted down by 64.
                if (CUICommon.Is960x640)
                {
                    uiAchiBackend.m_Rect.y += 64;
                }
                uiBackend.m_bVisible = false;
            }
            else
            {
                uiBackend.m_bVisible = true;
                uiBackend.m_Rect.y = uiBackend.m_Rect.height / m_iMaxPushAnimateCon * m_iCurAnimateCon - uiBackend.m_Rect.height;
                if (CUICommon.Is960x640)
                {
                    uiBackend.m_Rect.y += 64;
                }
                uiAchiBackend.m_bVisible = false;
            }
            m_iCurAnimateCon++;
        }
    }

    /// <summary>
    /// Leaves the panel where the push phase stopped for 120 frames, then hands over to the pop
    /// phase.
    /// </summary>
    void AnimateKeepUpdate()
    {
        if (m_iCurAnimateCon >= m_iMaxKeepAnimateCon)
        {
            m_iCurAnimateCon = 0;
            m_AnimateUpdate = AnimatePopUpdate;
        }
        else
        {
            m_iCurAnimateCon++;
        }
    }
    /// <summary>
    /// Slides the panel back up with y = -(height / 30 * frame), so height 60 at frame 15 gives
    /// -30. After m_iMaxKeepAnimateCon frames it removes the shown entry from the list named by
    /// m_DisplayType. AnimateNoneUpdate then picks the next entry on a following frame if any list
    /// still has one.
    /// </summary>
    void AnimatePopUpdate()
    {
        if (m_iCurAnimateCon >= m_iMaxKeepAnimateCon)
        {
            //Process update
			if( m_PC != null)
			{
	            switch (m_DisplayType)
	            {
	                case DisplayType.Achievement:
	                    // The Count checks keep RemoveAt from throwing if the list was emptied
	                    // elsewhere while the toast was showing.
	                    if (m_PC.NewAchievementList.Count != 0)
	                    {
	                        m_PC.NewAchievementList.RemoveAt(0);
	                    }
	                    break;
	                case DisplayType.Quest:
	                    if (m_PC.NewCompletedQuestList.Count != 0)
	                    {
	                        m_PC.NewCompletedQuestList.RemoveAt(0);
	                    }
	                    break;
	                case DisplayType.LevelTip:
	                    if (m_PC.NewLevelTipList.Count != 0)
	                    {
	                        m_PC.NewLevelTipList.RemoveAt(0);
	                    }
	                    break;
	            }
			}

            m_iCurAnimateCon = 0;
            m_AnimateUpdate = AnimateNoneUpdate; 
        }
        else
        {
            if (m_DisplayType == DisplayType.Achievement)
            {
                uiAchiBackend.m_bVisible = true;
                uiAchiBackend.m_Rect.y = uiAchiBackend.m_Rect.height / m_iMaxPushAnimateCon * m_iCurAnimateCon * -1;
                if (CUICommon.Is960x640)
                {
                    uiAchiBackend.m_Rect.y += 64;
                }
                uiBackend.m_bVisible = false;
            }
            else
            {
                uiBackend.m_bVisible = true;
                uiBackend.m_Rect.y = uiBackend.m_Rect.height / m_iMaxPushAnimateCon * m_iCurAnimateCon * -1;
                if (CUICommon.Is960x640)
                {
                    uiBackend.m_Rect.y += 64;
                }
                uiAchiBackend.m_bVisible = false;
            }
            m_iCurAnimateCon++;
        }
    }

    /// <summary>
    /// Sets the source of the three pending lists; until it is called, Update returns at once.
    /// </summary>
    public void SetPlayer(CMainPlayer player)
    {
        m_PC = player;
    }

    /// <summary>
    /// Centres both panels on x = 512 and places them just above the top edge. For example, width
    /// 400 gives x = 312, and height 60 gives y = -60.
    /// </summary>
    void _InitPos()
    {
        if (uiBackend != null)
        {
            uiBackend.m_Rect.x = 512 - uiBackend.m_Rect.width / 2;
            uiBackend.m_Rect.y = uiBackend.m_Rect.height * -1;
        }

        if (uiAchiBackend != null)
        {
            uiAchiBackend.m_Rect.x = 512 - uiAchiBackend.m_Rect.width / 2;
            uiAchiBackend.m_Rect.y = uiAchiBackend.m_Rect.height * -1;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Finds both panels, and the "Icon", "Name" and "Comment" children of each, by name
        // anywhere below this object. A missing panel leaves the fields for its children null.
        uiAchiBackend = KUIBase.FindUIBaseInAllChilds(this.transform, "AchiBackend");
        if (uiAchiBackend)
        {
            uiAchiIcon = KUIBase.FindUITextureInAllChilds(uiAchiBackend.transform, "Icon");
            uiAchiName = KUIBase.FindUILabelInAllChilds(uiAchiBackend.transform, "Name");
            uiAchiLabel = KUIBase.FindUILabelInAllChilds(uiAchiBackend.transform, "Comment"); 
        }

        uiBackend = KUIBase.FindUIBaseInAllChilds(this.transform, "Backend");
        if (uiBackend)
        {
            uiIcon = KUIBase.FindUITextureInAllChilds(uiBackend.transform, "Icon");
            uiName = KUIBase.FindUILabelInAllChilds(uiBackend.transform, "Name");
            uiLabel = KUIBase.FindUILabelInAllChilds(uiBackend.transform, "Comment");
        }

        

        // Starts in the idle phase, so the first pending entry is loaded on the first frame that
        // has one.
        m_AnimateUpdate = AnimateNoneUpdate;

        _InitPos();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_PC == null) 
        {
            return;
        }

        // Phases advance only while some list has entries. If all three lists empty out
        // mid-animation, the current phase pauses where it is and resumes when a new entry
        // arrives.
        if (m_PC.NewAchievementList.Count == 0 && m_PC.NewCompletedQuestList.Count == 0
            && m_PC.NewLevelTipList.Count == 0)
        {
            return;
        }

        m_AnimateUpdate();
    }

    /// <summary>
    /// Hands this object's transform to KUIBase.ExplorUpdateUI; nothing in this class calls it.
    /// </summary>
    public void GUIDraw()
    {
        KUIBase.ExplorUpdateUI(this.transform);
    }
}
