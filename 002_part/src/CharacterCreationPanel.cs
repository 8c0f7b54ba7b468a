/*
 * Drives a character-creation screen. It binds 72 prefab references by position, lets the player
 * pick one of 28 portraits, and lets them recolor, rotate and cycle actions on a preview entity.
 * The player splits 30 status points over five sliders and 10 element points over four sliders.
 * Each of the nine point properties reads and writes a counter on the LoginManager singleton and
 * mirrors it into a label, so sliders, labels and that shared state move together until OnDestroy
 * zeroes them. InitGeneralObjects must have bound the widgets before OnShow wires listeners and
 * preselects the first portrait. Submitting validates the name and both totals, then either
 * reports the creation or connects first.
 */
using Hotfix;
using Assets.Scripts.GUIScripts.Common;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using cfg.Player;
using Newtonsoft.Json;
using System.Collections.Generic;
using cfg;
using cfg.Common;
using UnityEngine.Events;

public class CharacterCreationPanel : UIPanel, IUIGeneral
{
    /// <summary>
    /// Asset path of the panel prefab, handed out by GetResPath as this panel's resource path.
    /// </summary>
    public const string RESPATH = "assets/res/prefabs/ui/panels/charactercreationpanel.prefab";

    /// <summary>
    /// Holder of the prefab's reference list; InitGeneralObjects stores it here and reads every
    /// widget from its ReferenceMap by position.
    /// </summary>
    public ReferenceCollector collector;
    public Button m_Btn_Background;
    public TextMeshProUGUI m_Txt_Title;
    public CustomButton m_Btn_Close;
    public GameObject m_Obj_TabList;
    public CustomToggle m_Tog_Tab_1;
    public CustomToggle m_Tog_Tab_2;
    public CustomToggle m_Tog_Tab_3;
    public CustomToggle m_Tog_Tab_4;
    public CustomToggle m_Tog_Tab_5;
    public Com_Currency m_Currency;
    public Com_Mulit m_Com_Mulit;
    public GameObject m_Obj_Default;
    public Com_PlayerHead m_Com_PlayerHead1;
    public Com_PlayerHead m_Com_PlayerHead2;
    public Com_PlayerHead m_Com_PlayerHead3;
    public Com_PlayerHead m_Com_PlayerHead4;
    public Com_PlayerHead m_Com_PlayerHead5;
    public Com_PlayerHead m_Com_PlayerHead6;
    public Com_PlayerHead m_Com_PlayerHead7;
    public Com_PlayerHead m_Com_PlayerHead8;
    public Com_PlayerHead m_Com_PlayerHead9;
    public Com_PlayerHead m_Com_PlayerHead10;
    public Com_PlayerHead m_Com_PlayerHead11;
    public Com_PlayerHead m_Com_PlayerHead12;
    public Com_PlayerHead m_Com_PlayerHead13;
    public Com_PlayerHead m_Com_PlayerHead14;
    public Com_PlayerHead m_Com_PlayerHead15;
    public Com_PlayerHead m_Com_PlayerHead16;
    public Com_PlayerHead m_Com_PlayerHead17;
    public Com_PlayerHead m_Com_PlayerHead18;
    public Com_PlayerHead m_Com_PlayerHead19;
    public Com_PlayerHead m_Com_PlayerHead20;
    public Com_PlayerHead m_Com_PlayerHead21;
    public Com_PlayerHead m_Com_PlayerHead22;
    public Com_PlayerHead m_Com_PlayerHead23;
    public Com_PlayerHead m_Com_PlayerHead24;
    public Com_PlayerHead m_Com_PlayerHead25;
    public Com_PlayerHead m_Com_PlayerHead26;
    public Com_PlayerHead m_Com_PlayerHead27;
    public Com_PlayerHead m_Com_PlayerHead28;
    public CustomToggle m_Tog_Fat;
    public Com_PetAnimator m_Com_PetAnimator;
    public TMP_InputField m_ITxt_Name;
    public CustomButton m_Btn_Name;
    public CustomButton m_Btn_Colour;
    public CustomButton m_Btn_Direction;
    public CustomButton m_Btn_Arms;
    public TextMeshProUGUI m_Txt_Attr;
    public TextMeshProUGUI m_Txt_Hp;
    public Slider m_USld_HP;
    public TextMeshProUGUI m_Txt_Attack;
    public Slider m_USld_Attack;
    public TextMeshProUGUI m_Txt_Defence;
    public Slider m_USld_Defence;
    public TextMeshProUGUI m_Txt_Speed;
    public Slider m_USld_Speed;
    public TextMeshProUGUI m_Txt_Magic;
    public Slider m_USld_Magic;
    public TextMeshProUGUI m_Txt_Element;
    public Com_Attribute m_Com_AttributeLand;
    public TextMeshProUGUI m_Txt_Earth;
    public Slider m_USld_Earth;
    public Com_Attribute m_Com_AttributeWater;
    public TextMeshProUGUI m_Txt_Water;
    public Slider m_USld_Water;
    public Com_Attribute m_Com_AttributeFire;
    public TextMeshProUGUI m_Txt_Fire;
    public Slider m_USld_Fire;
    public Com_Attribute m_Com_AttributeWind;
    public TextMeshProUGUI m_Txt_Wind;
    public Slider m_USld_Wind;
    public CustomButton m_Btn_Confirm;
    #region GenratedCode
    /// <summary>
    /// Implements IUIGeneral by returning the fixed prefab path above.
    /// </summary>
    public string GetResPath(){
        return RESPATH;
    }

