/*
 * Drives one row of a shop list. Write-only properties push text and sprites into the NGUI labels
 * and skip any widget that is not assigned. ShowCaseReplacement fills the whole row from a
 * CShowcaseEntry. It chooses a state text prefix, a currency icon, and the captions and visibility
 * of the two buttons. Button clicks go to the K2HUD_ShopMenuBase on the parent control, which is
 * found on first use. On start, the item number label is placed to the right of the name label.
 * Labels are enlarged by 1.3 on start and whenever the language changes to "TW".
 */
using UnityEngine;

using MiniJSON;

public class K2HUD_ShopMenuItem : NGUIControlBase 
{
    public UISprite IconSprite = null;
    public NGUIControlLabel ItemNameLabel = null;
    public NGUIControlLabel ItemNumberLabel = null;

    public NGUIControlLabel ItemLevelLabel = null;
    public NGUIControlLabel ItemDescriptionLabel = null;
    public NGUIControlLabel ItemBAGLabel = null;
    public NGUIControlLabel ItemPrizeLabel = null;
    public UISprite ItemPrizeIconSprite = null;

    public UILabel Button1Label = null;
    public UILabel Button2Label = null;
    public GameObject Button1 = null;
    public GameObject Button2 = null;


    private K2HUD_ShopMenuBase m_ShopMenuBase = null;




    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void OnButton1Click()
    {
        // Does nothing if the parent has no K2HUD_ShopMenuBase; passing this row's gameObject
        // tells the base which row was clicked.
        if (ShopMenuBase)
        {
            ShopMenuBase.OnButton1Click(gameObject);
        }
    }
    public void OnButton2Click()
    {
        if (ShopMenuBase)
        {
            ShopMenuBase.OnButton2Click(gameObject);
        }
    }



    private K2HUD_ShopMenuBase ShopMenuBase
    {
        get
        {
            // While no component is found, the lookup is retried on each access.
            if(m_ShopMenuBase == null)
            {
                m_ShopMenuBase = ParentControl.gameObject.GetComponent<K2HUD_ShopMenuBase>();
            }
            return m_ShopMenuBase;
        }
    }

    public string IconID
    {
        set
        {
            if (IconSprite == null)
            {
                return;
            }

            // Null or empty hides the sprite and clears its name.
            if (string.IsNullOrEmpty(value))
            {
                IconSprite.enabled = false;
                IconSprite.spriteName = string.Empty;
            }
            else
            {
                IconSprite.enabled = true;
                IconSprite.spriteName = value;
            }
        }
    }

    public string ItemName
    {
        set
        {
            if (ItemNameLabel == null)
            {
                return;
            }
            ItemNameLabel.text = value;
        }

    }
    public string ItemNumber
    {
        set
        {
            if (ItemNumberLabel)
            {
                // Prefixes "x", so "3" shows as "x3".
                ItemNumberLabel.text = "x" + value.ToString();
            }
        }
    }

    public string ItemLevel
    {
        set
        {
            if (ItemLevelLabel)
            {
                ItemLevelLabel.text = value;
            }
        }
    }
    public string ItemDescription
    {
        set
        {
            if (ItemDescriptionLabel)
            {
                ItemDescriptionLabel.text = value;
            }
        }
    }
    public string ItemBAG
    {
        set
        {
            if (ItemBAGLabel)
            {
                ItemBAGLabel.text = value;
            }
        }
    }
    public string ItemPrize
    {
        set
        {
            if (ItemPrizeLabel == null)
            {
                return;
            }

            ItemPrizeLabel.text = value;

            // A cost of "0" shows as blank.
            if (ItemPrizeLabel.text =="0")
            {
                ItemPrizeLabel.text = string.Empty;
            }


            if (ItemPrizeLabel.LabelReference == null)
            {
                return;
            }

            // The icon goes left of the price label by font width times (relative size + 1); for
            // example, font width 20 and relative size 3 put it 80 units left.
            float offset = ItemPrizeLabel.FontSize.x;          
            offset *= (ItemPrizeLabel.RelativeSize.x+1.0f);

            Vector3 pos = ItemPrizeLabel.LocalPosition;
            pos.x -= offset;
            // Skipped when no currency icon sprite is assigned, like the other setters.
            if (ItemPrizeIconSprite)
            {
                ItemPrizeIconSprite.cachedTransform.localPosition = pos;
            }
        }
    }

    public string ItemPrizeIconID
    {
        set
        {
            if (ItemPrizeIconSprite == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(value))
            {
                ItemPrizeIconSprite.enabled = false;
                ItemPrizeIconSprite.spriteName = string.Empty;
            }
            else
            {
                ItemPrizeIconSprite.enabled = true;
                ItemPrizeIconSprite.spriteName = value;
            }
        }
    }

    public string Button1_UICaption
    {
        set
        {
            if (Button1Label)
            {
                Button1Label.text = value;
            }
        }
    }
    public string Button2_UICaption
    {
        set
        {
            if (Button2Label)
            {
                Button2Label.text = value;
            }
        }
    }

    public bool Button1_Enable
    {
        set
        {
            if (Button1 == null)
            {
                return;
            }
            NGUITools.SetActive(Button1, value);
        }
    }
    public bool Button2_Enable
    {
        set
        {
            if (Button2 == null)
            {
                return;
            }
            NGUITools.SetActive(Button2, value);
        }
    }

