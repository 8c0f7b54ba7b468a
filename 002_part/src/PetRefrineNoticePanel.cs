/*
 * Shows a pet's refining state in two tabs switched by a pair of toggles: a refining count and a
 * probability table. Open stores the pet info. OnShow reads the luck thresholds from the reset
 * base config and the per-luck rates from the reset rate config. It then fills each row for the
 * baseline (luck 0), the current luck value and the next two values. Rates are stored as parts of
 * 100000 and shown both as percentages and as one-in-N ratios, and columns past the end of the
 * threshold list show a slash instead of a number.
 */
using System.Collections.Generic;
using Moli;
using cfg;
using cfg.Pet;
using MoliProto;
using Hotfix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class PetRefrineNoticePanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/petmainpanel/petrefrinenoticepanel.prefab";
    public ReferenceCollector collector;
    public Button m_Btn_NoticeBg;
    public CustomToggle m_Tog_Select1;
    public CustomToggle m_Tog_Select2;
    public GameObject m_Obj_Probability;
    public TextMeshProUGUI m_Txt_LuckCatch;
    public TextMeshProUGUI m_Txt_LuckNow;
    public TextMeshProUGUI m_Txt_LuckNext;
    public TextMeshProUGUI m_Txt_LuckNextNext;
    public TextMeshProUGUI m_Txt_FullCatch;
    public TextMeshProUGUI m_Txt_FullNow;
    public TextMeshProUGUI m_Txt_FullNext;
    public TextMeshProUGUI m_Txt_FullNextNext;
    public TextMeshProUGUI m_Txt_Level1Catch;
    public TextMeshProUGUI m_Txt_Level1Now;
    public TextMeshProUGUI m_Txt_Level1Next;
    public TextMeshProUGUI m_Txt_Level1NextNext;
    public TextMeshProUGUI m_Txt_Level2Catch;
    public TextMeshProUGUI m_Txt_Level2Now;
    public TextMeshProUGUI m_Txt_Level2Next;
    public TextMeshProUGUI m_Txt_Level2NextNext;
    public TextMeshProUGUI m_Txt_Level3Catch;
    public TextMeshProUGUI m_Txt_Level3Now;
    public TextMeshProUGUI m_Txt_Level3Next;
    public TextMeshProUGUI m_Txt_Level3NextNext;
    public TextMeshProUGUI m_Txt_FullRatioCatch;
    public TextMeshProUGUI m_Txt_FullRatioNow;
    public TextMeshProUGUI m_Txt_FullRatioNext;
    public TextMeshProUGUI m_Txt_FullRatioNextNext;
    public TextMeshProUGUI m_Txt_ResidueNow;
    public GameObject m_Obj_Refining;
    public TextMeshProUGUI m_Txt_Content;
    public TextMeshProUGUI m_Txt_Describe;
    /// <summary>
    /// Set by Open and cleared in OnDestroy; OnShow reads ResetInfo.Luck and PetResetTime from it.
    /// </summary>
    private Proto_PetInfo m_Info;
    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    /// <summary>
    /// Fields are taken from ReferenceMap by position, 0 to 31, so the prefab's reference order
    /// must match.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Btn_NoticeBg = objs[0] as Button;
        m_Tog_Select1 = objs[1] as CustomToggle;
        m_Tog_Select2 = objs[2] as CustomToggle;
        m_Obj_Probability = objs[3] as GameObject;
        m_Txt_LuckCatch = objs[4] as TextMeshProUGUI;
        m_Txt_LuckNow = objs[5] as TextMeshProUGUI;
        m_Txt_LuckNext = objs[6] as TextMeshProUGUI;
        m_Txt_LuckNextNext = objs[7] as TextMeshProUGUI;
        m_Txt_FullCatch = objs[8] as TextMeshProUGUI;
        m_Txt_FullNow = objs[9] as TextMeshProUGUI;
        m_Txt_FullNext = objs[10] as TextMeshProUGUI;
        m_Txt_FullNextNext = objs[11] as TextMeshProUGUI;
        m_Txt_Level1Catch = objs[12] as TextMeshProUGUI;
        m_Txt_Level1Now = objs[13] as TextMeshProUGUI;
        m_Txt_Level1Next = objs[14] as TextMeshProUGUI;
        m_Txt_Level1NextNext = objs[15] as TextMeshProUGUI;
        m_Txt_Level2Catch = objs[16] as TextMeshProUGUI;
        m_Txt_Level2Now = objs[17] as TextMeshProUGUI;
        m_Txt_Level2Next = objs[18] as TextMeshProUGUI;
        m_Txt_Level2NextNext = objs[19] as TextMeshProUGUI;
        m_Txt_Level3Catch = objs[20] as TextMeshProUGUI;
        m_Txt_Level3Now = objs[21] as TextMeshProUGUI;
        m_Txt_Level3Next = objs[22] as TextMeshProUGUI;
        m_Txt_Level3NextNext = objs[23] as TextMeshProUGUI;
        m_Txt_FullRatioCatch = objs[24] as TextMeshProUGUI;
        m_Txt_FullRatioNow = objs[25] as TextMeshProUGUI;
        m_Txt_FullRatioNext = objs[26] as TextMeshProUGUI;
        m_Txt_FullRatioNextNext = objs[27] as TextMeshProUGUI;
        m_Txt_ResidueNow = objs[28] as TextMeshProUGUI;
        m_Obj_Refining = objs[29] as GameObject;
        m_Txt_Content = objs[30] as TextMeshProUGUI;
        m_Txt_Describe = objs[31] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        this.collector = null;
        m_Btn_NoticeBg = null;
        m_Tog_Select1 = null;
        m_Tog_Select2 = null;
        m_Obj_Probability = null;
        m_Txt_LuckCatch = null;
        m_Txt_LuckNow = null;
        m_Txt_LuckNext = null;
        m_Txt_LuckNextNext = null;
        m_Txt_FullCatch = null;
        m_Txt_FullNow = null;
        m_Txt_FullNext = null;
        m_Txt_FullNextNext = null;
        m_Txt_Level1Catch = null;
        m_Txt_Level1Now = null;
        m_Txt_Level1Next = null;
        m_Txt_Level1NextNext = null;
        m_Txt_Level2Catch = null;
        m_Txt_Level2Now = null;
        m_Txt_Level2Next = null;
        m_Txt_Level2NextNext = null;
        m_Txt_Level3Catch = null;
        m_Txt_Level3Now = null;
        m_Txt_Level3Next = null;
        m_Txt_Level3NextNext = null;
        m_Txt_FullRatioCatch = null;
        m_Txt_FullRatioNow = null;
        m_Txt_FullRatioNext = null;
        m_Txt_FullRatioNextNext = null;
        m_Txt_ResidueNow = null;
        m_Obj_Refining = null;
        m_Txt_Content = null;
        m_Txt_Describe = null;
    }

    #region Mono Functions

    /// <summary>
    /// Scale of the configured rates, where a rate of 100000 means 100%. The float copy keeps the
    /// percentage math fractional, and the int copy gives whole-number ratios.
    /// </summary>
    float rateMaxF = 100000f;
    int rateMaxI = 100000;
    public PetRefrineNoticePanel() : base(EUILayer.tip, EUIRepelType.None, EUIRepelType.None)
    {
       
    }

    /// <summary>
    /// The pet info is stored before opening because OnShow reads it.
    /// </summary>
    public void Open(Proto_PetInfo petInfo)
    {
        m_Info = petInfo;
        Open();
    }
    
    protected override void OnShow()
    {
        m_Tog_Select1.onValueChanged.AddListener(OnChangeTog1);
        m_Tog_Select2.onValueChanged.AddListener(OnChangeTog2);
        // Listeners are attached first, so a change event raised by this set reaches OnChangeTog1
        // and the refining tab opens.
        m_Tog_Select1.IsOn = true;

        m_Btn_NoticeBg.onClick.AddListener(Close);
        // Rows are ordered full, level 1, level 2, level 3, matching Rate[0] to Rate[3] of each
        // rate entry.
        TextMeshProUGUI[] catchRate = { m_Txt_FullCatch, m_Txt_Level1Catch, m_Txt_Level2Catch, m_Txt_Level3Catch };
        TextMeshProUGUI[] nowRate = { m_Txt_FullNow, m_Txt_Level1Now, m_Txt_Level2Now, m_Txt_Level3Now };
        TextMeshProUGUI[] nextRate = { m_Txt_FullNext, m_Txt_Level1Next, m_Txt_Level2Next, m_Txt_Level3Next };
        TextMeshProUGUI[] nextNextRate = { m_Txt_FullNextNext, m_Txt_Level1NextNext, m_Txt_Level2NextNext, m_Txt_Level3NextNext };
        // The lookups below reach the current luck value and luck values up to luckcd.Count, so
        // petBase needs entries for all of them.
        List<int> luckcd = Manager<ConfigManager>.Instance.GetTbPetResetBaseConfig().Luck;
        var petBase = Manager<ConfigManager>.Instance.GetTbPetResetRateConfig().DataMap;
        int refrain = m_Info.ResetInfo.Luck;
        
        m_Txt_LuckCatch.text = "0";
        m_Txt_LuckNow.text = refrain.ToString();
        // With Count 5, luck 3 shows 4 and 5, and luck 4 shows 5 and a slash. Luck 5 or more shows
        // slashes in both columns.
        m_Txt_LuckNext.text = refrain >= luckcd.Count ? "/" : (refrain + 1).ToString();
        m_Txt_LuckNextNext.text = refrain >= luckcd.Count - 1 ? "/" : (refrain + 2).ToString();
        for (int i = 0; i < catchRate.Length; i++)
        {
            // A rate of 1234 becomes 1234 / 100000 * 100 = 1.234, printed with three decimals as
            // 1.234%.
            catchRate[i].text = (petBase[0].Rate[i]/ rateMaxF*100).ToString("F3") + "%";
            nowRate[i].text = (petBase[refrain].Rate[i]/ rateMaxF*100).ToString("F3") + "%";
            nextRate[i].text = refrain >= luckcd.Count ? "/" : (petBase[refrain + 1].Rate[i]/ rateMaxF*100).ToString("F3") + "%";
            nextNextRate[i].text = refrain >= luckcd.Count - 1 ? "/" : (petBase[refrain + 2].Rate[i]/ rateMaxF*100).ToString("F3") + "%";
        }
        // Ratios use integer division on the full-row rate, so 2500 gives 1/40 and 3000 gives
        // 1/33. A rate of 0 throws a DivideByZeroException.
        m_Txt_FullRatioCatch.text = $"1/{rateMaxI /petBase[0].Rate[0]}";
        m_Txt_FullRatioNow.text = $"1/{rateMaxI /petBase[refrain].Rate[0]}";
        m_Txt_FullRatioNext.text = refrain >= luckcd.Count ? "/" : $"1/{rateMaxI / petBase[refrain + 1].Rate[0]}";
        m_Txt_FullRatioNextNext.text = refrain >= luckcd.Count - 1 ? "/" : $"1/{rateMaxI / petBase[refrain + 2].Rate[0]}";
       
        // The remaining count is the current step's threshold minus the pet's reset count. Once
        // luck reaches the list's Count, a fixed text shows instead.
        m_Txt_ResidueNow.text = refrain >= luckcd.Count ? "已满" : (luckcd[refrain] - m_Info.PetResetTime).ToString();
    }

    protected override void OnDestroy()
    {
        m_Info = null;
    }
    #endregion

    /// <summary>
    /// Each handler acts only when its toggle turns on, so the toggle being switched on decides
    /// which tab is visible; turning off does nothing.
    /// </summary>
    void OnChangeTog1(bool ison)
    {
        if (ison)
        {
            m_Obj_Refining.SetActive(true);
            m_Obj_Probability.SetActive(false);
        }
    }
    
    void OnChangeTog2(bool ison)
    {
        if (ison)
        {
            m_Obj_Refining.SetActive(false);
            m_Obj_Probability.SetActive(true);
        }
    }

}
