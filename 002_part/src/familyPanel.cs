/*
 * Drives the guild window: it binds prefab references, routes player input to the guild manager as
 * typed requests, and redraws itself from the typed responses that come back. Open(info) stores an
 * initial response, and OnShow subscribes to manager, red-dot and player-data events, builds the
 * left tab strip and replays that response through OnEvent. Each response is dispatched on its
 * Type string to a list, search, own-guild or member view, and showWin switches the visible panes.
 * The isPostFlag, isOpen and isInit fields are shared between handlers: they block duplicate page
 * requests, skip a redundant first list request and ignore the first player-data change. OnDestroy
 * undoes the subscriptions and releases cached cell wrappers.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Google.Protobuf.Collections;

public partial class familyPanel : UIPanel , IUIGeneral
{
	/// <summary>
	/// Prefab asset path, returned by GetResPath.
	/// </summary>
	public const string RESPATH = "assets/res/prefabs/ui/panels/familypanel/familypanel.prefab";
	/// <summary>
	/// Source of every reference below; InitGeneralObjects keeps it and ClearGeneralObjects drops
	/// it.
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
	public GameObject m_Obj_FamilyList;
	public LoopGridScroll m_GRoll_FamilyListScrollView;
	public Com_FamilyListTemplate m_Com_FamilyListTemplate;
	public TMP_InputField m_ITxt_Search;
	public CustomButton m_Btn_Search;
	public TextMeshProUGUI m_Txt_ViewNum;
	public CustomButton m_Btn_Previous;
	public CustomButton m_Btn_Next;
	public CustomButton m_Btn_CreateFamily;
	public CustomButton m_Btn_JoinFamily;
	public GameObject m_Obj_CurrFamily;
	public Com_PageToggle m_Com_LeftPageToggle;
	public RectTransform m_Tran_LeftTogGroup;
	public GameObject m_Obj_RightList;
	public Com_FamilyListTemplate m_Com_RightFamilyListTemplate;
	public LoopGridScroll m_GRoll_RightFamilyList;
	public TMP_InputField m_ITxt_IDInput;
	public CustomButton m_Btn_FamilyListFind;
	public TextMeshProUGUI m_Txt_ListPage;
	public CustomButton m_Btn_ListPrevious;
	public CustomButton m_Btn_ListNext;
	public GameObject m_Obj_FamilySelf;
	public TextMeshProUGUI m_Txt_SelfFamilyID;
	public TextMeshProUGUI m_Txt_SelfFamilyName;
	public Image m_Img_SelfFamilyIcon;
	public TextMeshProUGUI m_Txt_SelfFamilyLevel;
	public TextMeshProUGUI m_Txt_SelfFamilyPeopleNum;
	public TextMeshProUGUI m_Txt_SelfFamilyPresident;
	public TextMeshProUGUI m_Txt_SelfFamilyActive;
	public TextMeshProUGUI m_Txt_SelfFamilyTerritory;
	public Image m_Img_SelfFamilyBadge;
	public TextMeshProUGUI m_Txt_SelfFamilyJob;
	public TextMeshProUGUI m_Txt_SelfFamilyOneActive;
	public TMP_InputField m_ITxt_SelfFamilyMemo;
	public Button m_Btn_SelfFamilyChangeMemo;
	public TextMeshProUGUI m_Txt_SelfFamilyInfo;
	public CustomButton m_Btn_SelfFamilyRecruit;
	public CustomButton m_Btn_SelfFamilyStopRecruit;
	public CustomButton m_Btn_SelfFamilyQuit;
	public CustomButton m_Btn_SelfFamilyDissolve;
	public CustomButton m_Btn_Extend;
	public GameObject m_Obj_Member;
	public Com_FamilyMemberListTemplate m_Com_FamilyMemberListTemplate;
	public LoopGridScroll m_GRoll_FamilyMemberScrollView;
	public TextMeshProUGUI m_Txt_FamilyMemberPlayerNum;
	public CustomButton m_Btn_FamilyMemberPrevious;
	public CustomButton m_Btn_FamilyMemberNext;
	public TextMeshProUGUI m_Txt_FamilyMemberPage;
	public GameObject m_Obj_Activity;
	public ScrollRect m_URollv_ActivityScrollView;
	public Com_FamilyActivityTemplate m_Com_FamilyActivityTemplate1;
	public Com_FamilyActivityTemplate m_Com_FamilyActivityTemplate2;
	public Com_FamilyActivityTemplate m_Com_FamilyActivityTemplate3;
	public Com_Tips m_Com_ActivityTips;
	public GameObject m_Obj_Operation;
	public GameObject m_Obj_President;
	public GameObject m_Obj_VicePresident;
	public GameObject m_Obj_Backbone;
	public GameObject m_Obj_FamilyInfoWin;
	public CustomButton m_Btn_Bg;
	public CustomButton m_Btn_FamilyInfoSubmit;
	public TextMeshProUGUI m_Txt_FamilyInfoMemo;
	public TextMeshProUGUI m_Txt_FamilyInfoName;
	public TextMeshProUGUI m_Txt_FamilyInfoLevel;
	public TextMeshProUGUI m_Txt_FamilyInfoPeople;
	public TextMeshProUGUI m_Txt_FamilyInfoPresident;
	public TextMeshProUGUI m_Txt_FamilyInfoActive;
	public Image m_Img_FamilyInfoBadge;
	public GameObject m_Obj_CreateWin;
	public TextMeshProUGUI m_Txt_CreateNameText;
	public TMP_InputField m_ITxt_CreateNameInPut;
	public Image m_Img_CreateFamilyBadge;
	public ScrollRect m_URollv_CreateBadgeScrollView;
	public TMP_InputField m_ITxt_CreateFamilyMemo;
	public CustomButton m_Btn_CreateFamilyConfirm;
	public CustomButton m_Btn_CreateWinClose;
	public GameObject m_Obj_Confire;
	public CustomButton m_Btn_ConfirmBg;
	public TextMeshProUGUI m_Txt_BossName;
	public CustomButton m_Btn_ConfirmClose;
	public Com_PetAnimator m_Com_PetAnimator;
	public CustomButton m_Btn_BossSubmit;
	/// <summary>
	/// Convenience overload: a GameObject with no ReferenceCollector leaves all fields unassigned
	/// and does nothing else.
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
	/// Reads the collector's ReferenceMap by fixed position, so the prefab's reference order must
	/// match these indexes exactly; inserting or reordering an entry shifts every later cast and
	/// makes it fail or bind the wrong widget.
	/// </summary>
	public void InitGeneralObjects(ReferenceCollector collector)
	{
		this.collector = collector;
		var objs = collector.ReferenceMap;
		// Plain widget entries are cast directly, while nested components such as the currency bar
		// or list templates are ExportUI entries that get their own wrapper object and bind their
		// own children.
		m_Btn_Background = (Button)(objs[0]);
		m_Txt_Title = (TextMeshProUGUI)(objs[1]);
		m_Btn_Close = (CustomButton)(objs[2]);
		m_Obj_TabList = (GameObject)(objs[3]);
		m_Tog_Tab_1 = (CustomToggle)(objs[4]);
		m_Tog_Tab_2 = (CustomToggle)(objs[5]);
		m_Tog_Tab_3 = (CustomToggle)(objs[6]);
		m_Tog_Tab_4 = (CustomToggle)(objs[7]);
		m_Tog_Tab_5 = (CustomToggle)(objs[8]);
		// Each nested wrapper is created fresh here and must be cleared in ClearGeneralObjects
		// before its field is nulled.
		m_Currency = new Com_Currency();
		m_Currency.InitGeneralObjects((ExportUI)(objs[9]));
		m_Com_Mulit = new Com_Mulit();
		m_Com_Mulit.InitGeneralObjects((ExportUI)(objs[10]));
		m_Obj_Default = (GameObject)(objs[11]);
		m_Obj_FamilyList = (GameObject)(objs[12]);
		m_GRoll_FamilyListScrollView = (LoopGridScroll)(objs[13]);
		m_Com_FamilyListTemplate = new Com_FamilyListTemplate();
		m_Com_FamilyListTemplate.InitGeneralObjects((ExportUI)(objs[14]));
		m_ITxt_Search = (TMP_InputField)(objs[15]);
		m_Btn_Search = (CustomButton)(objs[16]);
		m_Txt_ViewNum = (TextMeshProUGUI)(objs[17]);
		m_Btn_Previous = (CustomButton)(objs[18]);
		m_Btn_Next = (CustomButton)(objs[19]);
		m_Btn_CreateFamily = (CustomButton)(objs[20]);
		m_Btn_JoinFamily = (CustomButton)(objs[21]);
		m_Obj_CurrFamily = (GameObject)(objs[22]);
		m_Com_LeftPageToggle = new Com_PageToggle();
		m_Com_LeftPageToggle.InitGeneralObjects((ExportUI)(objs[23]));
		m_Tran_LeftTogGroup = (RectTransform)(objs[24]);
		m_Obj_RightList = (GameObject)(objs[25]);
		m_Com_RightFamilyListTemplate = new Com_FamilyListTemplate();
		m_Com_RightFamilyListTemplate.InitGeneralObjects((ExportUI)(objs[26]));
		m_GRoll_RightFamilyList = (LoopGridScroll)(objs[27]);
		m_ITxt_IDInput = (TMP_InputField)(objs[28]);
		m_Btn_FamilyListFind = (CustomButton)(objs[29]);
		m_Txt_ListPage = (TextMeshProUGUI)(objs[30]);
		m_Btn_ListPrevious = (CustomButton)(objs[31]);
		m_Btn_ListNext = (CustomButton)(objs[32]);
		m_Obj_FamilySelf = (GameObject)(objs[33]);
		m_Txt_SelfFamilyID = (TextMeshProUGUI)(objs[34]);
		m_Txt_SelfFamilyName = (TextMeshProUGUI)(objs[35]);
		m_Img_SelfFamilyIcon = (Image)(objs[36]);
		m_Txt_SelfFamilyLevel = (TextMeshProUGUI)(objs[37]);
		m_Txt_SelfFamilyPeopleNum = (TextMeshProUGUI)(objs[38]);
		m_Txt_SelfFamilyPresident = (TextMeshProUGUI)(objs[39]);
		m_Txt_SelfFamilyActive = (TextMeshProUGUI)(objs[40]);
		m_Txt_SelfFamilyTerritory = (TextMeshProUGUI)(objs[41]);
		m_Img_SelfFamilyBadge = (Image)(objs[42]);
		m_Txt_SelfFamilyJob = (TextMeshProUGUI)(objs[43]);
		m_Txt_SelfFamilyOneActive = (TextMeshProUGUI)(objs[44]);
		m_ITxt_SelfFamilyMemo = (TMP_InputField)(objs[45]);
		m_Btn_SelfFamilyChangeMemo = (Button)(objs[46]);
		m_Txt_SelfFamilyInfo = (TextMeshProUGUI)(objs[47]);
		m_Btn_SelfFamilyRecruit = (CustomButton)(objs[48]);
		m_Btn_SelfFamilyStopRecruit = (CustomButton)(objs[49]);
		m_Btn_SelfFamilyQuit = (CustomButton)(objs[50]);
		m_Btn_SelfFamilyDissolve = (CustomButton)(objs[51]);
		m_Btn_Extend = (CustomButton)(objs[52]);
		m_Obj_Member = (GameObject)(objs[53]);
		m_Com_FamilyMemberListTemplate = new Com_FamilyMemberListTemplate();
		m_Com_FamilyMemberListTemplate.InitGeneralObjects((ExportUI)(objs[54]));
		m_GRoll_FamilyMemberScrollView = (LoopGridScroll)(objs[55]);
		m_Txt_FamilyMemberPlayerNum = (TextMeshProUGUI)(objs[56]);
		m_Btn_FamilyMemberPrevious = (CustomButton)(objs[57]);
		m_Btn_FamilyMemberNext = (CustomButton)(objs[58]);
		m_Txt_FamilyMemberPage = (TextMeshProUGUI)(objs[59]);
		m_Obj_Activity = (GameObject)(objs[60]);
		m_URollv_ActivityScrollView = (ScrollRect)(objs[61]);
		m_Com_FamilyActivityTemplate1 = new Com_FamilyActivityTemplate();
		m_Com_FamilyActivityTemplate1.InitGeneralObjects((ExportUI)(objs[62]));
		m_Com_FamilyActivityTemplate2 = new Com_FamilyActivityTemplate();
		m_Com_FamilyActivityTemplate2.InitGeneralObjects((ExportUI)(objs[63]));
		m_Com_FamilyActivityTemplate3 = new Com_FamilyActivityTemplate();
		m_Com_FamilyActivityTemplate3.InitGeneralObjects((ExportUI)(objs[64]));
		m_Com_ActivityTips = new Com_Tips();
		m_Com_ActivityTips.InitGeneralObjects((ExportUI)(objs[65]));
		m_Obj_Operation = (GameObject)(objs[66]);
		m_Obj_President = (GameObject)(objs[67]);
		m_Obj_VicePresident = (GameObject)(objs[68]);
		m_Obj_Backbone = (GameObject)(objs[69]);
		m_Obj_FamilyInfoWin = (GameObject)(objs[70]);
		m_Btn_Bg = (CustomButton)(objs[71]);
		m_Btn_FamilyInfoSubmit = (CustomButton)(objs[72]);
		m_Txt_FamilyInfoMemo = (TextMeshProUGUI)(objs[73]);
		m_Txt_FamilyInfoName = (TextMeshProUGUI)(objs[74]);
		m_Txt_FamilyInfoLevel = (TextMeshProUGUI)(objs[75]);
		m_Txt_FamilyInfoPeople = (TextMeshProUGUI)(objs[76]);
		m_Txt_FamilyInfoPresident = (TextMeshProUGUI)(objs[77]);
		m_Txt_FamilyInfoActive = (TextMeshProUGUI)(objs[78]);
		m_Img_FamilyInfoBadge = (Image)(objs[79]);
		m_Obj_CreateWin = (GameObject)(objs[80]);
		m_Txt_CreateNameText = (TextMeshProUGUI)(objs[81]);
		m_ITxt_CreateNameInPut = (TMP_InputField)(objs[82]);
		m_Img_CreateFamilyBadge = (Image)(objs[83]);
		m_URollv_CreateBadgeScrollView = (ScrollRect)(objs[84]);
		m_ITxt_CreateFamilyMemo = (TMP_InputField)(objs[85]);
		m_Btn_CreateFamilyConfirm = (CustomButton)(objs[86]);
		m_Btn_CreateWinClose = (CustomButton)(objs[87]);
		m_Obj_Confire = (GameObject)(objs[88]);
		m_Btn_ConfirmBg = (CustomButton)(objs[89]);
		m_Txt_BossName = (TextMeshProUGUI)(objs[90]);
		m_Btn_ConfirmClose = (CustomButton)(objs[91]);
		m_Com_PetAnimator = new Com_PetAnimator();
		m_Com_PetAnimator.InitGeneralObjects((ExportUI)(objs[92]));
		m_Btn_BossSubmit = (CustomButton)(objs[93]);
	}

	/// <summary>
	/// Mirror of InitGeneralObjects: nested wrappers release their own references first, then every
	/// field is nulled; calling it before InitGeneralObjects would fail on the first nested
	/// wrapper.
	/// </summary>
	public void ClearGeneralObjects()
	{
		this.collector = null;
		m_Btn_Background = null;
		m_Txt_Title = null;
		m_Btn_Close = null;
		m_Obj_TabList = null;
		m_Tog_Tab_1 = null;
		m_Tog_Tab_2 = null;
		m_Tog_Tab_3 = null;
		m_Tog_Tab_4 = null;
		m_Tog_Tab_5 = null;
		// Cleared before nulling so the nested component drops its own references too.
		m_Currency.ClearGeneralObjects();
		m_Currency = null;
		m_Com_Mulit.ClearGeneralObjects();
		m_Com_Mulit = null;
		m_Obj_Default = null;
		m_Obj_FamilyList = null;
		m_GRoll_FamilyListScrollView = null;
		m_Com_FamilyListTemplate.ClearGeneralObjects();
		m_Com_FamilyListTemplate = null;
		m_ITxt_Search = null;
		m_Btn_Search = null;
		m_Txt_ViewNum = null;
		m_Btn_Previous = null;
		m_Btn_Next = null;
		m_Btn_CreateFamily = null;
		m_Btn_JoinFamily = null;
		m_Obj_CurrFamily = null;
		m_Com_LeftPageToggle.ClearGeneralObjects();
		m_Com_LeftPageToggle = null;
		m_Tran_LeftTogGroup = null;
		m_Obj_RightList = null;
		m_Com_RightFamilyListTemplate.ClearGeneralObjects();
		m_Com_RightFamilyListTemplate = null;
		m_GRoll_RightFamilyList = null;
		m_ITxt_IDInput = null;
		m_Btn_FamilyListFind = null;
		m_Txt_ListPage = null;
		m_Btn_ListPrevious = null;
		m_Btn_ListNext = null;
		m_Obj_FamilySelf = null;
		m_Txt_SelfFamilyID = null;
		m_Txt_SelfFamilyName = null;
		m_Img_SelfFamilyIcon = null;
		m_Txt_SelfFamilyLevel = null;
		m_Txt_SelfFamilyPeopleNum = null;
		m_Txt_SelfFamilyPresident = null;
		m_Txt_SelfFamilyActive = null;
		m_Txt_SelfFamilyTerritory = null;
		m_Img_SelfFamilyBadge = null;
		m_Txt_SelfFamilyJob = null;
		m_Txt_SelfFamilyOneActive = null;
		m_ITxt_SelfFamilyMemo = null;
		m_Btn_SelfFamilyChangeMemo = null;
		m_Txt_SelfFamilyInfo = null;
		m_Btn_SelfFamilyRecruit = null;
		m_Btn_SelfFamilyStopRecruit = null;
		m_Btn_SelfFamilyQuit = null;
		m_Btn_SelfFamilyDissolve = null;
		m_Btn_Extend = null;
		m_Obj_Member = null;
		m_Com_FamilyMemberListTemplate.ClearGeneralObjects();
		m_Com_FamilyMemberListTemplate = null;
		m_GRoll_FamilyMemberScrollView = null;
		m_Txt_FamilyMemberPlayerNum = null;
		m_Btn_FamilyMemberPrevious = null;
		m_Btn_FamilyMemberNext = null;
		m_Txt_FamilyMemberPage = null;
		m_Obj_Activity = null;
		m_URollv_ActivityScrollView = null;
		m_Com_FamilyActivityTemplate1.ClearGeneralObjects();
		m_Com_FamilyActivityTemplate1 = null;
		m_Com_FamilyActivityTemplate2.ClearGeneralObjects();
		m_Com_FamilyActivityTemplate2 = null;
		m_Com_FamilyActivityTemplate3.ClearGeneralObjects();
		m_Com_FamilyActivityTemplate3 = null;
		m_Com_ActivityTips.ClearGeneralObjects();
		m_Com_ActivityTips = null;
		m_Obj_Operation = null;
		m_Obj_President = null;
		m_Obj_VicePresident = null;
		m_Obj_Backbone = null;
		m_Obj_FamilyInfoWin = null;
		m_Btn_Bg = null;
		m_Btn_FamilyInfoSubmit = null;
		m_Txt_FamilyInfoMemo = null;
		m_Txt_FamilyInfoName = null;
		m_Txt_FamilyInfoLevel = null;
		m_Txt_FamilyInfoPeople = null;
		m_Txt_FamilyInfoPresident = null;
		m_Txt_FamilyInfoActive = null;
		m_Img_FamilyInfoBadge = null;
		m_Obj_CreateWin = null;
		m_Txt_CreateNameText = null;
		m_ITxt_CreateNameInPut = null;
		m_Img_CreateFamilyBadge = null;
		m_URollv_CreateBadgeScrollView = null;
		m_ITxt_CreateFamilyMemo = null;
		m_Btn_CreateFamilyConfirm = null;
		m_Btn_CreateWinClose = null;
		m_Obj_Confire = null;
		m_Btn_ConfirmBg = null;
		m_Txt_BossName = null;
		m_Btn_ConfirmClose = null;
		m_Com_PetAnimator.ClearGeneralObjects();
		m_Com_PetAnimator = null;
		m_Btn_BossSubmit = null;
	}

	/// <summary>
	/// Values double as tab indexes: LeftPageTogInit casts the loop index into this enum, so the
	/// order must match m_leftPageName.
	/// </summary>
	enum LeftPageType
	{
		List = 0,
		Self = 1,
		Member = 2,
		Activity = 3,
	}
	
	/// <summary>
	/// Supplies the prefab path so the panel can be loaded from RESPATH.
	/// </summary>
	public string GetResPath() {return RESPATH;}
}

public partial class familyPanel
{
	
	/// <summary>
	/// Tab captions in LeftPageType order; the array length decides how many tabs LeftPageTogInit
	/// builds.
	/// </summary>
	private string[] m_leftPageName = new string[]
	{
		"工会列表",
		"我的公会",
		"查看成员",
		"工会活动"
	};
	
	/// <summary>
	/// One tab wrapper per page, keyed by page type, used for selection state, red dots and refresh
	/// re-clicks.
	/// </summary>
	private Dictionary<LeftPageType, Com_PageToggle> m_leftPageTog;
	/// <summary>
	/// Wrappers for pooled scroll cells of the full guild list, keyed by the cell object's hash so
	/// each pooled cell is wrapped once.
	/// </summary>
	private Dictionary<int, Com_FamilyListTemplate> m_familyListPreDic;
	/// <summary>
	/// Same caching for the compact list shown when the player already has a guild, keyed by
	/// instance id.
	/// </summary>
	private Dictionary<int, Com_FamilyListTemplate> m_rightFamilyListDic;
	private Dictionary<int, Com_FamilyMemberListTemplate> m_MemberListDic;
	/// <summary>
	/// Member cap of the player's own guild, kept from the last own-guild response and checked when
	/// expanding.
	/// </summary>
	private int m_FamilyMaxNum;
	/// <summary>
	/// True right after Open or OnDestroy, so SetPlayerData ignores the first data-change
	/// notification that follows.
	/// </summary>
	private bool isInit = true;
	private int createBadgeIndex;
	private UICharacterEntity mBossEntity;
	/// <summary>
	/// Member paging state from the last member response; 0 after the member tab is clicked until a
	/// response arrives.
	/// </summary>
	private int memberTotalPage;
	private int memberNowPage;
	/// <summary>
	/// Member whose row toggle was last switched on; setMember reads its name and id for the
	/// confirmation and the request.
	/// </summary>
	private Proto_FamilyMemberInfo selectMemberInfo;
	/// <summary>
	/// Guild id of the info popup currently shown, sent when the player applies to join.
	/// </summary>
	private string joinInId;

	/// <summary>
	/// Passes the UI layer, repel flags and panel type to the base panel; the group id set below is
	/// used by the base class.
	/// </summary>
	public familyPanel() : base(EUILayer.Core, EUIRepelType.WinPanel| EUIRepelType.RepelUIRoot, EUIRepelType.WinPanel | EUIRepelType.RepelUIRoot | EUIRepelType.RepelUIWinPanel, EUIType.Panel)
	{
        customRepelGroupId = 511;
    }
	
	/// <summary>
	/// Set when a page request is sent and cleared when a list, own-guild or member response
	/// arrives, so repeated clicks while waiting send no extra request.
	/// </summary>
	private bool isPostFlag;
	/// <summary>
	/// Wires every button, event subscription and activity template; it runs from OnShow, so the
	/// fields must already be bound by InitGeneralObjects.
	/// </summary>
	private void Init()
	{
		m_Txt_Title.text = "公 会";
		m_Btn_Close.onClick.AddListener(Close);
		m_Btn_Background.onClick.AddListener(Close);
		m_EventHandle = Manager<FamilyManager>.Instance.OnEvent.Add(OnEvent);
		mRedPointEvent = Manager<RedDotManager>.Instance.OnRedPointEvent.Add(OnRedPointCallback);
		PlayerDataHolder.OnPlayerDataChanged += SetPlayerData;
		m_familyListPreDic = new Dictionary<int, Com_FamilyListTemplate>();
		m_leftPageTog = new Dictionary<LeftPageType, Com_PageToggle>();
		m_rightFamilyListDic = new Dictionary<int, Com_FamilyListTemplate>();
		m_MemberListDic = new Dictionary<int, Com_FamilyMemberListTemplate>();
		// Both pairs of list page buttons use the same rule: ask for an adjacent page only if it
		// lies in 1..listTotalPage and no request is pending. Example: on page 3 of 3, Next does
		// nothing and Previous requests page 2.
		m_Btn_Previous.onClick.AddListener(()=>
		{
			if (listNowPage - 1 >= 1 && !isPostFlag)
			{
				isPostFlag = true;
				Manager<FamilyManager>.Instance.SendFamily("家族列表", listNowPage - 1);
			}
		});
		m_Btn_Next.onClick.AddListener(() =>
		{
			if (listNowPage + 1 <= listTotalPage  && !isPostFlag)
			{
				isPostFlag = true;
				Manager<FamilyManager>.Instance.SendFamily("家族列表", listNowPage + 1);
			}
		});
		// Searching by guild id needs a non-empty input; the answer comes back as a query response
		// that opens the info popup.
		m_Btn_Search.onClick.AddListener(() =>
		{
			if (string.IsNullOrEmpty(m_ITxt_Search.text))
			{
				Manager<NotifyManager>.Instance.Tip("工会编号不能为空");
				return;
			}
			Manager<FamilyManager>.Instance.SendFamily("查询家族信息", 0, m_ITxt_Search.text);
		});
		m_Btn_FamilyListFind.onClick.AddListener(() =>
		{
			if (string.IsNullOrEmpty(m_ITxt_IDInput.text))
			{
				Manager<NotifyManager>.Instance.Tip("工会编号不能为空");
				return;
			}
			Manager<FamilyManager>.Instance.SendFamily("查询家族信息", 0, m_ITxt_IDInput.text);
		});
		
		m_Btn_ListPrevious.onClick.AddListener(() =>
		{
			if (listNowPage - 1 >= 1 && !isPostFlag)
			{
				isPostFlag = true;
				Manager<FamilyManager>.Instance.SendFamily("家族列表", listNowPage- 1);
			}
		});
		m_Btn_ListNext.onClick.AddListener(() =>
		{
			if (listNowPage + 1 <= listTotalPage && !isPostFlag)
			{
				isPostFlag = true;
				Manager<FamilyManager>.Instance.SendFamily("家族列表", listNowPage + 1);
			}
		});

		// Applies to the guild whose info popup was last filled by FamilyInfoInit, then hides the
		// popup.
		m_Btn_FamilyInfoSubmit.onClick.AddListener(() =>
		{
			Manager<FamilyManager>.Instance.SendFamily("申请加入", 0, joinInId);
			m_Obj_FamilyInfoWin.SetActive(false);
		});
		
		// The create window only opens for a player with no guild name.
		m_Btn_CreateFamily.onClick.AddListener(() =>
		{
			if (string.IsNullOrEmpty(PlayerDataHolder.playerData.familyName))
			{
				m_Obj_CreateWin.SetActive(true);
				CreateFamilyInit();
			}
		});
		
		m_Btn_CreateWinClose.onClick.AddListener(() =>
		{
			m_Obj_CreateWin.SetActive(false);
		});
		
		m_Btn_SelfFamilyRecruit.onClick.AddListener(() =>
		{
			Manager<FamilyManager>.Instance.SendFamily("招募成员");
		});
		
		m_Btn_SelfFamilyStopRecruit.onClick.AddListener(() =>
		{
			Manager<FamilyManager>.Instance.SendFamily("停止招募");
		});
		
		m_Btn_SelfFamilyQuit.onClick.AddListener(() =>
		{
			Manager<NotifyManager>.Instance.ShowMessageBox("您是否退出工会？", "", () =>
            {
                Manager<FamilyManager>.Instance.SendFamily("退出工会");
            });
		});
		
		// Dissolving goes through a verification dialog; the value it returns is passed to the
		// request as its fourth argument.
		m_Btn_SelfFamilyDissolve.onClick.AddListener(() =>
		{
			Manager<NotifyManager>.Instance.ShowVerificationMessage(MessageCode.JSGH, PlayerDataHolder.MainPlayerUid, "您是否解散工会？", "温馨提示", "确 定", "取 消", (msg) =>
			{
				Manager<FamilyManager>.Instance.SendFamily("解散工会",0,string.Empty,msg);
			});
		});

		m_Btn_SelfFamilyChangeMemo.onClick.AddListener(() =>
		{
			if (string.IsNullOrEmpty(m_ITxt_SelfFamilyMemo.text))
			{
				Manager<NotifyManager>.Instance.Tip("工会介绍不能为空");
				return;
			}
			Manager<FamilyManager>.Instance.SendFamily("修改工会介绍", 0, string.Empty,string.Empty ,m_ITxt_SelfFamilyMemo.text);
		});
		m_Btn_Extend.onClick.AddListener(OnClickExtendCallback);
		
		// Member paging mirrors the list paging, bounded by 1..memberTotalPage and the same
		// pending flag.
		m_Btn_FamilyMemberPrevious.onClick.AddListener(()=>
		{
			if (memberNowPage - 1 >= 1 && !isPostFlag)
			{
				isPostFlag = true;
				Manager<FamilyManager>.Instance.SendFamily("成员列表", memberNowPage - 1);
			}
		});
		m_Btn_FamilyMemberNext.onClick.AddListener(()=>
		{
			if (memberNowPage + 1 <= memberTotalPage  && !isPostFlag)
			{
				isPostFlag = true;
				Manager<FamilyManager>.Instance.SendFamily("成员列表", memberNowPage + 1);
			}
		});
		
		// President actions map child i straight to setMember(i), so the children must be ordered
		// as setMember's cases 0 upward.
		for (int i = 0; i < m_Obj_President.transform.childCount; i++)
		{
			int index = i;
			m_Obj_President.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
			{
				setMember(index);
			});
		}
		
		// The vice-president panel has no transfer or vice-president option, so its first child
		// starts at case 2 (backbone), then 3 (member) and 4 (kick).
		for (int i = 0; i < m_Obj_VicePresident.transform.childCount; i++)
		{
			int index = i;
			m_Obj_VicePresident.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
			{
				setMember(2 + index);
			});
		}
		
		// Backbone panel children start at case 3, leaving only set-as-member and kick.
		for (int i = 0; i < m_Obj_Backbone.transform.childCount; i++)
		{
			int index = i;
			m_Obj_Backbone.transform.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
			{
				setMember(3 + index);
			});
		}
		// Activity texts come from the guild config; only the first two templates get text and
		// handlers here.
		var activity = Manager<FamilyManager>.Instance.FamilyCfg;
		m_Com_FamilyActivityTemplate1.m_Btn_Submit.onClick.AddListener(OnClickActivityOneCallback);
		m_Com_FamilyActivityTemplate1.m_Txt_Message.text = activity.Actity1Message;
		m_Com_FamilyActivityTemplate1.m_Txt_Title.text = activity.Actity1Name;
		m_Com_FamilyActivityTemplate1.m_Btn_Detail.onClick.AddListener(OnClickActivityOneDetialCallback);
		m_Com_FamilyActivityTemplate2.m_Btn_Submit.onClick.AddListener(OnClickActivityTwoCallback);
		m_Com_FamilyActivityTemplate2.m_Txt_Message.text = activity.Actity2Message;
		m_Com_FamilyActivityTemplate2.m_Txt_Title.text = activity.Actity2Name;
		m_Com_FamilyActivityTemplate2.m_Btn_Detail.onClick.AddListener(OnClickActivityTwoDetialCallback);
		m_Btn_ConfirmClose.onClick.AddListener(OnClickConfimClose);
		// Wraps the pet animator as a character display that ShowTrialBossTips later fills with
		// the boss image.
		mBossEntity = new UICharacterEntity(m_Com_PetAnimator.ToCharacterDisplayer());
		m_Btn_JoinFamily.onClick.AddListener(() =>
		{
			Manager<FamilyManager>.Instance.SendFamily("一键加入");
		});
	}
	
	/// <summary>
	/// True only between Open and the end of OnShow, so the List tab click during set-up skips its
	/// own request because the stored response is replayed instead.
	/// </summary>
	private bool isOpen;
	private Proto_SC_Family m_Info;
	/// <summary>
	/// Stores the opening response and arms isOpen and isInit before the base class shows the
	/// panel.
	/// </summary>
	public void Open(Proto_SC_Family info)
	{
		m_Info = info;
		isOpen = true;
		isInit = true;
		base.Open();
	}
	
	/// <summary>
	/// The order matters: Init must create the tab dictionary before LeftPageTogInit, and the tabs
	/// must exist before RefreshRedPoint touches the Member tab's dot.
	/// </summary>
	protected override void OnShow()
	{
		Init();
		isPostFlag = false;
		// This selects the List tab while isOpen is still true, so no list request is sent here.
		LeftPageTogInit();
		var info = Manager<RedDotManager>.Instance.GetRedPointInfoByType(PROTO_REDPOINT_TYPE.PROTO_REDPOINT_TYPE_FAMILY, PlayerDataHolder.MainPlayerUid);
		if (info != null)
		{
			RefreshRedPoint(info);
		}
		// Replays the opening response as if it had just arrived from the manager.
		if (m_Info != null)
		{
			OnEvent(FamilyEventType.Normal, m_Info);
		}
		// From here on, clicking the List tab sends a real request for page 1.
		isOpen = false;
	}

	#region 关闭界面时执行

	/// <summary>
	/// Unsubscribes from all three event sources, releases every cached wrapper and resets the
	/// flags so the next Open starts clean.
	/// </summary>
	protected override void OnDestroy()
	{
		Manager<FamilyManager>.Instance.OnEvent.Remove(m_EventHandle);
		Manager<RedDotManager>.Instance.OnRedPointEvent.Remove(mRedPointEvent);
		m_EventHandle = null;
		mRedPointEvent = null;
		PlayerDataHolder.OnPlayerDataChanged -= SetPlayerData;
		// Each dictionary is only touched if Init created it.
		if (m_leftPageTog != null)
		{
			foreach (var keyValue in m_leftPageTog)
			{
				keyValue.Value.ClearGeneralObjects();
			}
			m_leftPageTog.Clear();
			m_leftPageTog = null;
		}

		if (m_familyListPreDic != null)
		{
			foreach (var keyValue in m_familyListPreDic)
			{
				keyValue.Value.ClearGeneralObjects();
			}
			m_familyListPreDic.Clear();
			m_familyListPreDic = null;
		}

		if (m_rightFamilyListDic != null)
		{
				foreach (var keyValue in m_rightFamilyListDic)
				{
					keyValue.Value.ClearGeneralObjects();
				}
			m_rightFamilyListDic.Clear();
			m_rightFamilyListDic = null;
		}

		if (m_MemberListDic != null)
		{
			foreach (var keyValue in m_MemberListDic)
			{
				keyValue.Value.ClearGeneralObjects();
			}
			m_MemberListDic.Clear();
			m_MemberListDic = null;
		}

		m_Info = null;
		isOpen = false;
		isInit = true;
		// Releases the boss display created in Init.
		mBossEntity.Destroy();
		mBossEntity = null;
	}
	#endregion

	#region 委托回调

	/// <summary>
	/// Manager event entry point: Normal events carry a Proto_SC_Family, Trial events a
	/// Proto_SC_FamilyTrial; other types are ignored.
	/// </summary>
	private void OnEvent(FamilyEventType type, object _obj)
	{
		switch (type)
		{
			case FamilyEventType.Normal:
			{
				var info = (Proto_SC_Family)_obj;
				NormalInfoRefresh(info);
			}
				break;
			case FamilyEventType.Trial:
			{
				var info = (Proto_SC_FamilyTrial)_obj;
				ShowTrialBossTips(info);
			}
				break;
		}
	}

	#endregion
	
	/// <summary>
	/// Dispatches on the response's Type string; unmatched types change nothing.
	/// </summary>
	private void NormalInfoRefresh(Proto_SC_Family info)
	{
		switch (info.Type)
		{
			// A player without a guild name gets the full-width list, one with a guild gets the
			// compact right-hand list inside the own-guild layout.
			case "家族列表":
				if (string.IsNullOrEmpty(PlayerDataHolder.playerData.familyName))
				{
					RefreshFamilyList(info.FamilyList);
					showWin(LeftPageType.List,false);
				}
				else
				{
					RefreshRightFamilyList(info.FamilyList);
					showWin(LeftPageType.List);
				}
				isPostFlag = false;
				// A guild id queued in the manager is looked up once the list has arrived, then
				// the queue is cleared so it runs once.
				if (Manager<FamilyManager>.Instance.LookFamilyId != "")
				{
					Manager<FamilyManager>.Instance.SendFamily("查询家族信息", 0,Manager<FamilyManager>.Instance.LookFamilyId);
					Manager<FamilyManager>.Instance.LookFamilyId = "";
				}
				break;
			case "查询家族信息":
				FamilyInfoInit(info.OnlyFamilyInfo);
				break;
			case "家族信息":
				isPostFlag = false;
				SelfFamilyInit(info.SelfInfo);
				showWin(LeftPageType.Self);
				break;
			// The member pane is made visible before the scroll view is loaded.
			case "成员信息":
				isPostFlag = false;
				showWin(LeftPageType.Member);
				RefreshMemberList(info.MemberInfo);
				break;
		}
	}
	
	/// <summary>
	/// Hides every existing tab, then reuses or clones one per caption, and finally clicks List so
	/// a page is always selected after opening.
	/// </summary>
	private void LeftPageTogInit()
	{
		foreach (var keyValue in m_leftPageTog)
		{
			keyValue.Value.collector.gameObject.SetActive(false);
		}
		for (int i = 0; i < m_leftPageName.Length; i++)
		{
			var index = i;
			Com_PageToggle pageToggle;
			// Tabs are created on first use by cloning the template under the tab group, with
			// LeftOnClick as their callback.
			if (m_leftPageTog.ContainsKey((LeftPageType) i))
			{
				pageToggle = m_leftPageTog[(LeftPageType) i];
			}
			else
			{
				pageToggle = new Com_PageToggle();
				ReferenceCollector go = GameObject.Instantiate(m_Com_LeftPageToggle.collector, m_Tran_LeftTogGroup);
				pageToggle.InitGeneralObjects(go);
				m_leftPageTog.Add((LeftPageType) i, pageToggle);
				pageToggle.SetClickCallBack(LeftOnClick);
			}
			pageToggle.collector.gameObject.SetActive(true);
			pageToggle.ItemIndex = index;
			pageToggle.m_Txt_Name.text = m_leftPageName[i];
			pageToggle.m_Txt_Name.gameObject.SetActive(true);
			pageToggle.m_Txt_UnName.gameObject.SetActive(false);

		}
		// Invoking the button routes through LeftOnClick, which also marks List as the selected
		// tab.
		m_leftPageTog[LeftPageType.List].button.onClick?.Invoke();
	}

	/// <summary>
	/// List paging state shared by both list views and their page buttons.
	/// </summary>
	private int listTotalPage;
	private int listNowPage;
	/// <summary>
	/// Current page of guilds, read by the cell callbacks when a cell is bound or clicked.
	/// </summary>
	private RepeatedField<Proto_FamilyListInfo> familyListInfo;
	/// <summary>
	/// An empty page shows "0/0" but keeps the previous page numbers and items; otherwise the
	/// scroll view is reloaded with one cell per guild.
	/// </summary>
	private void RefreshFamilyList(Proto_FamilyList list)
	{
		if (list.Info != null && list.Info.Count > 0)
		{
			listNowPage = list.NowPage;
			familyListInfo = list.Info;
			listTotalPage = list.TotalPage;
			m_Txt_ViewNum.text = listNowPage.ToString() + "/" + listTotalPage.ToString();
			m_GRoll_FamilyListScrollView.OnCellValid = OnItemByIndex;
			m_GRoll_FamilyListScrollView.Load(familyListInfo.Count);
		}
		else
		{
			m_Txt_ViewNum.text = "0/0";
		}
	}
	
	/// <summary>
	/// Bind callback for the full list; an index outside the current page is ignored.
	/// </summary>
	private void OnItemByIndex(int index, GameObject _obj)
	{
		if (familyListInfo == null || index < 0 || index >= familyListInfo.Count)
		{
			return;
		}
		var info = familyListInfo[index];
		// Pooled cells are recycled, so the wrapper is created once per cell object and refilled
		// on each bind.
		var hashCode = _obj.gameObject.GetHashCode();
		Com_FamilyListTemplate com_FamilyTemplate;
		if (m_familyListPreDic.ContainsKey(hashCode))
		{
			com_FamilyTemplate = m_familyListPreDic[hashCode];
		}
		else
		{
			com_FamilyTemplate = new Com_FamilyListTemplate();
			com_FamilyTemplate.InitGeneralObjects(_obj.gameObject);
			m_familyListPreDic.Add(hashCode, com_FamilyTemplate);
		}

		com_FamilyTemplate.collector.gameObject.SetActive(true);
		com_FamilyTemplate.SetTempInfo(info, index,false);
		var toggle = com_FamilyTemplate.collector.GetComponent<Toggle>();
		toggle.group = m_GRoll_FamilyListScrollView.GetComponent<ToggleGroup>();
		// Old listeners are removed so the toggle opens only the guild now shown in this cell,
		// captured as info.
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener((ison) => { if (ison) { FamilyInfoInit(info); } });
	}

	/// <summary>
	/// Sends the request for the chosen tab (Activity needs none and is shown at once), then marks
	/// that tab as the only clicked one.
	/// </summary>
	private void LeftOnClick(int rType)
	{
		var pageType = (LeftPageType) rType;
		switch (pageType)
		{
			case LeftPageType.List:
				// Page resets to 0 so the page text stays stale until the new page arrives.
				listNowPage = 0;
				if (isOpen == false)
				{
					Manager<FamilyManager>.Instance.SendFamily("家族列表", 1);
				}
				break;
			case LeftPageType.Self:
				Manager<FamilyManager>.Instance.SendFamily("家族信息");
				break;
			case LeftPageType.Member:
				memberNowPage = 0;
				Manager<FamilyManager>.Instance.SendFamily("成员列表", 1);
				break;
			case LeftPageType.Activity:
				showWin(LeftPageType.Activity);
				break;
		}
		// Keeps IsClick true for exactly one tab; SetPlayerData re-clicks that tab to refresh it.
		foreach (var keyValue in m_leftPageTog)
		{
			if (keyValue.Key == pageType)
			{
				keyValue.Value.IsClick = true;
			}
			else
			{
				keyValue.Value.IsClick = false;
			}
		}
	}
	
	/// <summary>
	/// Confirms and sends an action on selectMemberInfo: 0 transfer presidency, 1 vice president, 2
	/// backbone, 3 member, 4 kick; the action panel is hidden in every case.
	/// </summary>
	private void setMember(int type)
	{
		switch (type)
		{
			case 0:
				Manager<NotifyManager>.Instance.ShowVerificationMessage(MessageCode.ZYGH, PlayerDataHolder.MainPlayerUid, "您是否把会长转移给【" + selectMemberInfo.Name + "】玩家？", "温馨提示", "确 定", "取 消", (msg) =>
				{
					Manager<FamilyManager>.Instance.SendFamily("转移会长", 0, selectMemberInfo.Id,msg,String.Empty);
				});
				break;
			case 1:
				Manager<NotifyManager>.Instance.ShowMessageBox("您是否把【" + selectMemberInfo.Name + "】玩家设为副会长？", "", () =>
				{
					Manager<FamilyManager>.Instance.SendFamily("设为副会长", 0, selectMemberInfo.Id);
				});
				break;
			case 2:
				Manager<NotifyManager>.Instance.ShowMessageBox("您是否把【" + selectMemberInfo.Name + "】玩家设为骨干？", "", () =>
				{
					Manager<FamilyManager>.Instance.SendFamily("设为骨干", 0, selectMemberInfo.Id);
				});
				break;
			case 3:
				Manager<NotifyManager>.Instance.ShowMessageBox("您是否把【" + selectMemberInfo.Name + "】玩家设为成员？", "", () =>
				{
					Manager<FamilyManager>.Instance.SendFamily("审核成员", 0, selectMemberInfo.Id);
				});
				break;
			case 4:
				Manager<NotifyManager>.Instance.ShowMessageBox("您是否把【" + selectMemberInfo.Name + "】玩家踢出工会？", "", () =>
				{
					Manager<FamilyManager>.Instance.SendFamily("踢出工会", 0, selectMemberInfo.Id);
				}, "踢 出", "");
				break;
		}
		// Any other value only closes the action panel.
		m_Obj_Operation.SetActive(false);
	}

	/// <summary>
	/// The second argument picks the outer layout: false shows the full list for players without a
	/// guild, the default true shows the own-guild layout. The switch then shows exactly one inner
	/// pane.
	/// </summary>
	private void showWin(LeftPageType type ,bool isJoinFmily = true)
	{
		if (isJoinFmily)
		{
			m_Obj_FamilyList.SetActive(false);
			m_Obj_CurrFamily.SetActive(true);
		}
		else
		{
			m_Obj_FamilyList.SetActive(true);
			m_Obj_CurrFamily.SetActive(false);
		}
		switch (type)
		{
			case LeftPageType.List:
				m_Obj_RightList.SetActive(true);
				m_Obj_FamilySelf.SetActive(false);
				m_Obj_Member.SetActive(false);
				m_Obj_Activity.SetActive(false);
				break;
			case LeftPageType.Self:
				m_Obj_RightList.SetActive(false);
				m_Obj_FamilySelf.SetActive(true);
				m_Obj_Member.SetActive(false);
				m_Obj_Activity.SetActive(false);
				break;
			case LeftPageType.Member:
				m_Obj_RightList.SetActive(false);
				m_Obj_FamilySelf.SetActive(false);
				m_Obj_Member.SetActive(true);
				m_Obj_Activity.SetActive(false);
				break;
			case LeftPageType.Activity:
				m_Obj_RightList.SetActive(false);
				m_Obj_FamilySelf.SetActive(false);
				m_Obj_Member.SetActive(false);
				m_Obj_Activity.SetActive(true);
				break;
		}
		// Switching panes always closes an open member action panel.
		m_Obj_Operation.SetActive(false);
	}
	
	/// <summary>
	/// Shows the action set for the player's rank: 0 president, 1 vice president, 2 backbone; other
	/// values open the panel with no set changed.
	/// </summary>
	private void showOperation(int type)
	{
		m_Obj_Operation.SetActive(true);
		switch (type)
		{
			case 0:
				m_Obj_President.SetActive(true);
				m_Obj_VicePresident.SetActive(false);
				m_Obj_Backbone.SetActive(false);
				break;
			case 1:
				m_Obj_President.SetActive(false);
				m_Obj_VicePresident.SetActive(true);
				m_Obj_Backbone.SetActive(false);
				break;
			case 2:
				m_Obj_President.SetActive(false);
				m_Obj_VicePresident.SetActive(false);
				m_Obj_Backbone.SetActive(true);
				break;
		}
	}
	
	/// <summary>
	/// Empty pages return early, keeping the previous page text and items; otherwise it fills the
	/// same paging fields as the full list.
	/// </summary>
	private void RefreshRightFamilyList(Proto_FamilyList list)
	{
		if (list.Info == null || list.Info.Count == 0)
		{
			return;
		}
		listNowPage = list.NowPage;
		familyListInfo = list.Info;
		listTotalPage = list.TotalPage;
		m_Txt_ListPage.text = listNowPage.ToString() + "/" + listTotalPage.ToString();
		m_GRoll_RightFamilyList.OnCellValid = OnRightFamilyListCellCallBack;
		m_GRoll_RightFamilyList.Load(familyListInfo.Count);
	}
	
	/// <summary>
	/// Bind callback for the compact list, with wrappers cached by instance id.
	/// </summary>
	private void OnRightFamilyListCellCallBack(int index, GameObject _obj)
	{
		Com_FamilyListTemplate template;
		int hashCode = _obj.GetInstanceID();
		if (m_rightFamilyListDic.ContainsKey(hashCode))
		{
			template = m_rightFamilyListDic[hashCode];
		}
		else
		{
			template = new Com_FamilyListTemplate();
			template.InitGeneralObjects(_obj);
			m_rightFamilyListDic.Add(hashCode, template);
		}

		template.collector.gameObject.SetActive(true);
		// Rows whose name equals the player's guild name are marked as the player's own guild.
		var info = familyListInfo[index];
		var isOwnFamily = info.Name == PlayerDataHolder.playerData.familyName;
		template.SetTempInfo(info, index, isOwnFamily);
		var toggle = template.collector.GetComponent<Toggle>();
		// Set off before rebinding so a recycled cell does not show a previous selection.
		toggle.isOn = false;
		toggle.group = m_GRoll_RightFamilyList.GetComponent<ToggleGroup>();
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener((bool ison)=>
		{
			if (toggle.isOn)
			{
				// Reads familyListInfo at click time, so it uses the page loaded when the toggle
				// fires.
				FamilyInfoInit(familyListInfo[index]);
			}
		});
	}
	
	/// <summary>
	/// Current page of members, read by MemberListCellCallBack.
	/// </summary>
	private RepeatedField<Proto_FamilyMemberInfo> memberListInfo;
	/// <summary>
	/// Empty pages return early; otherwise it updates the page and head-count texts and reloads one
	/// cell per member.
	/// </summary>
	private void RefreshMemberList(Proto_FamilyMember list)
	{
		if (list.Info == null || list.Info.Count == 0)
		{
			return;
		}
		memberNowPage = list.NowPage;
		memberListInfo = list.Info;
		memberTotalPage = list.TotalPage;
		m_Txt_FamilyMemberPage.text = memberNowPage.ToString() + "/" + memberTotalPage.ToString();
		m_Txt_FamilyMemberPlayerNum.text = string.Format("当前工会人数:<color=#5D4E40>{0}/{1}</color>",list.NowNum,list.TotalNum);
		m_GRoll_FamilyMemberScrollView.OnCellValid = MemberListCellCallBack;
		m_GRoll_FamilyMemberScrollView.Load(memberListInfo.Count);
	}
	
	/// <summary>
	/// Binds a member row and, when it is switched on, stores the member and opens the action set
	/// the player's rank allows.
	/// </summary>
	private void MemberListCellCallBack(int rIndex, GameObject rObj)
	{
		Com_FamilyMemberListTemplate template;
		int hashCode = rObj.GetInstanceID();
		if (m_MemberListDic.ContainsKey(hashCode))
		{
			template = m_MemberListDic[hashCode];
		}
		else
		{
			template = new Com_FamilyMemberListTemplate();
			template.InitGeneralObjects(rObj);
			m_MemberListDic.Add(hashCode, template);
		}
		
		template.collector.gameObject.SetActive(true);
		var info = memberListInfo[rIndex];
		template.SetTempInfo(info, rIndex);
		var toggle = template.collector.GetComponent<Toggle>();
		toggle.group = m_GRoll_FamilyMemberScrollView.GetComponent<ToggleGroup>();
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener((ison) => { if (ison)
		{
			// Ranks run 0..4 as in jobName: a president may act on anyone but another president,
			// vice presidents and backbones only on lower ranks. Example: a rank 3 player
			// selecting a rank 2 member gets the vice-president set.
			int playerJob = PlayerDataHolder.playerData.familyJob;
			selectMemberInfo = info;
			switch (playerJob)
			{
				case 4:
					if (info.Identity != playerJob)
					{
						showOperation(0);
					}
					break;
				case 3:
					if (info.Identity < playerJob)
					{
						showOperation(1);
					}
					break;
				case 2:
					if (info.Identity < playerJob)
					{
						showOperation(2);
					}
					break;
			}
		} });
	}

	/// <summary>
	/// Player-data change handler: skips the first call after Open, then refreshes only while the
	/// panel is shown.
	/// </summary>
	private void SetPlayerData(string uid)
	{
		if (isInit)
		{
			isInit = false;
			return;
		}
		if (eUIState == EUIState.RunShow)
		{
			// Losing the guild name sends the player back to the list tab.
			if (PlayerDataHolder.playerData.familyName == String.Empty)
			{
				LeftOnClick((int)LeftPageType.List);
			}
			else
			{
				// With a guild, the selected tab is clicked again so its data is requested anew.
				foreach (var tog in m_leftPageTog)
				{
					if (tog.Value.IsClick)
					{
						tog.Value.button.onClick?.Invoke();
					}
				}
			}
		}
	}

	#region 自己查看的工会信息
	
	/// <summary>
	/// Fills the own-guild pane and shows buttons by rank in info.Identity and by info.Status.
	/// Example: Identity 3 with Status 1 shows stop-recruit and quit; Identity 4 shows dissolve,
	/// memo edit and expand, and no quit.
	/// </summary>
	private void SelfFamilyInit(Proto_FamilySelfInfo info)
	{
		m_FamilyMaxNum = info.Maxnum;
		// Indexed by the player's familyJob, so that value must stay within 0..4.
		string[] jobName = {"待审核","成员","骨干","副会长","会长"};
		m_Txt_SelfFamilyName.text = info.FamilyName;
		m_Txt_SelfFamilyID.text = "ID:" + info.Id;
		m_Txt_SelfFamilyLevel.text = info.Level.ToString();
		m_Txt_SelfFamilyPeopleNum.text = string.Format("{0}/{1}", info.Num, info.Maxnum);
		m_Txt_SelfFamilyPresident.text = info.PresidentName;
		m_Txt_SelfFamilyActive.text = info.Active.ToString();
		m_Txt_SelfFamilyOneActive.text = info.OneActive.ToString();
		m_Txt_SelfFamilyTerritory.text = info.Territory;
		m_Txt_SelfFamilyInfo.text = info.LogInfo;
		m_Txt_SelfFamilyJob.text = jobName[PlayerDataHolder.playerData.familyJob];

		m_Btn_SelfFamilyRecruit.gameObject.SetActive(info.Identity >= 3 && info.Status != 1);
		m_Btn_SelfFamilyStopRecruit.gameObject.SetActive(info.Identity >= 3 && info.Status == 1);
		m_Btn_SelfFamilyQuit.gameObject.SetActive(info.Identity != 4);
		m_Btn_SelfFamilyDissolve.gameObject.SetActive(info.Identity == 4);
		m_Btn_SelfFamilyChangeMemo.gameObject.SetActive(info.Identity == 4);
		m_Btn_Extend.gameObject.SetActive(info.Identity == 4);
		// Badge sprites are loaded by number from the family atlas folder; badge and icon use the
		// same image.
		SpriteLoaderExtension.LoadSpriteFromProject(m_Img_SelfFamilyBadge ,"assets/res/art/ui/atlastex/family/img_" + info.Badge + ".png");
		SpriteLoaderExtension.LoadSpriteFromProject(m_Img_SelfFamilyIcon ,"assets/res/art/ui/atlastex/family/img_" + info.Badge + ".png");
		m_ITxt_SelfFamilyMemo.text = info.Memo;
		// Only Identity 4 may edit the memo field.
		m_ITxt_SelfFamilyMemo.interactable = info.Identity == 4;
	}
	#endregion
	
	#region 右侧信息设置

	/// <summary>
	/// Fills and opens the join popup for one guild and remembers its id for the join request.
	/// </summary>
	private void FamilyInfoInit(Proto_FamilyListInfo info)
	{
		joinInId = info.Id;
		m_Txt_FamilyInfoName.text = info.Name;
		m_Txt_FamilyInfoLevel.text = info.Level.ToString();
		m_Txt_FamilyInfoPeople.text = string.Format("{0}/{1}", info.Num, info.Maxnum);
		m_Txt_FamilyInfoPresident.text = info.PresidentName;
		m_Txt_FamilyInfoActive.text = info.Active.ToString();
		m_Txt_FamilyInfoMemo.text = info.Memo;
		SpriteLoaderExtension.LoadSpriteFromProject(m_Img_FamilyInfoBadge ,"assets/res/art/ui/atlastex/family/img_" + info.Badge + ".png");
		m_Obj_FamilyInfoWin.SetActive(true);
	}
	
	#endregion
	
	#region 创建工会
	
	/// <summary>
	/// Resets the create window: clears inputs, selects the first badge and rebinds the confirm
	/// button.
	/// </summary>
	private void CreateFamilyInit()
	{
		m_ITxt_CreateNameInPut.text = "";
		m_ITxt_CreateFamilyMemo.text = "";
		for (int i = 0; i < m_URollv_CreateBadgeScrollView.content.childCount; i++)
		{
			var toggle = m_URollv_CreateBadgeScrollView.content.GetChild(i).GetComponent<Toggle>();
			var index = i;
			// Badge toggles are zero-based while images and the request are one-based. Example:
			// the third toggle gives index 2, loads img_3 and later sends 3.
			toggle.onValueChanged.AddListener((ison) =>
			{
				if (ison)
				{
					SpriteLoaderExtension.LoadSpriteFromProject(m_Img_CreateFamilyBadge ,"assets/res/art/ui/atlastex/family/img_" + (index + 1) + ".png");
					createBadgeIndex = index;
				}
			});
			// Turning on the first toggle runs its new listener at once.
			if (i == 0)
			{
				toggle.isOn = true;
			}
		}
		// Forces badge 1 and index 0 even if the first toggle was already on and did not fire.
		SpriteLoaderExtension.LoadSpriteFromProject(m_Img_CreateFamilyBadge ,"assets/res/art/ui/atlastex/family/img_1.png");
		createBadgeIndex = 0;
		m_URollv_CreateBadgeScrollView.horizontalNormalizedPosition = 0;
		// Cleared first so one confirm press sends one create request.
		m_Btn_CreateFamilyConfirm.onClick.RemoveAllListeners();
		m_Btn_CreateFamilyConfirm.onClick.AddListener(() =>
		{
			if (string.IsNullOrEmpty(m_ITxt_CreateNameInPut.text))
			{
				Manager<NotifyManager>.Instance.Tip("您未输入工会名");
				return;
			}
			if (string.IsNullOrEmpty(m_ITxt_CreateFamilyMemo.text))
			{
				Manager<NotifyManager>.Instance.Tip("您未输入工会介绍");
				return;
			}
			// Name and memo must both be non-empty; the badge goes as a number starting at 1.
			Manager<FamilyManager>.Instance.SendFamily("创建家族", createBadgeIndex + 1, m_ITxt_CreateNameInPut.text, m_ITxt_CreateFamilyMemo.text);
			m_Obj_CreateWin.SetActive(false);
		});
	}
	#endregion
	
	#region 红点
	
	/// <summary>
	/// Handles returned by the Add calls in Init, needed to unsubscribe in OnDestroy.
	/// </summary>
	private Hotfix.Core.MEventHandle m_EventHandle;
	private Hotfix.Core.MEventHandle mRedPointEvent;
	/// <summary>
	/// Red-dot event callback that forwards the payload as a Proto_SC_RedPoint.
	/// </summary>
	private void OnRedPointCallback(string uid , object obj)
	{
		var info = obj as Proto_SC_RedPoint;
		RefreshRedPoint(info);
	}
	
	#endregion
	
	/// <summary>
	/// Expansion is requested only while the current cap is below the Maxnum of the last expand
	/// config entry. Example: cap 30 and last entry 50 sends the request, cap 50 shows the limit
	/// tip.
	/// </summary>
	private void OnClickExtendCallback()
	{
		var conf = Manager<cfg.ConfigManager>.Instance.GetTbFamilyExpandConfig();
		if (m_FamilyMaxNum < conf.DataList[conf.DataList.Count - 1].Maxnum)
		{
			Manager<FamilyManager>.Instance.SendFamily("扩建人数");
		}
		else
		{
			Manager<NotifyManager>.Instance.Tip("当前已达工会人数上限，无法再扩建");
		}
	}

	/// <summary>
	/// Only guild red dots are read, and only subtype 1 dots drive the Member tab's dot.
	/// </summary>
	private void RefreshRedPoint(Proto_SC_RedPoint info)
	{
		if (info.Type == PROTO_REDPOINT_TYPE.PROTO_REDPOINT_TYPE_FAMILY)
		{
			for (int i = 0; i < info.Dots.Count; i++)
			{
				if (info.Dots[i].Subtype == 1)
				{
					m_leftPageTog[LeftPageType.Member].m_Obj_dot.SetActive(info.Dots[i].Status);
				}
			}
		}
	}

	/// <summary>
	/// Asks the manager for trial data; the reply arrives as a Trial event and opens the boss
	/// confirmation.
	/// </summary>
	private void OnClickActivityOneCallback()
	{
		Manager<FamilyManager>.Instance.SendFamilyTrial("获取数据");
	}

	/// <summary>
	/// Fills the shared tips popup with the first activity's title and detail.
	/// </summary>
	private void OnClickActivityOneDetialCallback()
	{
		m_Com_ActivityTips.m_Txt_Title.text = Manager<FamilyManager>.Instance.FamilyCfg.Actity1Name;
		m_Com_ActivityTips.m_Txt_Message.text = Manager<FamilyManager>.Instance.FamilyCfg.Actity1Detial;
		m_Com_ActivityTips.collector.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Asks for confirmation before joining the brawl.
	/// </summary>
	private void OnClickActivityTwoCallback()
	{
		Manager<NotifyManager>.Instance.ShowMessageBox("确定进入大乱斗？","进入大乱斗",BrawlCallback);
	}
	
	/// <summary>
	/// Same tips popup, filled for the second activity.
	/// </summary>
	private void OnClickActivityTwoDetialCallback()
	{
		m_Com_ActivityTips.m_Txt_Title.text = Manager<FamilyManager>.Instance.FamilyCfg.Actity2Name;
		m_Com_ActivityTips.m_Txt_Message.text = Manager<FamilyManager>.Instance.FamilyCfg.Actity2Detial;
		m_Com_ActivityTips.collector.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Sends the brawl request and closes the panel.
	/// </summary>
	private void BrawlCallback()
	{
		Manager<FamilyManager>.Instance.SendFamilyBrawl(string.Empty);
		Close();
	}

	/// <summary>
	/// Hides the boss confirmation without sending anything.
	/// </summary>
	private void OnClickConfimClose()
	{
		m_Obj_Confire.gameObject.SetActive(false);
	}

	/// <summary>
	/// Looks up the boss by id in the trial boss config, shows it, and rebinds the challenge button
	/// for this response.
	/// </summary>
	private void ShowTrialBossTips(Proto_SC_FamilyTrial info)
	{
		var bossInfo = Manager<cfg.ConfigManager>.Instance.GetTbFamilyTrialBossConfig().DataMap[info.Boss];
		mBossEntity.SetData(bossInfo.BoosImage,false);
		m_Txt_BossName.text = bossInfo.BossName;
		m_Btn_BossSubmit.onClick.RemoveAllListeners();
		// Challenging needs remaining attempts; on success the panel closes.
		m_Btn_BossSubmit.onClick.AddListener(()=>
		{
			if (info.Left > 0)
			{
				Manager<FamilyManager>.Instance.SendFamilyTrial("开始挑战");
				Close();
			}
			else
			{
				Manager<NotifyManager>.Instance.Tip("挑战次数不足");
			}
		});
		// Label shows attempts used out of the limit. Example: Limit 3 and Left 1 shows 2/3.
		m_Btn_BossSubmit.Title.text = string.Format("挑战（{0}/{1}）",info.Limit - info.Left,info.Limit);
		m_Obj_Confire.gameObject.SetActive(true);
	}
}
