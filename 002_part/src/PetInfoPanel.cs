/*
 * A pop-up panel that shows one pet's details: stats, elements, skills and base values.
 * InitGeneralObjects binds every widget by its position in a ReferenceCollector's ReferenceMap.
 * Open(PetInfoData) stores the data, and OnShow builds the skill and tab arrays, subscribes to
 * PetManager events and fills the widgets through SetData. A SHOW_PETINFO event later refills the
 * open panel in place. A left click outside the main rectangle starts an 8-frame timer, after
 * which the hide callback runs and the panel closes. The deposit and withdraw buttons pass the
 * pet's Index to the stored callback and then close the panel.
 */
using Cysharp.Threading.Tasks;
using LocalModels.Bean;
using Moli;
using Moli.Hotfix;
using Proto;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI panel that also implements IUIGeneral. Its widget fields are filled by InitGeneralObjects and
/// emptied by ClearGeneralObjects. The private state declared after them is filled per pet by
/// SetData.
/// </summary>
public class PetInfoPanel : UIPanel, IUIGeneral
{
    /// <summary>
    /// Prefab asset path for this panel, returned by GetResPath.
    /// </summary>
    public const string RESPATH = @"assets/res/prefabs/ui/panels/petinfopanel/petinfopanel.prefab";

    /// <summary>
    /// The collector whose ReferenceMap the widgets were bound from. It is kept until
    /// ClearGeneralObjects drops it.
    /// </summary>
    public ReferenceCollector collector;

    /// <summary>
    /// Root of the pop-up. SetData positions its RectTransform, and Update tests clicks against
    /// that same rectangle to decide whether to dismiss the panel.
    /// </summary>
    public GameObject m_Obj_Main;
    public Image m_Img_Back;
    public Com_PetHead m_Com_PetHead;
    public GameObject m_Obj_Name;
    public TMPro.TextMeshProUGUI m_Txt_Name;
    public Image m_Img_Health;
    public TMPro.TextMeshProUGUI m_Txt_Power;
    public TMPro.TextMeshProUGUI m_Txt_Type;
    public CustomToggle m_Tog_Tab1;
    public CustomToggle m_Tog_Tab2;
    public CustomToggle m_Tog_Tab3;
    public GameObject m_Obj_Base;
    public GameObject m_Obj_Element;
    public Com_Earth m_Com_Earth;
    public Com_Water m_Com_Water;
    public Com_Fire m_Com_Fire;
    public Com_Wind m_Com_Wind;
    public GameObject m_Obj_ElementT;
    public Com_Attribute m_Com_AttributeLand;
    public Com_Attribute m_Com_AttributeWater;
    public Com_Attribute m_Com_AttributeFire;
    public Com_Attribute m_Com_AttributeWind;
    /// <summary>
    /// Container for the basic stat texts, shown only on tab 0.
    /// </summary>
    public GameObject m_Obj_BaseInfo;
    public TMPro.TextMeshProUGUI m_Txt_Hp;
    public TMPro.TextMeshProUGUI m_Txt_Mp;
    public TMPro.TextMeshProUGUI m_Txt_AttackPower;
    public TMPro.TextMeshProUGUI m_Txt_Vital;
    public TMPro.TextMeshProUGUI m_Txt_DefencePower;
    public TMPro.TextMeshProUGUI m_Txt_Atk;
    public TMPro.TextMeshProUGUI m_Txt_Agility;
    public TMPro.TextMeshProUGUI m_Txt_Def;
    public TMPro.TextMeshProUGUI m_Txt_MagicPower;
    public TMPro.TextMeshProUGUI m_Txt_Quick;
    public TMPro.TextMeshProUGUI m_Txt_Recovery;
    public TMPro.TextMeshProUGUI m_Txt_Magic;
    /// <summary>
    /// Container for the advanced and resistance texts, shown only on tab 1.
    /// </summary>
    public GameObject m_Obj_Advanced;
    public TMPro.TextMeshProUGUI m_Txt_Critical;
    public TMPro.TextMeshProUGUI m_Txt_Counter;
    public TMPro.TextMeshProUGUI m_Txt_HitRate;
    public TMPro.TextMeshProUGUI m_Txt_Avoid;
    public TMPro.TextMeshProUGUI m_Txt_Poison;
    public TMPro.TextMeshProUGUI m_Txt_Sleep;
    public TMPro.TextMeshProUGUI m_Txt_Stone;
    public TMPro.TextMeshProUGUI m_Txt_Drunk;
    public TMPro.TextMeshProUGUI m_Txt_Confusion;
    public TMPro.TextMeshProUGUI m_Txt_Amnesia;
    public TMPro.TextMeshProUGUI m_Txt_Ai;
    public TMPro.TextMeshProUGUI m_Txt_MaxSkill;
    /// <summary>
    /// Scroll view for the skill slots. SetData turns on its horizontal scrolling only when more
    /// than five skills are in use.
    /// </summary>
    public ScrollRect m_URollv_Skills;
    public Com_Skill m_Com_Skill1;
    public Com_Skill m_Com_Skill2;
    public Com_Skill m_Com_Skill3;
    public Com_Skill m_Com_Skill4;
    public Com_Skill m_Com_Skill5;
    public Com_Skill m_Com_Skill6;
    public Com_Skill m_Com_Skill7;
    public Com_Skill m_Com_Skill8;
    public Com_Skill m_Com_Skill9;
    public Com_Skill m_Com_Skill10;
    public Toggle m_UTog_Bag1;
    /// <summary>
    /// Second skill-page toggle, shown only when more than five skills are in use.
    /// </summary>
    public Toggle m_UTog_Bag2;
    /// <summary>
    /// Container shown only on tab 2, which RefreshUI selects as the starting tab.
    /// </summary>
    public GameObject m_Obj_FileValue;
    public Com_RefinementNumIcon m_Com_RefinementNumIcon;
    public TMPro.TextMeshProUGUI m_Txt_TotalGears;
    public Com_PetAttrStatus m_Com_PetAttrStatus;
    public Com_AttributeBar m_Com_Vital;
    public Com_AttributeBar m_Com_Atk;
    public Com_AttributeBar m_Com_Def;
    public Com_AttributeBar m_Com_Quick;
    public Com_AttributeBar m_Com_Magic;
    public GameObject m_Obj_Bottom;
    /// <summary>
    /// Deposit and withdraw buttons inside m_Obj_Bottom. SetData shows at most one of them,
    /// depending on the click type.
    /// </summary>
    public CustomButton m_Btn_Deposit;
    public CustomButton m_Btn_Withdraw;

