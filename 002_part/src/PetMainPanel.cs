/*
 * Runs the pet panel: it binds the prefab's widgets and child components by fixed index, attaches
 * their listeners when shown, and redraws the selected pet whenever the role, the pet slot, the
 * tab or the pet data changes. A role change comes through the multi-role component into
 * OnChangeUid and RefreshPet, which fills the five head slots and turns one of them on. A head
 * toggle turning on sets m_CurrentPet and m_Index and calls RefreshUI, which shows the sub-panel
 * for the current tab and uses RefreshMiddle for the shared name, model, element and equipment
 * area. PlayerDataHolder callbacks and PetManager events feed later changes back into the same
 * path, filtered by m_Uid. Update closes the three pop-up lists on a click outside them, and
 * OnDestroy drops the subscriptions and cached references made in OnShow.
 */
using cfg;
using Cysharp.Text;
using DG.Tweening;
using GameEvent.PetEvent;
using Hotfix.Core;
using Proto;
using System;
using System.Collections.Generic;
using TabNs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel whose widgets are bound from a ReferenceCollector. Its state is the current role uid, the
/// selected slot index and pet, and the active tab type. Together these decide which sub-panel is
/// drawn and which pet the action buttons act on.
/// </summary>
[ExportUI]
public class PetMainPanel : UIPanel, IUIGeneral
{
    /// <summary>
    /// Prefab asset path that GetResPath reports for this panel.
    /// </summary>
    public const string RESPATH = "assets/res/prefabs/ui/panels/petmainpanel/petmainpanel.prefab";

    /// <summary>
    /// Collector whose ReferenceMap supplies every widget below, in the index order used by
    /// InitGeneralObjects.
    /// </summary>
    public ReferenceCollector collector;
    public UnityEngine.UI.Button m_Btn_Background;
    public CustomButton m_Btn_Close;
    public UnityEngine.GameObject m_Obj_Default;
    public UnityEngine.GameObject m_Obj_Show;
    public Com_PetHeadBtn m_Com_PetHeadBtn_1;
    public Com_PetHeadBtn m_Com_PetHeadBtn_2;
    public Com_PetHeadBtn m_Com_PetHeadBtn_3;
    public Com_PetHeadBtn m_Com_PetHeadBtn_4;
    public Com_PetHeadBtn m_Com_PetHeadBtn_5;
    public UnityEngine.UI.Image m_Img_Drag;
    public UnityEngine.UI.ScrollRect m_URollv_PetTypeList;
    public UnityEngine.GameObject m_Obj_Content;
    public Com_DropDownButton m_Com_PageButton;
    public Com_PetHead m_Com_PetHead;
    public UnityEngine.GameObject m_Obj_Basic;
    public Com_PetAnimator m_Com_PetAnimator;
    public TMPro.TextMeshProUGUI m_Txt_PetName;
    public CustomButton m_Btn_Security;
    public CustomButton m_Btn_Downarrow;
    public Com_Attribute m_Com_AttributeLand;
    public Com_Attribute m_Com_AttributeWater;
    public Com_Attribute m_Com_AttributeFire;
    public Com_Attribute m_Com_AttributeWind;
    public Com_GostEquip m_Com_GostEquip;
    public Com_Race m_Com_Race;
    public TMPro.TextMeshProUGUI m_Txt_Rate;
    public TMPro.TextMeshProUGUI m_Txt_Loyalty;
    public CustomButton m_Btn_Add;
    public UnityEngine.GameObject m_Obj_Downarrow;
    public CustomButton m_Btn_ChangeName;
    public CustomButton m_Btn_Discard;
    public TMPro.TextMeshProUGUI m_Txt_BookPetName;
    public CustomButton m_Btn_Tip;
    public UnityEngine.UI.Image m_Img_petFlg;
    public UnityEngine.UI.Image m_Img_petType;
    public UnityEngine.UI.Image m_Img_Status;
    public Com_PetAnimator m_Com_BookPetAnimator;
    public TMPro.TextMeshProUGUI m_Txt_GetDescribe;
    public Com_Money m_Com_MoneyGold;
    public Com_Money m_Com_MoneyCrystal;
    public TMPro.TextMeshProUGUI m_Txt_PetDescribe;
    public UnityEngine.GameObject m_Obj_Tips;
    public Com_PetAttribute m_Com_PetAttribute;
    public Com_PetAttributeBar m_Com_PetAttributeBar;
    public Com_PetSkill m_Com_PetSkill;
    public UnityEngine.GameObject m_Obj_Bottom;
    public UnityEngine.GameObject m_Obj_More;
    public CustomButton m_Btn_Wander;
    public CustomButton m_Btn_Rest;
    public CustomButton m_Btn_Riding;
    public CustomButton m_Btn_Battle;
    public TMPro.TextMeshProUGUI m_Txt_All;
    public TMPro.TextMeshProUGUI m_Txt_physical;
    public TMPro.TextMeshProUGUI m_Txt_Strength;
    public TMPro.TextMeshProUGUI m_Txt_Intensity;
    public TMPro.TextMeshProUGUI m_Txt_Speed;
    public TMPro.TextMeshProUGUI m_Txt_Magic;
    public TMPro.TextMeshProUGUI m_Txt_Fatal;
    public TMPro.TextMeshProUGUI m_Txt_Counterattack;
    public TMPro.TextMeshProUGUI m_Txt_Hit;
    public TMPro.TextMeshProUGUI m_Txt_Dodge;
    public TMPro.TextMeshProUGUI m_Txt_Skill;
    public TMPro.TextMeshProUGUI m_Txt_RefreshPrice;
    public TMPro.TextMeshProUGUI m_Txt_Poisoning;
    public TMPro.TextMeshProUGUI m_Txt_Unconscious;
    public TMPro.TextMeshProUGUI m_Txt_Petrification;
    public TMPro.TextMeshProUGUI m_Txt_Drunk;
    public TMPro.TextMeshProUGUI m_Txt_Chaos;
    public TMPro.TextMeshProUGUI m_Txt_Forget;
    public CustomButton m_Btn_Go;
    public CustomButton m_Btn_LeftMore;
    public CustomButton m_Btn_Bp;
    public CustomButton m_Btn_More;
    public UnityEngine.GameObject m_Obj_LeftMore;
    public CustomButton m_Btn_ResetMutation;
    public Com_PetRefinement m_Com_PetRefinement;
    public UnityEngine.GameObject m_Obj_Hide;
    public Com_PetBook m_Com_PetBook;
    public UnityEngine.GameObject m_Obj_Rare;
    public TMPro.TextMeshProUGUI m_Txt_RareAttack;
    public TMPro.TextMeshProUGUI m_Txt_RareDefense;
    public Com_Currency m_Currency;
    public UnityEngine.GameObject m_Obj_TabList;
    public CustomToggle m_Tog_Tab_1;
    public CustomToggle m_Tog_Tab_2;
    public CustomToggle m_Tog_Tab_3;
    public CustomToggle m_Tog_Tab_4;
    public CustomToggle m_Tog_Tab_5;
    public TMPro.TextMeshProUGUI m_Txt_Title;
    public Com_Mulit m_Com_Mulit;