    /// <summary>
    /// Looks up the ReferenceCollector on the given object and binds from it; when the object has
    /// no such component nothing is bound and every widget field keeps its previous value.
    /// </summary>
    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        if(collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    /// <summary>
    /// Binds every widget by its fixed position in ReferenceMap, slots 0 to 71, so the prefab's
    /// list order must match this code exactly. An inserted or reordered entry shifts all later
    /// fields, and the as casts then yield null rather than failing here. Plain widgets are cast
    /// directly, while composite widgets are created new and bound from an ExportUI entry.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] collectorObjs = collector.ReferenceMap;
        this.m_Btn_Background = collectorObjs[0] as Button;
        this.m_Txt_Title = collectorObjs[1] as TextMeshProUGUI;
        this.m_Btn_Close = collectorObjs[2] as CustomButton;
        this.m_Obj_TabList = collectorObjs[3] as GameObject;
        this.m_Tog_Tab_1 = collectorObjs[4] as CustomToggle;
        this.m_Tog_Tab_2 = collectorObjs[5] as CustomToggle;
        this.m_Tog_Tab_3 = collectorObjs[6] as CustomToggle;
        this.m_Tog_Tab_4 = collectorObjs[7] as CustomToggle;
        this.m_Tog_Tab_5 = collectorObjs[8] as CustomToggle;
        // Composite widgets get a fresh wrapper object on every bind; each wrapper then binds its
        // own children from the ExportUI stored in the slot.
        this.m_Currency = new Com_Currency();
        this.m_Currency.InitGeneralObjects(collectorObjs[9]as ExportUI);
        this.m_Com_Mulit = new Com_Mulit();
        this.m_Com_Mulit.InitGeneralObjects(collectorObjs[10]as ExportUI);
        this.m_Obj_Default = collectorObjs[11] as GameObject;
        // The 28 portrait widgets occupy slots 12 to 39 in order, so head N comes from slot N +
        // 11; OnShow later copies them into m_PlayerHeads in the same order.
        this.m_Com_PlayerHead1 = new Com_PlayerHead();
        this.m_Com_PlayerHead1.InitGeneralObjects(collectorObjs[12]as ExportUI);
        this.m_Com_PlayerHead2 = new Com_PlayerHead();
        this.m_Com_PlayerHead2.InitGeneralObjects(collectorObjs[13]as ExportUI);
        this.m_Com_PlayerHead3 = new Com_PlayerHead();
        this.m_Com_PlayerHead3.InitGeneralObjects(collectorObjs[14]as ExportUI);
        this.m_Com_PlayerHead4 = new Com_PlayerHead();
        this.m_Com_PlayerHead4.InitGeneralObjects(collectorObjs[15]as ExportUI);
        this.m_Com_PlayerHead5 = new Com_PlayerHead();
        this.m_Com_PlayerHead5.InitGeneralObjects(collectorObjs[16]as ExportUI);
        this.m_Com_PlayerHead6 = new Com_PlayerHead();
        this.m_Com_PlayerHead6.InitGeneralObjects(collectorObjs[17]as ExportUI);
        this.m_Com_PlayerHead7 = new Com_PlayerHead();
        this.m_Com_PlayerHead7.InitGeneralObjects(collectorObjs[18]as ExportUI);
        this.m_Com_PlayerHead8 = new Com_PlayerHead();
        this.m_Com_PlayerHead8.InitGeneralObjects(collectorObjs[19]as ExportUI);
        this.m_Com_PlayerHead9 = new Com_PlayerHead();
        this.m_Com_PlayerHead9.InitGeneralObjects(collectorObjs[20]as ExportUI);
        this.m_Com_PlayerHead10 = new Com_PlayerHead();
        this.m_Com_PlayerHead10.InitGeneralObjects(collectorObjs[21]as ExportUI);
        this.m_Com_PlayerHead11 = new Com_PlayerHead();
        this.m_Com_PlayerHead11.InitGeneralObjects(collectorObjs[22]as ExportUI);
        this.m_Com_PlayerHead12 = new Com_PlayerHead();
        this.m_Com_PlayerHead12.InitGeneralObjects(collectorObjs[23]as ExportUI);
        this.m_Com_PlayerHead13 = new Com_PlayerHead();
        this.m_Com_PlayerHead13.InitGeneralObjects(collectorObjs[24]as ExportUI);
        this.m_Com_PlayerHead14 = new Com_PlayerHead();
        this.m_Com_PlayerHead14.InitGeneralObjects(collectorObjs[25]as ExportUI);
        this.m_Com_PlayerHead15 = new Com_PlayerHead();
        this.m_Com_PlayerHead15.InitGeneralObjects(collectorObjs[26]as ExportUI);
        this.m_Com_PlayerHead16 = new Com_PlayerHead();
        this.m_Com_PlayerHead16.InitGeneralObjects(collectorObjs[27]as ExportUI);
        this.m_Com_PlayerHead17 = new Com_PlayerHead();
        this.m_Com_PlayerHead17.InitGeneralObjects(collectorObjs[28]as ExportUI);
        this.m_Com_PlayerHead18 = new Com_PlayerHead();
        this.m_Com_PlayerHead18.InitGeneralObjects(collectorObjs[29]as ExportUI);
        this.m_Com_PlayerHead19 = new Com_PlayerHead();
        this.m_Com_PlayerHead19.InitGeneralObjects(collectorObjs[30]as ExportUI);
        this.m_Com_PlayerHead20 = new Com_PlayerHead();
        this.m_Com_PlayerHead20.InitGeneralObjects(collectorObjs[31]as ExportUI);
        this.m_Com_PlayerHead21 = new Com_PlayerHead();
        this.m_Com_PlayerHead21.InitGeneralObjects(collectorObjs[32]as ExportUI);
        this.m_Com_PlayerHead22 = new Com_PlayerHead();
        this.m_Com_PlayerHead22.InitGeneralObjects(collectorObjs[33]as ExportUI);
        this.m_Com_PlayerHead23 = new Com_PlayerHead();
        this.m_Com_PlayerHead23.InitGeneralObjects(collectorObjs[34]as ExportUI);
        this.m_Com_PlayerHead24 = new Com_PlayerHead();
        this.m_Com_PlayerHead24.InitGeneralObjects(collectorObjs[35]as ExportUI);
        this.m_Com_PlayerHead25 = new Com_PlayerHead();
        this.m_Com_PlayerHead25.InitGeneralObjects(collectorObjs[36]as ExportUI);
        this.m_Com_PlayerHead26 = new Com_PlayerHead();
        this.m_Com_PlayerHead26.InitGeneralObjects(collectorObjs[37]as ExportUI);
        this.m_Com_PlayerHead27 = new Com_PlayerHead();
        this.m_Com_PlayerHead27.InitGeneralObjects(collectorObjs[38]as ExportUI);
        this.m_Com_PlayerHead28 = new Com_PlayerHead();
        this.m_Com_PlayerHead28.InitGeneralObjects(collectorObjs[39]as ExportUI);
        // Slots after the portrait block resume at 40; from 48 to 70 each status and element
        // slider sits right after its value label.
        this.m_Tog_Fat = collectorObjs[40] as CustomToggle;
        this.m_Com_PetAnimator = new Com_PetAnimator();
        this.m_Com_PetAnimator.InitGeneralObjects(collectorObjs[41]as ExportUI);
        this.m_ITxt_Name = collectorObjs[42] as TMP_InputField;
        this.m_Btn_Name = collectorObjs[43] as CustomButton;
        this.m_Btn_Colour = collectorObjs[44] as CustomButton;
        this.m_Btn_Direction = collectorObjs[45] as CustomButton;
        this.m_Btn_Arms = collectorObjs[46] as CustomButton;
        this.m_Txt_Attr = collectorObjs[47] as TextMeshProUGUI;
        this.m_Txt_Hp = collectorObjs[48] as TextMeshProUGUI;
        this.m_USld_HP = collectorObjs[49] as Slider;
        this.m_Txt_Attack = collectorObjs[50] as TextMeshProUGUI;
        this.m_USld_Attack = collectorObjs[51] as Slider;
        this.m_Txt_Defence = collectorObjs[52] as TextMeshProUGUI;
        this.m_USld_Defence = collectorObjs[53] as Slider;
        this.m_Txt_Speed = collectorObjs[54] as TextMeshProUGUI;
        this.m_USld_Speed = collectorObjs[55] as Slider;
        this.m_Txt_Magic = collectorObjs[56] as TextMeshProUGUI;
        this.m_USld_Magic = collectorObjs[57] as Slider;
        this.m_Txt_Element = collectorObjs[58] as TextMeshProUGUI;
        this.m_Com_AttributeLand = new Com_Attribute();
        this.m_Com_AttributeLand.InitGeneralObjects(collectorObjs[59]as ExportUI);
        this.m_Txt_Earth = collectorObjs[60] as TextMeshProUGUI;
        this.m_USld_Earth = collectorObjs[61] as Slider;
        this.m_Com_AttributeWater = new Com_Attribute();
        this.m_Com_AttributeWater.InitGeneralObjects(collectorObjs[62]as ExportUI);
        this.m_Txt_Water = collectorObjs[63] as TextMeshProUGUI;
        this.m_USld_Water = collectorObjs[64] as Slider;
        this.m_Com_AttributeFire = new Com_Attribute();
        this.m_Com_AttributeFire.InitGeneralObjects(collectorObjs[65]as ExportUI);
        this.m_Txt_Fire = collectorObjs[66] as TextMeshProUGUI;
        this.m_USld_Fire = collectorObjs[67] as Slider;
        this.m_Com_AttributeWind = new Com_Attribute();
        this.m_Com_AttributeWind.InitGeneralObjects(collectorObjs[68]as ExportUI);
        this.m_Txt_Wind = collectorObjs[69] as TextMeshProUGUI;
        this.m_USld_Wind = collectorObjs[70] as Slider;
        // Slot 71 is the last entry read; a shorter ReferenceMap throws an index exception partway
        // through binding, leaving the earlier fields already set.
        this.m_Btn_Confirm = collectorObjs[71] as CustomButton;

    }

