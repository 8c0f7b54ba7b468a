/*
 * Drives a multi-tab production window (making, repair, identify and gem refining) for one
 * character at a time. Open stores the requested tab and item; OnShow wires every control through
 * Init and hands character selection to Com_Mulit, whose callback OnChangeUid rebuilds the
 * bag-derived lists and switches on the matching tab toggle. The toggle listeners fill the left
 * list and the right-hand pane. Server replies arrive through OnEvent from MakeManager. Recipe
 * categories become a collapsible tree in a LoopListView2, a recipe detail fills the make pane,
 * production replies refresh repair or identify, and gem replies reselect the refined gem. m_Type,
 * m_Uid and m_selectLeftItemIndex are shared by all tabs, while MakeManager's MakeTree and
 * MakeChild keep the last chosen recipe between openings.
 */
using cfg.Item;
using Coffee.UIExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Most state lives in this one panel object: the fields grouped by region belong to one tab each,
/// and m_Type decides which group the shared list callbacks read.
/// </summary>
public class makePanel : UIPanel, IUIGeneral
{

    /// <summary>
    /// Character whose bag, gold and currency every tab reads; set only through OnChangeUid. While
    /// it is null or empty, switching to the make tab sends no recipe-type request.
    /// </summary>
    private string m_Uid;

    #region 生产模块

    /// <summary>
    /// 配方列表位置
    /// </summary>
    private int m_selectindex;
    /// <summary>
    /// 是否打开
    /// </summary>
    private bool isOpen = false;
    /// <summary>
    /// 打开界面Info信息
    /// </summary>
    private Proto_SC_Recipe m_Info = null;

    /// <summary>
    /// 临时：子物品
    /// </summary>
    private Dictionary<int, Com_MakeLeftItemListBtn> m_LeftItemDic;

    /// <summary>
    /// 界面打开默认选择index
    /// </summary>
    private int m_selectLeftItemIndex = 0;

    /// <summary>
    /// 循环List
    /// </summary>
    private SuperScrollView.LoopListView2 m_loopList;

    /// <summary>
    /// 装备列表父节点
    /// </summary>
    private Dictionary<int, Com_PageToggle> m_TreeViewItemDic;

    /// <summary>
    /// Wrappers for recipe rows under a category, keyed the same way as the header wrappers.
    /// </summary>
    private Dictionary<int, Com_MakeLeftItemListBtn> m_ChildItemDic;
    /// <summary>
    /// Categories from the last type reply. MakeManager's MakeTree and MakeChild index into List
    /// and Data here, so both must stay within range of this data.
    /// </summary>
    private Proto_RecipeType m_recipeTypeData;

    /// <summary>
    /// 一级配方列表（充当组件的构造容器）
    /// </summary>
    private List<TaskTreeViewItemCountData> m_TreeItemDataList;

    /// <summary>
    /// Raised when entries are added or an expand state flips; row ranges are recomputed only while
    /// it is set.
    /// </summary>
    private bool m_IsDirty;

    /// <summary>
    /// Entry last found by QueryTreeItemByTotalIndex; consecutive rows usually belong to the same
    /// category, so checking it first skips the binary search. It is cleared whenever ranges are
    /// recomputed.
    /// </summary>
    private TaskTreeViewItemCountData m_LastQueryResult = null;

    /// <summary>
    /// 当前选择物品列表
    /// </summary>
    private Com_Item[] m_needItem;

    /// <summary>
    /// 当前选择信息
    /// </summary>
    private Proto_RecipeOne m_oneInfoData = null;

    /// <summary>
    /// 当前制造物品个数
    /// </summary>
    private int m_makeItemCount;

    /// <summary>
    /// 是否能制造
    /// </summary>
    private bool canMake;

    #endregion

    #region 修理模块
    /// <summary>
    /// Last production reply for repair; refreshRepair acts on it only when its Flg is 0.
    /// </summary>
    private Proto_SC_Production m_repairInfo;
    private List<Proto_ItemData> m_repairDatas = null;
    #endregion

    #region 鉴定
    /// <summary>
    /// Last production reply for identify, handled the same way as the repair reply.
    /// </summary>
    private Proto_SC_Production m_identifyInfo;

    /// <summary>
    /// 鉴定信息
    /// </summary>
    private List<Proto_ItemData> m_identifyDatas = null;
    #endregion

    #region 宝石精炼

    /// <summary>
    /// Bag items whose Id appears in MakeManager's gem table, rebuilt by InitGemStoneData.
    /// </summary>
    private List<Proto_ItemData> m_GemStoneItems = null;
    /// <summary>
    /// Gem cost table, loaded on first use by SetGemPageData or InitGemCostNum and then reused.
    /// </summary>
    private TbGemCostConfig m_GemCostConfig = null;
    /// <summary>
    /// Owned counts of the wash material and the two upgrade materials, in that order, summed by
    /// InitGemCostNum.
    /// </summary>
    private int[] gemItemNum;

    #endregion

    /// <summary>
    /// 附魔
    /// </summary>
    [Header("附魔")]
    public GameObject m_fumoWin;

    [Header("附魔")]
    public GameObject m_topwin;
    public Text m_mianchuText;
    public TextMeshProUGUI m_shuomingText;
    public Com_Item m_fumoItem1;
    public Com_Item m_fumoItem2;
    public Com_Item m_fumoItem3;
    public Button m_fumoSubmit;
    public Toggle m_fumoCheck;

    /// <summary>
    /// Prefab path this panel is built from; GetResPath returns it unchanged.
    /// </summary>
    public const string RESPATH = "assets/res/prefabs/ui/panels/makepanel/makepanel.prefab";
    public string GetResPath() => RESPATH;