    /// <summary>
    /// Order matters: the tab toggle at position i is cast straight to this enum, so tab 1 is
    /// BASIC, tab 4 is RESET and tab 5 is BOOK. Reordering members remaps the tabs.
    /// </summary>
    public enum PET_TYPE
    {
        BASIC,
        FILEVALUE,
        SKILL,
        RESET,
        BOOK
    }

    /// <summary>
    /// Active tab. It selects the title, which sub-panel is visible and whether the book view
    /// replaces the pet view. OnDestroy resets it to BASIC.
    /// </summary>
    private PET_TYPE m_Type;
    private MEventHandle m_EventHandle;
    /// <summary>
    /// The five head slot components in slot order, so an array index is also the index into the
    /// role's pet list.
    /// </summary>
    private Com_PetHeadBtn[] m_ComPetHeads;
    /// <summary>
    /// The five tab toggles in tab order, used to map a toggle to a PET_TYPE and to lock navigation
    /// while a reset runs.
    /// </summary>
    private CustomToggle[] m_TabToggles;
    /// <summary>
    /// Uid of the role whose pets are shown. Data callbacks for any other uid are ignored, and the
    /// action buttons send requests for this uid.
    /// </summary>
    private string m_Uid;

    private GameObject m_MoreUp;
    private GameObject m_MoreDown;

    private GameObject m_LeftMoreUp;
    private GameObject m_LeftMoreDown;

    /// <summary>
    /// Pet whose head toggle was last turned on. The discard, rename, status, item and BP buttons
    /// read its data.Index.
    /// </summary>
    private PetData m_CurrentPet;
    /// <summary>
    /// Label inside the More button that shows the pet's current battle status. It is looked up by
    /// the child name "Text" in OnShow.
    /// </summary>
    private TextMeshProUGUI m_Txt_Status;
    /// <summary>
    /// Slot position (0 to 4) of the selected pet. RefreshPet uses it to reselect the same slot,
    /// OnPetSkillChanged reads the pet list at it, and the mutation request sends it.
    /// </summary>
    private int m_Index = 0;
    /// <summary>
    /// True when the shown role has no usable pets. RefreshUI then shows m_Obj_Hide instead of
    /// m_Obj_Show outside the book tab.
    /// </summary>
    private bool m_isHideShowWin;

    /// <summary>
    /// Open arguments, stored by Open(OpenPetData) and cleared in OnDestroy.
    /// </summary>
    OpenPetData m_Info;

    /// <summary>
    /// Model display wrapper built over the pet animator in OnShow, fed by RefreshMiddle and
    /// destroyed in OnDestroy.
    /// </summary>
    private UICharacterEntity mCharacterEntity;

    public string GetResPath() { return RESPATH; }
    /// <summary>
    /// Overload that pulls the ReferenceCollector off a GameObject. It does nothing when the object
    /// has none.
    /// </summary>
    public void InitGeneralObjects(GameObject collectorObj)
    {
        var com = collectorObj.GetComponent<ReferenceCollector>();
        if (com != null)
        {
            InitGeneralObjects(com);
        }
    }