    /// <summary>
    /// Releases every binding made by InitGeneralObjects. Composite widgets clear their own
    /// children before the field is dropped, so this must only run after a completed bind; on an
    /// unbound panel the first composite call dereferences null.
    /// </summary>
    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_Btn_Background = null;
        this.m_Txt_Title = null;
        this.m_Btn_Close = null;
        this.m_Obj_TabList = null;
        this.m_Tog_Tab_1 = null;
        this.m_Tog_Tab_2 = null;
        this.m_Tog_Tab_3 = null;
        this.m_Tog_Tab_4 = null;
        this.m_Tog_Tab_5 = null;
        this.m_Currency.ClearGeneralObjects();
        this.m_Currency = null;
        this.m_Com_Mulit.ClearGeneralObjects();
        this.m_Com_Mulit = null;
        this.m_Obj_Default = null;
        this.m_Com_PlayerHead1.ClearGeneralObjects();
        this.m_Com_PlayerHead1 = null;
        this.m_Com_PlayerHead2.ClearGeneralObjects();
        this.m_Com_PlayerHead2 = null;
        this.m_Com_PlayerHead3.ClearGeneralObjects();
        this.m_Com_PlayerHead3 = null;
        this.m_Com_PlayerHead4.ClearGeneralObjects();
        this.m_Com_PlayerHead4 = null;
        this.m_Com_PlayerHead5.ClearGeneralObjects();
        this.m_Com_PlayerHead5 = null;
        this.m_Com_PlayerHead6.ClearGeneralObjects();
        this.m_Com_PlayerHead6 = null;
        this.m_Com_PlayerHead7.ClearGeneralObjects();
        this.m_Com_PlayerHead7 = null;
        this.m_Com_PlayerHead8.ClearGeneralObjects();
        this.m_Com_PlayerHead8 = null;
        this.m_Com_PlayerHead9.ClearGeneralObjects();
        this.m_Com_PlayerHead9 = null;
        this.m_Com_PlayerHead10.ClearGeneralObjects();
        this.m_Com_PlayerHead10 = null;
        this.m_Com_PlayerHead11.ClearGeneralObjects();
        this.m_Com_PlayerHead11 = null;
        this.m_Com_PlayerHead12.ClearGeneralObjects();
        this.m_Com_PlayerHead12 = null;
        this.m_Com_PlayerHead13.ClearGeneralObjects();
        this.m_Com_PlayerHead13 = null;
        this.m_Com_PlayerHead14.ClearGeneralObjects();
        this.m_Com_PlayerHead14 = null;
        this.m_Com_PlayerHead15.ClearGeneralObjects();
        this.m_Com_PlayerHead15 = null;
        this.m_Com_PlayerHead16.ClearGeneralObjects();
        this.m_Com_PlayerHead16 = null;
        this.m_Com_PlayerHead17.ClearGeneralObjects();
        this.m_Com_PlayerHead17 = null;
        this.m_Com_PlayerHead18.ClearGeneralObjects();
        this.m_Com_PlayerHead18 = null;
        this.m_Com_PlayerHead19.ClearGeneralObjects();
        this.m_Com_PlayerHead19 = null;
        this.m_Com_PlayerHead20.ClearGeneralObjects();
        this.m_Com_PlayerHead20 = null;
        this.m_Com_PlayerHead21.ClearGeneralObjects();
        this.m_Com_PlayerHead21 = null;
        this.m_Com_PlayerHead22.ClearGeneralObjects();
        this.m_Com_PlayerHead22 = null;
        this.m_Com_PlayerHead23.ClearGeneralObjects();
        this.m_Com_PlayerHead23 = null;
        this.m_Com_PlayerHead24.ClearGeneralObjects();
        this.m_Com_PlayerHead24 = null;
        this.m_Com_PlayerHead25.ClearGeneralObjects();
        this.m_Com_PlayerHead25 = null;
        this.m_Com_PlayerHead26.ClearGeneralObjects();
        this.m_Com_PlayerHead26 = null;
        this.m_Com_PlayerHead27.ClearGeneralObjects();
        this.m_Com_PlayerHead27 = null;
        this.m_Com_PlayerHead28.ClearGeneralObjects();
        this.m_Com_PlayerHead28 = null;
        this.m_Tog_Fat = null;
        this.m_Com_PetAnimator.ClearGeneralObjects();
        this.m_Com_PetAnimator = null;
        this.m_ITxt_Name = null;
        this.m_Btn_Name = null;
        this.m_Btn_Colour = null;
        this.m_Btn_Direction = null;
        this.m_Btn_Arms = null;
        this.m_Txt_Attr = null;
        this.m_Txt_Hp = null;
        this.m_USld_HP = null;
        this.m_Txt_Attack = null;
        this.m_USld_Attack = null;
        this.m_Txt_Defence = null;
        this.m_USld_Defence = null;
        this.m_Txt_Speed = null;
        this.m_USld_Speed = null;
        this.m_Txt_Magic = null;
        this.m_USld_Magic = null;
        this.m_Txt_Element = null;
        this.m_Com_AttributeLand.ClearGeneralObjects();
        this.m_Com_AttributeLand = null;
        this.m_Txt_Earth = null;
        this.m_USld_Earth = null;
        this.m_Com_AttributeWater.ClearGeneralObjects();
        this.m_Com_AttributeWater = null;
        this.m_Txt_Water = null;
        this.m_USld_Water = null;
        this.m_Com_AttributeFire.ClearGeneralObjects();
        this.m_Com_AttributeFire = null;
        this.m_Txt_Fire = null;
        this.m_USld_Fire = null;
        this.m_Com_AttributeWind.ClearGeneralObjects();
        this.m_Com_AttributeWind = null;
        this.m_Txt_Wind = null;
        this.m_USld_Wind = null;
        this.m_Btn_Confirm = null;

    }
    #endregion
    /// <summary>
    /// Animation ids of the six preview actions, built by InitPlayerPet from the current animation
    /// id and stepped through by OnClickArms. Allocated in OnShow, emptied and dropped in
    /// OnDestroy.
    /// </summary>
    private List<uint> m_CurrentPlayerPet;
    /// <summary>
    /// Color offset added to the base character id, one of 0, 6, 12 or 18; ShowRoleDraw resets it
    /// and OnClickChangeRoleColor advances it.
    /// </summary>
    private uint m_CurrentColorNum;
    /// <summary>
    /// Index into m_CurrentPlayerPet of the action OnClickArms plays next; InitPlayerPet sets it
    /// back to 1.
    /// </summary>
    private int currentPetAnimation = 1;//宠物动作 攻击 战败 特效

    /// <summary>
    /// Registers the panel on the Panel layer with EUIRepelType.None for both repel settings.
    /// </summary>
    public CharacterCreationPanel() : base(EUILayer.Panel, EUIRepelType.None, EUIRepelType.None)
    {
    }
    
    /// <summary>
    /// Stores the account slot before the parameterless Open runs, because AddNewAccount and
    /// OnAddAccountCallback later read m_Index to pick the account.
    /// </summary>
    public void Open(int index)
    {
        m_Index = index;
        Open();
    }

    protected override void OnShow()
    {
        // Preview entity wrapping the pet animator's displayer; it must exist before the first
        // portrait click at the end of this method, which calls SetData on it.
        mCharacterEnity = new UICharacterEntity(m_Com_PetAnimator.ToCharacterDisplayer());
        // Subscribes to the game-entry event and passes the returned handle to TrustEventHandle;
        // the handler reacts only to the first-scene-loaded stage.
        TrustEventHandle(SingletonExt<EventCenter>.Instance.EnrerGame.Add(OnEnrerGameEvent));
        // Allocated before the portrait click at the end of this method, since ShowRoleDraw
        // rebuilds this list through InitPlayerPet.
        m_CurrentPlayerPet = new List<uint>();
        //随机名字
        m_Btn_Name.onClick.AddListener(OnClickRandomName);
        //血量变化事件
        m_USld_HP.onValueChanged.AddListener(delegate (float arg)
        {
            // Each status slider passes a fixed type code: 0 health, 1 attack, 2 defence, 3 speed,
            // 4 magic; OnChangePropertySliderValue switches on these codes.
            OnChangePropertySliderValue(arg, 0);
        });
        m_USld_Attack.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangePropertySliderValue(arg, 1);
        });
        m_USld_Defence.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangePropertySliderValue(arg, 2);
        });
        m_USld_Speed.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangePropertySliderValue(arg, 3);
        });
        m_USld_Magic.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangePropertySliderValue(arg, 4);
        });
        // Element sliders use their own codes: 0 earth, 1 water, 2 fire, 3 wind, handled by
        // OnChangeProperty1SliderValue.
        m_USld_Earth.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangeProperty1SliderValue(arg, 0);
        });
        m_USld_Water.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangeProperty1SliderValue(arg, 1);
        });
        m_USld_Fire.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangeProperty1SliderValue(arg, 2);
        });
        m_USld_Wind.onValueChanged.AddListener(delegate (float arg)
        {
            OnChangeProperty1SliderValue(arg, 3);
        });
        //切换招式
        m_Btn_Arms.onClick.AddListener(OnClickArms);
        //关闭窗口
        m_Btn_Close.onClick.AddListener(OnClickClose);
        // Clicking the backdrop closes the panel just like the close button.
        m_Btn_Background.onClick.AddListener(OnClickClose);
        //换色
        m_Btn_Colour.onClick.AddListener(OnClickChangeRoleColor);
        //旋转方向
        m_Btn_Direction.onClick.AddListener(OnClickDirectionCallback);
        //开始游戏
        m_Btn_Confirm.onClick.AddListener(OnClickSubmit);
        // 角色选择初始化
        m_PlayerHeads = new Com_PlayerHead[28];
        // m_PlayerHeads[i] is portrait i + 1, the same index used for
        // CharacterAndRidePetsPortraitData.MinCharacterImage[i] in the loop below.
        m_PlayerHeads[0] = m_Com_PlayerHead1;
        m_PlayerHeads[1] = m_Com_PlayerHead2;
        m_PlayerHeads[2] = m_Com_PlayerHead3;
        m_PlayerHeads[3] = m_Com_PlayerHead4;
        m_PlayerHeads[4] = m_Com_PlayerHead5;
        m_PlayerHeads[5] = m_Com_PlayerHead6;
        m_PlayerHeads[6] = m_Com_PlayerHead7;
        m_PlayerHeads[7] = m_Com_PlayerHead8;
        m_PlayerHeads[8] = m_Com_PlayerHead9;
        m_PlayerHeads[9] = m_Com_PlayerHead10;
        m_PlayerHeads[10] = m_Com_PlayerHead11;
        m_PlayerHeads[11] = m_Com_PlayerHead12;
        m_PlayerHeads[12] = m_Com_PlayerHead13;
        m_PlayerHeads[13] = m_Com_PlayerHead14;
        m_PlayerHeads[14] = m_Com_PlayerHead15;
        m_PlayerHeads[15] = m_Com_PlayerHead16;
        m_PlayerHeads[16] = m_Com_PlayerHead17;
        m_PlayerHeads[17] = m_Com_PlayerHead18;
        m_PlayerHeads[18] = m_Com_PlayerHead19;
        m_PlayerHeads[19] = m_Com_PlayerHead20;
        m_PlayerHeads[20] = m_Com_PlayerHead21;
        m_PlayerHeads[21] = m_Com_PlayerHead22;
        m_PlayerHeads[22] = m_Com_PlayerHead23;
        m_PlayerHeads[23] = m_Com_PlayerHead24;
        m_PlayerHeads[24] = m_Com_PlayerHead25;
        m_PlayerHeads[25] = m_Com_PlayerHead26;
        m_PlayerHeads[26] = m_Com_PlayerHead27;
        m_PlayerHeads[27] = m_Com_PlayerHead28;
        // Configures each portrait from the image table and attaches a click handler; the loop
        // reads MinCharacterImage at indexes 0 to 27, so that table needs at least 28 entries.
        for (int i = 0; i < 28; i++)
        {
            // A per-iteration copy of i, so every handler captures its own index; the for loop
            // shares one i, which would read 28 in every handler once the loop ends.
            int index = i;
            uint petId = CharacterAndRidePetsPortraitData.MinCharacterImage[i];
            // The id previewed on click is the portrait image id plus 2; for an image id of 100,
            // ShowRoleDraw receives 102.
            uint playerid = petId + 2;//角色id
            m_PlayerHeads[i].SetEmpty();
            m_PlayerHeads[i].SetHead((int)petId);
            m_PlayerHeads[i].SetBox(0, 0);
            // Clicking a portrait loads that character into the preview, then moves the single
            // selection marker: the old marker is hidden before the new portrait's marker is
            // shown.
            m_PlayerHeads[i].button.onClick.AddListener(() =>
            {
                ShowRoleDraw(playerid);
                if (m_Select != null)
                {
                    m_Select.SetActive(false);
                }
                // The marker object itself is kept, so the next click can hide it without knowing
                // which portrait it belonged to.
                m_Select = m_PlayerHeads[index].m_Obj_Select;
                m_Select.SetActive(true);
            });
        }
        // Fires the first portrait's handler directly so the panel opens with a character
        // previewed and selected; it relies on the entity and list created above.
        m_PlayerHeads[0].button.onClick.Invoke();
        //初始化剩余点数
        remainingPropertyPoint = 30;
        // These set only the remaining-point fields and their labels to the full budgets of 30 and
        // 10; the slider values and LoginManager's counters are left as they are.
        remainingAttributePoint = 10;
    }
    
    /// <summary>
    /// Tears down the panel state: destroys the preview entity, drops portrait and selection
    /// references, empties the action list, then zeroes all nine point counters.
    /// </summary>
    protected override void OnDestroy()
    {
        mCharacterEnity.Destroy();
        mCharacterEnity = null;
        m_Select = null;
        m_PlayerHeads = null;
        m_CurrentPlayerPet.Clear();
        m_CurrentPlayerPet = null;
        // The counters are zeroed through their property setters, so LoginManager's shared values
        // are reset and each bound label is written too; the next panel reads zero points.
        AttackPoint = 0;
        DefencePoint = 0;
        HpPoint = 0;
        SpeedPoint = 0;
        MagicPoint = 0;
        EarthPoint = 0;
        WaterPoint = 0;
        FirePoint = 0;
        WindPoint = 0;
    }
    
    //进入游戏事件
    private void OnEnrerGameEvent(ENRER_GAME_TYPE type)
    {
        // Only the first-scene-loaded stage acts; any other stage passed to this handler is
        // ignored.
        if (type == ENRER_GAME_TYPE.LOAD_FIRST_Scene_FINISHED)
        {
            //先关闭loading
            Manager<LoginManager>.Instance.CloseLoading();
            //最后关闭窗口
            Close();
        }
    }   

    //角色创建属性
    private UICharacterEntity mCharacterEnity;
    /// <summary>
    /// The 28 portrait widgets in slot order, filled in OnShow so the click handlers can index
    /// them.
    /// </summary>
    private Com_PlayerHead[] m_PlayerHeads;
    /// <summary>
    /// Selection marker of the portrait last clicked; null until the first click, which lets the
    /// handler skip hiding a previous marker.
    /// </summary>
    private GameObject m_Select;
    /// <summary>
    /// Account slot passed to Open(int); compared against the saved account count to decide whether
    /// stored credentials exist for it.
    /// </summary>
    private int m_Index;

    private int m_RemainingPropertyPoint;
    /// <summary>
    /// Remaining status points; the setter also refreshes the remaining-point label, so assigning
    /// this property is how that display stays current.
    /// </summary>
    private int remainingPropertyPoint
    {
        get { return m_RemainingPropertyPoint; }
        set
        {
            m_RemainingPropertyPoint = value;

            m_Txt_Attr.text = m_RemainingPropertyPoint.ToString();
        }
    }
    /// <summary>
    /// Like the other point properties this keeps no field of its own: it reads and writes
    /// LoginManager's counter, and the private setter also writes the label, so values outlive a
    /// panel instance until OnDestroy zeroes them.
    /// </summary>
    public int MagicPoint
    {
        get { return Manager<LoginManager>.Instance.MagicPoint; }
        private set
        {
            Manager<LoginManager>.Instance.MagicPoint = value;
            m_Txt_Magic.text = value.ToString();
        }
    }
    public int HpPoint
    {
        get { return Manager<LoginManager>.Instance.HpPoint; }
        private set
        {
            Manager<LoginManager>.Instance.HpPoint = value;
            m_Txt_Hp.text = value.ToString();
        }
    }

    public int AttackPoint
    {
        get { return Manager<LoginManager>.Instance.AttackPoint; }
        private set
        {
            Manager<LoginManager>.Instance.AttackPoint = value;
            m_Txt_Attack.text = value.ToString();
        }
    }
    public int DefencePoint
    {
        get { return Manager<LoginManager>.Instance.DefencePoint; }
        private set
        {
            Manager<LoginManager>.Instance.DefencePoint = value;
            m_Txt_Defence.text = value.ToString();
        }
    }
    public int SpeedPoint
    {
        get { return Manager<LoginManager>.Instance.SpeedPoint; }
        private set
        {
            Manager<LoginManager>.Instance.SpeedPoint = value;
            m_Txt_Speed.text = value.ToString();
        }
    }
    /// <summary>
    /// The getter reads the input field directly, while the setter also copies the value to
    /// LoginManager; text typed by the player reaches LoginManager only when OnClickSubmit stores
    /// it.
    /// </summary>
    public string CharacterName
    {
        get { return m_ITxt_Name.text; }
        private set
        {
            Manager<LoginManager>.Instance.CharacterName = value;
            m_ITxt_Name.text = value;
        }
    }

    // 随机名字方法
    /// <summary>
    /// 随机取名字
    /// </summary>
    public void OnClickRandomName()
    {
        // Builds a name from three config tables, one random prefix, middle part and ending,
        // joined without separators.
        var preNames = Manager<cfg.ConfigManager>.Instance.GetTbNamePreConfig().DataList;
        var middleNames = Manager<cfg.ConfigManager>.Instance.GetTbNameMidConfig().DataList;
        var lastNames = Manager<cfg.ConfigManager>.Instance.GetTbNameEndConfig().DataList;
        // Random.Range with integer bounds excludes the upper bound, so each index lies in 0 to
        // Count - 1; an empty table gives index 0 and the lookup throws.
        int preIndex = UnityEngine.Random.Range(0, preNames.Count);
        int middleIndex = UnityEngine.Random.Range(0, middleNames.Count);
        int lastIndex = UnityEngine.Random.Range(0, lastNames.Count);
        // Assigning through CharacterName fills the input field and LoginManager at once.
        CharacterName = preNames[preIndex].Name + middleNames[middleIndex].Name + lastNames[lastIndex].Name;
    }

    /// <summary>
    /// 用户输入的数据非法，替换
    /// </summary>
    public void CharacterNameLengthLimitation()
    {
        // Runs the field text through WordFilter.filter with the arguments shown and writes its
        // output back into the field.
        string warningWord = string.Empty;
        WordFilter.filter(m_ITxt_Name.text, out warningWord, 1, false, false, "*");
        m_ITxt_Name.text = warningWord;
        // The filtered result is then cut to at most 6 characters; a result of "abcdefgh" leaves
        // "abcdef" in the field.
        if (m_ITxt_Name.text.Length > 6)
        {
            m_ITxt_Name.text = m_ITxt_Name.text.Substring(0, 6);
        }
    }

    //状态点数滑动条变化
    private void OnChangePropertySliderValue(float arg0, int type)
    {
        // Caps the moved status slider so the five counters never sum above 30. maxMum is 30 minus
        // the other four counters, and newValue is the slider value truncated to an integer.
        int maxMum = 0;
        int newValue = (int)arg0;
        switch (type)
        {
            case 0:
                maxMum = 30 - (AttackPoint + DefencePoint + SpeedPoint + MagicPoint);
                break;
            case 1:
                maxMum = 30 - (HpPoint + DefencePoint + SpeedPoint + MagicPoint);
                break;
            case 2:
                maxMum = 30 - (AttackPoint + HpPoint + SpeedPoint + MagicPoint);
                break;
            case 3:
                maxMum = 30 - (AttackPoint + DefencePoint + HpPoint + MagicPoint);
                break;
            case 4:
                maxMum = 30 - (AttackPoint + DefencePoint + SpeedPoint + HpPoint);
                break;
        }
        //计算可变化的值
        if (newValue > maxMum)
        {
            // Clamp example: attack 10, defence 5, speed 5 and magic 5 leave a cap of 5 for
            // health, so dragging health to 8 stores 5 and the remaining points become 0.
            newValue = maxMum;
        }
        // Writing the clamped value back snaps the slider handle; Unity's Slider raises
        // onValueChanged again when its value changes, which re-enters this method with the
        // clamped value and leaves the counters as they are.
        switch (type)
        {
            case 0:
                HpPoint = newValue;
                m_USld_HP.value = newValue;
                break;
            case 1:
                AttackPoint = newValue;
                m_USld_Attack.value = newValue;
                break;
            case 2:
                DefencePoint = newValue;
                m_USld_Defence.value = newValue;
                break;
            case 3:
                SpeedPoint = newValue;
                m_USld_Speed.value = newValue;
                break;
            case 4:
                MagicPoint = newValue;
                m_USld_Magic.value = newValue;
                break;
        }
        //计算剩余值
        remainingPropertyPoint = 30 - (HpPoint + AttackPoint + DefencePoint + SpeedPoint + MagicPoint);
    }
    //角色创建属性   
    private int m_RemainingAttributePoint;
    /// <summary>
    /// Remaining element points; the setter refreshes the element label with the new value.
    /// </summary>
    private int remainingAttributePoint
    {
        get { return m_RemainingAttributePoint; }
        set
        {
            m_RemainingAttributePoint = value;

            m_Txt_Element.text = m_RemainingAttributePoint.ToString();
        }
    }
    /// <summary>
    /// Element counter stored on LoginManager like the status counters; the setter also updates the
    /// earth label.
    /// </summary>
    public int EarthPoint
    {
        get { return Manager<LoginManager>.Instance.EarthPoint; }
        private set
        {
            Manager<LoginManager>.Instance.EarthPoint = value;
            m_Txt_Earth.text = value.ToString();
        }
    }
    public int WaterPoint
    {
        get { return Manager<LoginManager>.Instance.WaterPoint; }
        private set
        {
            Manager<LoginManager>.Instance.WaterPoint = value;
            m_Txt_Water.text = value.ToString();
        }
    }
    public int FirePoint
    {
        get { return Manager<LoginManager>.Instance.FirePoint; }
        private set
        {
            Manager<LoginManager>.Instance.FirePoint = value;
            m_Txt_Fire.text = value.ToString();
        }
    }
    public int WindPoint
    {
        get { return Manager<LoginManager>.Instance.WindPoint; }
        private set
        {
            Manager<LoginManager>.Instance.WindPoint = value;
            m_Txt_Wind.text = value.ToString();
        }
    }
    //五行属性滑动条变化
    private void OnChangeProperty1SliderValue(float arg0, int type)
    {

        // Handles the four element sliders against a budget of 10. Earth and fire exclude each
        // other, as do water and wind: moving a slider while its opposite holds points forces it
        // back to 0. Otherwise, if the new value plus one of the two other counters exceeds 10,
        // that counter is lowered to make room. The moved counter and slider are then written and
        // the remaining points recomputed.
        int newValue = (int)arg0;
        switch (type)
        {
            // Earth: held at 0 while fire has points; at most one of water and wind is lowered,
            // since the checks form an else-if chain and water is tested first.
            case 0:
                if (FirePoint > 0)//火
                {
                    newValue = 0;
                }
                else if (WaterPoint + newValue > 10)//水
                {
                    // Example with fire and wind at 0: water 7 and earth dragged to 5 gives 12 >
                    // 10, so water drops to 3, earth becomes 5 and the remaining points become 2.
                    WaterPoint = 10 - newValue;
                    // Setting this slider fires its own handler, which runs the water branch with
                    // the lowered value before this call continues.
                    m_USld_Water.value = WaterPoint;
                }
                else if (WindPoint + newValue > 10)//风
                {
                    WindPoint = 10 - newValue;
                    m_USld_Wind.value = WindPoint;
                }
                break;
            // Water: held at 0 while wind has points; otherwise earth, then fire, is lowered when
            // the sum would pass 10.
            case 1:
                if (WindPoint > 0)//风
                {
                    newValue = 0;
                }
                else if (EarthPoint + newValue > 10)//土
                {
                    EarthPoint = 10 - newValue;
                    m_USld_Earth.value = EarthPoint;
                }
                else if (FirePoint + newValue > 10)//火
                {
                    FirePoint = 10 - newValue;
                    m_USld_Fire.value = FirePoint;
                }
                break;
            // Fire: held at 0 while earth has points; otherwise water, then wind, is lowered when
            // the sum would pass 10.
            case 2:
                if (EarthPoint > 0)//土
                {
                    newValue = 0;
                }
                else if (WaterPoint + newValue > 10)//水
                {
                    WaterPoint = 10 - newValue;
                    m_USld_Water.value = WaterPoint;
                }
                else if (WindPoint + newValue > 10)//风
                {
                    WindPoint = 10 - newValue;
                    m_USld_Wind.value = WindPoint;
                }
                break;
            // Wind: held at 0 while water has points; otherwise fire, then earth, is lowered when
            // the sum would pass 10.
            case 3:
                if (WaterPoint > 0)//水
                {
                    newValue = 0;
                }
                else if (FirePoint + newValue > 10)//火
                {
                    FirePoint = 10 - newValue;
                    m_USld_Fire.value = FirePoint;
                }
                else if (EarthPoint + newValue > 10)//土
                {
                    EarthPoint = 10 - newValue;
                    m_USld_Earth.value = EarthPoint;
                }
                break;
        }
        // Stores the possibly zeroed value and writes it to the slider, so a blocked slider snaps
        // back to 0.
        switch (type)
        {
            case 0:
                EarthPoint = newValue;
                m_USld_Earth.value = newValue;
                break;
            case 1:
                WaterPoint = newValue;
                m_USld_Water.value = newValue;
                break;
            case 2:
                FirePoint = newValue;
                m_USld_Fire.value = newValue;
                break;
            case 3:
                WindPoint = newValue;
                m_USld_Wind.value = newValue;
                break;
        }
        // Recomputed from all four counters, so any counter lowered above is counted too.
        remainingAttributePoint = 10 - (EarthPoint + WaterPoint + FirePoint + WindPoint);
    }

    //创建角色 切换招式
    private void InitPlayerPet()
    {
        // Rebuilds the action list from LoginManager's current animation id using fixed offsets;
        // for id 102 the list is 102, 100, 101, 103, 104, 105.
        m_CurrentPlayerPet.Clear();
        // Starting at index 1 means the first press of the moves button plays the id - 2 entry
        // rather than the id already shown.
        currentPetAnimation = 1;
        m_CurrentPlayerPet.Add(Manager<LoginManager>.Instance.CurrentAnimationId);//攻击动作
        m_CurrentPlayerPet.Add(Manager<LoginManager>.Instance.CurrentAnimationId - 2);//战败动作
        m_CurrentPlayerPet.Add(Manager<LoginManager>.Instance.CurrentAnimationId - 1);//状态动作
        m_CurrentPlayerPet.Add(Manager<LoginManager>.Instance.CurrentAnimationId + 1);//死亡动作
        m_CurrentPlayerPet.Add(Manager<LoginManager>.Instance.CurrentAnimationId + 2);//等待动作
        m_CurrentPlayerPet.Add(Manager<LoginManager>.Instance.CurrentAnimationId + 3);//特效动作
    }
    
    /// <summary>
    /// 切换招式方法
    /// </summary>
    private void OnClickArms()
    {
        // Each press plays the current entry of m_CurrentPlayerPet, then moves on to the next,
        // wrapping after the last.
        mCharacterEnity.SetData((int)m_CurrentPlayerPet[currentPetAnimation], false, -1);
        // With six entries, index 5 becomes (5 + 1) % 6 = 0, and the cycle then continues from 1.
        currentPetAnimation = (currentPetAnimation + 1) % m_CurrentPlayerPet.Count;
    }
    
    /// <summary>
    /// Closes the panel; shared by the close button and the backdrop button.
    /// </summary>
    public void OnClickClose()
    {
        Close();
    }
    //确定
    public void OnClickSubmit()
    {
        // Checks run in order, and each failure shows a tip, plays sound 220 and returns: empty
        // name, any whitespace character, status total not 30, element total not 10. Only when all
        // pass is the name stored and the account step started, followed by sound 217.
        if (string.IsNullOrEmpty(m_ITxt_Name.text))
        {
            Manager<NotifyManager>.Instance.Tip("没有输入名字！",false);
            Singleton<AudioUtil>.Instance.PlaySE(220);
            return;
        }
        string name = m_ITxt_Name.text;
        // Rejects a name containing any character char.IsWhiteSpace accepts, inner spaces
        // included, not only leading or trailing ones.
        for (int i = 0; i < name.Length; i++)
        {
            if (char.IsWhiteSpace(name[i]))
            {
                Manager<NotifyManager>.Instance.Tip("名字里面不可以有空白！",false);
                Singleton<AudioUtil>.Instance.PlaySE(220);
                return;
            }
        }
        // Copies the slider positions, truncated to integers, into LoginManager before the totals
        // are checked, so a failed check still leaves these values written.
        Manager<LoginManager>.Instance.HpPoint = (int)m_USld_HP.value;
        Manager<LoginManager>.Instance.AttackPoint = (int)m_USld_Attack.value;
        Manager<LoginManager>.Instance.DefencePoint = (int)m_USld_Defence.value;
        Manager<LoginManager>.Instance.SpeedPoint = (int)m_USld_Speed.value;
        Manager<LoginManager>.Instance.MagicPoint = (int)m_USld_Magic.value;
        Manager<LoginManager>.Instance.EarthPoint = (int)m_USld_Earth.value;
        Manager<LoginManager>.Instance.WaterPoint = (int)m_USld_Water.value;
        Manager<LoginManager>.Instance.FirePoint = (int)m_USld_Fire.value;
        Manager<LoginManager>.Instance.WindPoint = (int)m_USld_Wind.value;
        // Every point must be spent: the status sum must be exactly 30 and the element sum exactly
        // 10; for example 10 + 5 + 5 + 5 + 4 = 29 is rejected.
        if (Manager<LoginManager>.Instance.HpPoint + Manager<LoginManager>.Instance.AttackPoint + Manager<LoginManager>.Instance.DefencePoint + Manager<LoginManager>.Instance.SpeedPoint + Manager<LoginManager>.Instance.MagicPoint != 30)
        {
            Manager<NotifyManager>.Instance.Tip("请将状态的点数分配完毕！",false);
            Singleton<AudioUtil>.Instance.PlaySE(220);
            return;
        }
        if (Manager<LoginManager>.Instance.EarthPoint + Manager<LoginManager>.Instance.WaterPoint + Manager<LoginManager>.Instance.FirePoint + Manager<LoginManager>.Instance.WindPoint != 10)
        {
            Manager<NotifyManager>.Instance.Tip("请将属性的点数分配完毕！",false);
            Singleton<AudioUtil>.Instance.PlaySE(220);
            return;
        }
        // The typed name is copied to LoginManager here, after every check has passed.
        Manager<LoginManager>.Instance.CharacterName = m_ITxt_Name.text;
        AddNewAccount();
        Singleton<AudioUtil>.Instance.PlaySE(217);
    }
    /// <summary>
    /// An existing slot supplies PlayerDataHolder's credentials. With the network available the
    /// creation is then reported straight away. Otherwise CreateNewFlag is raised, a loading screen
    /// opens with 5f and a connection-timeout message, and a connection is started.
    /// </summary>
    private void AddNewAccount()
    {
        // m_Index is the account slot given to Open(int). The empty create slot comes right after
        // the saved accounts, so it holds no account to read.
        if (m_Index < Singleton<DataCenterHotfix>.Instance.Account.Count)
        {
            PlayerDataHolder.accountId = Singleton<DataCenterHotfix>.Instance.Account[m_Index].cdkey;
            PlayerDataHolder.accountPwd = Singleton<DataCenterHotfix>.Instance.Account[m_Index].pass;
        }
        if (NetworkManager.isAvaliable)
        {
            Manager<LoginManager>.Instance.SendCreateSuccess();
        }
        else
        {
            Manager<LoginManager>.Instance.CreateNewFlag = true;
            Manager<LoginManager>.Instance.OpenLoading(5f,"服务器连接超时",null);
            Manager<NetManager>.Instance.Connect();
        }
    }

    /// <summary>
    /// Handles a JSON reply for an account operation and acts only when flg is true. State 0 shows
    /// the server message and closes loading, 1 adopts the returned credentials and connects, 2
    /// replaces the saved account list and continues with the slot chosen by m_Index. Any other
    /// state does nothing.
    /// </summary>
    private void OnAddAccountCallback(bool flg, string json)
    {
        if (flg)
        {
            // Deserialised with Newtonsoft.Json; the fields read below are state, msg, name, pass
            // and roles.
            OperationAccount operationAccount = JsonConvert.DeserializeObject<OperationAccount>(json);
            if (operationAccount.state == 0)
            {
                //错误提示
                Manager<NotifyManager>.Instance.Tip(operationAccount.msg,false);
                Manager<LoginManager>.Instance.CloseLoading();
                return;
            }
            if (operationAccount.state == 1)
            {
                //调登录请求
                PlayerDataHolder.accountId = operationAccount.name;
                PlayerDataHolder.accountPwd = operationAccount.pass;
                // The flag is raised before Connect, matching the offline branch of AddNewAccount.
                Manager<LoginManager>.Instance.CreateNewFlag = true;
                Manager<NetManager>.Instance.Connect();
                return;
            }
            if (operationAccount.state == 2)
            {
                //返回当前账号下区服最近登录角色
                Singleton<DataCenterHotfix>.Instance.Account.Clear();
                // The saved list is rebuilt from roles in reply order, so m_Index now indexes the
                // server's list.
                foreach (var item in operationAccount.roles)
                {
                    Singleton<DataCenterHotfix>.Instance.Account.Add(item);
                }
                // The slot must exist and carry a non-empty cdkey; otherwise an error tip is shown
                // and loading closed. With two roles returned and m_Index 2, the else branch runs.
                if (m_Index < Singleton<DataCenterHotfix>.Instance.Account.Count && !string.IsNullOrEmpty(Singleton<DataCenterHotfix>.Instance.Account[m_Index].cdkey))
                {
                    // 进入已有账号
                    PlayerDataHolder.accountId = Singleton<DataCenterHotfix>.Instance.Account[m_Index].cdkey;
                    PlayerDataHolder.accountPwd = Singleton<DataCenterHotfix>.Instance.Account[m_Index].pass;
                    // The same network branch as AddNewAccount: report creation when available,
                    // otherwise flag, show loading and connect.
                    if (NetworkManager.isAvaliable)
                    {
                        Manager<LoginManager>.Instance.SendCreateSuccess();
                    }
                    else
                    {
                        Manager<LoginManager>.Instance.CreateNewFlag = true;
                        Manager<LoginManager>.Instance.OpenLoading(5f,"服务器连接超时",null);
                        Manager<NetManager>.Instance.Connect();
                    }
                }
                else
                {
                    Manager<NotifyManager>.Instance.Tip("创建角色数据异常,请联系客服",false);
                    Manager<LoginManager>.Instance.CloseLoading();
                }
            }
        }
    }

    //创建角色
    private void ShowRoleDraw(uint roldIconId)
    {
        //当前角色ID
        Manager<LoginManager>.Instance.CurrentAnimationId = roldIconId;
        // Selecting a portrait resets the color offset, so the chosen character starts on its
        // first color; the preview then shows the new id and the action list is rebuilt from it.
        m_CurrentColorNum = 0;//默认颜色
        mCharacterEnity.SetData((int)roldIconId, false, -1);
        InitPlayerPet();
    }

    /// <summary>
    /// 切换角色颜色
    /// </summary>
    public void OnClickChangeRoleColor()
    {
        // Each press moves both the color offset and the animation id by 6. After 18 comes 24,
        // which trips the reset: the offset returns to 0 and the id drops by 4 * 6 = 24, back to
        // the base. Starting at 102 the ids run 108, 114, 120, then 102.
        m_CurrentColorNum += 6;
        Manager<LoginManager>.Instance.CurrentAnimationId += 6;
        if (m_CurrentColorNum > 18)
        {
            m_CurrentColorNum = 0;
            Manager<LoginManager>.Instance.CurrentAnimationId = Manager<LoginManager>.Instance.CurrentAnimationId - 4 * 6;
        }
        // The action list is rebuilt from the recolored id before the preview switches to it, so
        // the moves button then cycles that color's actions.
        InitPlayerPet();
        mCharacterEnity.SetData((int)Manager<LoginManager>.Instance.CurrentAnimationId, false, -1);
    }
    
    /// <summary>
    /// 方向调整
    /// </summary>
    private void OnClickDirectionCallback()
    {
        // Each press calls Rotate(true) on the preview entity's display system.
        mCharacterEnity.UIDisplaySys.Rotate(true);
    }
}