    public string GetResPath()
    {
        return PetInfoPanel.RESPATH;
    }

    /// <summary>
    /// Looks up the ReferenceCollector on the given object. If the object has none, nothing is
    /// bound and all widget fields keep their previous values.
    /// </summary>
    public void InitGeneralObjects(UnityEngine.GameObject collectorObj)
    {
        ReferenceCollector collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
            this.InitGeneralObjects(collector);
    }

    /// <summary>
    /// Binds fields purely by position: each entry of ReferenceMap is read in a fixed order, 73
    /// entries in all, and __index advances once per entry. The order below must match the order of
    /// the prefab's reference list exactly. Inserting or removing one entry shifts every later
    /// field onto the wrong object. Because the `as` casts return null on a type mismatch instead
    /// of throwing, such a shift shows up later as null fields. Each Com_ sub-widget is a new
    /// object bound from its ExportUI entry.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        int __index = 0;
        var __objs = collector.ReferenceMap;
        {
            this.m_Obj_Main = __objs[__index] as GameObject;
        }
        ++__index;

        {
            this.m_Img_Back = __objs[__index] as Image;
        }
        ++__index;

        // A sub-widget is constructed here rather than cast, and then binds its own children from
        // the ExportUI stored at this slot.
        m_Com_PetHead = new Com_PetHead();
        m_Com_PetHead.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        {
            this.m_Obj_Name = __objs[__index] as GameObject;
        }
        ++__index;

        {
            this.m_Txt_Name = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Img_Health = __objs[__index] as Image;
        }
        ++__index;

        {
            this.m_Txt_Power = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Type = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Tog_Tab1 = __objs[__index] as CustomToggle;
        }
        ++__index;

        {
            this.m_Tog_Tab2 = __objs[__index] as CustomToggle;
        }
        ++__index;

        {
            this.m_Tog_Tab3 = __objs[__index] as CustomToggle;
        }
        ++__index;

        {
            this.m_Obj_Base = __objs[__index] as GameObject;
        }
        ++__index;

        {
            this.m_Obj_Element = __objs[__index] as GameObject;
        }
        ++__index;

        m_Com_Earth = new Com_Earth();
        m_Com_Earth.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Water = new Com_Water();
        m_Com_Water.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Fire = new Com_Fire();
        m_Com_Fire.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Wind = new Com_Wind();
        m_Com_Wind.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        {
            this.m_Obj_ElementT = __objs[__index] as GameObject;
        }
        ++__index;

        m_Com_AttributeLand = new Com_Attribute();
        m_Com_AttributeLand.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_AttributeWater = new Com_Attribute();
        m_Com_AttributeWater.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_AttributeFire = new Com_Attribute();
        m_Com_AttributeFire.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_AttributeWind = new Com_Attribute();
        m_Com_AttributeWind.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        {
            this.m_Obj_BaseInfo = __objs[__index] as GameObject;
        }
        ++__index;