    #region 组件/转换代码
    public ReferenceCollector collector;
    /// <summary>
    /// Looks up the ReferenceCollector on the given object and binds through it; when the component
    /// is missing nothing is bound.
    /// </summary>
    public void InitGeneralObjects(GameObject __collectorObj)
    {
        var collector = __collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null) InitGeneralObjects(collector);
    }
    /// <summary>
    /// Binds every control by its position in ReferenceMap, so the entries in the prefab must keep
    /// exactly this order (positions 0 to 78). A wrong slot yields null through the as casts
    /// instead of an exception. Composite parts get a fresh wrapper that binds its own
    /// sub-controls.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;

        var objs = collector.ReferenceMap;
        this.m_Btn_Background = objs[0] as UnityEngine.UI.Button;
        this.m_Txt_Title = objs[1] as TMPro.TextMeshProUGUI;
        this.m_Btn_Close = objs[2] as CustomButton;
        this.m_Com_Mulit = new Com_Mulit(); this.m_Com_Mulit.InitGeneralObjects(objs[3] as ExportUI);
        this.m_Currency = new Com_Currency(); this.m_Currency.InitGeneralObjects(objs[4] as ExportUI);
        this.m_Com_MakeLeftItemListBtn = new Com_MakeLeftItemListBtn(); this.m_Com_MakeLeftItemListBtn.InitGeneralObjects(objs[5] as ExportUI);
        this.m_Com_PageToggle = new Com_PageToggle(); this.m_Com_PageToggle.InitGeneralObjects(objs[6] as ExportUI);
        this.m_URollv_ItemArrScrollView = objs[7] as UnityEngine.UI.ScrollRect;
        this.m_GRoll_ItemListScrollView = objs[8] as LoopGridScroll;
        this.m_Com_LeftItemTemplate = new Com_MakeLeftItemListBtn(); this.m_Com_LeftItemTemplate.InitGeneralObjects(objs[9] as ExportUI);
        this.m_Txt_LeftEmpty = objs[10] as TMPro.TextMeshProUGUI;
        this.m_Obj_Top = objs[11] as UnityEngine.GameObject;
        this.m_Txt_level = objs[12] as TMPro.TextMeshProUGUI;
        this.m_Com_GreenBatEpx = new Com_GreenBatEpx(); this.m_Com_GreenBatEpx.InitGeneralObjects(objs[13] as ExportUI);
        this.m_Btn_MakeTips = objs[14] as CustomButton;
        this.m_Obj_Make = objs[15] as UnityEngine.GameObject;
        this.m_Com_MakeItem = new Com_Item(); this.m_Com_MakeItem.InitGeneralObjects(objs[16] as ExportUI);
        this.m_Com_item1 = new Com_Item(); this.m_Com_item1.InitGeneralObjects(objs[17] as ExportUI);
        this.m_Com_item2 = new Com_Item(); this.m_Com_item2.InitGeneralObjects(objs[18] as ExportUI);
        this.m_Com_item3 = new Com_Item(); this.m_Com_item3.InitGeneralObjects(objs[19] as ExportUI);
        this.m_Com_item4 = new Com_Item(); this.m_Com_item4.InitGeneralObjects(objs[20] as ExportUI);
        this.m_Com_item5 = new Com_Item(); this.m_Com_item5.InitGeneralObjects(objs[21] as ExportUI);
        this.m_Com_itemGem = new Com_Item(); this.m_Com_itemGem.InitGeneralObjects(objs[22] as ExportUI);
        this.m_Btn_IsUseBagBtn = objs[23] as CustomButton;
        this.m_Obj_UseBagSelected = objs[24] as UnityEngine.GameObject;
        this.m_Btn_IsPutInBagBtn = objs[25] as CustomButton;
        this.m_Obj_PutInBagSelected = objs[26] as UnityEngine.GameObject;
        this.m_Txt_ItemCountText = objs[27] as TMPro.TextMeshProUGUI;
        this.m_Btn_MinusButton = objs[28] as CustomButton;
        this.m_Btn_AddButton = objs[29] as CustomButton;
        this.m_Btn_MaxButton = objs[30] as CustomButton;
        this.m_Com_Money = new Com_Money(); this.m_Com_Money.InitGeneralObjects(objs[31] as ExportUI);
        this.m_Btn_MakeSubmit = objs[32] as CustomButton;
        this.m_Obj_Identify = objs[33] as UnityEngine.GameObject;
        this.m_Txt_IdentifyItemLevel = objs[34] as TMPro.TextMeshProUGUI;
        this.m_Com_Identifyitem = new Com_Item(); this.m_Com_Identifyitem.InitGeneralObjects(objs[35] as ExportUI);
        this.m_Btn_IdentifySubmit = objs[36] as CustomButton;
        this.m_Com_IdentifyMoney = new Com_Money(); this.m_Com_IdentifyMoney.InitGeneralObjects(objs[37] as ExportUI);
        this.m_Obj_Repair = objs[38] as UnityEngine.GameObject;
        this.m_Txt_RepairItemLevel = objs[39] as TMPro.TextMeshProUGUI;
        this.m_Com_RepairItem = new Com_Item(); this.m_Com_RepairItem.InitGeneralObjects(objs[40] as ExportUI);
        this.m_Btn_RepairSubmit = objs[41] as CustomButton;
        this.m_Com_RepairMoney = new Com_Money(); this.m_Com_RepairMoney.InitGeneralObjects(objs[42] as ExportUI);
        this.m_Obj_GemStone = objs[43] as UnityEngine.GameObject;
        this.m_Txt_GemWashNotice = objs[44] as TMPro.TextMeshProUGUI;
        this.m_Txt_GemUpgradeNotice = objs[45] as TMPro.TextMeshProUGUI;
        this.m_Com_NewGem = new Com_Item(); this.m_Com_NewGem.InitGeneralObjects(objs[46] as ExportUI);
        this.m_Com_GemWashItem = new Com_Item(); this.m_Com_GemWashItem.InitGeneralObjects(objs[47] as ExportUI);
        this.m_Com_GemUpItem1 = new Com_Item(); this.m_Com_GemUpItem1.InitGeneralObjects(objs[48] as ExportUI);
        this.m_Com_GemUpItem2 = new Com_Item(); this.m_Com_GemUpItem2.InitGeneralObjects(objs[49] as ExportUI);
        this.m_Com_GemWaslMoney = new Com_Money(); this.m_Com_GemWaslMoney.InitGeneralObjects(objs[50] as ExportUI);
        this.m_Com_GemUpgradelMoney = new Com_Money(); this.m_Com_GemUpgradelMoney.InitGeneralObjects(objs[51] as ExportUI);
        this.m_Btn_Wash = objs[52] as CustomButton;
        this.m_Btn_Upgrade = objs[53] as CustomButton;
        this.m_Btn_GemStoneTips = objs[54] as CustomButton;
        this.m_Obj_Mosaic = objs[55] as UnityEngine.GameObject;
        this.m_Com_LeftMosicItem = new Com_Item(); this.m_Com_LeftMosicItem.InitGeneralObjects(objs[56] as ExportUI);
        this.m_Com_RightMosicItem = new Com_Item(); this.m_Com_RightMosicItem.InitGeneralObjects(objs[57] as ExportUI);
        this.m_Obj_Enchant = objs[58] as UnityEngine.GameObject;
        this.m_Com_EnchantItem = new Com_Item(); this.m_Com_EnchantItem.InitGeneralObjects(objs[59] as ExportUI);
        this.m_Com_EnchantProp = new Com_Item(); this.m_Com_EnchantProp.InitGeneralObjects(objs[60] as ExportUI);
        this.m_Com_LuckyProp = new Com_Item(); this.m_Com_LuckyProp.InitGeneralObjects(objs[61] as ExportUI);
        this.m_Com_EnchantMoney = new Com_Money(); this.m_Com_EnchantMoney.InitGeneralObjects(objs[62] as ExportUI);
        this.m_Btn_EnchantSubmit = objs[63] as CustomButton;
        this.m_Btn_Check = objs[64] as CustomButton;
        this.m_Txt_EnchantSuccess = objs[65] as TMPro.TextMeshProUGUI;
        this.m_Obj_TabList = objs[66] as UnityEngine.GameObject;
        this.m_Tog_Tab_1 = objs[67] as CustomToggle;
        this.m_Tog_Tab_2 = objs[68] as CustomToggle;
        this.m_Tog_Tab_3 = objs[69] as CustomToggle;
        this.m_Tog_Tab_4 = objs[70] as CustomToggle;
        this.m_Tog_Tab_5 = objs[71] as CustomToggle;
        this.m_Obj_Default = objs[72] as UnityEngine.GameObject;
        this.m_Obj_SuccessWin = objs[73] as UnityEngine.GameObject;
        this.m_Btn_Bg = objs[74] as CustomButton;
        this.m_Com_SuccessItem = new Com_Item(); this.m_Com_SuccessItem.InitGeneralObjects(objs[75] as ExportUI);
        this.m_Rollv_SuccessItemScrollView = objs[76] as UnityEngine.UI.ScrollRect;
        this.m_Btn_SuccessSubmit = objs[77] as CustomButton;
        this.m_Com_MakePanelTips = new Com_MakePanelTips(); this.m_Com_MakePanelTips.InitGeneralObjects(objs[78] as ExportUI);
    }
    /// <summary>
    /// Reverses InitGeneralObjects field by field, letting each composite wrapper release its own
    /// controls before the reference is dropped; it expects InitGeneralObjects to have run, as the
    /// wrappers are dereferenced.
    /// </summary>
    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_Btn_Background = null;
        this.m_Txt_Title = null;
        this.m_Btn_Close = null;
        this.m_Com_Mulit.ClearGeneralObjects();
        this.m_Com_Mulit = null;
        this.m_Currency.ClearGeneralObjects();
        this.m_Currency = null;
        this.m_Com_MakeLeftItemListBtn.ClearGeneralObjects();
        this.m_Com_MakeLeftItemListBtn = null;
        this.m_Com_PageToggle.ClearGeneralObjects();
        this.m_Com_PageToggle = null;
        this.m_URollv_ItemArrScrollView = null;
        this.m_GRoll_ItemListScrollView = null;
        this.m_Com_LeftItemTemplate.ClearGeneralObjects();
        this.m_Com_LeftItemTemplate = null;
        this.m_Txt_LeftEmpty = null;
        this.m_Obj_Top = null;
        this.m_Txt_level = null;
        this.m_Com_GreenBatEpx.ClearGeneralObjects();
        this.m_Com_GreenBatEpx = null;
        this.m_Btn_MakeTips = null;
        this.m_Obj_Make = null;
        this.m_Com_MakeItem.ClearGeneralObjects();
        this.m_Com_MakeItem = null;
        this.m_Com_item1.ClearGeneralObjects();
        this.m_Com_item1 = null;
        this.m_Com_item2.ClearGeneralObjects();
        this.m_Com_item2 = null;
        this.m_Com_item3.ClearGeneralObjects();
        this.m_Com_item3 = null;
        this.m_Com_item4.ClearGeneralObjects();
        this.m_Com_item4 = null;
        this.m_Com_item5.ClearGeneralObjects();
        this.m_Com_item5 = null;
        this.m_Com_itemGem.ClearGeneralObjects();
        this.m_Com_itemGem = null;
        this.m_Btn_IsUseBagBtn = null;
        this.m_Obj_UseBagSelected = null;
        this.m_Btn_IsPutInBagBtn = null;
        this.m_Obj_PutInBagSelected = null;
        this.m_Txt_ItemCountText = null;
        this.m_Btn_MinusButton = null;
        this.m_Btn_AddButton = null;
        this.m_Btn_MaxButton = null;
        this.m_Com_Money.ClearGeneralObjects();
        this.m_Com_Money = null;
        this.m_Btn_MakeSubmit = null;
        this.m_Obj_Identify = null;
        this.m_Txt_IdentifyItemLevel = null;
        this.m_Com_Identifyitem.ClearGeneralObjects();
        this.m_Com_Identifyitem = null;
        this.m_Btn_IdentifySubmit = null;
        this.m_Com_IdentifyMoney.ClearGeneralObjects();
        this.m_Com_IdentifyMoney = null;
        this.m_Obj_Repair = null;
        this.m_Txt_RepairItemLevel = null;
        this.m_Com_RepairItem.ClearGeneralObjects();
        this.m_Com_RepairItem = null;
        this.m_Btn_RepairSubmit = null;
        this.m_Com_RepairMoney.ClearGeneralObjects();
        this.m_Com_RepairMoney = null;
        this.m_Obj_GemStone = null;
        this.m_Txt_GemWashNotice = null;
        this.m_Txt_GemUpgradeNotice = null;
        this.m_Com_NewGem.ClearGeneralObjects();
        this.m_Com_NewGem = null;
        this.m_Com_GemWashItem.ClearGeneralObjects();
        this.m_Com_GemWashItem = null;
        this.m_Com_GemUpItem1.ClearGeneralObjects();
        this.m_Com_GemUpItem1 = null;
        this.m_Com_GemUpItem2.ClearGeneralObjects();
        this.m_Com_GemUpItem2 = null;
        this.m_Com_GemWaslMoney.ClearGeneralObjects();
        this.m_Com_GemWaslMoney = null;
        this.m_Com_GemUpgradelMoney.ClearGeneralObjects();
        this.m_Com_GemUpgradelMoney = null;
        this.m_Btn_Wash = null;
        this.m_Btn_Upgrade = null;
        this.m_Btn_GemStoneTips = null;
        this.m_Obj_Mosaic = null;
        this.m_Com_LeftMosicItem.ClearGeneralObjects();
        this.m_Com_LeftMosicItem = null;
        this.m_Com_RightMosicItem.ClearGeneralObjects();
        this.m_Com_RightMosicItem = null;
        this.m_Obj_Enchant = null;
        this.m_Com_EnchantItem.ClearGeneralObjects();
        this.m_Com_EnchantItem = null;
        this.m_Com_EnchantProp.ClearGeneralObjects();
        this.m_Com_EnchantProp = null;
        this.m_Com_LuckyProp.ClearGeneralObjects();
        this.m_Com_LuckyProp = null;
        this.m_Com_EnchantMoney.ClearGeneralObjects();
        this.m_Com_EnchantMoney = null;
        this.m_Btn_EnchantSubmit = null;
        this.m_Btn_Check = null;
        this.m_Txt_EnchantSuccess = null;
        this.m_Obj_TabList = null;
        this.m_Tog_Tab_1 = null;
        this.m_Tog_Tab_2 = null;
        this.m_Tog_Tab_3 = null;
        this.m_Tog_Tab_4 = null;
        this.m_Tog_Tab_5 = null;
        this.m_Obj_Default = null;
        this.m_Obj_SuccessWin = null;
        this.m_Btn_Bg = null;
        this.m_Com_SuccessItem.ClearGeneralObjects();
        this.m_Com_SuccessItem = null;
        this.m_Rollv_SuccessItemScrollView = null;
        this.m_Btn_SuccessSubmit = null;
        this.m_Com_MakePanelTips.ClearGeneralObjects();
        this.m_Com_MakePanelTips = null;
    }

    public UnityEngine.UI.Button m_Btn_Background;
    public TMPro.TextMeshProUGUI m_Txt_Title;
    /// <summary>关闭</summary>
    public CustomButton m_Btn_Close;
    /// <summary>内容父级 子物体切换 单角色/多角色</summary>
    public Com_Mulit m_Com_Mulit;
    /// <summary>
    /// Currency display; OnChangeUid points it at the selected character.
    /// </summary>
    public Com_Currency m_Currency;
    public Com_MakeLeftItemListBtn m_Com_MakeLeftItemListBtn;
    public Com_PageToggle m_Com_PageToggle;
    /// <summary>一级目录</summary>
    public UnityEngine.UI.ScrollRect m_URollv_ItemArrScrollView;
    /// <summary>二级目录</summary>
    public LoopGridScroll m_GRoll_ItemListScrollView;
    public Com_MakeLeftItemListBtn m_Com_LeftItemTemplate;
    /// <summary>
    /// Shown in place of both lists when the active tab has nothing to list, with a message chosen
    /// per tab.
    /// </summary>
    public TMPro.TextMeshProUGUI m_Txt_LeftEmpty;
    public UnityEngine.GameObject m_Obj_Top;
    public TMPro.TextMeshProUGUI m_Txt_level;
    public Com_GreenBatEpx m_Com_GreenBatEpx;
    /// <summary>说明按钮</summary>
    public CustomButton m_Btn_MakeTips;
    public UnityEngine.GameObject m_Obj_Make;
    /// <summary>
    /// Product shown in the make pane; its name turns red when the recipe cannot be made.
    /// </summary>
    public Com_Item m_Com_MakeItem;
    public Com_Item m_Com_item1;
    public Com_Item m_Com_item2;
    public Com_Item m_Com_item3;
    public Com_Item m_Com_item4;
    public Com_Item m_Com_item5;
    /// <summary>
    /// Gem slot of the make pane; clicking it opens the bag picker filtered to appraised items of
    /// type 38 or 39.
    /// </summary>
    public Com_Item m_Com_itemGem;
    /// <summary>选中背包绑定按钮</summary>
    public CustomButton m_Btn_IsUseBagBtn;
    /// <summary>
    /// Active when MakeManager.IsUseBag is false, so the marker shows the inverse of the stored
    /// flag.
    /// </summary>
    public UnityEngine.GameObject m_Obj_UseBagSelected;
    /// <summary>选中放入背包按钮</summary>
    public CustomButton m_Btn_IsPutInBagBtn;
    /// <summary>
    /// Active when MakeManager.IsPutInBag is false, the same inversion as the bag marker above.
    /// </summary>
    public UnityEngine.GameObject m_Obj_PutInBagSelected;
    /// <summary>选中个数</summary>
    public TMPro.TextMeshProUGUI m_Txt_ItemCountText;
    public CustomButton m_Btn_MinusButton;
    public CustomButton m_Btn_AddButton;
    /// <summary>最大</summary>
    public CustomButton m_Btn_MaxButton;
    /// <summary>
    /// Gold cost of the make pane, always count times the recipe's Gold.
    /// </summary>
    public Com_Money m_Com_Money;
    public CustomButton m_Btn_MakeSubmit;
    public UnityEngine.GameObject m_Obj_Identify;
    public TMPro.TextMeshProUGUI m_Txt_IdentifyItemLevel;
    public Com_Item m_Com_Identifyitem;
    public CustomButton m_Btn_IdentifySubmit;
    public Com_Money m_Com_IdentifyMoney;
    public UnityEngine.GameObject m_Obj_Repair;
    public TMPro.TextMeshProUGUI m_Txt_RepairItemLevel;
    public Com_Item m_Com_RepairItem;
    public CustomButton m_Btn_RepairSubmit;
    public Com_Money m_Com_RepairMoney;
    public UnityEngine.GameObject m_Obj_GemStone;
    /// <summary>
    /// 洗练提示
    /// </summary>
    public TMPro.TextMeshProUGUI m_Txt_GemWashNotice;
    /// <summary>
    /// 升阶提示
    /// </summary>
    public TMPro.TextMeshProUGUI m_Txt_GemUpgradeNotice;
    /// <summary>
    /// 宝石精炼新宝石
    /// </summary>
    public Com_Item m_Com_NewGem;
    /// <summary>
    /// 洗练消耗物品
    /// </summary>
    public Com_Item m_Com_GemWashItem;
    /// <summary>
    /// 升阶消耗物品1
    /// </summary>
    public Com_Item m_Com_GemUpItem1;
    /// <summary>
    /// 升阶消耗物品2
    /// </summary>
    public Com_Item m_Com_GemUpItem2;
    public Com_Money m_Com_GemWaslMoney;
    public Com_Money m_Com_GemUpgradelMoney;
    public CustomButton m_Btn_Wash;
    public CustomButton m_Btn_Upgrade;
    public CustomButton m_Btn_GemStoneTips;
    public UnityEngine.GameObject m_Obj_Mosaic;
    public Com_Item m_Com_LeftMosicItem;
    public Com_Item m_Com_RightMosicItem;
    public UnityEngine.GameObject m_Obj_Enchant;
    /// <summary>
    /// 附魔材料
    /// </summary>
    public Com_Item m_Com_EnchantItem;
    /// <summary>
    /// 附魔道具
    /// </summary>
    public Com_Item m_Com_EnchantProp;
    public Com_Item m_Com_LuckyProp;
    public Com_Money m_Com_EnchantMoney;
    /// <summary>
    /// 附魔
    /// </summary>
    public CustomButton m_Btn_EnchantSubmit;
    public CustomButton m_Btn_Check;
    public TMPro.TextMeshProUGUI m_Txt_EnchantSuccess;
    public UnityEngine.GameObject m_Obj_TabList;
    public CustomToggle m_Tog_Tab_1;
    public CustomToggle m_Tog_Tab_2;
    public CustomToggle m_Tog_Tab_3;
    public CustomToggle m_Tog_Tab_4;
    public CustomToggle m_Tog_Tab_5;
    public UnityEngine.GameObject m_Obj_Default;
    /// <summary>
    /// 成功获得窗口
    /// </summary>
    public UnityEngine.GameObject m_Obj_SuccessWin;
    public CustomButton m_Btn_Bg;
    public Com_Item m_Com_SuccessItem;
    public UnityEngine.UI.ScrollRect m_Rollv_SuccessItemScrollView;
    /// <summary>
    /// ok
    /// </summary>
    public CustomButton m_Btn_SuccessSubmit;
    /// <summary>
    /// Shared explanation popup, filled with different text by the make tips button and the gem
    /// tips button.
    /// </summary>
    public Com_MakePanelTips m_Com_MakePanelTips;
    #endregion


    #region EventCenter

    /// <summary>
    /// Handle from MakeManager.OnEvent.Add, kept only so OnDestroy can remove the subscription.
    /// </summary>
    private MEventHandle m_EventHandle = null;

    /// <summary>
    /// Handle for the view-type subscription, removed in OnDestroy alongside the other one.
    /// </summary>
    private MEventHandle m_ViewTypeEventHandle = null;

    #endregion
    /// <summary>
    /// Places the panel on the bottom layer and sets its repel flags and repel group for the UI
    /// manager.
    /// </summary>
    public makePanel() : base(EUILayer.Bottom, EUIRepelType.PopNode | EUIRepelType.PopPanel) { customRepelGroupId = 511; }

    #region 当前脚本类型

    /// <summary>
    /// 当前界面类型
    /// </summary>
    private MakeViewType m_Type;
    /// <summary>
    /// 当前界面索引
    /// </summary>
    private int m_Index;

    #endregion

    #region 打开 初始化



    /// <summary>
    /// 打开 
    /// </summary>
    /// <param name="rType"></param>
    /// <param name="rIndex"></param>
    public void Open(MakeViewType rType, int rIndex = -1)
    {
        m_Type = rType;
        m_Index = rIndex;
        base.Open();
    }

    /// <summary>
    /// Used when a recipe reply is already at hand: isOpen makes OnShow replay the stored type list
    /// and this detail instead of asking the server.
    /// </summary>
    public void Open(Proto_SC_Recipe info, MakeViewType rType, int rIndex = -1)
    {
        m_Info = info;
        m_Type = rType;
        m_Index = rIndex;
        isOpen = true;
        base.Open();
    }

    /// <summary>
    /// Must run before any toggle fires, because the listeners need the dictionaries, the grid
    /// callback and the bag lists created here. It subscribes to MakeManager, registers the tab,
    /// count, submit and option listeners, and assigns the item-slot click handlers.
    /// </summary>
    private void Init()
    {
        m_Btn_Close.onClick.AddListener(Close);
        this.m_Btn_Background.onClick.AddListener(Close);
        this.m_EventHandle = Manager<MakeManager>.Instance.OnEvent.Add(OnEvent);
        this.m_ViewTypeEventHandle = Manager<MakeManager>.Instance.OnViewTypeEvent.Add(OnViewTypeEvent);

        #region 制造
        // 装备目录父节点
        m_TreeViewItemDic = new Dictionary<int, Com_PageToggle>();
        m_ChildItemDic = new Dictionary<int, Com_MakeLeftItemListBtn>();
        m_TreeItemDataList = new List<TaskTreeViewItemCountData>();
        this.m_LeftItemDic = new Dictionary<int, Com_MakeLeftItemListBtn>();
        this.m_Obj_TabList.SetActive(true);
        this.m_GRoll_ItemListScrollView.OnCellValid = this.ItemListCellCallBack;
        // Only sets the title and type and asks for recipe types; the pane is shown once the
        // detail reply calls SetViewShowByType.
        this.m_Tog_Tab_1.onValueChanged.AddListener((ison) =>
        {
            if (ison)
            {
                m_Txt_Title.text = "制 造";
                this.m_Type = MakeViewType.Make;
                if (!this.isOpen && !string.IsNullOrEmpty(this.m_Uid))
                {
                    Manager<MakeManager>.Instance.SendRecipe("获取类型", this.m_Uid);
                }
            }
        });
        #endregion
        #region 修理
        // Rebuilds the repair list and reselects the shared row if it still exists. With 2 items
        // and a stored row 3 the check fails and the pane is cleared instead.
        this.m_Tog_Tab_2.onValueChanged.AddListener((ison) =>
        {
            if (ison)
            {
                m_Txt_Title.text = "修 理";
                this.m_Type = MakeViewType.Repair;
                this.RefreshLeftItemRepairList();
                this.SetViewShowByType(MakeViewType.Repair);
                if (this.m_repairDatas != null && this.m_selectLeftItemIndex < this.m_repairDatas.Count)
                {
                    this.m_GRoll_ItemListScrollView.ScrollTo(this.m_selectLeftItemIndex);
                    this.OnClickItemCallBack(this.m_repairDatas[this.m_selectLeftItemIndex], this.m_selectLeftItemIndex);
                }
                else
                    this.SetRepair(null, 0);
            }
        });
        #endregion
        #region 鉴定
        // Same flow as the repair tab, using the unappraised item list and the identify pane.
        this.m_Tog_Tab_3.onValueChanged.AddListener((ison) =>
        {
            if (ison)
            {
                m_Txt_Title.text = "鉴 定";
                this.m_Type = MakeViewType.Identify;
                this.RefreshLeftItemIdentifyList();
                this.SetViewShowByType(MakeViewType.Identify);
                if (this.m_identifyDatas != null && this.m_selectLeftItemIndex < this.m_identifyDatas.Count)
                {
                    this.m_GRoll_ItemListScrollView.ScrollTo(this.m_selectLeftItemIndex);
                    this.OnClickItemCallBack(this.m_identifyDatas[this.m_selectLeftItemIndex], this.m_selectLeftItemIndex);
                }
                else
                    this.SetIdentify(null, 0);
            }
        });
        #endregion

        #region 宝石精炼
        // Same flow for gems, except the empty case resets the gem pane through SetGemPageData.
        this.m_Tog_Tab_4.onValueChanged.AddListener((ison) =>
        {
            if (ison)
            {
                m_Txt_Title.text = "宝 石";
                m_Type = MakeViewType.GemStone;
                RefreshLeftGemStoneList();
                SetViewShowByType(MakeViewType.GemStone);
                if (this.m_GemStoneItems != null && this.m_selectLeftItemIndex < this.m_GemStoneItems.Count)
                {
                    this.m_GRoll_ItemListScrollView.ScrollTo(this.m_selectLeftItemIndex);
                    this.OnClickItemCallBack(this.m_GemStoneItems[this.m_selectLeftItemIndex], this.m_selectLeftItemIndex);
                }
                else
                    this.SetGemPageData(null);
            }
        });
        #endregion
        #region 最大、增加、减少
        // Jumps to Maxnum, or to 1 when Maxnum is 0 or below. With Maxnum 5 and Gold 20 the count
        // becomes 5 and the cost 100.
        this.m_Btn_MaxButton.onClick.AddListener(() =>
        {
            this.m_makeItemCount = this.m_oneInfoData.Maxnum >= 1 ? this.m_oneInfoData.Maxnum : 1;
            this.m_Txt_ItemCountText.text = this.m_makeItemCount.ToString();
            this.m_Com_Money.SetData(m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, this.m_makeItemCount * this.m_oneInfoData.Gold);
        });

        this.m_Btn_MinusButton.onClick.AddListener(CutCall);

        this.m_Btn_AddButton.onClick.AddListener(AddCall);

        #endregion
        #region 制造提交

        // 制造
        this.m_Btn_MakeSubmit.onClick.AddListener(this.OnClickMakeSubmitCallback);

        #endregion
        #region 设置装备绑定/保存到仓库

        // The marker is set from the negated flag, matching what OnClickIsPutInBag does after each
        // toggle.
        this.m_Btn_IsPutInBagBtn.onClick.AddListener(this.OnClickIsPutInBag);
        this.m_Obj_PutInBagSelected.SetActive(!Manager<MakeManager>.Instance.IsPutInBag);

        this.m_Obj_UseBagSelected.SetActive(!Manager<MakeManager>.Instance.IsUseBag);
        this.m_Btn_IsUseBagBtn.onClick.AddListener(this.OnClickIsUseBagCallback);

        #endregion
        #region 制造说明

        this.m_Btn_MakeTips.onClick.AddListener(this.OnClickMakeTipsCallback);

        #endregion
        #region 选中制造物品回调

        // Assigns the handler rather than adding one, so a repeated Init replaces it instead of
        // stacking.
        m_Com_MakeItem.Button.onClick = (GameObject a) =>
        {
            Manager<ItemManager>.Instance.ShowItemTemplate(m_Com_MakeItem.ItemInfo.Id, new Vector2(-180, 0f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
        };
        #endregion
        #region 选中制造所需物品回调
        this.m_needItem = new Com_Item[5];
        this.m_needItem[0] = this.m_Com_item1;
        this.m_needItem[1] = this.m_Com_item2;
        this.m_needItem[2] = this.m_Com_item3;
        this.m_needItem[3] = this.m_Com_item4;
        this.m_needItem[4] = this.m_Com_item5;
        // Each closure needs its own copy of the loop index; capturing v directly would leave
        // every slot reading the final value, 5, past the array end.
        for (var v = 0; v < this.m_needItem.Length; v++)
        {
            int index = v;
            m_needItem[v].Button.onClick = (GameObject a) =>
            {
                // Empty slots and slots whose item has UseFlag false show no template.
                if (m_needItem[index].ItemInfo != null && m_needItem[index].ItemInfo.UseFlag == true)
                {
                    Manager<ItemManager>.Instance.ShowItemTemplate(m_needItem[index].ItemInfo.Id, new Vector2(-180, 0f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
                }
            };
        }
        #endregion
        #region 宝石回调

        // The bag list is read when the slot is clicked, and the picker's callbacks index that
        // same snapshot. The picker is opened only when it is not already in the Opened state.
        m_Com_itemGem.Button.onClick = (GameObject a) =>
        {
            ItemSelectPanel itemListPanel = UIManager.GetUIPanel<ItemSelectPanel>();
            var itemDatas = PlayerDataHolder.GetItemDatasFromUid(this.m_Uid);
            if (itemListPanel.eUIState != EUIState.Opened)

                itemListPanel.Open(this.m_Uid, "放 入", selectindex =>
                {
                    // The pick is re-checked here even though the filter below already limits the
                    // list; a non-gem pick shows a tip and leaves the slot as it was.
                    if (itemDatas[selectindex].data.Type == 38 || itemDatas[selectindex].data.Type == 39)
                    {
                        this.m_Com_itemGem.m_Obj_Add.SetActive(false);
                        this.m_Com_itemGem.SetData(itemDatas[selectindex], true, false);
                        this.m_Com_itemGem.IsNameFlag = true;
                        this.m_selectindex = selectindex;
                    }
                    else
                    {
                        Manager<NotifyManager>.Instance.Tip("请选择宝石类");
                    }
                }, index =>
                {
                    // Filter for the picker: only appraised items of type 38 or 39 are offered.
                    var itemData = itemDatas[index];
                    if (itemData.data.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL))
                    {
                        if (itemData.data.Type == 38 || itemData.data.Type == 39)
                        {
                            return true;
                        }
                    }
                    return false;
                });
        };
        #endregion

        #region 修理

        this.m_repairDatas = new List<Proto_ItemData>();

        // Requires an item in the slot and enough gold before sending the repair request with the
        // item's bag Index.
        this.m_Btn_RepairSubmit.onClick.AddListener(() =>
         {
             if (this.m_Com_RepairItem.ItemInfo == null)
             {
                 Manager<NotifyManager>.Instance.Tip("请放入道具");
                 return;
             }
             if (this.m_Com_RepairMoney.m_Num > PlayerDataHolder.GetPlayerFromUid(this.m_Uid).gold)
             {
                 Manager<NotifyManager>.Instance.Tip("您的魔币不足");
                 return;
             }
             Manager<MakeManager>.Instance.SendProduction("修理道具", m_Uid, this.m_Com_RepairItem.ItemInfo.Index);
         });

        #endregion
        #region 鉴定

        // The identify list must exist before OnViewTypeEvent runs, because ResetIdentifyData
        // clears and refills it.
        this.m_identifyDatas = new List<Proto_ItemData>();
        this.m_Btn_IdentifySubmit.onClick.AddListener(() =>
        {
            if (this.m_Com_Identifyitem.ItemInfo == null)
            {
                Manager<NotifyManager>.Instance.Tip("请放入道具");
                return;
            }
            // Identify goes ahead when the cost equals the player's gold exactly, as repair does.
            if (this.m_Com_IdentifyMoney.m_Num > PlayerDataHolder.GetPlayerFromUid(this.m_Uid).gold)
            {
                Manager<NotifyManager>.Instance.Tip("您的魔币不足");
                return;
            }
            Manager<MakeManager>.Instance.SendProduction("鉴定道具", m_Uid, this.m_Com_Identifyitem.ItemInfo.Index);
        });

        #endregion

        #region 宝石精炼

        // Created here because InitGemStoneData clears this list and would fail on null.
        this.m_GemStoneItems = new List<Proto_ItemData>();

        // 洗练
        this.m_Btn_Wash.onClick.AddListener(this.OnClickWashGemStone);
        // 升阶
        this.m_Btn_Upgrade.onClick.AddListener(this.OnClickUpgradeGemStone);
        // 合成宝石显示
        this.m_Com_NewGem.Button.onClick = (GameObject _) =>
        {
            this.OnClickGemItem();
        };
        // 宝石说明
        this.m_Btn_GemStoneTips.onClick.AddListener(this.OnClickGemStoneCallback);
        #endregion
    }

    /// <summary>
    /// Init runs first so listeners exist when Com_Mulit reports a character. When opened with a
    /// recipe, the type list is replayed before the detail so the tree exists first. isOpen stays
    /// true through both replays, which keeps the tree's selection callback from sending a
    /// duplicate request, and is cleared after.
    /// </summary>
    protected override void OnShow()
    {
        this.Init();
        this.m_Com_Mulit.Init(OnChangeUid);

        if (this.isOpen)
        {
            OnEvent(MAKE_TYPE_EVENT.RECIPE, Manager<MakeManager>.Instance.listInfo); //剩下初始化父级
            OnEvent(MAKE_TYPE_EVENT.RECIPE, this.m_Info); //剩下初始化子级
            this.isOpen = false;
        }
    }

    /// <summary>
    /// Applies the stored tab and focus for the new character, then clears the focus so a later
    /// character switch does not jump to that item again.
    /// </summary>
    private void OnChangeUid(string uid)
    {
        this.m_Uid = uid;
        this.m_Currency.SetUid(this.m_Uid);
        this.OnViewTypeEvent(m_Type, m_Index);
        this.m_Index = -1;
    }
    #endregion

    #region 功能代码

    #region 释放
    /// <summary>
    /// Removes both MakeManager subscriptions, releases every pooled row wrapper and drops
    /// MakeManager.listInfo so a later opening does not replay stale types. The shared row index
    /// returns to 0, while MakeTree and MakeChild stay in MakeManager for the next opening.
    /// </summary>
    protected override void OnDestroy()
    {
        Manager<MakeManager>.Instance.OnEvent.Remove(this.m_EventHandle);
        this.m_EventHandle = null;
        Manager<MakeManager>.Instance.OnViewTypeEvent.Remove(m_ViewTypeEventHandle);
        this.m_ViewTypeEventHandle = null;
        // 释放目录
        if (this.m_TreeViewItemDic != null)
        {
            // 循环释放
            foreach (var item in this.m_TreeViewItemDic)
            {
                item.Value.ClearGeneralObjects();
            }
            // 字典释放
            this.m_TreeViewItemDic.Clear();
            this.m_TreeViewItemDic = null;
        }
        // 释放子级
        if (this.m_ChildItemDic != null)
        {
            // 循环释放
            foreach (var item in this.m_ChildItemDic)
            {
                item.Value.ClearGeneralObjects();
            }
            // 字典释放
            this.m_ChildItemDic.Clear();
            this.m_ChildItemDic = null;
        }
        this.m_TreeItemDataList.Clear();
        this.m_TreeItemDataList = null;
        this.m_repairDatas.Clear();
        this.m_repairDatas = null;

        // 释放ItemList
        if (this.m_LeftItemDic != null)
        {
            // 循环释放
            foreach (var item in this.m_LeftItemDic)
            {
                item.Value.ClearGeneralObjects();
            }
            // 字典释放
            this.m_LeftItemDic.Clear();
            this.m_LeftItemDic = null;
        }
        this.m_identifyDatas.Clear();
        this.m_identifyDatas = null;
        this.isOpen = false;
        this.m_Info = null;
        Manager<MakeManager>.Instance.listInfo = null;
        this.m_selectLeftItemIndex = 0;

    }
    #endregion

    #region 切换界面

    /// <summary>
    /// Shows exactly one work pane for the given type; the level and experience bar above it
    /// appears only for making.
    /// </summary>
    private void SetViewShowByType(MakeViewType rType)
    {
        this.m_Obj_Top.SetActive(rType == MakeViewType.Make);
        this.m_Obj_Make.SetActive(rType == MakeViewType.Make);
        this.m_Obj_Identify.SetActive(rType == MakeViewType.Identify);
        this.m_Obj_Repair.SetActive(rType == MakeViewType.Repair);
        this.m_Obj_Mosaic.SetActive(rType == MakeViewType.Mosaic); //stone
        this.m_Obj_Enchant.SetActive(rType == MakeViewType.Enchant);
        this.m_Obj_GemStone.SetActive(rType == MakeViewType.GemStone);
    }

    #endregion

    #region 生产 委托事件OnEvent
    /// <summary>
    /// 生产封包返回
    /// </summary>
    /// <param name="info"></param>
    private void RefreshProductionUi(Proto_SC_Production info)
    {
        switch (info.Type)
        {
            case "发送修理数据":
                this.m_repairInfo = info;
                this.refreshRepair();
                break;
            case "发送鉴定数据":
                this.m_identifyInfo = info;
                this.refreshIdentify();
                break;
            case "附魔数据":
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Single entry point for MakeManager events and for the replays in OnShow; production, recipe
    /// and gem replies each refresh their own part of the panel.
    /// </summary>
    private void OnEvent(MAKE_TYPE_EVENT type, object _obj)
    {
        switch (type)
        {
            case MAKE_TYPE_EVENT.PRODUCTION:
                RefreshProductionUi(_obj as Proto_SC_Production);
                break;

            #region 制造布局
            case MAKE_TYPE_EVENT.RECIPE:
                Proto_SC_Recipe recipe = _obj as Proto_SC_Recipe;
                // Recipe replies carry their kind as a Type string: a category list rebuilds the
                // tree, a detail fills and shows the make pane, and a make result opens the
                // success window.
                if (recipe.Type == "发送类型")
                {
                    this.m_recipeTypeData = recipe.Data1;
                    this.RefreshLeftItemArrList();
                }
                else if (recipe.Type == "发送制造数据")
                {
                    this.canMake = recipe.Data2.Canmake;
                    this.RefreshMakeInfo(recipe.Data2);
                    this.SetViewShowByType(MakeViewType.Make);
                }
                else if (recipe.Type == "制造道具")
                {
                    this.SetSuccessItemInfo(recipe);
                }
                break;
            #endregion
            #region 宝石精炼
            // Sent after a gem wash or upgrade. m_Index holds the Id of the gem sent, so the same
            // gem is reselected if it remains, otherwise the first row. With gems whose Ids are A,
            // B, C and m_Index B, row 1 is chosen and scrolled to.
            case MAKE_TYPE_EVENT.GEMSTONE:
                {
                    RefreshLeftGemStoneList();
                    if (m_GemStoneItems.Count > 0 && m_Index != -1)
                    {
                        int index = m_GemStoneItems.FindIndex(p => p.Id == m_Index);
                        if (index == -1)
                        {
                            index = 0;
                        }
                        OnClickItemCallBack(m_GemStoneItems[index], index);
                        m_GRoll_ItemListScrollView.ScrollTo(m_selectLeftItemIndex);
                        m_Index = -1;
                    }
                }

                break;
            #endregion

            default:
                break;
        }
    }

    /// <summary>
    /// Chooses the row to preselect and turns on the tab toggle; the list and pane are then built
    /// by the tab listeners registered in Init.
    /// </summary>
    private void OnViewTypeEvent(MakeViewType rType, int rIndex)
    {
        // The bag-derived lists are rebuilt for the current character before any index lookup.
        // The matches below are therefore searched in fresh data.
        ResetRepairData();
        ResetIdentifyData();
        InitGemStoneData();
        switch (rType)
        {
            case MakeViewType.Make:
                this.m_Tog_Tab_1.IsOn = true;
                break;
            case MakeViewType.Mosaic:
                break;
            case MakeViewType.Identify:
                this.m_selectLeftItemIndex = 0;
                if (rIndex != -1)
                {
                    // The loop does not stop at a match, so when several entries share the Index
                    // the last one wins; with no match row 0 stays selected.
                    for (int i = 0; i < m_identifyDatas.Count; i++)
                    {
                        if (m_identifyDatas[i].Index == rIndex)
                        {
                            m_selectLeftItemIndex = i;
                        }
                    }
                }
                this.m_Tog_Tab_3.IsOn = true;
                break;
            case MakeViewType.Repair:
                this.m_selectLeftItemIndex = 0;
                if (rIndex != -1)
                {
                    for (int i = 0; i < m_repairDatas.Count; i++)
                    {
                        if (m_repairDatas[i].Index == rIndex)
                        {
                            m_selectLeftItemIndex = i;
                        }
                    }
                }
                this.m_Tog_Tab_2.IsOn = true;
                break;
            case MakeViewType.GemStone:
                this.m_selectLeftItemIndex = 0;
                if (rIndex != -1)
                {
                    for (int i = 0; i < m_GemStoneItems.Count; i++)
                    {
                        if (m_GemStoneItems[i].Index == rIndex)
                        {
                            m_selectLeftItemIndex = i;
                        }
                    }
                }
                this.m_Tog_Tab_4.IsOn = true;
                break;
            case MakeViewType.Enchant:
                break;
            default:
                break;
        }
    }
    #endregion


    #region 修理布局

    /// <summary>
    /// Collects, from bag positions at or above MakeManager.maxItemSize, appraised items with Type
    /// below 15 whose durability is tracked (MaxDurable not -1) and not full. An item at 40 of 100
    /// is listed; one at 100 of 100 is not.
    /// </summary>
    private void ResetRepairData()
    {
        var lst = PlayerDataHolder.GetItemDatasFromUid(m_Uid);
        m_repairDatas.Clear();
        for (var i = MakeManager.maxItemSize; i < lst.Count; i++)
        {
            var itemData = lst[i];
            if (itemData.data != null && itemData.useFlag == 1 && itemData.data.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL) && itemData.data.Type < 15 && itemData.data.MaxDurable != -1 && itemData.data.MinDurable != itemData.data.MaxDurable)
            {
                m_repairDatas.Add(itemData.data);
            }

        }
    }


    /// <summary>
    /// 左侧修理列表
    /// </summary>
    private void RefreshLeftItemRepairList()
    {
        ResetRepairData();
        if (m_repairDatas.Count > 0)
        {
            m_URollv_ItemArrScrollView.gameObject.SetActive(false);
            m_GRoll_ItemListScrollView.gameObject.SetActive(true);
            m_Txt_LeftEmpty.gameObject.SetActive(false);
            m_GRoll_ItemListScrollView.Load(m_repairDatas.Count);
        }
        else
        {
            m_URollv_ItemArrScrollView.gameObject.SetActive(false);
            m_GRoll_ItemListScrollView.gameObject.SetActive(false);
            m_Txt_LeftEmpty.gameObject.SetActive(true);
            m_Txt_LeftEmpty.text = "当前没有可修复的道具";
            this.SetRepair(null, 0);
        }
    }

    /// <summary>
    /// Called for each cell the grid shows. A cell's wrapper is created and given its click
    /// callback only once, keyed by the GameObject hash, then filled from the list that m_Type
    /// selects and highlighted when its row matches the shared selection.
    /// </summary>
    private void ItemListCellCallBack(int rIndex, GameObject rObj)
    {
        int key = rObj.GetHashCode();
        Com_MakeLeftItemListBtn item;
        if (m_LeftItemDic.ContainsKey(key))
        {
            item = m_LeftItemDic[key];
        }
        else
        {
            item = new Com_MakeLeftItemListBtn();
            item.InitGeneralObjects(rObj);
            m_LeftItemDic.Add(key, item);
            item.Init(OnClickItemCallBack);
        }
        if (this.m_Type == MakeViewType.Identify)
            item.SetData(this.m_identifyDatas[rIndex], rIndex);
        else if (this.m_Type == MakeViewType.Repair)
            item.SetData(this.m_repairDatas[rIndex], rIndex);
        else if (this.m_Type == MakeViewType.GemStone)
        {
            item.SetData(this.m_GemStoneItems[rIndex], rIndex, true);
        }
        item.SetItemSelected(rIndex == this.m_selectLeftItemIndex, this.m_Type);
    }
    /// <summary>
    /// 左侧按钮单击回调
    /// </summary>
    /// <param name="rData"></param>
    /// <param name="rIndex"></param>
    private void OnClickItemCallBack(Proto_ItemData rData, int rIndex)
    {
        if (this.m_Type == MakeViewType.Identify)
        {
            this.SetIdentify(rData, rIndex);
        }
        else if (this.m_Type == MakeViewType.Repair)
        {
            this.SetRepair(rData, rIndex);
        }
        else if (this.m_Type == MakeViewType.GemStone)
        {
            this.SetGemPageData(rData);
        }
        this.m_selectLeftItemIndex = rIndex;
        this.m_GRoll_ItemListScrollView.Refresh();
    }
    /// <summary>
    /// 修理封包返回
    /// </summary>
    private void refreshRepair()
    {
        if (this.m_repairInfo != null && this.m_Com_RepairItem.ItemInfo != null && this.m_repairInfo.Flg == 0)
        {
            this.m_Com_RepairItem.SetEmpty();
            this.m_Com_RepairItem.m_Obj_Add.SetActive(true);
            this.RefreshLeftItemRepairList();
            if (this.m_repairDatas.Count > 0)
            {
                this.m_selectLeftItemIndex = 0;
                this.OnClickItemCallBack(this.m_repairDatas[this.m_selectLeftItemIndex], this.m_selectLeftItemIndex);
            }
        }
    }
    /// <summary>
    /// 设置修理需要的值
    /// </summary>
    /// <param name="rData">修理数据</param>
    public void SetRepair(Proto_ItemData rData, int rIndex)
    {
        if (rData != null)
        {
            int money = rData.Level * (rData.MaxDurable - rData.MinDurable);
            this.m_Com_RepairMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, money);
            this.m_Com_RepairItem.m_Obj_Add.SetActive(false);
            this.m_Com_RepairItem.SetData(this.m_repairDatas[rIndex], false, true, false);
        }
        else
        {
            this.m_Com_RepairMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, 0);
            this.m_Com_RepairItem.m_Obj_Add.SetActive(true);
            this.m_Com_RepairItem.SetEmpty();
        }

    }

    #endregion

    #region 鉴定布局
    /// <summary>
    /// Collects bag items at or above MakeManager.maxItemSize that lack the appraisal flag, which
    /// is the opposite test from the repair and gem-picker filters.
    /// </summary>
    private void ResetIdentifyData()
    {
        var lst = PlayerDataHolder.GetItemDatasFromUid(m_Uid);
        this.m_identifyDatas.Clear();
        for (var i = MakeManager.maxItemSize; i < lst.Count; i++)
        {
            var itemData = lst[i];
            if (itemData.data != null && itemData.useFlag == 1 && !itemData.data.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL))
            {
                this.m_identifyDatas.Add(itemData.data);
            }

        }
    }
    /// <summary>
    /// Same structure as the repair list, with the identify message and pane.
    /// </summary>
    private void RefreshLeftItemIdentifyList()
    {
        ResetIdentifyData();
        if (this.m_identifyDatas.Count > 0)
        {
            this.m_URollv_ItemArrScrollView.gameObject.SetActive(false);
            this.m_GRoll_ItemListScrollView.gameObject.SetActive(true);
            this.m_Txt_LeftEmpty.gameObject.SetActive(false);
            this.m_GRoll_ItemListScrollView.Load(this.m_identifyDatas.Count);
        }
        else
        {
            this.m_URollv_ItemArrScrollView.gameObject.SetActive(false);
            this.m_GRoll_ItemListScrollView.gameObject.SetActive(false);
            this.m_Txt_LeftEmpty.gameObject.SetActive(true);
            this.m_Txt_LeftEmpty.text = "当前没有可鉴定的道具";
            this.SetIdentify(null, 0);
        }
    }
    /// <summary>
    /// 鉴定封包返回
    /// </summary>
    private void refreshIdentify()
    {
        if (this.m_identifyInfo != null && this.m_Com_Identifyitem.ItemInfo != null && this.m_identifyInfo.Flg == 0)
        {
            this.m_Com_Identifyitem.SetEmpty();
            this.m_Com_Identifyitem.m_Obj_Add.SetActive(true);
            this.RefreshLeftItemIdentifyList();
            if (this.m_identifyDatas.Count > 0)
            {
                this.m_selectLeftItemIndex = 0;
                this.OnClickItemCallBack(this.m_identifyDatas[this.m_selectLeftItemIndex], this.m_selectLeftItemIndex);
            }
        }
    }
    /// <summary>
    /// 设置鉴定需要的值
    /// </summary>
    /// <param name="rData">鉴定数据</param>
    public void SetIdentify(Proto_ItemData rData, int rIndex)
    {
        if (rData != null)
        {
            this.m_Com_IdentifyMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, rData.Level * 100);
            this.m_Com_Identifyitem.m_Obj_Add.SetActive(false);
            this.m_Com_Identifyitem.SetData(this.m_identifyDatas[rIndex], false, true, false);
        }
        else
        {
            this.m_Com_IdentifyMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, 0);
            this.m_Com_Identifyitem.m_Obj_Add.SetActive(true);
            this.m_Com_Identifyitem.SetEmpty();
        }
    }

    #endregion

    #region 生产布局

    /// <summary>
    /// 临时方法：一级目录
    /// </summary>
    private void RefreshLeftItemArrList()
    {
        if (this.m_recipeTypeData != null && this.m_recipeTypeData.List.Count > 0)
        {
            this.m_URollv_ItemArrScrollView.gameObject.SetActive(true);
            this.m_GRoll_ItemListScrollView.gameObject.SetActive(false);
            this.m_Txt_LeftEmpty.gameObject.SetActive(false);
            // -------------------------------------------------
            m_TreeItemDataList.Clear();//清空列表  
            if (this.m_recipeTypeData != null)
            {
                for (int i = 0; i < this.m_recipeTypeData.List.Count; i++)
                {
                    AddTreeItem(this.m_recipeTypeData.List[i].Data.Count, false);
                }
            }

            if (m_loopList == null)
            {
                m_loopList = this.m_URollv_ItemArrScrollView.GetComponent<SuperScrollView.LoopListView2>();
                m_loopList.InitListView(GetTotalItemAndChildCount(), OnGetItemByIndex);
            }
            else
            {
                m_loopList.SetListItemCount(GetTotalItemAndChildCount(), false);
                m_loopList.RefreshAllShownItem();
            }
            if (!this.m_TreeItemDataList[Manager<MakeManager>.Instance.MakeTree].mIsExpand)
            {
                this.OnExpandClicked(Manager<MakeManager>.Instance.MakeTree);
            }
            this.OnClickSecondBtnCallBack(this.m_recipeTypeData.List[Manager<MakeManager>.Instance.MakeTree].Data[Manager<MakeManager>.Instance.MakeChild], Manager<MakeManager>.Instance.MakeTree, Manager<MakeManager>.Instance.MakeChild);
            ScrollTo(Manager<MakeManager>.Instance.MakeTree, Manager<MakeManager>.Instance.MakeChild);
        }
        else
        {
            this.m_URollv_ItemArrScrollView.gameObject.SetActive(false);
            this.m_GRoll_ItemListScrollView.gameObject.SetActive(false);
            this.m_Txt_LeftEmpty.gameObject.SetActive(true);
            this.m_Txt_LeftEmpty.text = "当前没有可制造的道具";
        }
    }

    #region 装备列表

    /// <summary>
    /// An entry's mTreeItemIndex is its position in the list, which matches the category's position
    /// in m_recipeTypeData.List.
    /// </summary>
    private void AddTreeItem(int count, bool isExpand)
    {
        TaskTreeViewItemCountData newData = new TaskTreeViewItemCountData();
        newData.mTreeItemIndex = m_TreeItemDataList.Count;
        newData.mChildCount = count;
        newData.mIsExpand = isExpand;
        m_TreeItemDataList.Add(newData);
        m_IsDirty = true;
    }

    /// <summary>
    /// /获取总数
    /// </summary>
    /// <returns></returns>
    int GetTotalItemAndChildCount()
    {
        int dirCount = m_TreeItemDataList.Count;
        if (dirCount == 0)
        {
            return 0;
        }
        UpdateAllTreeItemDataIndex();
        return m_TreeItemDataList[dirCount - 1].mEndIndex + 1;
    }

    /// <summary>
    /// Lays the categories out one after another: each header takes one row and an expanded
    /// category adds one row per child. With 3 expanded children then 2 collapsed, the ranges are
    /// 0–3 and 4–4.
    /// </summary>
    void UpdateAllTreeItemDataIndex()
    {
        if (m_IsDirty == false)
        {
            return;
        }
        m_LastQueryResult = null;
        m_IsDirty = false;
        int dirCount = m_TreeItemDataList.Count;
        if (dirCount == 0)
        {
            return;
        }
        TaskTreeViewItemCountData tmpItemData = m_TreeItemDataList[0];
        tmpItemData.mBeginIndex = 0;
        tmpItemData.mEndIndex = tmpItemData.mIsExpand ? tmpItemData.mChildCount : 0;
        int lastEndIndex = tmpItemData.mEndIndex;
        for (int i = 1; i < dirCount; ++i)
        {
            TaskTreeViewItemCountData itemData = m_TreeItemDataList[i];
            itemData.mBeginIndex = lastEndIndex + 1;
            itemData.mEndIndex = itemData.mBeginIndex + (itemData.mIsExpand ? itemData.mChildCount : 0);
            lastEndIndex = itemData.mEndIndex;
        }
    }

    /// <summary>
    /// 二分查找
    /// </summary>
    /// <param name="totalIndex"></param>
    /// <returns></returns>
    TaskTreeViewItemCountData QueryTreeItemByTotalIndex(int totalIndex)
    {
        if (totalIndex < 0)
        {
            return null;
        }
        int dirCount = m_TreeItemDataList.Count;
        if (dirCount == 0)
        {
            return null;
        }
        UpdateAllTreeItemDataIndex();

        if (m_LastQueryResult != null)
        {
            if (m_LastQueryResult.mBeginIndex <= totalIndex && m_LastQueryResult.mEndIndex >= totalIndex)
            {
                return m_LastQueryResult;
            }
        }

        int low = 0;
        int high = dirCount - 1;
        TaskTreeViewItemCountData resultItem = null;
        while (low <= high)
        {
            int m = (low + high) / 2;
            resultItem = m_TreeItemDataList[m];
            if (resultItem.mBeginIndex <= totalIndex && resultItem.mEndIndex >= totalIndex)
            {
                m_LastQueryResult = resultItem;
                return resultItem;
            }
            if (totalIndex > resultItem.mEndIndex)
            {
                low = m + 1;
            }
            else
            {
                high = m - 1;
            }
        }
        return null;
    }

    /// <summary>
    /// Supplies the row for a flattened index: the category header or one of its recipes, each
    /// backed by a pooled item and a wrapper cached by GameObject hash. A null return covers
    /// indices outside every range.
    /// </summary>
    SuperScrollView.LoopListViewItem2 OnGetItemByIndex(SuperScrollView.LoopListView2 listView, int index)
    {
        if (index < 0)
        {
            return null;
        }
        TaskTreeViewItemCountData itemData = QueryTreeItemByTotalIndex(index);
        if (itemData == null)
        {
            return null;
        }
        int itemIndex = itemData.mTreeItemIndex;
        Proto_RecipeTypeInfo recipeTypeInfo = this.m_recipeTypeData.List[itemIndex];

        if (itemData.IsChild(index) == false)
        {
            SuperScrollView.LoopListViewItem2 item = listView.NewListViewItem("Com_PageToggle");
            int key = item.gameObject.GetHashCode();
            Com_PageToggle toggle;
            if (m_TreeViewItemDic.ContainsKey(key))
            {
                toggle = m_TreeViewItemDic[key];
            }
            else
            {
                toggle = new Com_PageToggle();
                toggle.InitGeneralObjects(item.gameObject);
                m_TreeViewItemDic.Add(key, toggle);
            }
            // The pooled item's flag keeps the expand callback from being added again each time
            // the row is reused.
            if (item.IsInitHandlerCalled == false)
            {
                item.IsInitHandlerCalled = true;
                toggle.SetClickCallBack(OnExpandClicked);
            }
            toggle.m_Txt_Name.text = recipeTypeInfo.Name;
            toggle.ItemIndex = itemIndex;
            // The header's pressed look follows the entry's expand state, so it is reset on every
            // reuse.
            toggle.IsClick = itemData.mIsExpand;
            return item;
        }
        else
        {
            int childIndex = itemData.GetChildIndex(index);
            var itemChildData = this.m_recipeTypeData.List[itemIndex].Data[childIndex];
            if (itemChildData == null)
            {
                return null;
            }
            SuperScrollView.LoopListViewItem2 item = listView.NewListViewItem("Com_MakeLeftItemListBtn");
            int key = item.gameObject.GetHashCode();
            Com_MakeLeftItemListBtn child;
            if (m_ChildItemDic.ContainsKey(key))
            {
                child = m_ChildItemDic[key];
            }
            else
            {
                child = new Com_MakeLeftItemListBtn();
                child.InitGeneralObjects(item.gameObject);
                m_ChildItemDic.Add(key, child);
            }

            if (item.IsInitHandlerCalled == false)
            {
                item.IsInitHandlerCalled = true;
                child.Init(OnClickSecondBtnCallBack);
            }
            child.SetData(itemChildData, itemIndex, childIndex, recipeTypeInfo.Level);
            // Highlight comes from MakeManager's remembered pair, not from the clicked wrapper, so
            // all shown rows update together.
            var isSelected = (Manager<MakeManager>.Instance.MakeChild == childIndex && Manager<MakeManager>.Instance.MakeTree == itemIndex);
            child.SetItemSelected(isSelected, MakeViewType.Make);
            return item;
        }
    }

    /// <summary>
    /// 树状目录二级目录单击回调
    /// </summary>
    /// <param name="data"></param>
    /// <param name="treeIndex"></param>
    /// <param name="childIndex"></param>
    private void OnClickSecondBtnCallBack(Proto_ItemData data, int treeIndex, int childIndex)
    {
        Manager<MakeManager>.Instance.MakeTree = treeIndex; //记录最后选择
        Manager<MakeManager>.Instance.MakeChild = childIndex; //记录最后选择
        m_loopList.RefreshAllShownItem();
        if (!this.isOpen)
            Manager<MakeManager>.Instance.SendRecipe("获取数据", this.m_Uid, data.Id);
    }

    /// <summary>
    /// 一级目录展开/关闭
    /// </summary>
    /// <param name="index"></param>
    void OnExpandClicked(int index)
    {
        if (index < 0 || index >= m_TreeItemDataList.Count)
        {
            return;
        }
        m_IsDirty = true;
        for (int i = 0; i < m_TreeItemDataList.Count; i++)
        {
            if (i == index)
            {
                m_TreeItemDataList[index].mIsExpand = !m_TreeItemDataList[index].mIsExpand;
            }
            else
            {
                m_TreeItemDataList[i].mIsExpand = false;
            }
        }
        // The count must be recomputed after the expand flags change, because each expanded
        // category adds its child rows.
        m_loopList.SetListItemCount(GetTotalItemAndChildCount(), false);
        m_loopList.RefreshAllShownItem();
    }
    #endregion


    /// <summary>
    /// 刷新制造信息
    /// </summary>
    /// <param name="rData"></param>
    private void RefreshMakeInfo(Proto_RecipeOne rData)
    {
        this.m_Txt_level.text = string.Format("Lv.{0}", rData.Level);
        this.m_Com_GreenBatEpx.SetData(rData.Exp, rData.Nextexp);
        this.m_Com_MakeItem.SetData(rData.Item, false, true, false);
        this.m_Com_MakeItem.m_Txt_Name.color = rData.Canmake ? new Color32(102, 90, 78, 255) : new Color32(255, 0, 0, 255);
        this.m_Com_MakeItem.m_Txt_Num.gameObject.SetActive(true);
        this.m_Com_MakeItem.m_Txt_Num.text = string.Format("Lv.{0}", rData.Item.Level);
        this.m_Com_itemGem.SetEmpty();
        this.m_selectindex = -1;
        this.m_Com_itemGem.m_Obj_Add.SetActive(true);
        for (int i = 0; i < this.m_needItem.Length; i++)
        {
            this.m_needItem[i].SetEmpty();
            this.m_needItem[i].IsNameFlag = false;
        }
        this.m_oneInfoData = rData;
        for (int i = 0; i < rData.Needitem.Count; i++)
        {
            this.m_needItem[i].SetData(rData.Needitem[i].Data);
            // Shows owned over needed, white when enough and red otherwise: 3 owned of 5 needed
            // shows 3/5 in red.
            this.m_needItem[i].m_Txt_Num.text = rData.Needitem[i].Allnum.ToString() + "/" + rData.Needitem[i].Num.ToString();
            if (rData.Needitem[i].Allnum >= rData.Needitem[i].Num)
            {
                this.m_needItem[i].m_Txt_Num.color = new Color32(255, 255, 255, 255);
            }
            else
            {
                this.m_needItem[i].m_Txt_Num.color = new Color32(255, 0, 0, 255);
            }
        }
        //制造数量
        this.m_makeItemCount = 1;
        this.m_Txt_ItemCountText.text = this.m_makeItemCount.ToString();

        //添加消耗魔币
        this.m_Com_Money.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, rData.Gold * this.m_makeItemCount);
        this.m_Com_itemGem.m_Obj_Add.SetActive(true);
    }

    /// <summary>
    /// 制造成功获得
    /// </summary>
    /// <param name="rInfo"></param>
    private void SetSuccessItemInfo(Proto_SC_Recipe rInfo)
    {
        this.m_Rollv_SuccessItemScrollView.content.RemoveChildren();
        this.m_Obj_SuccessWin.SetActive(true);
        for (var i = 0; i < rInfo.Item.Count; i++)
        {
            // The loop index is copied so each clone's click shows its own item rather than the
            // last one.
            var index = i;
            var comItem = new Com_Item();
            var itemObj = UnityEngine.GameObject.Instantiate(this.m_Com_SuccessItem.collector.gameObject, this.m_Rollv_SuccessItemScrollView.content);
            comItem.InitGeneralObjects(itemObj);
            comItem.collector.gameObject.SetActive(true);
            comItem.SetData(rInfo.Item[index], isName: true);
            comItem.IsNameFlag = true;
            comItem.m_Button.onClick.AddListener(() =>
            {
                Manager<ItemManager>.Instance.ShowItem(rInfo.Item[index], Vector2.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
            });
        }
    }

    /// <summary>
    /// 点击滚动到指定位置
    /// </summary>
    /// <param name="itemIndex"></param>
    /// <param name="childIndex"></param>
    private void ScrollTo(int itemIndex, int childIndex)
    {
        int totalIndex = 0;
        TaskTreeViewItemCountData itemData = m_TreeItemDataList[itemIndex];
        if (itemData == null)
        {
            return;
        }
        int childCount = itemData.mChildCount;
        if (itemData.mIsExpand == false || childCount == 0)
        {
            totalIndex = itemData.mBeginIndex;
        }
        else
        {
            if (childIndex < 0 || childIndex >= childCount)
            {
                return;
            }
            totalIndex = itemData.mBeginIndex + childIndex + 1;
        }
        this.m_URollv_ItemArrScrollView.GetComponent<SuperScrollView.LoopListView2>().MovePanelToItemIndex(totalIndex, 100);
    }


    /// <summary>
    /// 减少制造数量
    /// </summary>
    private void CutCall()
    {
        this.m_makeItemCount--;
        if (this.m_makeItemCount < 1)
            this.m_makeItemCount = 1;
        this.m_Com_Money.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, this.m_oneInfoData.Gold * this.m_makeItemCount);
        this.m_Txt_ItemCountText.text = this.m_makeItemCount.ToString();
    }
    /// <summary>
    /// 增加制造数量
    /// </summary>
    private void AddCall()
    {
        this.m_makeItemCount++;
        if (this.m_makeItemCount > this.m_oneInfoData.Maxnum)
        {
            this.m_makeItemCount = this.m_oneInfoData.Maxnum >= 1 ? this.m_oneInfoData.Maxnum : 1;
        }
        this.m_Com_Money.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, this.m_oneInfoData.Gold * this.m_makeItemCount);
        this.m_Txt_ItemCountText.text = this.m_makeItemCount.ToString();


    }
    /// <summary>
    /// 制造提交
    /// </summary>
    private void OnClickMakeSubmitCallback()
    {
        if (!this.canMake)
        {
            Manager<NotifyManager>.Instance.Tip("你还不能制造这个道具！");
            return;
        }

        Manager<MakeManager>.Instance.SendRecipe("制造道具", m_Uid, this.m_oneInfoData.Id, this.m_selectindex, this.m_makeItemCount);
        this.m_selectindex = -1;
    }

    /// <summary>
    /// 制造放入背包状态
    /// </summary>
    private void OnClickIsPutInBag()
    {
        Manager<MakeManager>.Instance.IsPutInBag = !Manager<MakeManager>.Instance.IsPutInBag;
        this.m_Obj_PutInBagSelected.SetActive(!Manager<MakeManager>.Instance.IsPutInBag);
        Manager<MakeManager>.Instance.SendRecipe("获取数据", m_Uid, this.m_recipeTypeData.List[Manager<MakeManager>.Instance.MakeTree].Data[Manager<MakeManager>.Instance.MakeChild].Id);
    }

    /// <summary>
    /// 制造绑定状态
    /// </summary>
    private void OnClickIsUseBagCallback()
    {
        Manager<MakeManager>.Instance.IsUseBag = !Manager<MakeManager>.Instance.IsUseBag;
        this.m_Obj_UseBagSelected.SetActive(!Manager<MakeManager>.Instance.IsUseBag);
        Manager<MakeManager>.Instance.SendRecipe("获取数据", m_Uid, this.m_recipeTypeData.List[Manager<MakeManager>.Instance.MakeTree].Data[Manager<MakeManager>.Instance.MakeChild].Id);
    }

    /// <summary>
    /// Opens the shared popup with the make explanation at a fixed position.
    /// </summary>
    private void OnClickMakeTipsCallback()
    {
        this.m_Com_MakePanelTips.collector.gameObject.SetActive(true);
        this.m_Com_MakePanelTips.SetData("制造说明", "鉴定和修理初始10级，出生即巅峰\n制造装备时镶嵌一颗宝石，享受宝石固定属性加成\n所有生产技能无消耗，无技能冷却，消耗一定数量魔币");
        this.m_Com_MakePanelTips.SetPosition(new Vector2(152, 227));
    }
    #endregion

    #region 宝石精炼布局

    /// <summary>
    /// Material counts are recomputed together with the list so the pane shows current owned
    /// numbers when a row is selected.
    /// </summary>
    private void RefreshLeftGemStoneList()
    {
        InitGemStoneData();
        InitGemCostNum(m_Uid);
        if (m_GemStoneItems.Count > 0)
        {
            m_URollv_ItemArrScrollView.gameObject.SetActive(false);
            m_GRoll_ItemListScrollView.gameObject.SetActive(true);
            m_Txt_LeftEmpty.gameObject.SetActive(false);
            m_GRoll_ItemListScrollView.Load(m_GemStoneItems.Count);
        }
        else
        {
            m_URollv_ItemArrScrollView.gameObject.SetActive(false);
            m_GRoll_ItemListScrollView.gameObject.SetActive(false);
            m_Txt_LeftEmpty.gameObject.SetActive(true);
            m_Txt_LeftEmpty.text = "当前没有可操作的宝石";
            this.SetGemPageData(null);
        }
    }

    /// <summary>
    /// Keeps bag entries at or above MakeManager.maxItemSize whose Id is a key of
    /// MakeManager.mAllGemId; the value under that key is the level later used to find the cost
    /// row.
    /// </summary>
    private void InitGemStoneData()
    {
        var lst = PlayerDataHolder.GetItemDatasFromUid(m_Uid);
        var allGemIdDic = Manager<MakeManager>.Instance.mAllGemId;
        m_GemStoneItems.Clear();
        for (var i = MakeManager.maxItemSize; i < lst.Count; i++)
        {
            var itemData = lst[i];
            if (itemData != null && itemData.useFlag == 1 && allGemIdDic.ContainsKey(itemData.data.Id))
            {
                m_GemStoneItems.Add(itemData.data);
            }
        }
    }

    /// <summary>
    /// A null item puts the pane in its idle state: 0% rates, 0 gold, both buttons disabled and
    /// material slots hidden. Otherwise the gem's level selects a cost row; a gem absent from the
    /// gem table falls back to the idle state.
    /// </summary>
    private void SetGemPageData(Proto_ItemData item)
    {
        if (item == null)
        {
            m_Com_NewGem.SetEmpty();
            m_Txt_GemWashNotice.text = "洗练成功率：0%";
            m_Txt_GemUpgradeNotice.text = "升阶成功率：0%";
            m_Com_GemWaslMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, 0);
            m_Com_GemUpgradelMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, 0);
            m_Btn_Wash.interactable = false;
            m_Btn_Upgrade.interactable = false;
            m_Com_GemWashItem.collector.gameObject.SetActive(false);
            m_Com_GemUpItem1.collector.gameObject.SetActive(false);
            m_Com_GemUpItem2.collector.gameObject.SetActive(false);
        }
        else
        {
            m_Com_NewGem.SetDataById(item.Id, item.Pile);
            m_Btn_Wash.interactable = true;
            m_Btn_Upgrade.interactable = true;
            if (m_GemCostConfig == null)
            {
                m_GemCostConfig = Manager<cfg.ConfigManager>.Instance.GetTbGemCostConfig();
            }
            if (Manager<MakeManager>.Instance.mAllGemId.TryGetValue(item.Id, out var lv))
            {
                var config = m_GemCostConfig.GetOrDefault(lv);
                if (config != null)
                {
                    // Stored rates are divided by 100 for display, so a stored 5000 shows as 50%.
                    m_Txt_GemWashNotice.text = $"洗练成功率：{config.Xlrate / 100}%";
                    m_Com_GemWaslMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, config.Xlmb);
                    m_Txt_GemUpgradeNotice.text = $"升阶成功率：{config.Sjrate / 100}%";
                    m_Com_GemUpgradelMoney.SetData(this.m_Uid, PROTO_CURRENCY.PROTO_CURRENCY_GOLD, config.Sjmb);
                    if (config.XlCostItem != null && config.XlCostItem.Count > 0)
                    {
                        var cost1 = config.XlCostItem[0];
                        m_Com_GemWashItem.Button.onClick = (GameObject _) =>
                        {
                            Manager<ItemManager>.Instance.ShowItemTemplate(cost1.Id, Vector2.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
                        };
                        // Shows the owned count from gemItemNum against the row's required count;
                        // wash uses the first count.
                        m_Com_GemWashItem.SetDataWithColor(cost1.Id, gemItemNum[0], cost1.Count);
                        m_Com_GemWashItem.collector.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_Com_GemWashItem.Button.onClick = null;
                        m_Com_GemWashItem.collector.gameObject.SetActive(false);
                    }

                    // The two upgrade materials use the second and third owned counts, in the same
                    // order as the row's list.
                    if (config.SjCostItem != null && config.SjCostItem.Count > 0)
                    {
                        var cost2 = config.SjCostItem[0];
                        var cost3 = config.SjCostItem[1];
                        m_Com_GemUpItem1.Button.onClick = (GameObject _) =>
                        {
                            Manager<ItemManager>.Instance.ShowItemTemplate(cost2.Id, Vector2.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
                        };
                        m_Com_GemUpItem2.Button.onClick = (GameObject _) =>
                        {
                            Manager<ItemManager>.Instance.ShowItemTemplate(cost3.Id, Vector2.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
                        };
                        m_Com_GemUpItem1.SetDataWithColor(cost2.Id, gemItemNum[1], cost2.Count);
                        m_Com_GemUpItem2.SetDataWithColor(cost3.Id, gemItemNum[2], cost3.Count);
                        m_Com_GemUpItem1.collector.gameObject.SetActive(true);
                        m_Com_GemUpItem2.collector.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_Com_GemUpItem1.Button.onClick = null;
                        m_Com_GemUpItem2.Button.onClick = null;
                        m_Com_GemUpItem1.collector.gameObject.SetActive(false);
                        m_Com_GemUpItem2.collector.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                SetGemPageData(null);
            }
        }
    }
    /// <summary>
    /// 洗练
    /// </summary>
    private void OnClickWashGemStone()
    {
        if (m_GemStoneItems.Count <= 0 || m_selectLeftItemIndex >= m_GemStoneItems.Count)
        {
            Manager<NotifyManager>.Instance.Tip("请先选择要操作的宝石");
            return;
        }
        if (m_Com_GemWaslMoney.m_Num > PlayerDataHolder.GetPlayerFromUid(this.m_Uid).gold)
        {
            Manager<NotifyManager>.Instance.Tip("您的魔币不足");
            return;
        }
        var baseConfig = Manager<cfg.ConfigManager>.Instance.GetTbGemBaseConfig();
        var itemData = m_GemStoneItems[m_selectLeftItemIndex];
        if (itemData.Pile < baseConfig.Bsxl)
        {
            Manager<NotifyManager>.Instance.Tip($"需要{baseConfig.Bsxl}颗宝石才能洗练");
            return;
        }
        Manager<MakeManager>.Instance.SendGemMessage("宝石洗练", itemData.Id, this.m_Uid);
        m_Index = itemData.Id;
    }

    /// <summary>
    /// 升阶
    /// </summary>
    private void OnClickUpgradeGemStone()
    {
        if (m_GemStoneItems.Count <= 0 || m_selectLeftItemIndex >= m_GemStoneItems.Count)
        {
            Manager<NotifyManager>.Instance.Tip("请先选择要操作的宝石");
            return;
        }
        if (m_Com_GemUpgradelMoney.m_Num > PlayerDataHolder.GetPlayerFromUid(this.m_Uid).gold)
        {
            Manager<NotifyManager>.Instance.Tip("您的魔币不足");
            return;
        }
        var baseConfig = Manager<cfg.ConfigManager>.Instance.GetTbGemBaseConfig();
        var itemData = m_GemStoneItems[m_selectLeftItemIndex];
        if (itemData.Pile < baseConfig.Bssj)
        {
            Manager<NotifyManager>.Instance.Tip($"需要{baseConfig.Bssj}颗宝石才能升阶");
            return;
        }
        Manager<MakeManager>.Instance.SendGemMessage("宝石升阶", itemData.Id, this.m_Uid);
        m_Index = itemData.Id;
    }

    /// <summary>
    /// Shows the selected gem's details; does nothing when no valid row is selected.
    /// </summary>
    private void OnClickGemItem()
    {
        if (m_GemStoneItems.Count <= 0 || m_selectLeftItemIndex >= m_GemStoneItems.Count)
        {
            return;
        }
        var itemData = m_GemStoneItems[m_selectLeftItemIndex];
        Manager<ItemManager>.Instance.ShowItem(itemData, Vector2.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Opens the shared popup with the gem refining explanation at its own position.
    /// </summary>
    private void OnClickGemStoneCallback()
    {
        this.m_Com_MakePanelTips.collector.gameObject.SetActive(true);
        this.m_Com_MakePanelTips.SetData("宝石精炼", "宝石洗练：3个相同的宝石可消耗魔币洗练成随机同等级宝石，失败不会扣除材料\r\n宝石升阶：3个相同的宝石可消耗魔币对宝石进行升阶，成功会获得一个高一个级别的随机宝石，失败不会扣除材料，只扣除魔币");
        m_Com_MakePanelTips.SetPosition(new Vector2(200, 240));
    }

    /// <summary>
    /// Material Ids come from the last row of the cost table, so every gem level is assumed to use
    /// the same materials. Piles are summed over all usable bag entries at or above
    /// MakeManager.maxItemSize: two stacks of 4 and 3 give 7.
    /// </summary>
    private void InitGemCostNum(string uid)
    {
        this.gemItemNum = new int[3] { 0, 0, 0 };
        var lst = PlayerDataHolder.GetItemDatasFromUid(uid);
        if (m_GemCostConfig == null)
        {
            m_GemCostConfig = Manager<cfg.ConfigManager>.Instance.GetTbGemCostConfig();
        }
        var maxConfig = m_GemCostConfig.DataList[m_GemCostConfig.DataList.Count - 1];
        for (var i = MakeManager.maxItemSize; i < lst.Count; i++)
        {
            var itemData = lst[i];
            if (itemData != null && itemData.useFlag == 1)
            {
                if (itemData.data.Id == maxConfig.XlCostItem[0].Id)
                {
                    gemItemNum[0] += itemData.data.Pile;
                }
                if (itemData.data.Id == maxConfig.SjCostItem[0].Id)
                {
                    gemItemNum[1] += itemData.data.Pile;
                }
                if (itemData.data.Id == maxConfig.SjCostItem[1].Id)
                {
                    gemItemNum[2] += itemData.data.Pile;
                }
            }
        }
    }
    #endregion
    #endregion
}