    public CShowcaseEntry ShowCaseReplacement
    {
        set
        {
            if (value == null)
            {
                return;
            }

            CShowcaseEntry _info = value;

            IconID = _info.m_sIcon;
            ItemName = _info.m_sName;
            ItemNumber = _info.m_sItemNumber;
            ItemLevel = _info.m_sLvLimit;
            ItemDescription = _info.m_sTip;
            ItemPrize = _info.m_sCost;
            // Cleared here and then overwritten below with the state prefix and the item count.
            ItemBAG = string.Empty;

            string strState = string.Empty;
            // A positive state selects UI text 1200 + state - 1, so state 2 reads entry 1201; type
            // 5 with state 1 gets no prefix, and a missing entry leaves it empty.
            if (_info.m_iState > 0)
            {
                if (!(_info.m_iType == 5 && _info.m_iState == 1))
                {
                     

                    if(CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(1200 + _info.m_iState - 1))
                    {
                        strState= CommonData.m_pUIContentTable.m_mapEntry[1200 + _info.m_iState - 1].m_Text;
                    }
                }
            }
            ItemBAG = strState + _info.m_sItemCount;


            // Money types 1 and 11 share one icon; any unlisted type hides the currency icon.
            switch (_info.m_iMoneyType)
            {
                case 1:
                    ItemPrizeIconID = "k2_03_p17";
                    break;
                case 11:
                    ItemPrizeIconID = "k2_03_p17";
                    break;
                case 2:
                    ItemPrizeIconID = "k2_03_p16";
                    break;
                case 3:
                    ItemPrizeIconID = "k2_03_p15";
                    break;
                default:
                    ItemPrizeIconID = string.Empty;
                    break;
            }

            // The first button appears only when the player owns the item, with caption 1102 for
            // part 0 and 1216 for any other part.
            if (K2HUD_Main.MainPlayer.HaveItem(_info.m_iItemID))
            {
                if (_info.m_iPart == 0)
                {
                    Button1_UICaption = CommonData.UIContent(1102);
                }
                else
                {
                    Button1_UICaption = CommonData.UIContent(1216);
                }

                Button1_Enable = true;
            }
            else
            {
                Button1_Enable = false;
            }

            // Money type 0 hides the second button; any other type shows it with caption 1101.
            if (_info.m_iMoneyType != 0)
            {
                Button2_UICaption = CommonData.UIContent(1101);

                Button2_Enable = true;
            }
            else
            {
                Button2_Enable = false;
            }
        }
    }

    protected override void OnControlStart()
    {
        base.OnControlStart();

        // Without a localization instance, the language setup, the scaling and the number label
        // placement are all skipped.
        if (K2UIControlLocalization.Instance == null)
        {
            return;
        }

        // Recording the language lets OnLocalization skip rescaling for a language that is already
        // applied.
        ControlLanguage = K2UIControlLocalization.Instance.CurrentLanguage;

        if (K2UIControlLocalization.Instance.IsLanguage("TW") == true)
        {
            _ScaleLabels();
        }


        if (ItemNumberLabel)
        {
            float offset = ItemNameLabel.FontSize.x;
            float relativesize = ItemNameLabel.RelativeSize.x;
            // For example, name font width 20 and relative size 4 give 20 × 4.25 = 85 units to the
            // right of the name label.
            offset *= relativesize + 0.25f;
            
            Vector3 pos = ItemNameLabel.LocalPosition;
            pos.x += offset;
            ItemNumberLabel.LocalPosition = pos;
        }

    }

    public override void OnLocalization(NGUIControlLocalization localization)
    {
        // Scaling multiplies the current sizes, so acting only on a real language change keeps
        // repeated calls from compounding.
        if (localization.CurrentLanguage != ControlLanguage)
        {
            ControlLanguage = localization.CurrentLanguage;
            
            // For a localization of another type, the language is still recorded but no scaling
            // happens.
            K2UIControlLocalization loc = localization as K2UIControlLocalization;
            if (loc==null)
            {
                return;
            }

            if (ControlLanguage == "TW")
            {
                _ScaleLabels();
            }
        }
    }



    private void _ScaleLabels()
    {
        Vector2 size;
        Vector2 scaling = new Vector2(1.3f, 1.3f);

        if (ItemLevelLabel)
        {
            size = ItemLevelLabel.FontSize;
            ItemLevelLabel.FontSize = Vector2.Scale(size, scaling);
        }

        if (ItemDescriptionLabel)
        {
            size = ItemDescriptionLabel.FontSize;
            ItemDescriptionLabel.FontSize = Vector2.Scale(size, scaling);
        }

        if (ItemBAGLabel)
        {
            size = ItemBAGLabel.FontSize;
            ItemBAGLabel.FontSize = Vector2.Scale(size, scaling);
        }


        if (Button1Label)
        {
            // Button captions are enlarged through their transform scale rather than through a
            // font size.
            size = Button1Label.cachedTransform.localScale;
            Button1Label.cachedTransform.localScale = Vector2.Scale(size, scaling);
        }

        if (Button2Label)
        {
            size = Button2Label.cachedTransform.localScale;
            Button2Label.cachedTransform.localScale = Vector2.Scale(size, scaling);
        }
    }
}