    /// <summary>
    /// Binds every field from the collector's ReferenceMap by fixed position, so the map's order in
    /// the prefab must match these indices (0 to 89). An entry of the wrong type becomes null
    /// through the as casts, with no error raised here.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] UIGenerals = collector.ReferenceMap;
        m_Btn_Background = UIGenerals[0] as UnityEngine.UI.Button;
        m_Btn_Close = UIGenerals[1] as CustomButton;
        m_Obj_Default = UIGenerals[2] as UnityEngine.GameObject;
        m_Obj_Show = UIGenerals[3] as UnityEngine.GameObject;
        // Composite widgets are new wrapper objects that bind themselves from their own nested
        // ReferenceCollector stored at this slot.
        m_Com_PetHeadBtn_1 = new Com_PetHeadBtn();
        m_Com_PetHeadBtn_1.InitGeneralObjects(UIGenerals[4] as ReferenceCollector);
        m_Com_PetHeadBtn_2 = new Com_PetHeadBtn();
        m_Com_PetHeadBtn_2.InitGeneralObjects(UIGenerals[5] as ReferenceCollector);
        m_Com_PetHeadBtn_3 = new Com_PetHeadBtn();
        m_Com_PetHeadBtn_3.InitGeneralObjects(UIGenerals[6] as ReferenceCollector);
        m_Com_PetHeadBtn_4 = new Com_PetHeadBtn();
        m_Com_PetHeadBtn_4.InitGeneralObjects(UIGenerals[7] as ReferenceCollector);
        m_Com_PetHeadBtn_5 = new Com_PetHeadBtn();
        m_Com_PetHeadBtn_5.InitGeneralObjects(UIGenerals[8] as ReferenceCollector);
        m_Img_Drag = UIGenerals[9] as UnityEngine.UI.Image;
        m_URollv_PetTypeList = UIGenerals[10] as UnityEngine.UI.ScrollRect;
        m_Obj_Content = UIGenerals[11] as UnityEngine.GameObject;
        m_Com_PageButton = new Com_DropDownButton();
        m_Com_PageButton.InitGeneralObjects(UIGenerals[12] as ReferenceCollector);
        m_Com_PetHead = new Com_PetHead();
        m_Com_PetHead.InitGeneralObjects(UIGenerals[13] as ReferenceCollector);
        m_Obj_Basic = UIGenerals[14] as UnityEngine.GameObject;
        m_Com_PetAnimator = new Com_PetAnimator();
        m_Com_PetAnimator.InitGeneralObjects(UIGenerals[15] as ReferenceCollector);
        m_Txt_PetName = UIGenerals[16] as TMPro.TextMeshProUGUI;
        m_Btn_Security = UIGenerals[17] as CustomButton;
        m_Btn_Downarrow = UIGenerals[18] as CustomButton;
        m_Com_AttributeLand = new Com_Attribute();
        m_Com_AttributeLand.InitGeneralObjects(UIGenerals[19] as ReferenceCollector);
        m_Com_AttributeWater = new Com_Attribute();
        m_Com_AttributeWater.InitGeneralObjects(UIGenerals[20] as ReferenceCollector);
        m_Com_AttributeFire = new Com_Attribute();
        m_Com_AttributeFire.InitGeneralObjects(UIGenerals[21] as ReferenceCollector);
        m_Com_AttributeWind = new Com_Attribute();
        m_Com_AttributeWind.InitGeneralObjects(UIGenerals[22] as ReferenceCollector);
        m_Com_GostEquip = new Com_GostEquip();
        m_Com_GostEquip.InitGeneralObjects(UIGenerals[23] as ReferenceCollector);
        m_Com_Race = new Com_Race();
        m_Com_Race.InitGeneralObjects(UIGenerals[24] as ReferenceCollector);
        m_Txt_Rate = UIGenerals[25] as TMPro.TextMeshProUGUI;
        m_Txt_Loyalty = UIGenerals[26] as TMPro.TextMeshProUGUI;
        m_Btn_Add = UIGenerals[27] as CustomButton;
        m_Obj_Downarrow = UIGenerals[28] as UnityEngine.GameObject;
        m_Btn_ChangeName = UIGenerals[29] as CustomButton;
        m_Btn_Discard = UIGenerals[30] as CustomButton;
        m_Txt_BookPetName = UIGenerals[31] as TMPro.TextMeshProUGUI;
        m_Btn_Tip = UIGenerals[32] as CustomButton;
        m_Img_petFlg = UIGenerals[33] as UnityEngine.UI.Image;
        m_Img_petType = UIGenerals[34] as UnityEngine.UI.Image;
        m_Img_Status = UIGenerals[35] as UnityEngine.UI.Image;
        m_Com_BookPetAnimator = new Com_PetAnimator();
        m_Com_BookPetAnimator.InitGeneralObjects(UIGenerals[36] as ReferenceCollector);
        m_Txt_GetDescribe = UIGenerals[37] as TMPro.TextMeshProUGUI;
        m_Com_MoneyGold = new Com_Money();
        m_Com_MoneyGold.InitGeneralObjects(UIGenerals[38] as ReferenceCollector);
        m_Com_MoneyCrystal = new Com_Money();
        m_Com_MoneyCrystal.InitGeneralObjects(UIGenerals[39] as ReferenceCollector);
        m_Txt_PetDescribe = UIGenerals[40] as TMPro.TextMeshProUGUI;
        m_Obj_Tips = UIGenerals[41] as UnityEngine.GameObject;
        m_Com_PetAttribute = new Com_PetAttribute();
        m_Com_PetAttribute.InitGeneralObjects(UIGenerals[42] as ReferenceCollector);
        m_Com_PetAttributeBar = new Com_PetAttributeBar();
        m_Com_PetAttributeBar.InitGeneralObjects(UIGenerals[43] as ReferenceCollector);
        m_Com_PetSkill = new Com_PetSkill();
        m_Com_PetSkill.InitGeneralObjects(UIGenerals[44] as ReferenceCollector);
        m_Obj_Bottom = UIGenerals[45] as UnityEngine.GameObject;
        m_Obj_More = UIGenerals[46] as UnityEngine.GameObject;
        m_Btn_Wander = UIGenerals[47] as CustomButton;
        m_Btn_Rest = UIGenerals[48] as CustomButton;
        m_Btn_Riding = UIGenerals[49] as CustomButton;
        m_Btn_Battle = UIGenerals[50] as CustomButton;
        m_Txt_All = UIGenerals[51] as TMPro.TextMeshProUGUI;
        m_Txt_physical = UIGenerals[52] as TMPro.TextMeshProUGUI;
        m_Txt_Strength = UIGenerals[53] as TMPro.TextMeshProUGUI;
        m_Txt_Intensity = UIGenerals[54] as TMPro.TextMeshProUGUI;
        m_Txt_Speed = UIGenerals[55] as TMPro.TextMeshProUGUI;
        m_Txt_Magic = UIGenerals[56] as TMPro.TextMeshProUGUI;
        m_Txt_Fatal = UIGenerals[57] as TMPro.TextMeshProUGUI;
        m_Txt_Counterattack = UIGenerals[58] as TMPro.TextMeshProUGUI;
        m_Txt_Hit = UIGenerals[59] as TMPro.TextMeshProUGUI;
        m_Txt_Dodge = UIGenerals[60] as TMPro.TextMeshProUGUI;
        m_Txt_Skill = UIGenerals[61] as TMPro.TextMeshProUGUI;
        m_Txt_RefreshPrice = UIGenerals[62] as TMPro.TextMeshProUGUI;
        m_Txt_Poisoning = UIGenerals[63] as TMPro.TextMeshProUGUI;
        m_Txt_Unconscious = UIGenerals[64] as TMPro.TextMeshProUGUI;
        m_Txt_Petrification = UIGenerals[65] as TMPro.TextMeshProUGUI;
        m_Txt_Drunk = UIGenerals[66] as TMPro.TextMeshProUGUI;
        m_Txt_Chaos = UIGenerals[67] as TMPro.TextMeshProUGUI;
        m_Txt_Forget = UIGenerals[68] as TMPro.TextMeshProUGUI;
        m_Btn_Go = UIGenerals[69] as CustomButton;
        m_Btn_LeftMore = UIGenerals[70] as CustomButton;
        m_Btn_Bp = UIGenerals[71] as CustomButton;
        m_Btn_More = UIGenerals[72] as CustomButton;
        m_Obj_LeftMore = UIGenerals[73] as UnityEngine.GameObject;
        m_Btn_ResetMutation = UIGenerals[74] as CustomButton;
        m_Com_PetRefinement = new Com_PetRefinement();
        m_Com_PetRefinement.InitGeneralObjects(UIGenerals[75] as ReferenceCollector);
        m_Obj_Hide = UIGenerals[76] as UnityEngine.GameObject;
        m_Com_PetBook = new Com_PetBook();
        m_Com_PetBook.InitGeneralObjects(UIGenerals[77] as ReferenceCollector);
        m_Obj_Rare = UIGenerals[78] as UnityEngine.GameObject;
        m_Txt_RareAttack = UIGenerals[79] as TMPro.TextMeshProUGUI;
        m_Txt_RareDefense = UIGenerals[80] as TMPro.TextMeshProUGUI;
        m_Currency = new Com_Currency();
        m_Currency.InitGeneralObjects(UIGenerals[81] as ReferenceCollector);
        m_Obj_TabList = UIGenerals[82] as UnityEngine.GameObject;
        m_Tog_Tab_1 = UIGenerals[83] as CustomToggle;
        m_Tog_Tab_2 = UIGenerals[84] as CustomToggle;
        m_Tog_Tab_3 = UIGenerals[85] as CustomToggle;
        m_Tog_Tab_4 = UIGenerals[86] as CustomToggle;
        m_Tog_Tab_5 = UIGenerals[87] as CustomToggle;
        m_Txt_Title = UIGenerals[88] as TMPro.TextMeshProUGUI;
        m_Com_Mulit = new Com_Mulit();
        m_Com_Mulit.InitGeneralObjects(UIGenerals[89] as ReferenceCollector);
    }

    /// <summary>
    /// Undoes InitGeneralObjects. It calls ClearGeneralObjects on each wrapper before nulling it,
    /// so it expects InitGeneralObjects to have run; a wrapper left null would throw here.
    /// </summary>
    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_Btn_Background = null;
        this.m_Btn_Close = null;
        this.m_Obj_Default = null;
        this.m_Obj_Show = null;
        this.m_Com_PetHeadBtn_1.ClearGeneralObjects();
        this.m_Com_PetHeadBtn_1 = null;
        this.m_Com_PetHeadBtn_2.ClearGeneralObjects();
        this.m_Com_PetHeadBtn_2 = null;
        this.m_Com_PetHeadBtn_3.ClearGeneralObjects();
        this.m_Com_PetHeadBtn_3 = null;
        this.m_Com_PetHeadBtn_4.ClearGeneralObjects();
        this.m_Com_PetHeadBtn_4 = null;
        this.m_Com_PetHeadBtn_5.ClearGeneralObjects();
        this.m_Com_PetHeadBtn_5 = null;
        this.m_Img_Drag = null;
        this.m_URollv_PetTypeList = null;
        this.m_Obj_Content = null;
        this.m_Com_PageButton.ClearGeneralObjects();
        this.m_Com_PageButton = null;
        this.m_Com_PetHead.ClearGeneralObjects();
        this.m_Com_PetHead = null;
        this.m_Obj_Basic = null;
        this.m_Com_PetAnimator.ClearGeneralObjects();
        this.m_Com_PetAnimator = null;
        this.m_Txt_PetName = null;
        this.m_Btn_Security = null;
        this.m_Btn_Downarrow = null;
        this.m_Com_AttributeLand.ClearGeneralObjects();
        this.m_Com_AttributeLand = null;
        this.m_Com_AttributeWater.ClearGeneralObjects();
        this.m_Com_AttributeWater = null;
        this.m_Com_AttributeFire.ClearGeneralObjects();
        this.m_Com_AttributeFire = null;
        this.m_Com_AttributeWind.ClearGeneralObjects();
        this.m_Com_AttributeWind = null;
        this.m_Com_GostEquip.ClearGeneralObjects();
        this.m_Com_GostEquip = null;
        this.m_Com_Race.ClearGeneralObjects();
        this.m_Com_Race = null;
        this.m_Txt_Rate = null;
        this.m_Txt_Loyalty = null;
        this.m_Btn_Add = null;
        this.m_Obj_Downarrow = null;
        this.m_Btn_ChangeName = null;
        this.m_Btn_Discard = null;
        this.m_Txt_BookPetName = null;
        this.m_Btn_Tip = null;
        this.m_Img_petFlg = null;
        this.m_Img_petType = null;
        this.m_Img_Status = null;
        this.m_Com_BookPetAnimator.ClearGeneralObjects();
        this.m_Com_BookPetAnimator = null;
        this.m_Txt_GetDescribe = null;
        this.m_Com_MoneyGold.ClearGeneralObjects();
        this.m_Com_MoneyGold = null;
        this.m_Com_MoneyCrystal.ClearGeneralObjects();
        this.m_Com_MoneyCrystal = null;
        this.m_Txt_PetDescribe = null;
        this.m_Obj_Tips = null;
        this.m_Com_PetAttribute.ClearGeneralObjects();
        this.m_Com_PetAttribute = null;
        this.m_Com_PetAttributeBar.ClearGeneralObjects();
        this.m_Com_PetAttributeBar = null;
        this.m_Com_PetSkill.ClearGeneralObjects();
        this.m_Com_PetSkill = null;
        this.m_Obj_Bottom = null;
        this.m_Obj_More = null;
        this.m_Btn_Wander = null;
        this.m_Btn_Rest = null;
        this.m_Btn_Riding = null;
        this.m_Btn_Battle = null;
        this.m_Txt_All = null;
        this.m_Txt_physical = null;
        this.m_Txt_Strength = null;
        this.m_Txt_Intensity = null;
        this.m_Txt_Speed = null;
        this.m_Txt_Magic = null;
        this.m_Txt_Fatal = null;
        this.m_Txt_Counterattack = null;
        this.m_Txt_Hit = null;
        this.m_Txt_Dodge = null;
        this.m_Txt_Skill = null;
        this.m_Txt_RefreshPrice = null;
        this.m_Txt_Poisoning = null;
        this.m_Txt_Unconscious = null;
        this.m_Txt_Petrification = null;
        this.m_Txt_Drunk = null;
        this.m_Txt_Chaos = null;
        this.m_Txt_Forget = null;
        this.m_Btn_Go = null;
        this.m_Btn_LeftMore = null;
        this.m_Btn_Bp = null;
        this.m_Btn_More = null;
        this.m_Obj_LeftMore = null;
        this.m_Btn_ResetMutation = null;
        this.m_Com_PetRefinement.ClearGeneralObjects();
        this.m_Com_PetRefinement = null;
        this.m_Obj_Hide = null;
        this.m_Com_PetBook.ClearGeneralObjects();
        this.m_Com_PetBook = null;
        this.m_Obj_Rare = null;
        this.m_Txt_RareAttack = null;
        this.m_Txt_RareDefense = null;
        this.m_Currency.ClearGeneralObjects();
        this.m_Currency = null;
        this.m_Obj_TabList = null;
        this.m_Tog_Tab_1 = null;
        this.m_Tog_Tab_2 = null;
        this.m_Tog_Tab_3 = null;
        this.m_Tog_Tab_4 = null;
        this.m_Tog_Tab_5 = null;
        this.m_Txt_Title = null;
        this.m_Com_Mulit.ClearGeneralObjects();
        this.m_Com_Mulit = null;
    }


    /// <summary>
    /// Sets the layer and repel behaviour passed to the base panel, then assigns the custom repel
    /// group id.
    /// </summary>
    public PetMainPanel() : base(EUILayer.StackTop, EUIRepelType.PassDistance, EUIRepelType.ThisAndPassRejectReceive, 0)
    {
        customRepelGroupId = 0x01FF;
    }


    /// <summary>
    /// Stores the open arguments before calling the base Open, so they are in place for anything
    /// that runs while the panel opens.
    /// </summary>
    public void Open(OpenPetData info)
    {
        m_Info = info;
        Open();
    }

    /// <summary>
    /// Sets up everything the panel needs while visible: model display, close handlers, data
    /// subscriptions, slot and tab arrays, and all button listeners. It also resets the selection
    /// state, so every show starts from slot 0.
    /// </summary>
    protected override void OnShow()
    {
        // The display is built from the animator component, so Com_PetAnimator must already be
        // bound by InitGeneralObjects.
        this.mCharacterEntity = new UICharacterEntity(this.m_Com_PetAnimator.ToCharacterDisplayer());

        m_Btn_Close.onClick.AddListener(Close);
        m_Btn_Background.onClick.AddListener(Close);
        m_Txt_Status = m_Btn_More.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        // These static event subscriptions and the PetManager handle are removed again in
        // OnDestroy. Keep each pair in step, or callbacks would reach a destroyed panel.
        PlayerDataHolder.OnPetDataChanged += OnPetDataChanged;
        PlayerDataHolder.OnPetSkillChanged += OnPetSkillChanged;
        m_EventHandle = Manager<PetManager>.Instance.OnEvent.Add(OnEvent);
        // Arrays are built here rather than at bind time so the loops below, RefreshPet and
        // OnEvent can address slots and tabs by index.
        m_ComPetHeads = new Com_PetHeadBtn[5];
        m_ComPetHeads[0] = m_Com_PetHeadBtn_1;
        m_ComPetHeads[1] = m_Com_PetHeadBtn_2;
        m_ComPetHeads[2] = m_Com_PetHeadBtn_3;
        m_ComPetHeads[3] = m_Com_PetHeadBtn_4;
        m_ComPetHeads[4] = m_Com_PetHeadBtn_5;
        m_TabToggles = new CustomToggle[5];
        m_TabToggles[0] = m_Tog_Tab_1;
        m_TabToggles[1] = m_Tog_Tab_2;
        m_TabToggles[2] = m_Tog_Tab_3;
        m_TabToggles[3] = m_Tog_Tab_4;
        m_TabToggles[4] = m_Tog_Tab_5;
        m_Obj_Downarrow.gameObject.SetActive(false);
        // The ghost-equipment block is shown only when LoginManager reports the build is not the
        // advanced version.
        m_Com_GostEquip.collector.gameObject.SetActive(!Manager<LoginManager>.Instance.IsAdvancedVerSion);
        // Down-arrow toggles the small menu holding rename and discard. Update also closes it on a
        // click outside its rect.
        m_Btn_Downarrow.onClick.AddListener(() =>
        {
            m_Obj_Downarrow.gameObject.SetActive(!m_Obj_Downarrow.activeSelf);
        });

        // Discard closes the menu and asks for confirmation. Only the confirm callback sends the
        // drop request, using the uid and pet index read when confirm is pressed.
        m_Btn_Discard.onClick.AddListener(() =>
        {
            m_Obj_Downarrow.SetActive(false);
            Manager<NotifyManager>.Instance.ShowMessageBox(string.Format("您确定丢弃[<color=#FF0000>{0}</color>]宠物吗？", m_CurrentPet.data.Name), "", () =>
            {
                Manager<PetManager>.Instance.SendDropPet(m_Uid, m_CurrentPet.data.Index);
            }, "丢 弃", "");
        });
        // Rename pre-fills the dialog with the custom name, falling back to the base name when the
        // custom name is null or empty. The callback sends the entered name for the current pet.
        m_Btn_ChangeName.onClick.AddListener(() =>
        {
            m_Obj_Downarrow.SetActive(false);
            Manager<NotifyManager>.Instance.ShowChangeName("请输入宠物名", "名字更改", String.IsNullOrEmpty(m_CurrentPet.data.FreeName) ? m_CurrentPet.data.Name : m_CurrentPet.data.FreeName, (name) =>
            {
                Manager<PetManager>.Instance.SendChangePetName(m_Uid, m_CurrentPet.data.Index, name);
            }, ChangeNameData.ChangeNameType.Pet);
        });
        for (int i = 0; i < m_TabToggles.Length; i++)
        {
            // Copy of the loop variable so each closure keeps its own tab index rather than the
            // final value of i.
            var index = i;
            var toggle = m_TabToggles[i];
            toggle.onValueChanged.AddListener(ison =>
            {
                if (ison)
                {
                    // When leaving the book tab, the pet list is reloaded before m_Type changes,
                    // because the book view does not keep the head slots current. Checking after
                    // the assignment would never see BOOK.
                    if (m_Type == PET_TYPE.BOOK)
                    {
                        RefreshPet(m_Uid);
                    }
                    m_Type = (PET_TYPE)index;
                    // ispage is true so switching to BOOK opens the book for the current uid; for
                    // other tabs it only redraws the selected pet.
                    RefreshUI(m_CurrentPet, true, true);
                }
            });
        }
        for (int i = 0; i < m_ComPetHeads.Length; i++)
        {
            var index = i;
            var com = m_ComPetHeads[i];
            // A slot becomes the selection only when it turns on and holds a pet whose useFlag is
            // 1. Empty or unused slots leave m_CurrentPet and m_Index unchanged.
            com.Toggle.onValueChanged.AddListener(ison =>
            {
                if (ison && com.Info != null && com.Info.useFlag == 1)
                {
                    m_CurrentPet = com.Info;
                    m_Index = index;
                    RefreshUI(com.Info, true);
                }
            });
        }

        m_Btn_Bp.onClick.AddListener(OnClickBPCallback);

        // Arrow children are cached so RefreshBtnStatus and RefreshLeftMoreBtn can flip them
        // without repeated Find calls.
        m_MoreUp = m_Btn_More.transform.Find("ArrowUp").gameObject;
        m_MoreDown = m_Btn_More.transform.Find("ArrowDown").gameObject;

        m_LeftMoreUp = m_Btn_LeftMore.transform.Find("ArrowUp").gameObject;
        m_LeftMoreDown = m_Btn_LeftMore.transform.Find("ArrowDown").gameObject;


        // Starts with the status list closed and the up arrow showing, matching what
        // RefreshBtnStatus would set for a closed list.
        m_MoreUp.SetActive(true);
        m_MoreDown.SetActive(false);

        m_Obj_More.SetActive(false);

        m_Btn_More.onClick.AddListener(() =>
        {
            m_Obj_More.SetActive(!m_Obj_More.activeSelf);
            RefreshBtnStatus();
        });
        // Each status button closes the list, resets the arrows, then asks PetManager to change
        // the current pet's status. The label changes only when the data comes back through
        // OnPetDataChanged and RefreshUI.
        m_Btn_Rest.onClick.AddListener(() =>
        {
            m_Obj_More.SetActive(false);
            RefreshBtnStatus();
            Manager<PetManager>.Instance.ChangePetStatus(m_Uid, m_CurrentPet.data.Index, (int)PetDepartureBattleStatus.Rest);
        });
        m_Btn_Riding.onClick.AddListener(() =>
        {
            m_Obj_More.SetActive(false);
            RefreshBtnStatus();
            Manager<PetManager>.Instance.ChangePetStatus(m_Uid, m_CurrentPet.data.Index, (int)PetDepartureBattleStatus.Ride);
        });
        m_Btn_Battle.onClick.AddListener(() =>
        {
            m_Obj_More.SetActive(false);
            RefreshBtnStatus();
            Manager<PetManager>.Instance.ChangePetStatus(m_Uid, m_CurrentPet.data.Index, (int)PetDepartureBattleStatus.Battle);
        });
        m_Btn_Wander.onClick.AddListener(() =>
        {
            m_Obj_More.SetActive(false);
            RefreshBtnStatus();
            Manager<PetManager>.Instance.ChangePetStatus(m_Uid, m_CurrentPet.data.Index, (int)PetDepartureBattleStatus.WANDER);
        });

        // Opens the item chooser for this uid and pet index. The title string and the value 1 are
        // passed through unchanged.
        m_Btn_Add.onClick.AddListener(() =>
        {
            Manager<ItemManager>.Instance.OpenChoseItem("筛选道具", 1, m_Uid, m_CurrentPet.data.Index);
        });
        // The rare overlay closes itself on click; SetRare also hides it on every redraw.
        m_Obj_Rare.GetComponent<Button>().onClick.AddListener(() =>
        {
            m_Obj_Rare.SetActive(false);
        });
        m_Btn_ResetMutation.onClick.AddListener(OnClickResetMutationCallback);


        m_Btn_LeftMore.onClick.AddListener(OnClickLeftMoreCallback);
        // Clearing m_lastPetCount and m_Index makes the first RefreshPet after showing select the
        // first usable pet instead of a slot left from an earlier show.
        NeedUpdate = true;
        m_lastPetCount = 0;
        m_Index = 0;
        // Registers OnChangeUid with the multi-role component, which is the entry point that first
        // fills the panel for a role.
        m_Com_Mulit.Init(OnChangeUid);
        m_Currency.m_Btn_ShenMi.gameObject.SetActive(true);
        m_Currency.m_Btn_Vigor.gameObject.SetActive(false);
    }

    /// <summary>
    /// Tears down what OnShow created. The tab type is reset to BASIC, so the next show does not
    /// start in the book or reset view.
    /// </summary>
    protected override void OnDestroy()
    {
        m_Type = PET_TYPE.BASIC;
        this.mCharacterEntity.Destroy();
        this.mCharacterEntity = null;
        m_TabToggles = null;
        m_ComPetHeads = null;
        m_MoreUp = null;
        m_MoreDown = null;

        m_LeftMoreUp = null;
        m_LeftMoreDown = null;


        // The handle is null if OnShow never ran, so the guard avoids removing a handle that was
        // never added.
        if (m_EventHandle != null)
        {
            Manager<PetManager>.Instance.OnEvent.Remove(m_EventHandle);
            m_EventHandle = null;
        }
        PlayerDataHolder.OnPetDataChanged -= OnPetDataChanged;
        PlayerDataHolder.OnPetSkillChanged -= OnPetSkillChanged;
        m_Info = null;
        m_lastPetCount = 0;
        m_Index = 0;
    }
    /// <summary>
    /// Besides the base update, it ticks the refinement component every frame and closes open
    /// pop-ups when the left mouse button goes down outside them.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        m_Com_PetRefinement.OnUpdate();
        if (Input.GetMouseButtonDown(0))
        {
            // The status list stays open if the press lands on the More button or the list itself.
            // Otherwise it closes and the arrows update, so the button's own click can still
            // toggle it.
            if (m_Obj_More.activeSelf)
            {
                RectTransform rtBtn = m_Btn_More.GetComponent<RectTransform>();
                RectTransform rtList = m_Obj_More.GetComponent<RectTransform>();
                if (!RectTransformUtility.RectangleContainsScreenPoint(rtBtn, Input.mousePosition, UIManager.UICamera))
                {
                    if (!RectTransformUtility.RectangleContainsScreenPoint(rtList, Input.mousePosition, UIManager.UICamera))
                    {
                        m_Obj_More.SetActive(false);
                        RefreshBtnStatus();
                    }
                }
            }
            // The rename/discard menu is tested against its own rect only.
            if (m_Obj_Downarrow.activeSelf)
            {
                RectTransform rtList = m_Obj_Downarrow.GetComponent<RectTransform>();
                if (!RectTransformUtility.RectangleContainsScreenPoint(rtList, Input.mousePosition, UIManager.UICamera))
                {
                    m_Obj_Downarrow.SetActive(false);
                }
            }

            // Same rule as the status list: a press outside both the left-more button and its list
            // closes the list and flips its arrows.
            if (m_Obj_LeftMore.activeSelf)
            {
                RectTransform rtBtn = m_Btn_LeftMore.GetComponent<RectTransform>();
                RectTransform rtList = m_Obj_LeftMore.GetComponent<RectTransform>();
                if (!RectTransformUtility.RectangleContainsScreenPoint(rtBtn, Input.mousePosition, UIManager.UICamera))
                {
                    if (!RectTransformUtility.RectangleContainsScreenPoint(rtList, Input.mousePosition, UIManager.UICamera))
                    {
                        m_Obj_LeftMore.SetActive(false);
                        RefreshLeftMoreBtn();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Handles PetManager events for the reset and mutation features. The payload type depends on
    /// the event: RESETING expects a boxed bool and RESETMUTATION a Proto_SC_PetMutation.
    /// </summary>
    private void OnEvent(PET_TYPE_EVENT type, object _obj)
    {
        switch (type)
        {
            case PET_TYPE_EVENT.RESET_FILE:
                m_Com_PetRefinement.PlayAnimation();
                break;
            case PET_TYPE_EVENT.REPLACE:
                // After a replace, the refinement view is rebuilt from the current pet's data for
                // the current uid, with the flag set to true.
                m_Com_PetRefinement.SetData(m_Uid, m_CurrentPet.data, true);
                break;
            // While a reset is in progress, slot and tab toggles and both close buttons are
            // disabled, so the selected pet and panel cannot change mid-reset. A false payload
            // re-enables them.
            case PET_TYPE_EVENT.RESETING:
                bool resetting = (bool)_obj;
                for (int i = 0; i < m_ComPetHeads.Length; i++)
                {
                    m_ComPetHeads[i].Toggle.interactable = !resetting;
                }
                for (int i = 0; i < m_TabToggles.Length; i++)
                {
                    m_TabToggles[i].interactable = !resetting;
                }
                m_Btn_Background.interactable = !resetting;
                m_Btn_Close.interactable = !resetting;
                break;
            case PET_TYPE_EVENT.RESETMUTATION:
                // The as cast gives null if the payload is another type, and that null is passed
                // on to the attribute component.
                Proto_SC_PetMutation info = _obj as Proto_SC_PetMutation;
                OnRefreshMutationPetAttribute(info);
                break;
            // Book events are accepted here but cause no change.
            case PET_TYPE_EVENT.BOOK:
                break;
        }
    }

    /// <summary>
    /// Up arrow shows while the status list is closed and down arrow while open. Call it after any
    /// change to m_Obj_More's active state.
    /// </summary>
    private void RefreshBtnStatus()
    {
        m_MoreUp.SetActive(!m_Obj_More.activeSelf);
        m_MoreDown.SetActive(m_Obj_More.activeSelf);
    }
    /// <summary>
    /// Called when a role is picked. Any pending reset command is cancelled first. In the book tab
    /// only the book data is refetched, and only for a different uid; otherwise the head slots are
    /// rebuilt.
    /// </summary>
    private void OnChangeUid(string uid)
    {
        if(m_Com_PetRefinement.m_Info != null)
        {
            //退出洗档命令
            m_Com_PetRefinement.OnClickCancel();
        }
        if(m_Type == PET_TYPE.BOOK)
        {            
            if(m_Uid != uid)            
            {
                m_Com_PetBook.GetDataByUid(uid);
            }
        }
        else
        {
            // RefreshPet runs before m_Uid is updated, so for a new role it still sees the old uid
            // and takes its branch that selects the first usable pet instead of the old slot
            // index.
            RefreshPet(uid);
        }
        // Stored after the refresh, and passed on to the currency display for the new role.
        m_Uid = uid;
        m_Currency.SetUid(m_Uid);
    }
    /// <summary>
    /// Reloads the head slots for the shown role, then redraws the selected pet with flg false.
    /// Updates for other roles are ignored.
    /// </summary>
    private void OnPetDataChanged(string uid)
    {
        if (uid != m_Uid)
        {
            return;
        }
        RefreshPet(uid);
        RefreshUI(m_CurrentPet, false);
    }
    /// <summary>
    /// Skill-only update for the shown role: it reads the pet at m_Index from the fresh list and
    /// redraws the shared middle area and the skill panel without touching the slots.
    /// </summary>
    private void OnPetSkillChanged(string uid)
    {
        if (uid != m_Uid)
        {
            return;
        }
        List<PetData> petDatas = PlayerDataHolder.GetPetDatasFromUid(uid);
        PetData petData = petDatas[m_Index];
        RefreshMiddle(petData);
        m_Com_PetSkill.SetData(petData, uid);
    }
    /// <summary>
    /// Number of usable pets found by the previous RefreshPet. If it changes, the selection moves
    /// to the first usable slot instead of staying at m_Index.
    /// </summary>
    int m_lastPetCount = 0;
    /// <summary>
    /// Rebuilds the five head slots from the role's pet list and turns on one slot, which leads to
    /// RefreshUI through the head toggle listener. It expects the list to have at least five
    /// entries; entries may be null, and a pet counts as usable only when useFlag is 1.
    /// </summary>
    private void RefreshPet(string uid)
    {
        List<PetData> petDatas = PlayerDataHolder.GetPetDatasFromUid(uid);
        int haveCount = 0;
        // Moves the drag image to the end of its parent's child list, so it is drawn over the
        // other children. It is then passed to each slot.
        m_Img_Drag.transform.SetAsLastSibling();
        for (int i = 0; i < m_ComPetHeads.Length; i++)
        {
            m_ComPetHeads[i].SetData(petDatas[i], true, m_Img_Drag);
            // Red point value is the pet's Pointvalue, or 0 when the slot is empty or has no data.
            m_ComPetHeads[i].ShowRedPoint(petDatas[i]?.data != null ? petDatas[i].data.Pointvalue : 0);
            if (petDatas[i] != null && petDatas[i].useFlag == 1)
            {
                haveCount++;
            }
        }
        
        // True for zero usable pets. RefreshUI then keeps the empty-state view showing.
        m_isHideShowWin = haveCount == 0 ? true : false;
        if (haveCount > 0)
        {
            // New role: store the uid and select the first usable slot. For example, slots [null,
            // pet, pet, null, null] with useFlag 1 select slot 1.
            if (m_Uid != uid)
            {
                m_Uid = uid;
                foreach (var item in m_ComPetHeads)
                {
                    if (item.Info != null && item.Info.useFlag == 1)
                    {
                        item.Toggle.IsOn = true;
                        break;
                    }
                }
            }
            else
            {             
                // Same role: if the usable count is unchanged (say 3 and 3) the current slot
                // m_Index is reselected. If it changed (3 to 2 after a discard) the first usable
                // slot is chosen, since m_Index may now point at an empty slot.
                if (m_lastPetCount == haveCount)
                {
                    m_ComPetHeads[m_Index].Toggle.IsOn = true;
                }
                else
                {
                    foreach (var item in m_ComPetHeads)
                    {
                        if (item.Info != null && item.Info.useFlag == 1)
                        {
                            item.Toggle.IsOn = true;
                            break;
                        }
                    }
                }
            }
            // Updated only when at least one pet exists, so a role with none keeps the old count.
            m_lastPetCount = haveCount;
        }
        // Empty-state view shows when no usable pet exists, and the pet view shows when at least
        // one does.
        m_Obj_Hide.SetActive(haveCount == 0);
        m_Obj_Show.SetActive(haveCount >= 1);
    }

    /// <summary>
    /// Draws the selected pet for the active tab. flg is passed only to the refinement view. ispage
    /// is true when called from a tab change, which is the only case that opens the pet book.
    /// </summary>
    private void RefreshUI(PetData info, bool flg, bool ispage = false)
    {
        // With no pet, the book tab opened from a tab change shows the book with both pet views
        // hidden. Every other case shows the empty-state view and closes the book if it is open
        // outside the book tab.
        if (info == null)
        {
            if (m_Type == PET_TYPE.BOOK & ispage)
            {
                m_Txt_Title.text = "宠物图鉴";
                m_Com_PetBook.OnOpen(m_Uid);
                if (m_Obj_Show.activeSelf)
                {
                    m_Obj_Show.SetActive(false);
                }
                if (m_Obj_Hide.activeSelf)
                {
                    m_Obj_Hide.SetActive(false);
                }
            }
            else
            {
                if (m_Obj_Show.activeSelf)
                {
                    m_Obj_Show.SetActive(false);
                }
                m_Obj_Hide.SetActive(true);
                if (m_Com_PetBook.collector.gameObject.activeSelf && m_Type != PET_TYPE.BOOK)
                {
                    m_Com_PetBook.ClosePetBook();
                }
            }
            return;
        }
        // The dot on the BP button shows only when Pointvalue is above 0.
        m_Btn_Bp.transform.Find("dot").gameObject.SetActive(info.data.Pointvalue > 0);

        // Status label follows DepartureBattleStatus. For an unknown value the label keeps its
        // previous text.
        switch (info.data.DepartureBattleStatus)
        {
            case (int)PetDepartureBattleStatus.Rest:
                m_Txt_Status.text = "休 息";
                break;
            case (int)PetDepartureBattleStatus.Ride:
                m_Txt_Status.text = "等 待";
                break;
            case (int)PetDepartureBattleStatus.Battle:
                m_Txt_Status.text = "战 斗";
                break;
            case (int)PetDepartureBattleStatus.WANDER:
                m_Txt_Status.text = "散 步";
                break;
            default:
                break;
        }
        // The shared middle area is shown for every tab but RESET. Exactly one of the four
        // sub-panels is active for BASIC, FILEVALUE, SKILL or RESET, and none for BOOK.
        m_Obj_Basic.SetActive(m_Type != PET_TYPE.RESET);
        m_Com_PetAttribute.collector.gameObject.SetActive(m_Type == PET_TYPE.BASIC);
        m_Com_PetAttributeBar.collector.gameObject.SetActive(m_Type == PET_TYPE.FILEVALUE);
        m_Com_PetSkill.collector.gameObject.SetActive(m_Type == PET_TYPE.SKILL);
        m_Com_PetRefinement.collector.gameObject.SetActive(m_Type == PET_TYPE.RESET);

        // The book is closed whenever another tab is drawn while it is still open.
        if (m_Com_PetBook.collector.gameObject.activeSelf && m_Type != PET_TYPE.BOOK)
        {
            m_Com_PetBook.ClosePetBook();
        }

        // Sets the title and fills the matching sub-panel. BASIC, FILEVALUE and SKILL also redraw
        // the shared middle area; RESET and BOOK do not.
        switch (m_Type)
        {
            case PET_TYPE.BASIC:
                m_Txt_Title.text = "宠物属性";
                m_Com_PetAttribute.SetData(info);
                RefreshMiddle(info);
                break;
            case PET_TYPE.FILEVALUE:
                m_Txt_Title.text = "宠物档值";
                RefreshMiddle(info);
                m_Com_PetAttributeBar.SetData(info);
                break;
            case PET_TYPE.SKILL:
                m_Txt_Title.text = "宠物技能";
                RefreshMiddle(info);
                m_Com_PetSkill.SetData(info, m_Uid);
                break;
            case PET_TYPE.RESET:
                m_Txt_Title.text = "宠物洗档";
                m_Com_PetRefinement.SetData(m_Uid, info.data,flg);
                break;
            case PET_TYPE.BOOK:
                m_Txt_Title.text = "宠物图鉴";
                if (ispage)
                {
                    m_Com_PetBook.OnOpen(m_Uid);
                }
                
                break;
            default:
                break;
        }
        // Final visibility: outside BOOK, the pet view and the empty-state view swap on
        // m_isHideShowWin. In BOOK both are hidden so the book has the screen.
        m_Obj_Show.SetActive(m_Type != PET_TYPE.BOOK && !m_isHideShowWin);
        m_Obj_Hide.SetActive(m_Type != PET_TYPE.BOOK && m_isHideShowWin);
    }

    /// <summary>
    /// Redraws what the first three tabs share: display name, 3D model, lock icon, power, loyalty,
    /// tribe, four elements, rarity, ghost equipment and, for mutated pets, the left-more menu.
    /// </summary>
    private void RefreshMiddle(PetData info)
    {
        string nameStr = "";
        if (string.IsNullOrEmpty(info.data.FreeName))
        {
            nameStr = info.data.Name;
        }
        else
        {
            nameStr = info.data.FreeName;
        }
        m_Txt_PetName.text = nameStr;
        this.mCharacterEntity.SetPetData(info);
        m_Btn_Security.GetComponent<Image>().LoadSpriteFromProject(info.data.LockStatus == 0 ? "Assets/Res/Art/UI/AtlasTex/Common_Moli/com_img_unlock.png" : "Assets/Res/Art/UI/AtlasTex/Common_Moli/com_img_lock1.png");
        // Listeners are cleared first because this runs on every redraw. The new listener captures
        // this info, so the lock state it passes is the one current at this redraw.
        m_Btn_Security.onClick.RemoveAllListeners();
        m_Btn_Security.onClick.AddListener(() =>
        {
            OnClickSecurityCallback(info.data.LockStatus, info.data.Index);
        });
        m_Txt_Rate.text = info.data.Power.ToString();
        m_Txt_Loyalty.text = info.data.Ai.ToString();
        m_Com_Race.SetData(info.data.Tribe);
        SetAttribute(m_Com_AttributeLand, info.data.Earth);
        SetAttribute(m_Com_AttributeWater, info.data.Water);
        SetAttribute(m_Com_AttributeFire, info.data.Fire);
        SetAttribute(m_Com_AttributeWind, info.data.Wind);
        // Elements are shown one per widget and only when positive, with values shown divided by
        // ten.
        SetRare(info.data);

        m_Com_GostEquip.SetData(info.data.Equip, m_Uid, info.data.Index);
        // A mutated pet gets the left-more button, starts with that list closed, and has the BP
        // button moved into the list. Otherwise the BP button goes back to the bottom bar. In both
        // cases it becomes the first child of its new parent.
        if (info.data.Mutation)
        {
            m_Btn_LeftMore.gameObject.SetActive(true);
            m_LeftMoreDown.SetActive(true);
            m_LeftMoreUp.SetActive(false);
            m_Btn_Bp.transform.parent = m_Obj_LeftMore.transform;
            m_Btn_Bp.transform.SetAsFirstSibling();
        }
        else
        {
            m_Btn_LeftMore.gameObject.SetActive(false);
            m_Obj_LeftMore.SetActive(false);
            m_Btn_Bp.transform.parent = m_Obj_Bottom.transform;
            m_Btn_Bp.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Lock button handler. If the role has no security lock set (lockFlag 0) it opens the security
    /// code panel in its first mode. An unlocked pet (state 0) is locked by a direct request, and a
    /// locked pet opens the code panel with the pet index.
    /// </summary>
    private void OnClickSecurityCallback(int state, int haveIndex)
    {
        SecurityCodePanel panel = UIManager.GetUIPanel<SecurityCodePanel>();
        if (PlayerDataHolder.GetPlayerFromUid(m_Uid).lockFlag == 0)
        {
            panel.Open(m_Uid, 1, true, 0);
        }
        else
        {
            if (state == 0)
            {
                Proto_CS_Lock pro = new Proto_CS_Lock();
                pro.Type = "上锁宠物";
                pro.Index = haveIndex;
                pro.KUid = m_Uid;
                Manager<RoleManager>.Instance.SendSecurityInfo(pro);
            }
            else
            {
                panel.Open(m_Uid, 0, true, haveIndex);
            }
        }
    }

    /// <summary>
    /// Hides the rare overlay and passes the pet's current-minus-total base value to the status
    /// widget along with data.Rare. For example, now 120 and total 130 give -10.
    /// </summary>
    private void SetRare(Proto_PetInfo data)
    {
        m_Obj_Rare.SetActive(false);

        int nowValue = Manager<PetManager>.Instance.GetPetNowBaseValue(data);
        int totalValue = Manager<PetManager>.Instance.GetPetTotalBaseValue(data);
        m_Com_PetAttribute.m_Com_PetAttrStatus.SetData(nowValue - totalValue, data.Rare);
    }

    /// <summary>
    /// Shows an element widget only for a positive value, showing it divided by ten with integer
    /// division: 35 shows "3" and 100 shows "10". Zero or negative values hide the widget.
    /// </summary>
    private void SetAttribute(Com_Attribute com, int num)
    {
        if (num > 0)
        {
            com.collector.gameObject.SetActive(true);
            com.m_Txt_Value.text = (num / 10).ToString();
        }
        else
        {
            com.collector.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Searches the role's bag for the item whose Id matches the configured MutationItem. The first
    /// match is sent as a mutation request and the method returns. If no match is found, or the bag
    /// is empty, a tip is shown. In both cases the left-more list closes.
    /// </summary>
    void OnClickResetMutationCallback()
    {
        List<ItemData> items = PlayerDataHolder.GetItemDatasFromUid(m_Uid);
        int mutationItemId = Manager<ConfigManager>.Instance.GetTbPetResetBaseConfig().MutationItem;
        if (items.Count > 0)
        {
            for (int i = 0; i < items.Count; i++)
            {
				if (items[i].data != null && items[i].data.Id == mutationItemId)
                {
                    Proto_CS_PetMutation pro = new Proto_CS_PetMutation();
                    pro.Type = "面板宠物变异";
                    // Index sent is the slot position m_Index, while BagIndex is the found item's
                    // own Index field.
                    pro.Index = m_Index;
                    pro.BagIndex = items[i].data.Index;
                    pro.KUid = m_Uid;
                    Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PET_Mutation_FUNC, pro);

                    m_Obj_LeftMore.SetActive(false);
                    RefreshLeftMoreBtn();
                    return;
                }
            }
            Manager<NotifyManager>.Instance.Tip("您的背包没有变异重置药水",false);
        }
        else
        {
            Manager<NotifyManager>.Instance.Tip("您的背包没有变异重置药水", false);
        }
        // Reached only when no matching item was found; the success path closes the list before
        // returning.
        m_Obj_LeftMore.SetActive(false);
        RefreshLeftMoreBtn();
    }

    /// <summary>
    /// Forwards a mutation result from OnEvent to the attribute component.
    /// </summary>
    void OnRefreshMutationPetAttribute(Proto_SC_PetMutation info)
    {
        m_Com_PetAttribute.SetMutationData(info);
    }

    /// <summary>
    /// Opens or closes the left-more list and flips its arrows to match.
    /// </summary>
    void OnClickLeftMoreCallback()
    {
        m_Obj_LeftMore.SetActive(!m_Obj_LeftMore.activeSelf);
        RefreshLeftMoreBtn();
    }

    /// <summary>
    /// Down arrow while the left-more list is closed, up arrow while open. This is the reverse of
    /// the status list's arrows in RefreshBtnStatus.
    /// </summary>
    private void RefreshLeftMoreBtn()
    {
        m_LeftMoreDown.SetActive(!m_Obj_LeftMore.activeSelf);
        m_LeftMoreUp.SetActive(m_Obj_LeftMore.activeSelf);
    }

    /// <summary>
    /// Opens the BP panel for the current role and pet index, then closes the left-more list, which
    /// holds the BP button for mutated pets.
    /// </summary>
    private void OnClickBPCallback()
    {
        PetBpData petBpData = new PetBpData();
        petBpData.uid = m_Uid;
        petBpData.index = m_CurrentPet.data.Index;
        UIManager.GetUIPanel<PetBpPanel>().Open(petBpData);

        m_Obj_LeftMore.SetActive(false);
        RefreshLeftMoreBtn();
    }
}
