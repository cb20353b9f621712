/*
 * Shows stage info and a coin bonus label in the heads-up display. Once updates run, the label
 * switches every three seconds between the silver total and the reward rate. Awake turns control
 * updates off, so the switching happens only after ControlUpdateEnabled is set elsewhere.
 * SetReward and AddSilver only rebuild the cached strings, which appear at the next switch. Labels
 * are enlarged for "TW".
 */
using UnityEngine;

using MiniJSON;

public class K2HUD_TR : NGUIControlBase 
{
    public NGUIControlLabel StageInfoLabel = null;
    public NGUIControlLabel CoinBonusLabel = null;

    private int m_iSilver = 0;
    private string m_sSilver;
    private string m_sRate;
    private bool m_bShowSilver = false;
    private float m_fPassTime = 0f;

    public bool bOpenShop = true;
    void Awake()
    {
        ControlUpdateEnabled = false;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void Init(K2HUD_Main _ParentControll)
    {
        if(_ParentControll!=K2HUD_Main.Instance)
        {
            return;
        }
    }



    public void OnPAUSEClick()
    {
        if (bOpenShop)
        {
            K2HUD_Main.Instance.OpenShop(0);     
        }
    }




    protected override void OnControlUpdate()
    {
        base.OnControlUpdate();

        m_fPassTime += Time.deltaTime;
        // Subtracting rather than zeroing keeps the leftover time, so 3.5 seconds leaves 0.5
        // toward the next switch.
        if (m_fPassTime > 3.0f)
        {
            m_fPassTime -= 3.0f;

            // The first switch shows silver, because the flag starts false.
            m_bShowSilver = !m_bShowSilver;
            if (m_bShowSilver)
            {
                CoinBonus = m_sSilver;
            }
            else
            {
                CoinBonus = m_sRate;
            }
        }
    }


    public void SetReward(int silver, float rate)
    {
        m_iSilver = silver;
        // "N0" gives thousands separators and no decimals, so 12345 formats as "12,345" in a
        // culture that uses commas.
        m_sSilver = m_iSilver.ToString("N0");
        SetRewardRate(rate);
    }

    public void AddSilver(int silver)
    {
        m_iSilver += silver;
        m_sSilver = m_iSilver.ToString("N0");
    }

    public void SetRewardRate(float rate)
    {
        // A multiplier becomes a percentage gain, so rate 1.25 gives "+ 25%" and rate 0.9 gives "+
        // -10%".
        rate = (rate - 1) * 100;
        m_sRate = "+ " + Mathf.RoundToInt(rate) + "%";
    }


    public string StageInfo
    {
        set
        {
            if (StageInfoLabel)
            {
                StageInfoLabel.text = value;
            }
        }
    }

    public string CoinBonus
    {
        set
        {
            if (CoinBonusLabel)
            {
                CoinBonusLabel.text = value;
            }
        }
    }


    public override void OnLocalization(NGUIControlLocalization localization)
    {
        // Acts only on a real language change, so the 1.3 scaling is not applied twice for the
        // same language.
        if (localization.CurrentLanguage != ControlLanguage)
        {
            ControlLanguage = localization.CurrentLanguage;

            K2UIControlLocalization loc = localization as K2UIControlLocalization;
            if (loc == null)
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

        if (StageInfoLabel)
        {
            size = StageInfoLabel.FontSize;
            StageInfoLabel.FontSize = Vector2.Scale(size, scaling);
        }
    }
}