        {
            this.m_Txt_Hp = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Mp = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_AttackPower = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Vital = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_DefencePower = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Atk = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Agility = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Def = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_MagicPower = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Quick = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Recovery = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Magic = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Obj_Advanced = __objs[__index] as GameObject;
        }
        ++__index;

        {
            this.m_Txt_Critical = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Counter = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_HitRate = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Avoid = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Poison = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Sleep = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Stone = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Drunk = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Confusion = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Amnesia = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_Ai = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_Txt_MaxSkill = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        {
            this.m_URollv_Skills = __objs[__index] as ScrollRect;
        }
        ++__index;

        // Ten skill slots in a row. OnShow copies them into m_Skills in this same order, so slot n
        // here is array index n-1.
        m_Com_Skill1 = new Com_Skill();
        m_Com_Skill1.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill2 = new Com_Skill();
        m_Com_Skill2.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill3 = new Com_Skill();
        m_Com_Skill3.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill4 = new Com_Skill();
        m_Com_Skill4.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill5 = new Com_Skill();
        m_Com_Skill5.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill6 = new Com_Skill();
        m_Com_Skill6.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill7 = new Com_Skill();
        m_Com_Skill7.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill8 = new Com_Skill();
        m_Com_Skill8.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill9 = new Com_Skill();
        m_Com_Skill9.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Skill10 = new Com_Skill();
        m_Com_Skill10.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        {
            this.m_UTog_Bag1 = __objs[__index] as Toggle;
        }
        ++__index;

        {
            this.m_UTog_Bag2 = __objs[__index] as Toggle;
        }
        ++__index;

        {
            this.m_Obj_FileValue = __objs[__index] as GameObject;
        }
        ++__index;

        m_Com_RefinementNumIcon = new Com_RefinementNumIcon();
        m_Com_RefinementNumIcon.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        {
            this.m_Txt_TotalGears = __objs[__index] as TMPro.TextMeshProUGUI;
        }
        ++__index;

        m_Com_PetAttrStatus = new Com_PetAttrStatus();
        m_Com_PetAttrStatus.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Vital = new Com_AttributeBar();
        m_Com_Vital.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Atk = new Com_AttributeBar();
        m_Com_Atk.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Def = new Com_AttributeBar();
        m_Com_Def.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Quick = new Com_AttributeBar();
        m_Com_Quick.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        m_Com_Magic = new Com_AttributeBar();
        m_Com_Magic.InitGeneralObjects(__objs[__index] as ExportUI);
        ++__index;

        {
            this.m_Obj_Bottom = __objs[__index] as GameObject;
        }
        ++__index;

        {
            this.m_Btn_Deposit = __objs[__index] as CustomButton;
        }
        ++__index;

        {
            this.m_Btn_Withdraw = __objs[__index] as CustomButton;
        }
        ++__index;
    }

