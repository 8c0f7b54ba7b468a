/*
 * Runs an activity window: a column of tabs built from the server's title list, and one content
 * page chosen by the type string of each activity reply. InitGeneralObjects binds every field from
 * the collector's ReferenceMap by fixed index and wraps sub-views in their own component objects.
 * OnShow subscribes to ActivityManager and RedDotManager, then renders the manager's cached list
 * and the reply given to Open. Choosing a tab or an account sends a request through
 * ActivityManager, and the reply returns through OnEvent into RefreshUi, which swaps the visible
 * page and the title. OnDestroy unsubscribes and drops the tabs and the manager's cached list.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;
using System.Collections.Generic;
using TMPro;
using Framework.Data;
using Hotfix;
using Hotfix.Core;
using System.Linq;
using Google.Protobuf.Collections;

public class ActivityPanel : UIPanel, IUIGeneral
{
    /// <summary>
    /// Prefab path handed back by GetResPath, so the panel's UI is loaded from this asset.
    /// </summary>
    public const string RESPATH = "assets/res/prefabs/ui/panels/activitypanel/activitypanel.prefab";

    /// <summary>
    /// Source of every UI field below; set by InitGeneralObjects and nulled by ClearGeneralObjects.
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
    public Com_Currency m_Com_Currency;
    public Com_Mulit m_Com_Mulit;
    public GameObject m_Obj_Default;
    public ScrollRect m_URollv_Page;
    public Com_PageToggle m_Com_Page;
    public Com_OnlineRewards m_Com_OnlineRewards;
    public Com_LevelingUp m_Com_LevelingUp;
    public Com_Cdkey m_Com_Cdkey;
    public Com_SignIn m_Com_SignIn;
    public Com_Share m_Com_Share;
    public Com_BrightChest m_Com_BrightChest;
    public Com_CrystalChest m_Com_CrystalChest;
    public Com_SupremeCard m_Com_SupremeCard;
	public Com_AccumulatedRecharge m_Com_AccumulatedRecharge;
    public Com_FirstRecharge m_Com_FirstRecharge;
    public Com_FinancialProducts m_Com_FinancialProducts;
    public Com_PVPSkyLadder m_Com_PVPSkyLadder;
    /// <summary>
    /// Uses the same component type as m_Com_PVPSkyLadder but is bound to its own ReferenceMap
    /// entry (index 26), so the two are separate instances.
    /// </summary>
    public Com_PVPSkyLadder m_Com_WholePeople;
    public Com_TreasureHunt m_Com_TreasureHunt;
    public Com_NewyearSignIn m_Com_NewyearSignIn;
    public Com_MonthCard m_Com_MonthCard;
	public Com_ActivityTips m_Com_ActivityTips;

    /// <summary>
    /// Handle returned by OnEvent.Add, kept so OnDestroy can remove exactly this subscription.
    /// </summary>
    private MEventHandle m_EventHandle;
    /// <summary>
    /// Reply that every page refresh method reads from. Open sets it; RefreshUi replaces it only
    /// while isOpen is false.
    /// </summary>
    private Proto_SC_Activity m_Info;
    /// <summary>
    /// Root object of the last content page shown. RefreshUi hides it before handling a non-list
    /// reply and shows whichever page is current afterwards.
    /// </summary>
    private GameObject m_BackObj;
    /// <summary>
    /// Titles from the last list reply. Tab listeners index it by their captured position at click
    /// time, so a click always uses the newest list.
    /// </summary>
    private RepeatedField<Proto_ActivityTitleData> Titles;
    /// <summary>
    /// Account chosen in m_Com_Mulit. It is sent with every request and filters incoming red dots;
    /// it stays null until OnChangeUid first runs.
    /// </summary>
    private string m_Uid;
    private MEventHandle mRedPointEvent;

    /// <summary>
    /// Pool of tab toggles cloned from m_Com_Page. It grows as needed and never shrinks; surplus
    /// entries are only hidden.
    /// </summary>
    private List<Com_PageToggle> m_leftPage;
    /// <summary>
    /// True from Open until the end of OnShow, so toggle and account callbacks fired during setup
    /// send no requests and RefreshUi keeps the reply from Open.
    /// </summary>
    private bool isOpen;


    public string GetResPath()
    {
        return RESPATH;
    }

    /// <summary>
    /// If the object has no ReferenceCollector, nothing is bound and every field keeps its previous
    /// value.
    /// </summary>
    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector collector1 = collectorObj.GetComponent<ReferenceCollector>();
        if (collector1 != null)
        {
            InitGeneralObjects(collector1);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;

        // Fields are read by position, so this array's order (indices 0 to 30) must match the
        // prefab. With `as`, an entry of the wrong type becomes null instead of throwing.
        UnityEngine.Object[] objs = collector.ReferenceMap;

        m_Btn_Background = objs[0] as Button;
        m_Txt_Title = objs[1] as TextMeshProUGUI;
        m_Btn_Close = objs[2] as CustomButton;
        m_Obj_TabList = objs[3] as GameObject;
        m_Tog_Tab_1 = objs[4] as CustomToggle;
        m_Tog_Tab_2 = objs[5] as CustomToggle;
        m_Tog_Tab_3 = objs[6] as CustomToggle;
        m_Tog_Tab_4 = objs[7] as CustomToggle;
        m_Tog_Tab_5 = objs[8] as CustomToggle;
        {
            // Each sub-view is a plain object built here and bound to its own ExportUI entry.
            // Later code reaches its root through that object's collector.
            Com_Currency m_Com_CurrencyEntity = new Com_Currency();
            m_Com_CurrencyEntity.InitGeneralObjects(objs[9] as ExportUI);
            m_Com_Currency = m_Com_CurrencyEntity;
        }
        {
            Com_Mulit m_Com_MulitEntity = new Com_Mulit();
            m_Com_MulitEntity.InitGeneralObjects(objs[10] as ExportUI);
            m_Com_Mulit = m_Com_MulitEntity;
        }
        m_Obj_Default = objs[11] as GameObject;
        m_URollv_Page = objs[12] as ScrollRect;
        {
            Com_PageToggle m_Com_PageEntity = new Com_PageToggle();
            m_Com_PageEntity.InitGeneralObjects(objs[13] as ExportUI);
            m_Com_Page = m_Com_PageEntity;
        }
        {
            Com_OnlineRewards m_Com_OnlineRewardsEntity = new Com_OnlineRewards();
            m_Com_OnlineRewardsEntity.InitGeneralObjects(objs[14] as ExportUI);
            m_Com_OnlineRewards = m_Com_OnlineRewardsEntity;
        }
        {
            Com_LevelingUp m_Com_LevelingUpEntity = new Com_LevelingUp();
            m_Com_LevelingUpEntity.InitGeneralObjects(objs[15] as ExportUI);
            m_Com_LevelingUp = m_Com_LevelingUpEntity;
        }
        {
            Com_Cdkey m_Com_CdkeyEntity = new Com_Cdkey();
            m_Com_CdkeyEntity.InitGeneralObjects(objs[16] as ExportUI);
            m_Com_Cdkey = m_Com_CdkeyEntity;
        }
        {
            Com_SignIn m_Com_SignInEntity = new Com_SignIn();
            m_Com_SignInEntity.InitGeneralObjects(objs[17] as ExportUI);
            m_Com_SignIn = m_Com_SignInEntity;
        }
        {
            Com_Share m_Com_ShareEntity = new Com_Share();
            m_Com_ShareEntity.InitGeneralObjects(objs[18] as ExportUI);
            m_Com_Share = m_Com_ShareEntity;
        }
        {
            Com_BrightChest m_Com_BrightChestEntity = new Com_BrightChest();
            m_Com_BrightChestEntity.InitGeneralObjects(objs[19] as ExportUI);
            m_Com_BrightChest = m_Com_BrightChestEntity;
        }
        {
            Com_CrystalChest m_Com_CrystalChestEntity = new Com_CrystalChest();
            m_Com_CrystalChestEntity.InitGeneralObjects(objs[20] as ExportUI);
            m_Com_CrystalChest = m_Com_CrystalChestEntity;
        }
        {
            Com_SupremeCard m_Com_SupremeCardEntity = new Com_SupremeCard();
            m_Com_SupremeCardEntity.InitGeneralObjects(objs[21] as ExportUI);
            m_Com_SupremeCard = m_Com_SupremeCardEntity;
        }
        {
			Com_AccumulatedRecharge m_Com_AccumulatedRechargeEntity = new Com_AccumulatedRecharge();
			m_Com_AccumulatedRechargeEntity.InitGeneralObjects(objs[22] as ExportUI);
			m_Com_AccumulatedRecharge = m_Com_AccumulatedRechargeEntity;
        }
        { 
            Com_FirstRecharge m_Com_FirstRechargeEntity = new Com_FirstRecharge();
            m_Com_FirstRechargeEntity.InitGeneralObjects(objs[23] as ExportUI);
            m_Com_FirstRecharge = m_Com_FirstRechargeEntity;
        }
        {
            Com_FinancialProducts m_Com_FinancialProductsEntity = new Com_FinancialProducts();
            m_Com_FinancialProductsEntity.InitGeneralObjects(objs[24] as ExportUI);
            m_Com_FinancialProducts = m_Com_FinancialProductsEntity;
        }
        {
            Com_PVPSkyLadder m_Com_PVPSkyLadderEntity = new Com_PVPSkyLadder();
            m_Com_PVPSkyLadderEntity.InitGeneralObjects(objs[25] as ExportUI);
            m_Com_PVPSkyLadder = m_Com_PVPSkyLadderEntity;
        }
        {
            Com_PVPSkyLadder m_Com_WholePeopleEntity = new Com_PVPSkyLadder();
            m_Com_WholePeopleEntity.InitGeneralObjects(objs[26] as ExportUI);
            m_Com_WholePeople = m_Com_WholePeopleEntity;
        }
        {
            Com_TreasureHunt m_Com_TreasureHuntEntity = new Com_TreasureHunt();
            m_Com_TreasureHuntEntity.InitGeneralObjects(objs[27] as ExportUI);
            m_Com_TreasureHunt = m_Com_TreasureHuntEntity;
        }
        {
            Com_NewyearSignIn m_Com_NewyearSignInEntity = new Com_NewyearSignIn();
            m_Com_NewyearSignInEntity.InitGeneralObjects(objs[28] as ExportUI);
            m_Com_NewyearSignIn = m_Com_NewyearSignInEntity;
        }
        {
            Com_MonthCard m_Com_MonthCardEntity = new Com_MonthCard();
            m_Com_MonthCardEntity.InitGeneralObjects(objs[29] as ExportUI);
            m_Com_MonthCard = m_Com_MonthCardEntity;
        }
        {
            Com_ActivityTips m_Com_ActivityTipsEntity = new Com_ActivityTips();
            m_Com_ActivityTipsEntity.InitGeneralObjects(objs[30] as ExportUI);
            m_Com_ActivityTips = m_Com_ActivityTipsEntity;
        }
    }

    /// <summary>
    /// Each sub-view is cleared before its reference is dropped. This needs a prior
    /// InitGeneralObjects, because calling ClearGeneralObjects on a null sub-view throws.
    /// </summary>
    public void ClearGeneralObjects()
    {
        collector = null;

        m_Btn_Background = null;
        m_Txt_Title = null;
        m_Btn_Close = null;
        m_Obj_TabList = null;
        m_Tog_Tab_1 = null;
        m_Tog_Tab_2 = null;
        m_Tog_Tab_3 = null;
        m_Tog_Tab_4 = null;
        m_Tog_Tab_5 = null;
        m_Com_Currency.ClearGeneralObjects();
        m_Com_Currency = null;
        m_Com_Mulit.ClearGeneralObjects();
        m_Com_Mulit = null;
        m_Obj_Default = null;
        m_URollv_Page = null;
        m_Com_Page.ClearGeneralObjects();
        m_Com_Page = null;
        m_Com_OnlineRewards.ClearGeneralObjects();
        m_Com_OnlineRewards = null;
        m_Com_LevelingUp.ClearGeneralObjects();
        m_Com_LevelingUp = null;
        m_Com_Cdkey.ClearGeneralObjects();
        m_Com_Cdkey = null;
        m_Com_SignIn.ClearGeneralObjects();
        m_Com_SignIn = null;
        m_Com_Share.ClearGeneralObjects();
        m_Com_Share = null;
        m_Com_BrightChest.ClearGeneralObjects();
        m_Com_BrightChest = null;
        m_Com_CrystalChest.ClearGeneralObjects();
        m_Com_CrystalChest = null;
        m_Com_SupremeCard.ClearGeneralObjects();
        m_Com_SupremeCard = null;
		m_Com_AccumulatedRecharge.ClearGeneralObjects();
		m_Com_AccumulatedRecharge = null;
        m_Com_FirstRecharge.ClearGeneralObjects();
        m_Com_FirstRecharge = null;
        m_Com_FinancialProducts.ClearGeneralObjects();
        m_Com_FinancialProducts = null;
        m_Com_PVPSkyLadder.ClearGeneralObjects();
        m_Com_PVPSkyLadder = null;
        m_Com_WholePeople.ClearGeneralObjects();
        m_Com_WholePeople = null;
        m_Com_TreasureHunt.ClearGeneralObjects();
        m_Com_TreasureHunt = null;
        m_Com_NewyearSignIn.ClearGeneralObjects();
        m_Com_NewyearSignIn = null;
        m_Com_MonthCard.ClearGeneralObjects();
        m_Com_MonthCard = null;
        m_Com_ActivityTips.ClearGeneralObjects();
        m_Com_ActivityTips = null;
    }

    public ActivityPanel()
        : base(EUILayer.Module,
             EUIRepelType.RepelOtherOnOpen | EUIRepelType.PlayClosedByOther,
    EUIRepelType.RepelOtherOnOpen | EUIRepelType.PlayClosedByOther | EUIRepelType.ClosedByOther, 0)
    {
        // Custom repel group id handed to the base panel's repel logic together with the flags
        // passed above.
        customRepelGroupId = 511;
    }

    /// <summary>
    /// Stores the reply and raises isOpen before the base Open runs, so OnShow can render it
    /// without sending requests.
    /// </summary>
    public void Open(Proto_SC_Activity info)
    {
        m_Info = info;
        isOpen = true;
        this.Open();
    }

    protected override void OnShow()
    {
        m_Txt_Title.text = "活 动";

        // A fresh list on every show, since OnDestroy nulls it. The tab clones made by
        // RefreshLeftList go into it.
        m_leftPage = new List<Com_PageToggle>();

        m_Btn_Background.onClick.AddListener(Close);
        m_Btn_Close.onClick.AddListener(Close);
		// Tapping the tips background hides the overlay that ShowTip opened.
		m_Com_ActivityTips.m_Btn_Bg.onClick.AddListener(() => 
        {
            m_Com_ActivityTips.collector.gameObject.SetActive(false);
		});

        m_EventHandle = Manager<ActivityManager>.Instance.OnEvent.Add(OnEvent);
        mRedPointEvent = Manager<RedDotManager>.Instance.OnRedPointEvent.Add(OnRedPointCallback);

        // Registers the account callback. If it fires now, isOpen is still true, so only the uid
        // and currency are updated.
        m_Com_Mulit.Init(OnChangeUid);
        // The cached list is rendered first so the tabs exist. The Open reply then renders over
        // it, and m_Info keeps that reply because isOpen is true.
        RefreshUi(Manager<ActivityManager>.Instance.activeListInfo);
        RefreshUi(m_Info);

        // From here on, tab and account changes send requests and each reply replaces m_Info.
        isOpen = false;
    }

    private void OnChangeUid(string uid)
    {
        m_Uid = uid;
        // The currency display follows the chosen account before any request is made.
        m_Com_Currency.SetUid(m_Uid);
        if (!isOpen)
        {
            // Asks for the list for the new account. The reply arrives through OnEvent and
            // rebuilds the tabs and red dots.
            Manager<ActivityManager>.Instance.SendActivity("活动列表", m_Uid, 0, 0, "");
        }
    }

    protected override void OnDestroy()
    {
        Manager<ActivityManager>.Instance.OnEvent.Remove(m_EventHandle);
        Manager<RedDotManager>.Instance.OnRedPointEvent.Remove(mRedPointEvent);

        m_EventHandle = null;
        mRedPointEvent = null;
        m_Info = null;
        m_BackObj = null;
        // Each cloned tab is unbound before the pool is emptied. The clone GameObjects themselves
        // are not destroyed here.
        foreach (var item in m_leftPage)
        {
            item.ClearGeneralObjects();
        }
        m_leftPage.Clear();
        m_leftPage = null;
        isOpen = false;
        // Drops the manager's cached list, so the next OnShow does not render this one.
        Manager<ActivityManager>.Instance.activeListInfo = null;
    }

    void OnEvent(ACTIVITY_TYPE_EVENT type, object _obj)
    {
        // Other event types are ignored. For this type the payload is cast directly, so any other
        // payload type throws.
        if(type == ACTIVITY_TYPE_EVENT.ACTIVITY)
        {
            RefreshUi((Proto_SC_Activity)_obj);
        }
    }

    /// <summary>
    /// For example, if a bright chest reply arrives while the sign-in page is shown, the sign-in
    /// root is hidden, m_BackObj becomes the chest root, the chest refreshes and the chest root is
    /// shown. A list reply changes only the tabs, and an unknown type hides and re-shows the same
    /// page.
    /// </summary>
    void RefreshUi(Proto_SC_Activity info)
    {
        if (!isOpen) 
        {
            m_Info = info;
        }
        // The old page is hidden first, so a reply that picks a new page never leaves two pages
        // visible.
        if (info.Type != "活动列表" && m_BackObj != null)
        {
            m_BackObj.SetActive(false);
        }
        switch (info.Type)
        {
            case "活动列表":
                RefreshLeftList(info);

                // Dots are applied only after the tabs exist, since RefreshRedPoint matches them
                // against each tab's ItemIndex.
                Proto_SC_RedPoint redpointInfo = Manager<RedDotManager>.Instance.GetRedPointInfoByType(PROTO_REDPOINT_TYPE.PROTO_REDPOINT_TYPE_ACTIVITY, m_Uid);
                if (redpointInfo != null) { RefreshRedPoint(redpointInfo); }
                break;
            case "累计在线奖励":
                m_BackObj = m_Com_OnlineRewards.collector.gameObject;
                RefreshOnLine();
                break;
            case "练级达人奖励":
                m_BackObj = m_Com_LevelingUp.collector.gameObject;
                RefreshLevelUp();
                break;
            case "CDKey兑换":
                m_BackObj = m_Com_Cdkey.collector.gameObject;
                RefreshDCKey();
                break;
            case "每日签到":
                m_BackObj = m_Com_SignIn.collector.gameObject;
                RefreshSignInInfo();
                break;
            case "分享活动":
                m_BackObj = m_Com_Share.collector.gameObject;
                RefreshShare();
                break;
            case "璀璨宝箱信息":
            // Both chest types show the same page; RefreshBrightChest passes the whole reply to
            // the component.
            case "璀璨宝箱抽奖":
                m_BackObj = m_Com_BrightChest.collector.gameObject;
                RefreshBrightChest();
                break;
            case "水晶宝箱信息":
            case "水晶宝箱抽奖":
                m_BackObj = m_Com_CrystalChest.collector.gameObject;
                RefreshCrystalChest();
                break;
            case "至尊特权":
                m_BackObj = m_Com_SupremeCard.collector.gameObject;
                RefreshSuperMeCard();
                break;
            case "奖池信息":
                // Opens a separate panel and leaves m_BackObj unchanged, so the previous page is
                // shown again below. It reads m_Info, which equals info except during OnShow.
                UIManager.GetUIPanel<ActivityJackpotPanel>().Open(m_Info.PoolInfo.ToList());
                break;
            case "首充奖励":
                m_BackObj = m_Com_FirstRecharge.collector.gameObject;
                RefreshFirstRecharge();
                break;
			case "累充活动":
				m_BackObj = m_Com_AccumulatedRecharge.collector.gameObject;
				RefreshAccumulatedRecharge();
				break;
            case "萌子理财":
                m_BackObj = m_Com_FinancialProducts.collector.gameObject;
                RefreshFinancialProducts();
                break;
            case "夺宝行动":
                m_BackObj = m_Com_TreasureHunt.collector.gameObject;
                RefreshTreasureHunt();
                break;
            case "夺宝行动兑换信息":
                // Updates only the exchange part of the treasure hunt page; the shop map is copied
                // into a Dictionary.
                m_Com_TreasureHunt.RefreshExchange(m_Info.Shop.ToDictionary(item => item.Key, item => item.Value), m_Info.MaxPetKey, m_Info.GetPetKey);
                break;
            case "夺宝行动抽中奖励":
                // Draw results are applied first, then the whole treasure hunt page is refreshed
                // from the same reply.
                m_Com_TreasureHunt.RefreshDraw(m_Info.DrawInfos.ToList());
                RefreshTreasureHunt();
                break;
            case "新春签到":
                m_BackObj = m_Com_NewyearSignIn.collector.gameObject;
                RefreshNewyearSignInInfo();
                break;
            case "月卡":
                m_BackObj = m_Com_MonthCard.collector.gameObject;
                RefreshMonthCardInfo();
                break;
        }

        // Every non-list reply ends with m_BackObj shown, once a page reply has set it.
        if (info.Type != "活动列表" && m_BackObj != null)
        {
            m_BackObj.SetActive(true);
        }
    }

    void RefreshLeftList(Proto_SC_Activity info)
    {
        // Every pooled tab is hidden first, and only as many as this list needs are shown again.
        // For example, with 5 pooled tabs and 3 titles, tabs 0 to 2 are reused and tabs 3 and 4
        // stay hidden.
        foreach (var item in m_leftPage)
        {
            item.collector.gameObject.SetActive(false);
        }

        // All tabs share the content's ToggleGroup, so turning one on turns the others off.
        ToggleGroup group = m_URollv_Page.content.GetComponent<ToggleGroup>();

        Titles = info.Titles;
        for (int i = 0; i < info.Titles.Count; i++)
        {
            // A per-iteration copy, so each listener keeps its own position instead of the loop's
            // final i.
            int index = i;
            Com_PageToggle toggle;
            if (m_leftPage.Count > i)
            {
                toggle = m_leftPage[i];
            }
            else
            {
                toggle = new Com_PageToggle();
                // A new tab is cloned from the template under the scroll content only when the
                // pool is too short. With 7 titles and 5 pooled tabs, 2 clones are made.
                ReferenceCollector ui = GameObject.Instantiate(m_Com_Page.collector, m_URollv_Page.content);
                toggle.InitGeneralObjects(ui);
                toggle.Toggle.group = group;

                m_leftPage.Add(toggle);
                // The listener is added once, when the clone is made. Because it reads Titles at
                // click time, a reused tab requests the title now at its position.
                toggle.Toggle.onValueChanged.AddListener((bool ison) =>
                {
                    if (ison && !isOpen)
                    {
                        Manager<ActivityManager>.Instance.SendActivity("活动信息", m_Uid, Titles[index].Id, 0, "");
                    }
                });
            }
            // The title Id is kept on the tab so red dots can find it by Id.
            toggle.ItemIndex = info.Titles[i].Id;
            toggle.m_Txt_Name.text = info.Titles[i].Name;
            toggle.m_Txt_UnName.text = info.Titles[i].Name;
            toggle.collector.gameObject.SetActive(true);
        }
    }

    void RefreshOnLine()
    {
        // Each page refresh passes the stored reply and the current account to its component, then
        // sets the window title.
        m_Com_OnlineRewards.SetOnlineRewards(m_Info, m_Uid);
        m_Txt_Title.text = "在线领奖";
    }

    void RefreshLevelUp()
    {
        m_Com_LevelingUp.SetLevelingList(m_Info, m_Uid);
        m_Txt_Title.text = "等级福利";
    }

    void RefreshSignInInfo()
    {
        m_Com_SignIn.SetSignInView(m_Info, m_Uid);
        m_Txt_Title.text = "每日签到";
    }

    void RefreshDCKey()
    {
        m_Com_Cdkey.SetCDKeyView(m_Info, m_Uid);
        m_Txt_Title.text = "CDKey兑换";
    }

    void RefreshShare()
    {
        m_Com_Share.SetShareView(m_Info, m_Uid);
        m_Txt_Title.text = "分 享";
    }

    void RefreshBrightChest()
    {
        // ShowTip is passed in so the component can show its messages in the shared tips overlay.
        m_Com_BrightChest.RefreshData(m_Info, ShowTip);
        m_Txt_Title.text = "璀璨宝箱";
    }

    void RefreshCrystalChest()
    {
        m_Com_CrystalChest.RefreshData(m_Info, ShowTip);
        m_Txt_Title.text = "水晶宝箱";
    }

    void RefreshSuperMeCard()
    {
        m_Com_SupremeCard.RefreshUI(m_Info, ShowTip);
        m_Txt_Title.text = "畅玩卡";
    }

    void RefreshFirstRecharge() 
    {
        // The page is set up from the reply's account and activity id before its state is applied
        // from Status.
        m_Com_FirstRecharge.Show(m_Info.KUid, m_Info.ActivityId);
        m_Txt_Title.text = "首充奖励";
        m_Com_FirstRecharge.UpdateState(m_Info.KUid, m_Info.Status);
    }

	void RefreshAccumulatedRecharge() 
	{
		// Shown for the reply's account, then updated from the whole reply.
		m_Com_AccumulatedRecharge.Show(m_Info.KUid);
		m_Txt_Title.text = "累计充值";
		m_Com_AccumulatedRecharge.UpdateState(m_Info);
	}

    void RefreshFinancialProducts() 
    {
        // Only this page and the treasure hunt page receive the account id as well as the reply.
        m_Com_FinancialProducts.RefreshFinancialProducts(m_Info,m_Uid);
        m_Txt_Title.text = "萌子理财计划";
    }

    void RefreshTreasureHunt()
    {
        m_Com_TreasureHunt.RefreshTreasureHunt(m_Info, m_Uid, ShowTip);
        m_Txt_Title.text = "夺宝行动";
    }

    void RefreshNewyearSignInInfo()
    {
        m_Com_NewyearSignIn.SetSignInView(m_Info, m_Uid);
        m_Txt_Title.text = "新春签到";
    }

    void RefreshMonthCardInfo()
    {
        m_Com_MonthCard.RefreshUI(m_Info, ShowTip);
        m_Txt_Title.text = "月 卡";
    }

    private void OnRedPointCallback(string uid, object obj)
    {
        // A payload that is not a red point reply gives null here.
        Proto_SC_RedPoint _info = obj as Proto_SC_RedPoint;
        // Only the shown account's dots go on the tabs.
        if (uid == m_Uid)
        {
            RefreshRedPoint(_info);
        }
    }

    /// <summary>
    /// Each dot is checked against every tab and sets that tab's marker to its Status. Dots whose
    /// Id matches no tab are ignored, and dots of other types leave the tabs untouched.
    /// </summary>
    void RefreshRedPoint(Proto_SC_RedPoint info)
    {
        if (info.Type == PROTO_REDPOINT_TYPE.PROTO_REDPOINT_TYPE_ACTIVITY)
        {
            for (int i = 0; i < info.Dots.Count; i++)
            {
                for (int a = 0; a < m_leftPage.Count; a++)
                {
                    if(m_leftPage[a].ItemIndex == info.Dots[i].Id)
                    {
                       m_leftPage[a].m_Obj_dot.SetActive(info.Dots[i].Status);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts the message in the shared overlay and shows it; the overlay's background button hides
    /// it again.
    /// </summary>
    void ShowTip(string msg)
    {
        m_Com_ActivityTips.m_Txt_Message.text = msg;
        m_Com_ActivityTips.collector.gameObject.SetActive(true);
    }
}
