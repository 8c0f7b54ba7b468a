/*
 * Drives a gathering panel for one character, chosen by uid, across three gathering pages.
 * Open(uid, info) stores the server's area data and shows the panel, and OnShow wires every
 * button, toggle and item slot before drawing with RefreshUi. Each server reply, arriving through
 * OnEvent or after a SendArea request, replaces m_Info and redraws through RefreshUi and
 * OnRefreshed. Update runs a countdown to the end of the active gathering and polls for fresh data
 * every sixty seconds. The selected page index and the selected backpack slot are shared by the
 * tab, start, delete and take-out handlers, which send them to the server as 1-based numbers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Hotfix_UI;
using cfg;
using cfg.Other;

/// <summary>
/// Each control reference is filled from the collector by a fixed position in InitGeneralObjects,
/// so that order must match the prefab's ReferenceMap; OnShow must run after it because it reads
/// those references.
/// </summary>
public class CollectionPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/collectionpanel/collectionpanel.prefab";//资源路径


    //菜单栏
    private Com_CollectionMenu[] m_LeftButton;
    /// <summary>
    /// Background objects for the three pages, indexed like the tab buttons; only the current
    /// page's object is active.
    /// </summary>
    private GameObject[] m_BackObjs;
    /// <summary>
    /// The page background that is currently shown, kept so that switching tabs can hide it first.
    /// </summary>
    private GameObject m_CountObj;

    //物品栏
    private Com_Item[] m_CoorItems;

    //背包
    private Com_Item[] m_BackPacks;

    private GameObject m_SelectItemObj;//选中物品
    /// <summary>
    /// -1 means no usable backpack item is selected; the delete and take-out handlers check it
    /// before sending anything.
    /// </summary>
    private int m_SelectItemIndex = -1;//选中背包物品索引
    /// <summary>
    /// An absolute deadline on Time.realtimeSinceStartup, equal to the reply's remaining Time plus
    /// the clock when it was received; Update subtracts the clock from it to get the seconds left.
    /// </summary>
    private float cardCount;//定时路由返回计数
    /// <summary>
    /// An absolute deadline on the same clock; once it passes, Update requests data again and moves
    /// the deadline sixty seconds ahead.
    /// </summary>
    private float submitCount;//定时重新请求数据计数
    /// <summary>
    /// Zero-based page index that selects the Level, Exp, Nextexp and Item lists; the start request
    /// sends it plus one.
    /// </summary>
    private int selectPageIndex = 1;//当前选中页数
    private Proto_SC_AREA m_Info;
    private string m_Uid;

    /// <summary>
    /// True only between Open(uid, info) and the end of OnShow, so OnChangeUid calls made in that
    /// window skip the level check and the data request.
    /// </summary>
    private bool isOpen;

    public CollectionPanel() : base(EUILayer.TipMin)
    {
        customRepelGroupId = 511;
    }
    #region 自动化工具生成
    public ReferenceCollector collector;
    public Button m_Btn_Background;
    public TextMeshProUGUI m_Txt_Title;
    public GameObject m_Obj_Main;
    public Com_CollectionMenu m_Com_Menu1;
    public Com_CollectionMenu m_Com_Menu2;
    public Com_CollectionMenu m_Com_Menu3;
    public CustomButton m_Btn_Manual;
    public GameObject m_Obj_Back1;
    public GameObject m_Obj_Back2;
    public GameObject m_Obj_Back3;
    public Com_UICharacterDisplay m_Com_UICharacterDisplay;
    public Image m_Img_Status;
    public Com_CollenctTable m_Com_Level;
    public Com_CollenctTable m_Com_Exp;
    public Com_CollenctTable m_Com_Time;
    public Com_CollenctTable m_Com_Coordinates;
    public Com_CollenctTable m_Com_Status;
    public Image m_Img_CollectionStatus;
    public Com_Item m_Com_AddItem;
    public Com_Item m_Com_CoorItem1;
    public Com_Item m_Com_CoorItem2;
    public Com_Item m_Com_CoorItem3;
    public Com_Item m_Com_CoorItem4;
    public Com_Item m_Com_CoorItem5;
    public Com_Item m_Com_CoorItem6;
    public TextMeshProUGUI m_Txt_BackPackNum;
    public Com_Item m_Com_BackPackItem1;
    public Com_Item m_Com_BackPackItem2;
    public Com_Item m_Com_BackPackItem3;
    public Com_Item m_Com_BackPackItem4;
    public Com_Item m_Com_BackPackItem5;
    public Com_Item m_Com_BackPackItem6;
    public CustomButton m_Btn_AddTime;
    public CustomButton m_Btn_GiveItem;
    public CustomButton m_Btn_DelItem;
    public CustomButton m_Btn_Stop;
    public CustomButton m_Btn_Start;
    public CustomButton m_Btn_Tip;
    public CustomButton m_Btn_IsPutInBagBtn;
    public GameObject m_Obj_PutInBagSelected;
    public CustomButton m_Btn_Close;
    public Com_Mulit m_Com_Mulit;
    public Com_Currency m_Currency;
    public GameObject m_Obj_TabList;
    public CustomToggle m_Tog_Tab_1;
    public CustomToggle m_Tog_Tab_2;
    public CustomToggle m_Tog_Tab_3;
    public CustomToggle m_Tog_Tab_4;
    public CustomToggle m_Tog_Tab_5;
    public Com_Tips m_Com_Tips;

    /// <summary>
    /// Does nothing if the object has no ReferenceCollector.
    /// </summary>
    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector rc = collectorObj.GetComponent<ReferenceCollector>();
        if (rc != null)
        {
            InitGeneralObjects(rc);
        }
    }

    /// <summary>
    /// Plain controls are cast straight from the array, while sub-components are built here and
    /// bound to their own exported roots, so a wrong slot leaves a null field or a broken
    /// component.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] refs = collector.ReferenceMap;
        m_Btn_Background = refs[0] as Button;
        m_Txt_Title = refs[1] as TextMeshProUGUI;
        m_Obj_Main = refs[2] as GameObject;
        m_Com_Menu1 = new Com_CollectionMenu();
        m_Com_Menu1.InitGeneralObjects(refs[3] as ExportUI);
        m_Com_Menu2 = new Com_CollectionMenu();
        m_Com_Menu2.InitGeneralObjects(refs[4] as ExportUI);
        m_Com_Menu3 = new Com_CollectionMenu();
        m_Com_Menu3.InitGeneralObjects(refs[5] as ExportUI);
        m_Btn_Manual = refs[6] as CustomButton;
        m_Obj_Back1 = refs[7] as GameObject;
        m_Obj_Back2 = refs[8] as GameObject;
        m_Obj_Back3 = refs[9] as GameObject;
        m_Com_UICharacterDisplay = new Com_UICharacterDisplay();
        m_Com_UICharacterDisplay.InitGeneralObjects(refs[10] as ExportUI);
        m_Img_Status = refs[11] as Image;
        m_Com_Level = new Com_CollenctTable();
        m_Com_Level.InitGeneralObjects(refs[12] as ExportUI);
        m_Com_Exp = new Com_CollenctTable();
        m_Com_Exp.InitGeneralObjects(refs[13] as ExportUI);
        m_Com_Time = new Com_CollenctTable();
        m_Com_Time.InitGeneralObjects(refs[14] as ExportUI);
        m_Com_Coordinates = new Com_CollenctTable();
        m_Com_Coordinates.InitGeneralObjects(refs[15] as ExportUI);
        m_Com_Status = new Com_CollenctTable();
        m_Com_Status.InitGeneralObjects(refs[16] as ExportUI);
        m_Img_CollectionStatus = refs[17] as Image;
        m_Com_AddItem = new Com_Item();
        m_Com_AddItem.InitGeneralObjects(refs[18] as ExportUI);
        m_Com_CoorItem1 = new Com_Item();
        m_Com_CoorItem1.InitGeneralObjects(refs[19] as ExportUI);
        m_Com_CoorItem2 = new Com_Item();
        m_Com_CoorItem2.InitGeneralObjects(refs[20] as ExportUI);
        m_Com_CoorItem3 = new Com_Item();
        m_Com_CoorItem3.InitGeneralObjects(refs[21] as ExportUI);
        m_Com_CoorItem4 = new Com_Item();
        m_Com_CoorItem4.InitGeneralObjects(refs[22] as ExportUI);
        m_Com_CoorItem5 = new Com_Item();
        m_Com_CoorItem5.InitGeneralObjects(refs[23] as ExportUI);
        m_Com_CoorItem6 = new Com_Item();
        m_Com_CoorItem6.InitGeneralObjects(refs[24] as ExportUI);
        m_Txt_BackPackNum = refs[25] as TextMeshProUGUI;
        m_Com_BackPackItem1 = new Com_Item();
        m_Com_BackPackItem1.InitGeneralObjects(refs[26] as ExportUI);
        m_Com_BackPackItem2 = new Com_Item();
        m_Com_BackPackItem2.InitGeneralObjects(refs[27] as ExportUI);
        m_Com_BackPackItem3 = new Com_Item();
        m_Com_BackPackItem3.InitGeneralObjects(refs[28] as ExportUI);
        m_Com_BackPackItem4 = new Com_Item();
        m_Com_BackPackItem4.InitGeneralObjects(refs[29] as ExportUI);
        m_Com_BackPackItem5 = new Com_Item();
        m_Com_BackPackItem5.InitGeneralObjects(refs[30] as ExportUI);
        m_Com_BackPackItem6 = new Com_Item();
        m_Com_BackPackItem6.InitGeneralObjects(refs[31] as ExportUI);
        m_Btn_AddTime = refs[32] as CustomButton;
        m_Btn_GiveItem = refs[33] as CustomButton;
        m_Btn_DelItem = refs[34] as CustomButton;
        m_Btn_Stop = refs[35] as CustomButton;
        m_Btn_Start = refs[36] as CustomButton;
        m_Btn_Tip = refs[37] as CustomButton;
        m_Btn_IsPutInBagBtn = refs[38] as CustomButton;
        m_Obj_PutInBagSelected = refs[39] as GameObject;
        m_Btn_Close = refs[40] as CustomButton;
        m_Com_Mulit = new Com_Mulit();
        m_Com_Mulit.InitGeneralObjects(refs[41] as ExportUI);
        m_Currency = new Com_Currency();
        m_Currency.InitGeneralObjects(refs[42] as ExportUI);
        m_Obj_TabList = refs[43] as GameObject;
        m_Tog_Tab_1 = refs[44] as CustomToggle;
        m_Tog_Tab_2 = refs[45] as CustomToggle;
        m_Tog_Tab_3 = refs[46] as CustomToggle;
        m_Tog_Tab_4 = refs[47] as CustomToggle;
        m_Tog_Tab_5 = refs[48] as CustomToggle;
        m_Com_Tips = new Com_Tips();
        m_Com_Tips.InitGeneralObjects(refs[49] as ExportUI);
    }

    /// <summary>
    /// Sub-components are cleared before their fields are nulled, so this must run while they are
    /// still set; calling it twice would dereference null.
    /// </summary>
    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Background = null;
        m_Txt_Title = null;
        m_Obj_Main = null;
        m_Com_Menu1.ClearGeneralObjects();
        m_Com_Menu1 = null;
        m_Com_Menu2.ClearGeneralObjects();
        m_Com_Menu2 = null;
        m_Com_Menu3.ClearGeneralObjects();
        m_Com_Menu3 = null;
        m_Btn_Manual = null;
        m_Obj_Back1 = null;
        m_Obj_Back2 = null;
        m_Obj_Back3 = null;
        m_Com_UICharacterDisplay.ClearGeneralObjects();
        m_Com_UICharacterDisplay = null;
        m_Img_Status = null;
        m_Com_Level.ClearGeneralObjects();
        m_Com_Level = null;
        m_Com_Exp.ClearGeneralObjects();
        m_Com_Exp = null;
        m_Com_Time.ClearGeneralObjects();
        m_Com_Time = null;
        m_Com_Coordinates.ClearGeneralObjects();
        m_Com_Coordinates = null;
        m_Com_Status.ClearGeneralObjects();
        m_Com_Status = null;
        m_Img_CollectionStatus = null;
        m_Com_AddItem.ClearGeneralObjects();
        m_Com_AddItem = null;
        m_Com_CoorItem1.ClearGeneralObjects();
        m_Com_CoorItem1 = null;
        m_Com_CoorItem2.ClearGeneralObjects();
        m_Com_CoorItem2 = null;
        m_Com_CoorItem3.ClearGeneralObjects();
        m_Com_CoorItem3 = null;
        m_Com_CoorItem4.ClearGeneralObjects();
        m_Com_CoorItem4 = null;
        m_Com_CoorItem5.ClearGeneralObjects();
        m_Com_CoorItem5 = null;
        m_Com_CoorItem6.ClearGeneralObjects();
        m_Com_CoorItem6 = null;
        m_Txt_BackPackNum = null;
        m_Com_BackPackItem1.ClearGeneralObjects();
        m_Com_BackPackItem1 = null;
        m_Com_BackPackItem2.ClearGeneralObjects();
        m_Com_BackPackItem2 = null;
        m_Com_BackPackItem3.ClearGeneralObjects();
        m_Com_BackPackItem3 = null;
        m_Com_BackPackItem4.ClearGeneralObjects();
        m_Com_BackPackItem4 = null;
        m_Com_BackPackItem5.ClearGeneralObjects();
        m_Com_BackPackItem5 = null;
        m_Com_BackPackItem6.ClearGeneralObjects();
        m_Com_BackPackItem6 = null;
        m_Btn_AddTime = null;
        m_Btn_GiveItem = null;
        m_Btn_DelItem = null;
        m_Btn_Stop = null;
        m_Btn_Start = null;
        m_Btn_Tip = null;
        m_Btn_IsPutInBagBtn = null;
        m_Obj_PutInBagSelected = null;
        m_Btn_Close = null;
        m_Com_Mulit.ClearGeneralObjects();
        m_Com_Mulit = null;
        m_Currency.ClearGeneralObjects();
        m_Currency = null;
        m_Obj_TabList = null;
        m_Tog_Tab_1 = null;
        m_Tog_Tab_2 = null;
        m_Tog_Tab_3 = null;
        m_Tog_Tab_4 = null;
        m_Tog_Tab_5 = null;
        m_Com_Tips.ClearGeneralObjects();
        m_Com_Tips = null;
    }
    #endregion


    public string GetResPath()
    {
        return RESPATH;
    }
    /// <summary>
    /// isOpen is set before Open() so that the uid callback fired during OnShow keeps this uid and
    /// does not send a duplicate request.
    /// </summary>
    public void Open(string uid, Proto_SC_AREA _info)
    {
        m_Info = _info;
        m_Uid = uid;
        isOpen = true;
        Open();
    }
    //初始化
    protected override void OnShow()
    {
        // Static title text; everything else on the panel is drawn from m_Info.
        m_Txt_Title.text = "采 集";

        //事件监听
        TrustEventHandle(Manager<CollectionManager>.Instance.OnEvent.Add(OnEvent));
        PlayerDataHolder.OnPlayerDataChanged += OnPlayerDataChanged;
        //按钮相关监听
        m_Btn_Background.onClick.AddListener(Close);
        m_Btn_Close.onClick.AddListener(Close);

        //初始化物品背景
        m_BackObjs = new GameObject[3];
        m_BackObjs[0] = m_Obj_Back1;
        m_BackObjs[1] = m_Obj_Back2;
        m_BackObjs[2] = m_Obj_Back3;
        
        //收集采集道具列表
        m_CoorItems = new Com_Item[6];
        m_CoorItems[0] = m_Com_CoorItem1;
        m_CoorItems[1] = m_Com_CoorItem2;
        m_CoorItems[2] = m_Com_CoorItem3;
        m_CoorItems[3] = m_Com_CoorItem4;
        m_CoorItems[4] = m_Com_CoorItem5;
        m_CoorItems[5] = m_Com_CoorItem6;

        //收集背包列表物品
        m_BackPacks = new Com_Item[6];
        m_BackPacks[0] = m_Com_BackPackItem1;
        m_BackPacks[1] = m_Com_BackPackItem2;
        m_BackPacks[2] = m_Com_BackPackItem3;
        m_BackPacks[3] = m_Com_BackPackItem4;
        m_BackPacks[4] = m_Com_BackPackItem5;
        m_BackPacks[5] = m_Com_BackPackItem6;

        characterDisplay = UICharacterDisplay.Create(m_Com_UICharacterDisplay, true);

        mImgStatusAnimator = m_Img_Status.gameObject.GetComponent<SimpleAnimator>();

        //查看手册
        m_Btn_Manual.onClick.AddListener(() =>
        {
            // The manual panel receives all page levels at once.
            UIManager.GetUIPanel<collectionTipPanel>().Open(m_Info.Level);
        });
        //删除物品
        m_Btn_DelItem.onClick.AddListener(() =>
        {
            // Only a backpack slot holding a usable item sets the index, so the confirmation
            // appears only then.
            if (m_SelectItemIndex > -1)
            {
                Manager<NotifyManager>.Instance.ShowMessageBox("此功能用于删除无用物品\n删除后不可恢复，确定要删除吗？", "", () =>
                {
                    // The slot is sent as 1-based: the first backpack slot, index 0, goes out as
                    // 1.
                    Manager<CollectionManager>.Instance.SendArea("删除物品", m_Uid, m_SelectItemIndex + 1, 0, -1);
                });
            }
            else
            {
                Manager<NotifyManager>.Instance.Tip("您未选择需要删除的物品");
            }
        });


        m_LeftButton = new Com_CollectionMenu[3];
        m_LeftButton[0] = m_Com_Menu1;
        m_LeftButton[1] = m_Com_Menu2;
        m_LeftButton[2] = m_Com_Menu3;
        // index is copied so each closure keeps its own page; the loop variable would be shared
        // otherwise.
        for(int i = 0; i < m_LeftButton.Length; i++)
        {
            int index = i;
            var toggle = m_LeftButton[i].Toggle;
            toggle.onValueChanged.AddListener((bool ison) =>
            {
                m_LeftButton[index].SetOnClickTogge(ison);
                OmClickLeftButton(ison, index);
            });
            // Starts every tab off so that the isOn = true set later in RefreshUi counts as a
            // change and fires the handler.
            toggle.isOn = false;
        }

        m_Com_AddItem.Button.onClick = (GameObject a) =>
        {
            // A visible add marker means no gathering tool is equipped, so the click opens the
            // item chooser; otherwise it asks to remove the current tool.
            if (m_Com_AddItem.m_Obj_Add.activeSelf)
            {
                Manager<ItemManager>.Instance.OpenChoseItem("筛选道具", 2, m_Uid);
            }
            else
            {
                Manager<NotifyManager>.Instance.ShowMessageBox("您是否取下[" + m_Info.Needitem.Name + "]道具？", "", () =>
                {
                    Manager<CollectionManager>.Instance.SendArea("取出需要道具", m_Uid);
                }, "取 下", "");
            }
        };

        for (int i = 0; i < m_CoorItems.Length; i++)
        {
            int index = i;
            // Clicking a gathering slot moves the highlight and shows item details but leaves
            // m_SelectItemIndex unchanged, so delete and take-out still act on the last backpack
            // choice.
            m_CoorItems[i].Button.onClick = (GameObject a) =>
            {
                if (m_SelectItemObj != null) m_SelectItemObj.SetActive(false);
                m_SelectItemObj = m_CoorItems[index].m_Obj_Select;
                m_SelectItemObj.SetActive(true);
                if (m_CoorItems[index].ItemInfo != null && m_CoorItems[index].ItemInfo.UseFlag)
                {
                    Manager<ItemManager>.Instance.ShowItemTemplate(m_CoorItems[index].ItemInfo.Id);
                }
            };
        }
        for (int i = 0; i < m_BackPacks.Length; i++)
        {
            int index = i;
            m_BackPacks[i].Button.onClick = (GameObject a) =>
            {
                // The sixth backpack slot only shows a tip and never becomes the selection or the
                // highlight.
                if (index == 5)
                {
                    Manager<NotifyManager>.Instance.Tip("暂未开放");
                    return;
                }
                if (m_SelectItemObj) m_SelectItemObj.SetActive(false);
                m_SelectItemObj = m_BackPacks[index].m_Obj_Select;
                m_SelectItemObj.SetActive(true);
                // Only a slot with a usable item becomes the selection; an empty slot resets the
                // index to -1, so the next delete or take-out shows the "not selected" tip.
                if (m_BackPacks[index].ItemInfo != null && m_BackPacks[index].ItemInfo.UseFlag)
                {
                    Manager<ItemManager>.Instance.ShowItemTemplate(m_BackPacks[index].ItemInfo.Id);
                    m_SelectItemIndex = index;
                }
                else
                {
                    m_SelectItemIndex = -1;
                }

            };
        }

        //取物
        m_Btn_GiveItem.onClick.AddListener(OnClickGiveItemCallback);
        m_Btn_IsPutInBagBtn.onClick.AddListener(OnClickIsPutInBagCallback);
        // The marker is active while IsPutInBag is false, matching the toggle callback.
        m_Obj_PutInBagSelected.SetActive(!Manager<CollectionManager>.Instance.IsPutInBag);

        m_Btn_Start.onClick.AddListener(() =>
        {
            // Flg 0 means idle and 1 to 3 name the running page, so any running gathering blocks a
            // new start; Flg 2 names the second label.
            if (m_Info.Flg != 0)
            {
                string[] mapName = new string[] { "[伐木]", "[狩猎]", "[挖掘]" };
                Manager<NotifyManager>.Instance.Tip("请先停止【" + mapName[m_Info.Flg - 1] + "】");
                return;
            }
            // The page is sent 1-based, the same scale as Flg, so starting page 0 should later
            // come back as Flg 1.
            Manager<CollectionManager>.Instance.SendArea("开始采集", m_Uid, 0, 0, -1, selectPageIndex + 1);

        });
        m_Btn_Stop.onClick.AddListener(() => { Manager<CollectionManager>.Instance.SendArea("停止采集", m_Uid); });
        //增加时间
        m_Btn_AddTime.onClick.AddListener(() =>
        {
            UIManager.GetUIPanel<CollectTimePanel>().Open(m_Uid, m_Info);
        });
        for (int i = 0; i < m_LeftButton.Length; i++)
        {
            m_LeftButton[i].m_Obj_Dot.SetActive(false);
        }
        // Draws the first state and selects the starting tab, which also sets selectPageIndex
        // through the toggle handler.
        RefreshUi(m_Info);

        // Any uid callback during Init comes while isOpen is still true; clearing it afterwards
        // turns on the level check for later switches.
        m_Com_Mulit.Init(OnChangeUid, m_Uid, true);

        NeedUpdate = true;
        isOpen = false;
    }

    /// <summary>
    /// Resets the fields to their declared start values so a later Open starts with no selection,
    /// page 1 and fresh timers.
    /// </summary>
    protected override void OnDestroy()
    {
        PlayerDataHolder.OnPlayerDataChanged -= OnPlayerDataChanged;
        m_LeftButton = null;
        m_BackObjs = null;
        m_CoorItems = null;
        m_BackPacks = null;
        m_SelectItemIndex = -1;
        cardCount = 0;
        submitCount = 0;
        selectPageIndex = 1;
        m_Info = null;
        m_Uid = "";
        characterDisplay.Destroy();
        characterDisplay = null;
        mImgStatusAnimator = null;
    }

    /// <summary>
    /// Replies for other characters are ignored; only one whose KUid matches the shown uid replaces
    /// m_Info.
    /// </summary>
    void OnEvent(object _obj)
    {
        Proto_SC_AREA info = _obj as Proto_SC_AREA;
        if (m_Uid == info.KUid)
        {
            m_Info = info;
            RefreshUi(m_Info);
        }
    }
    private void OnChangeUid(string uid)
    {
        // Switching characters is refused below the configured level, and the selector falls back
        // to the previous choice; on success the new uid is stored at once, but the panel only
        // redraws when the reply arrives through OnEvent.
        if (!isOpen)
        {
            var info = PlayerDataHolder.GetPlayerFromUid(uid);
            var t = Manager<ConfigManager>.Instance.GetTbAreaBaseConfig();
            if (info.level < t.OpenLevel) 
            {
                Manager<NotifyManager>.Instance.Tip(t.OpenLevelTip);
                m_Com_Mulit.ReturnLastSelect();
                return;
            }
            m_Uid = uid;
            Manager<CollectionManager>.Instance.SendArea("获取数据", uid);
        }
        // The currency display follows every uid change, even one refused above.
        m_Currency.SetUid(uid);
    }

    protected override void Update()
    {
        base.Update();
        // Countdown and polling run only while the panel is fully open.
        if (eUIState != EUIState.Opened) return;
        if (m_Info != null)
        {
            if (m_Info.Flg > 0)
            {
                // Remaining whole seconds; for example a deadline of 5000 with the clock at 1275
                // gives 3725, shown as 01:02.
                int second = (int)(cardCount - Time.realtimeSinceStartup);
                if (second < 0)
                {
                    // Once the time runs out, fresh data is requested to pick up the finished
                    // state.
                    Manager<CollectionManager>.Instance.SendArea("获取数据", m_Uid);
                }
                else
                {
                    TimeSpan ts = new TimeSpan(0, 0, second);
                    // From one day upward the days go in front of hours and minutes, so 90061
                    // seconds shows as 1:01:01.
                    if (ts.Days > 0)
                    {
                        m_Com_Time.m_Txt_Value.text = string.Format("{0}:{1:D2}:{2:D2}", ts.Days, ts.Hours, ts.Minutes);
                    }
                    else
                    {
                        m_Com_Time.m_Txt_Value.text = string.Format("{0:D2}:{1:D2}", ts.Hours, ts.Minutes);
                    }
                }
            }
            // Polling runs whether or not gathering is active; any reply handled by RefreshUi also
            // moves this deadline sixty seconds forward.
            int submitSecond = (int)(submitCount - Time.realtimeSinceStartup);
            if (submitSecond < 0)
            {
                submitCount = Time.realtimeSinceStartup + 60;
                Manager<CollectionManager>.Instance.SendArea("获取数据", m_Uid);
            }

        }
    }
    /// <summary>
    /// Turning a tab off does nothing; the tab turned on swaps the page background and redraws.
    /// </summary>
    public void OmClickLeftButton(bool ison, int index)
    {
        if (ison)
        {
            selectPageIndex = index;
            //关闭上一个物体
            if (m_CountObj) m_CountObj.SetActive(false);
            m_CountObj = m_BackObjs[index];
            m_CountObj.SetActive(true);

            OnRefreshed();

            // While gathering runs, the tabs other than the chosen one are locked so the page
            // cannot be changed.
            if(m_Info!=null && m_Info.Flg > 0)
            {
                for (int i = 0; i < m_LeftButton.Length; i++)
                {
                    if (i != index)
                        m_LeftButton[i].Toggle.interactable = false;
                }
            }
        }
    }
    /// <summary>
    /// Every value drawn here comes from the shown page's entries in m_Info plus the player's
    /// record, so it can run again at any time, such as when player data changes.
    /// </summary>
    public void OnRefreshed()
    {
        if (m_Info == null) return;
        var p = PlayerDataHolder.GetPlayerFromUid(m_Uid);
        var job = p.Job;
        int maxLevel = 1;
        // Jobs above 10 look up the maximum level by the job's last digit, so job 12 reads
        // JobMax[2]; every other job shows a maximum of 1.
        if(job > 10)
        {
            var config = Manager<ConfigManager>.Instance.GetTbAreaBaseConfig();
            maxLevel = config.JobMax[job%10];
        }
        //等级
        m_Com_Level.m_Txt_Value.text = string.Format("{0}/{1}", m_Info.Level[selectPageIndex], maxLevel);

        //当前经验/下一经验
        m_Com_Exp.m_Txt_Value.text = m_Info.Exp[selectPageIndex] + "/" + m_Info.Nextexp[selectPageIndex];

        //时间
        TimeSpan ts = new TimeSpan(0, 0, m_Info.Time);
        if (ts.Days > 0)
        {
            m_Com_Time.m_Txt_Value.text = string.Format("{0}天 {1:D2}:{2:D2}", ts.Days, ts.Hours, ts.Minutes);
        }
        else
        {
            m_Com_Time.m_Txt_Value.text = string.Format("{0:D2}:{1:D2}", ts.Hours, ts.Minutes);
        }

        // Stop appears only on the page whose gathering is running; on every other page Start is
        // shown.
        if (m_Info.Flg == selectPageIndex + 1)
        {
            m_Btn_Start.gameObject.SetActive(false);
            m_Btn_Stop.gameObject.SetActive(true);
        }
        else
        {
            m_Btn_Start.gameObject.SetActive(true);
            m_Btn_Stop.gameObject.SetActive(false);
        }
        //当前坐标
        if (m_Info.Flg > 0)
        {
            string[] mapName = new string[] { "[伐木]", "[狩猎]", "[挖掘]" };
            m_Com_Coordinates.m_Txt_Value.text = m_Info.Place;

            SpriteLoaderExtension.LoadSpriteFromProject(m_Img_CollectionStatus, "assets/res/art/ui/atlastex/pet/icon_health01.png");
            m_Com_Status.m_Txt_Value.text = mapName[m_Info.Flg - 1];
        }
        else
        {
            m_Com_Coordinates.m_Txt_Value.text = "";
            m_Com_Status.m_Txt_Value.text = "";
            SpriteLoaderExtension.LoadSpriteFromProject(m_Img_CollectionStatus, "assets/res/art/ui/atlastex/pet/icon_health05.png");
        }

        var playerInfo = PlayerDataHolder.GetPlayerFromUid(m_Uid);
        characterDisplay.SetCharacter(playerInfo.animationDataID, playerInfo.weaponsAnimid, playerInfo.baseAnimid);
        // The character plays the attack action while gathering runs and stands otherwise.
        characterDisplay.Play(m_Info.Flg > 0 ? ActionType.Attack : ActionType.Stand, Direction.RightDown);

        //需要道具
        m_Com_AddItem.SetData(m_Info.Needitem,  true, true);
        // A missing or unusable tool shows the add marker, which the add slot's click handler
        // reads to choose between the chooser and removal.
        if (m_Info.Needitem == null || !m_Info.Needitem.UseFlag)
        {
            m_Com_AddItem.SetAdd(true);
        }
        m_Com_AddItem.m_Txt_Name.text = "采集道具";
        //采集道具
        Google.Protobuf.Collections.RepeatedField<Proto_ItemData> itemList = null;
        // Pages 0, 1 and 2 read Item1, Item2 and Item3; any other index leaves the list null and
        // the slots empty.
        switch (selectPageIndex)
        {
            case 0:
                itemList = m_Info.Item1;
                break;
            case 1:
                itemList = m_Info.Item2;
                break;
            case 2:
                itemList = m_Info.Item3;
                break;
        }
        // Slots are emptied first so that a shorter list leaves no items from the last draw; the
        // fill loop indexes the slots directly, so a list is expected to hold at most six entries.
        for (int i = 0; i < m_CoorItems.Length; i++)
        {
            m_CoorItems[i].SetEmpty();
        }
        if (itemList != null)
        {
            //展示道具
            for (int i = 0; i < itemList.Count; i++)
            {
                m_CoorItems[i].SetData(itemList[i]);
            }
        }
        //收集背包道具
        for (int i = 0; i < m_BackPacks.Length; i++)
        {
            // The sixth backpack slot is not emptied, in line with its click handler that only
            // shows a tip.
            if(i != 5)
                m_BackPacks[i].SetEmpty();
        }
        if (m_Info.Itemhave != null)
        {
            //展示道具
            for (int i = 0; i < m_Info.Itemhave.Count; i++)
            {
                m_BackPacks[i].SetData(m_Info.Itemhave[i], true, false, true);
            }
        }
    }

    /// <summary>
    /// Redraws only when the changed player is the one shown here.
    /// </summary>
    void OnPlayerDataChanged(string uid)
    {
        if (uid == m_Uid)
            OnRefreshed();
    }

    /*刷新界面*/
    void RefreshUi(Proto_SC_AREA info)
    {
        
        OnRefreshed();
        if (m_Info.Flg > 0)
        {
            // Turns the remaining seconds into an absolute deadline for Update.
            cardCount = m_Info.Time + Time.realtimeSinceStartup;
            for (int i = 0; i < m_LeftButton.Length; i++)
            {
                // Only the running page's tab stays usable and turned on; for Flg 2 that is tab 1,
                // and turning it on fires OmClickLeftButton, which sets that page and redraws.
                if (i != m_Info.Flg - 1)
                {
                    m_LeftButton[i].Toggle.interactable = false;
                    m_LeftButton[i].Toggle.isOn = false;
                }
                else
                {
                    m_LeftButton[i].Toggle.interactable = true;
                    m_LeftButton[i].Toggle.isOn = true;
                }
            }
            int[] actionId = new int[] { 110404, 110406, 110405 };
            // The animation is chosen by Flg - 1 from the table above, with one entry per
            // gathering type.
            mImgStatusAnimator.SetAnim((uint)actionId[info.Flg - 1]);
            mImgStatusAnimator.PlayFirstAnim(true);
        }
        else
        {
            for (int i = 0; i < m_LeftButton.Length; i++)
            {
                m_LeftButton[i].Toggle.interactable = true;
            }
            // When idle, every tab is unlocked and the first page is selected again, which fires
            // its toggle handler if it was off.
            m_LeftButton[0].Toggle.isOn = true;
            mImgStatusAnimator.Reset();
        }

        submitCount = Time.realtimeSinceStartup + 60;
        for (int i = 0; i < m_LeftButton.Length; i++)
        {
            // Each tab label shows its own page's level, so Level must hold at least three
            // entries.
            m_LeftButton[i].m_Txt_Level.text = "Lv." + info.Level[i];
        }
    }

    //取物
    void OnClickGiveItemCallback()
    {
        if (m_SelectItemIndex > -1)
        {
            // The request label depends on IsPutInBag, so the server chooses the destination of
            // the item.
            var name = Manager<CollectionManager>.Instance.IsPutInBag?"取出物品":"取出物品到账号仓库";
            // The item's Pile is both the upper limit and the default in the number picker, so all
            // of it is taken out unless the user picks less; the slot goes out 1-based.
            Manager<NotifyManager>.Instance.ShowSelectNum("请选择要取出的数量", "取出物品", "取出数量", m_BackPacks[m_SelectItemIndex].ItemInfo.Pile,( (int num) =>
             {
                 Manager<CollectionManager>.Instance.SendArea(name, PlayerDataHolder.SelectPlayerUid, m_SelectItemIndex + 1, num);
             }), itemDefaultCount: m_BackPacks[m_SelectItemIndex].ItemInfo.Pile.ToString());
        }
        else
        {
            Manager<NotifyManager>.Instance.Tip("您未选择需要取出的物品");
        }
    }

    void OnClickIsPutInBagCallback()
    {
        // Flips the shared setting on the manager, so the choice outlasts this panel; the marker
        // is shown while the setting is false.
        Manager<CollectionManager>.Instance.IsPutInBag = !Manager<CollectionManager>.Instance.IsPutInBag;
        m_Obj_PutInBagSelected.SetActive(!Manager<CollectionManager>.Instance.IsPutInBag);
    }

    /// <summary>
    /// Status image animator, taken in OnShow from the status image and released in OnDestroy.
    /// </summary>
    private SimpleAnimator mImgStatusAnimator;

    /// <summary>
    /// Character preview created in OnShow; OnDestroy destroys it, so OnRefreshed must not run
    /// after that.
    /// </summary>
    private UICharacterDisplay characterDisplay;
}