    /// <summary>
    /// Releases every binding. Each Com_ sub-widget clears its own references before its field is
    /// nulled. This needs InitGeneralObjects to have run first, since the sub-widget fields are
    /// dereferenced without a null check.
    /// </summary>
    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_Obj_Main = null;
        this.m_Img_Back = null;
        m_Com_PetHead.ClearGeneralObjects();
        this.m_Com_PetHead = null;
        this.m_Obj_Name = null;
        this.m_Txt_Name = null;
        this.m_Img_Health = null;
        this.m_Txt_Power = null;
        this.m_Txt_Type = null;
        this.m_Tog_Tab1 = null;
        this.m_Tog_Tab2 = null;
        this.m_Tog_Tab3 = null;
        this.m_Obj_Base = null;
        this.m_Obj_Element = null;
        m_Com_Earth.ClearGeneralObjects();
        this.m_Com_Earth = null;
        m_Com_Water.ClearGeneralObjects();
        this.m_Com_Water = null;
        m_Com_Fire.ClearGeneralObjects();
        this.m_Com_Fire = null;
        m_Com_Wind.ClearGeneralObjects();
        this.m_Com_Wind = null;
        this.m_Obj_ElementT = null;
        m_Com_AttributeLand.ClearGeneralObjects();
        this.m_Com_AttributeLand = null;
        m_Com_AttributeWater.ClearGeneralObjects();
        this.m_Com_AttributeWater = null;
        m_Com_AttributeFire.ClearGeneralObjects();
        this.m_Com_AttributeFire = null;
        m_Com_AttributeWind.ClearGeneralObjects();
        this.m_Com_AttributeWind = null;
        this.m_Obj_BaseInfo = null;
        this.m_Txt_Hp = null;
        this.m_Txt_Mp = null;
        this.m_Txt_AttackPower = null;
        this.m_Txt_Vital = null;
        this.m_Txt_DefencePower = null;
        this.m_Txt_Atk = null;
        this.m_Txt_Agility = null;
        this.m_Txt_Def = null;
        this.m_Txt_MagicPower = null;
        this.m_Txt_Quick = null;
        this.m_Txt_Recovery = null;
        this.m_Txt_Magic = null;
        this.m_Obj_Advanced = null;
        this.m_Txt_Critical = null;
        this.m_Txt_Counter = null;
        this.m_Txt_HitRate = null;
        this.m_Txt_Avoid = null;
        this.m_Txt_Poison = null;
        this.m_Txt_Sleep = null;
        this.m_Txt_Stone = null;
        this.m_Txt_Drunk = null;
        this.m_Txt_Confusion = null;
        this.m_Txt_Amnesia = null;
        this.m_Txt_Ai = null;
        this.m_Txt_MaxSkill = null;
        this.m_URollv_Skills = null;
        m_Com_Skill1.ClearGeneralObjects();
        this.m_Com_Skill1 = null;
        m_Com_Skill2.ClearGeneralObjects();
        this.m_Com_Skill2 = null;
        m_Com_Skill3.ClearGeneralObjects();
        this.m_Com_Skill3 = null;
        m_Com_Skill4.ClearGeneralObjects();
        this.m_Com_Skill4 = null;
        m_Com_Skill5.ClearGeneralObjects();
        this.m_Com_Skill5 = null;
        m_Com_Skill6.ClearGeneralObjects();
        this.m_Com_Skill6 = null;
        m_Com_Skill7.ClearGeneralObjects();
        this.m_Com_Skill7 = null;
        m_Com_Skill8.ClearGeneralObjects();
        this.m_Com_Skill8 = null;
        m_Com_Skill9.ClearGeneralObjects();
        this.m_Com_Skill9 = null;
        m_Com_Skill10.ClearGeneralObjects();
        this.m_Com_Skill10 = null;
        this.m_UTog_Bag1 = null;
        this.m_UTog_Bag2 = null;
        this.m_Obj_FileValue = null;
        m_Com_RefinementNumIcon.ClearGeneralObjects();
        this.m_Com_RefinementNumIcon = null;
        this.m_Txt_TotalGears = null;
        m_Com_PetAttrStatus.ClearGeneralObjects();
        this.m_Com_PetAttrStatus = null;
        m_Com_Vital.ClearGeneralObjects();
        this.m_Com_Vital = null;
        m_Com_Atk.ClearGeneralObjects();
        this.m_Com_Atk = null;
        m_Com_Def.ClearGeneralObjects();
        this.m_Com_Def = null;
        m_Com_Quick.ClearGeneralObjects();
        this.m_Com_Quick = null;
        m_Com_Magic.ClearGeneralObjects();
        this.m_Com_Magic = null;
        this.m_Obj_Bottom = null;
        this.m_Btn_Deposit = null;
        this.m_Btn_Withdraw = null;
    }

    /// <summary>
    /// Action called with the chosen click type and the pet's Index when the deposit or withdraw
    /// button is pressed.
    /// </summary>
    private Action<PET_INFO_CLICK_TYPE, int> m_Callback;

    /// <summary>
    /// Runs only on the outside-click dismissal path in OnFrameCallback, not when a button closes
    /// the panel.
    /// </summary>
    private Action m_HideCallback;

    /// <summary>
    /// Pet currently shown. It is kept so the button handlers can read its Index.
    /// </summary>
    private Proto_PetInfo m_Info;

    /// <summary>
    /// Set when an outside click starts a pending close. Update ignores further clicks while it is
    /// true. SetData clears it, so new data arriving inside the 8-frame window cancels the close:
    /// OnFrameCallback then finds it false and keeps the panel open.
    /// </summary>
    private bool m_IsHide = false;

    /// <summary>
    /// Id of the pending frame timer, with 0 meaning none is pending.
    /// </summary>
    private int m_TimeId = 0;

    /// <summary>
    /// Skill slots indexed the same way as info.PetSkills.
    /// </summary>
    private Com_Skill[] m_Skills;

    /// <summary>
    /// The three tab toggles. A toggle's array index is the tab number passed to
    /// OnClickMenuCallbck.
    /// </summary>
    private CustomToggle[] m_Toggles;

    /// <summary>
    /// Largest of the pet's five maximum base values. It is passed to every attribute bar as a
    /// shared scale.
    /// </summary>
    private int m_MaxBase;

    /// <summary>
    /// Selection highlight of the skill slot clicked last, so that only one highlight is active at
    /// a time.
    /// </summary>
    private GameObject m_NowSelect;

    /// <summary>
    /// Data handed to Open. RefreshUI reads it on show.
    /// </summary>
    private PetInfoData m_Data;

    /// <summary>
    /// Passes the panel's layer and two repel settings to UIPanel.
    /// </summary>
    public PetInfoPanel()
        : base(EUILayer.UI, EUIRepelType.No, EUIRepelType.No)
    {
    }

    /// <summary>
    /// Stores the data before calling base.Open, so it is already available when RefreshUI reads
    /// m_Data.
    /// </summary>
    public void Open(PetInfoData info)
    {
        m_Data = info;
        base.Open();
    }

    /// <summary>
    /// Collects the skill slots and toggles into arrays, then subscribes to PetManager events and
    /// hooks up the buttons and tabs. The first fill comes only after that.
    /// </summary>
    protected override void OnShow()
    {
        this.m_Skills = new Com_Skill[10];
        this.m_Skills[0] = m_Com_Skill1;
        this.m_Skills[1] = m_Com_Skill2;
        this.m_Skills[2] = m_Com_Skill3;
        this.m_Skills[3] = m_Com_Skill4;
        this.m_Skills[4] = m_Com_Skill5;
        this.m_Skills[5] = m_Com_Skill6;
        this.m_Skills[6] = m_Com_Skill7;
        this.m_Skills[7] = m_Com_Skill8;
        this.m_Skills[8] = m_Com_Skill9;
        this.m_Skills[9] = m_Com_Skill10;

        // The handle returned by adding OnEvent to PetManager's event is passed to
        // TrustEventHandle.
        TrustEventHandle(Manager<PetManager>.Instance.OnEvent.Add(OnEvent));
        this.m_Btn_Deposit.onClick.AddListener(OnClickDeposit);
        this.m_Btn_Withdraw.onClick.AddListener(OnClickWithdraw);
        this.m_Toggles = new CustomToggle[3];
        this.m_Toggles[0] = this.m_Tog_Tab1;
        this.m_Toggles[1] = this.m_Tog_Tab2;
        this.m_Toggles[2] = this.m_Tog_Tab3;

        for (int i = 0; i < m_Toggles.Length; i++)
        {
            // Copies the loop variable so each listener keeps its own tab number instead of
            // sharing the final value of i.
            int index = i;
            this.m_Toggles[i].onValueChanged.AddListener((ison) =>
             {
                 // Only a toggle turning on switches the view. The matching turn-off of the
                 // previous toggle is ignored.
                 if (ison)
                     OnClickMenuCallbck(index);
             });
        }

        // RefreshUI needs m_Skills and m_Toggles to be filled, so it must come after the arrays
        // above. NeedUpdate is set only after this first fill.
        RefreshUI();
        NeedUpdate = true;
    }

    /// <summary>
    /// Drops the callbacks and per-pet state. Any pending frame invoke is killed, so
    /// OnFrameCallback does not run for a destroyed panel.
    /// </summary>
    protected override void OnDestroy()
    {
        this.m_Callback = null;
        this.m_HideCallback = null;
        this.m_Info = null;

        if (this.m_TimeId != 0)
        {
            Timer.KillInvoke(this.m_TimeId);
            this.m_TimeId = 0;
        }

        this.m_Skills = null;
        this.m_Toggles = null;
        this.m_NowSelect = null;
        this.m_Data = null;
    }

    /// <summary>
    /// Runs when the 8-frame timer set in Update fires. It kills and forgets its own id, then
    /// closes only if m_IsHide is still set. The hide callback runs before Close.
    /// </summary>
    private void OnFrameCallback()
    {
        Timer.KillInvoke(m_TimeId);
        m_TimeId = 0;

        if (m_IsHide == true)
        {
            m_IsHide = false;
            m_HideCallback?.Invoke();
            Close();
        }
    }

    /// <summary>
    /// Dismisses the panel when the left mouse button goes down outside m_Obj_Main's rectangle. The
    /// test is measured through UIManager.UICamera. The close is delayed by 8 frames instead of
    /// happening at once. Any existing timer is killed before a new one is added, so at most one is
    /// pending.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (Input.GetMouseButtonDown(0) && m_IsHide == false)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(this.m_Obj_Main.GetComponent<RectTransform>(), Input.mousePosition, UIManager.UICamera) == false)
            {
                m_IsHide = true;
                if (m_TimeId != 0)
                {
                    Timer.KillInvoke(m_TimeId);
                }
                m_TimeId = Timer.AddFrameInvoke(8, OnFrameCallback);
            }
        }
    }

    /// <summary>
    /// Reacts only to SHOW_PETINFO. The payload is cast straight to PetInfoData, so any other
    /// payload type throws. This refills the already open panel with a new pet and position, and
    /// leaves the selected tab unchanged.
    /// </summary>
    private void OnEvent(PET_TYPE_EVENT type, object _obj)
    {
        if (type == PET_TYPE_EVENT.SHOW_PETINFO)
        {
            PetInfoData obj = (PetInfoData)_obj;
            SetData(obj.info, obj.anchoredPosition, obj.type, obj._callback, obj._hidecallback);
        }
    }

    /// <summary>
    /// Fills the panel from the data given to Open, then switches the default tab to index 2.
    /// </summary>
    private void RefreshUI()
    {
        PetInfoData obj = m_Data;
        SetData(obj.info, obj.anchoredPosition, obj.type, obj._callback, obj._hidecallback);
        m_Toggles[2].IsOn = true;
    }

    /// <summary>
    /// Maps a tab number to its containers. 0 shows m_Obj_Base with m_Obj_BaseInfo, 1 shows
    /// m_Obj_Base with m_Obj_Advanced, and 2 shows only m_Obj_FileValue.
    /// </summary>
    private void OnClickMenuCallbck(int index)
    {
        this.m_Obj_Base.SetActive(index == 0 || index == 1);
        this.m_Obj_BaseInfo.SetActive(index == 0);
        this.m_Obj_Advanced.SetActive(index == 1);
        this.m_Obj_FileValue.SetActive(index == 2);
    }

    /// <summary>
    /// Writes one pet into every widget. It also resets the dismissal flag and replaces both
    /// callbacks, so this pet's actions are the ones the buttons and outside clicks will use.
    /// </summary>
    private void SetData(Proto_PetInfo info, Vector2 anchoredPosition, PET_INFO_CLICK_TYPE type, Action<PET_INFO_CLICK_TYPE, int> _callback, Action _hidecallback)
    {
        m_IsHide = false;
        this.m_Info = info;
        this.m_Callback = _callback;
        m_HideCallback = _hidecallback;

        // With both anchors at the centre, anchoredPosition becomes an offset from the centre of
        // the parent.
        RectTransform rect = m_Obj_Main.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = anchoredPosition;

        // Chooses which bottom buttons appear. Unlisted click types fall to default and leave the
        // bottom bar as the previous call left it.
        switch (type)
        {
            case PET_INFO_CLICK_TYPE.NONE:
                this.m_Obj_Bottom.SetActive(false);
                break;
            case PET_INFO_CLICK_TYPE.PUTIN:
                this.m_Obj_Bottom.SetActive(true);
                this.m_Btn_Deposit.gameObject.SetActive(true);
                this.m_Btn_Withdraw.gameObject.SetActive(false);
                break;
            case PET_INFO_CLICK_TYPE.TAKEOUT:
                this.m_Obj_Bottom.SetActive(true);
                this.m_Btn_Withdraw.gameObject.SetActive(true);
                this.m_Btn_Deposit.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        m_Com_RefinementNumIcon.SetData(info);
        m_Com_PetHead.SetData(info);
        this.m_Txt_Name.text = info.Name;
        // The head id is clamped to 1..7 only to choose the background sprite. For example, 0
        // becomes 1 and 9 becomes 7. The pet head widget above still receives the unclamped info.
        int headId = info.Headid;
        if (headId < 1)
            headId = 1;
        else if (headId > 7)
            headId = 7;

        m_Img_Health.LoadSpriteFromProject(Manager<PetManager>.Instance.GetHealthyStatus(info.Injury));

        m_Img_Back.LoadSpriteFromProject($"assets/res/art/ui/atlastex/Common_Moli/img_cwpz{headId}.png");
        this.m_Txt_Power.text = info.Power.ToString();
        this.m_Txt_Type.text = Manager<PetManager>.Instance.GetTribe(info.Tribe);

        int[] values = Manager<PetManager>.Instance.GetPetFileValue(info);

        // Counts the elements with a value above zero.
        int nowCount = 0;
        if (info.Earth > 0)
            nowCount++;
        if (info.Water > 0)
            nowCount++;
        if (info.Fire > 0)
            nowCount++;
        if (info.Wind > 0)
            nowCount++;

        // Three or four elements use the compact layout, with each value divided by 10 using
        // integer division and shown as text. For example, Earth 30, Fire 35 and Wind 35 show as
        // 3, 3 and 3. One or two elements use the slider layout with the raw values. For example,
        // Earth 60 and Water 40 set sliders to 60 and 40. Elements at zero are hidden in both
        // layouts.
        if (nowCount > 2)
        {
            this.m_Obj_Element.gameObject.SetActive(false);
            m_Obj_ElementT.gameObject.SetActive(true);
            this.m_Com_AttributeLand.collector.gameObject.SetActive(info.Earth > 0);
            this.m_Com_AttributeWater.collector.gameObject.SetActive(info.Water > 0);
            this.m_Com_AttributeFire.collector.gameObject.SetActive(info.Fire > 0);
            this.m_Com_AttributeWind.collector.gameObject.SetActive(info.Wind > 0);
            if (info.Earth > 0)
                this.m_Com_AttributeLand.m_Txt_Value.text = (info.Earth / 10).ToString();
            if (info.Water > 0)
                this.m_Com_AttributeWater.m_Txt_Value.text = (info.Water / 10).ToString();
            if (info.Fire > 0)
                this.m_Com_AttributeFire.m_Txt_Value.text = (info.Fire / 10).ToString();
            if (info.Wind > 0)
                this.m_Com_AttributeWind.m_Txt_Value.text = (info.Wind / 10).ToString();
        }
        else
        {
            this.m_Obj_Element.gameObject.SetActive(true);
            m_Obj_ElementT.gameObject.SetActive(false);
            this.m_Com_Earth.collector.gameObject.SetActive(info.Earth > 0);
            this.m_Com_Water.collector.gameObject.SetActive(info.Water > 0);
            this.m_Com_Fire.collector.gameObject.SetActive(info.Fire > 0);
            this.m_Com_Wind.collector.gameObject.SetActive(info.Wind > 0);
            if (info.Earth > 0)
                this.m_Com_Earth.m_USld_Element.value = info.Earth;
            if (info.Water > 0)
                this.m_Com_Water.m_USld_Element.value = info.Water;
            if (info.Fire > 0)
                this.m_Com_Fire.m_USld_Element.value = info.Fire;
            if (info.Wind > 0)
                this.m_Com_Wind.m_USld_Element.value = info.Wind;
        }


        // Max HP and MP are shown as they are.
        this.m_Txt_Hp.text = info.MaxHp.ToString();
        this.m_Txt_Mp.text = info.MaxMp.ToString();
        // The core stats are stored at a ×100 scale and shown truncated by integer division. Any
        // bonus points are appended in green. For example, Atk 2345 with BpAtk 5 shows "23(+5)"
        // with the "(+5)" coloured, and with no bonus just "23". The same pattern applies to Def,
        // Quick, Vital and Magic below.
        if (info.BpAtk > 0)
            this.m_Txt_Atk.text = $"{(info.Atk / 100)}<color=#0CB008>(+{info.BpAtk})</color>";
        else
            this.m_Txt_Atk.text = (info.Atk / 100).ToString();

        this.m_Txt_AttackPower.text = info.AttackPower.ToString();
        if (info.BpDef > 0)
            this.m_Txt_Def.text = $"{(info.Def / 100)}<color=#0CB008>(+{info.BpDef})</color>";
        else
            this.m_Txt_Def.text = (info.Def / 100).ToString();

        this.m_Txt_DefencePower.text = info.DefencePower.ToString();

        if (info.BpQuick > 0)
            this.m_Txt_Quick.text = $"{(info.Quick / 100)}<color=#0CB008>(+{info.BpQuick})</color>";
        else
            this.m_Txt_Quick.text = (info.Quick / 100).ToString();

        this.m_Txt_Agility.text = info.Agility.ToString();

        if (info.BpVital > 0)
            this.m_Txt_Vital.text = $"{(info.Vital / 100)}<color=#0CB008>(+{info.BpVital})</color>";
        else
            this.m_Txt_Vital.text = (info.Vital / 100).ToString();
        this.m_Txt_Recovery.text = info.Recovery.ToString();
        if (info.BpMagic > 0)
            this.m_Txt_Magic.text = $"{(info.Magic / 100)}<color=#0CB008>(+{info.BpMagic})</color>";
        else
            this.m_Txt_Magic.text = (info.Magic / 100).ToString();
        this.m_Txt_MagicPower.text = info.MagicPower.ToString();

        // Advanced modifiers and resistances are shown unscaled.
        this.m_Txt_Critical.text = info.ModCritical.ToString();
        this.m_Txt_Counter.text = info.ModCounter.ToString();
        this.m_Txt_HitRate.text = info.ModHitRate.ToString();
        this.m_Txt_Avoid.text = info.ModAvoid.ToString();

        this.m_Txt_Poison.text = info.Poison.ToString();
        this.m_Txt_Sleep.text = info.Sleep.ToString();
        this.m_Txt_Stone.text = info.Stone.ToString();
        this.m_Txt_Drunk.text = info.Drunk.ToString();
        this.m_Txt_Confusion.text = info.Confusion.ToString();
        this.m_Txt_Amnesia.text = info.Amnesia.ToString();
        this.m_Txt_Ai.text = info.Ai.ToString();
        this.m_Txt_MaxSkill.text = info.Slot.ToString();

        // All ten slots are hidden first, so slots that are not refilled below don't keep a
        // previous pet's skills on screen.
        for (int i = 0; i < m_Skills.Length; i++)
        {
            this.m_Skills[i].collector.gameObject.SetActive(false);
        }

        int count = 0;
        // Assumes at most ten skills: a larger PetSkills list would index past the end of
        // m_Skills.
        for (int i = 0; i < info.PetSkills.Count; i++)
        {
            int index = i;
            // The click handler turns off the previous highlight and turns on this slot's. It then
            // casts the slot's parameter to Proto_TechData and opens the skill display at
            // Vector2.zero.
            this.m_Skills[i].SetData(info.PetSkills[i], (_param) =>
                {
                    if (this.m_NowSelect != null)
                        this.m_NowSelect.SetActive(false);

                    this.m_NowSelect = m_Skills[index].m_Obj_Select;
                    this.m_NowSelect.SetActive(true);

                    Manager<SkillManager>.Instance.ShowSkill((Proto_TechData)_param, Vector2.zero);
                });

            // Only skills marked Use are counted. The paging choice below depends on this count,
            // not on the total number of skills.
            if (info.PetSkills[i].Use)
                count++;
        }

        // Five or fewer used skills fit on one page, so horizontal scrolling and the second page
        // toggle are off. Six or more turn both on. For example, seven skills with four in use
        // still give a single page.
        if (count <= 5)
        {
            this.m_UTog_Bag2.gameObject.SetActive(false);
            this.m_URollv_Skills.horizontal = false;
        }
        else
        {
            this.m_URollv_Skills.horizontal = true;
            this.m_UTog_Bag2.gameObject.SetActive(true);
        }

        // Shown as "now/total". The difference is passed to the status widget together with the
        // rarity. For example, 95/100 passes -5.
        int nowTotal = Manager<PetManager>.Instance.GetPetNowBaseValue(info);
        int total = Manager<PetManager>.Instance.GetPetTotalBaseValue(info);

        m_Txt_TotalGears.text = $"{nowTotal}/{total}";
        this.m_Com_PetAttrStatus.SetData(nowTotal - total, info.Rare);


        // Takes the largest of the five maximum base values. For example, maximums of 20, 35, 28,
        // 30 and 25 give 35. Passing the same value to every bar puts all five on one common
        // scale.
        this.m_MaxBase = info.Maxvitalbase;
        if (info.Maxstrbase > m_MaxBase)
            m_MaxBase = info.Maxstrbase;
        if (info.Maxtghbase > m_MaxBase)
            m_MaxBase = info.Maxtghbase;
        if (info.Maxquickbase > m_MaxBase)
            m_MaxBase = info.Maxquickbase;
        if (info.Maxmagicbase > m_MaxBase)
            m_MaxBase = info.Maxmagicbase;

        m_Com_Vital.SetData(info.Nowvitalbase, info.Maxvitalbase, info.NowVitalStar, m_MaxBase, info.Initvitalstar);
        m_Com_Atk.SetData(info.Nowstrbase, info.Maxstrbase, info.NowStrStar, m_MaxBase, info.Initstrstar);
        m_Com_Def.SetData(info.Nowtghbase, info.Maxtghbase, info.NowTghStar, m_MaxBase, info.Inittghstar);
        m_Com_Quick.SetData(info.Nowquickbase, info.Maxquickbase, info.NowQuickStar, m_MaxBase, info.Initquickstar);
        m_Com_Magic.SetData(info.Nowmagicbase, info.Maxmagicbase, info.NowMagicStar, m_MaxBase, info.Initmagicstar);
    }

    /// <summary>
    /// Sends PUTIN and the pet's Index to the callback, then closes. The hide callback is not
    /// invoked on this path. m_Info must already be set by SetData.
    /// </summary>
    private void OnClickDeposit()
    {
        this.m_Callback?.Invoke(PET_INFO_CLICK_TYPE.PUTIN, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Same as deposit, but sends TAKEOUT.
    /// </summary>
    private void OnClickWithdraw()
    {
        this.m_Callback?.Invoke(PET_INFO_CLICK_TYPE.TAKEOUT, this.m_Info.Index);
        Close();
    }
}
