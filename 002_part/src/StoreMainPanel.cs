/*
 * Drives the shop panel. Store tabs are built from ShopManager.shopType, and each tab asks the
 * server for its goods list. Replies arrive through OnEvent, which stores the goods in items and
 * re-selects a class toggle. The class toggle's listener filters items into commodityList and
 * reloads the grid. OnCellCallback binds reusable Com_StoreItem cells, keyed by GameObject
 * instance ID, to commodityList rows. Selecting a cell fills the right-hand detail and cost
 * panels. selectedPage, priceType, price, itemNum and selectedIndex are shared fields that these
 * handlers read and write, and BuyCommodity depends on all of them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using cfg;
using TMPro;
using PROTOCOL.Game;
using cfg.Store;

public class StoreMainPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/store/storemainpanel.prefab";
    public ReferenceCollector collector;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var temp = collectorObj.GetComponent<ReferenceCollector>();
        if (temp != null)
        {
            InitGeneralObjects(temp);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
         // Slots 0 to 23 are read by position and must follow the collector's order on the prefab;
         // the sub-components are built from their own ExportUI slots.
         m_Btn_Background = collector.ReferenceMap[0] as UnityEngine.UI.Button;
         m_Txt_Title = collector.ReferenceMap[1] as TMPro.TextMeshProUGUI;
         m_Tog_Class1 = collector.ReferenceMap[2] as CustomToggle;
         m_Tog_Class2 = collector.ReferenceMap[3] as CustomToggle;
         m_Tog_Class3 = collector.ReferenceMap[4] as CustomToggle;
         m_Tog_Class4 = collector.ReferenceMap[5] as CustomToggle;
         m_GRoll_itemList = collector.ReferenceMap[6] as LoopGridScroll;
         m_Com_StoreItem = new Com_StoreItem();
         m_Com_StoreItem.InitGeneralObjects(collector.ReferenceMap[7] as ExportUI);
         m_Obj_right = collector.ReferenceMap[8] as UnityEngine.GameObject;
         m_Btn_Buy = collector.ReferenceMap[9] as CustomButton;
         m_Com_Money = new Com_Money();
         m_Com_Money.InitGeneralObjects(collector.ReferenceMap[10] as ExportUI);
         m_Com_PetInfoInStore = new Com_PetInfoInStore();
         m_Com_PetInfoInStore.InitGeneralObjects(collector.ReferenceMap[11] as ExportUI);
         m_Com_ItemInfoInStore = new Com_ItemInfoInStore();
         m_Com_ItemInfoInStore.InitGeneralObjects(collector.ReferenceMap[12] as ExportUI);
         m_Com_SkinInfoInStore = new Com_SkinInfoInStore();
         m_Com_SkinInfoInStore.InitGeneralObjects(collector.ReferenceMap[13] as ExportUI);
         m_Obj_rightEmpty = collector.ReferenceMap[14] as UnityEngine.GameObject;
         m_Btn_Close = collector.ReferenceMap[15] as CustomButton;
         m_Com_Mulit = new Com_Mulit();
         m_Com_Mulit.InitGeneralObjects(collector.ReferenceMap[16] as ExportUI);
         m_Currency = new Com_Currency();
         m_Currency.InitGeneralObjects(collector.ReferenceMap[17] as ExportUI);
         m_Obj_TabList = collector.ReferenceMap[18] as UnityEngine.GameObject;
         m_Tog_Tab_1 = collector.ReferenceMap[19] as CustomToggle;
         m_Tog_Tab_2 = collector.ReferenceMap[20] as CustomToggle;
         m_Tog_Tab_3 = collector.ReferenceMap[21] as CustomToggle;
         m_Tog_Tab_4 = collector.ReferenceMap[22] as CustomToggle;
         m_Tog_Tab_5 = collector.ReferenceMap[23] as CustomToggle;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
         m_Btn_Background = null;
         m_Txt_Title = null;
         m_Tog_Class1 = null;
         m_Tog_Class2 = null;
         m_Tog_Class3 = null;
         m_Tog_Class4 = null;
         m_GRoll_itemList = null;
         m_Com_StoreItem.ClearGeneralObjects();
         m_Com_StoreItem = null;
         m_Obj_right = null;
         m_Btn_Buy = null;
         m_Com_Money.ClearGeneralObjects();
         m_Com_Money = null;
         m_Com_PetInfoInStore.ClearGeneralObjects();
         m_Com_PetInfoInStore = null;
         m_Com_ItemInfoInStore.ClearGeneralObjects();
         m_Com_ItemInfoInStore = null;
         m_Com_SkinInfoInStore.ClearGeneralObjects();
         m_Com_SkinInfoInStore = null;
         m_Obj_rightEmpty = null;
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
    }

#region ExportFields
public UnityEngine.UI.Button m_Btn_Background;
public TMPro.TextMeshProUGUI m_Txt_Title;
public CustomToggle m_Tog_Class1;
public CustomToggle m_Tog_Class2;
public CustomToggle m_Tog_Class3;
public CustomToggle m_Tog_Class4;
public LoopGridScroll m_GRoll_itemList;
public Com_StoreItem m_Com_StoreItem;
public UnityEngine.GameObject m_Obj_right;
public CustomButton m_Btn_Buy;
public Com_Money m_Com_Money;
public Com_PetInfoInStore m_Com_PetInfoInStore;
public Com_ItemInfoInStore m_Com_ItemInfoInStore;
public Com_SkinInfoInStore m_Com_SkinInfoInStore;
public UnityEngine.GameObject m_Obj_rightEmpty;
public CustomButton m_Btn_Close;
public Com_Mulit m_Com_Mulit;
public Com_Currency m_Currency;
public UnityEngine.GameObject m_Obj_TabList;
public CustomToggle m_Tog_Tab_1;
public CustomToggle m_Tog_Tab_2;
public CustomToggle m_Tog_Tab_3;
public CustomToggle m_Tog_Tab_4;
public CustomToggle m_Tog_Tab_5;
#endregion

    /// <summary>
    /// Maps each grid cell's GameObject instance ID to its Com_StoreItem, so cells recycled by the
    /// scroll view are bound once and then only refilled.
    /// </summary>
    private Dictionary<int, Com_StoreItem> storeItemDict;
    private int price;
    private int priceType;
    private int itemNum;
    private CustomToggle[] storePage;
    /// <summary>
    /// Index into storePage and into ShopManager.shopType. GetPriceType also uses it to pick the
    /// tab's currency.
    /// </summary>
    private int selectedPage = 0;
    private CustomToggle[] classPage;
    private int selectedClass = 0;
    /// <summary>
    /// Row in commodityList of the chosen item, or -1 when nothing is chosen. BuyCommodity and
    /// BuyCommoditySure refuse to act at -1.
    /// </summary>
    private int selectedIndex = -1;
    private Proto_SC_Shop m_Info;
    /// <summary>
    /// items holds the full goods list of the current tab. commodityList is the filtered view the
    /// grid shows, and at class 0 it is the same list object as items.
    /// </summary>
    private List<Proto_ShopItemData> items;
    private List<Proto_ShopItemData> commodityList;
    private string m_Uid;
    /// <summary>
    /// True from Open(object) until the end of OnShow. While it is set, OnChangeUid does not force
    /// the store-page toggle on.
    /// </summary>
    private bool isOpen = false;

    public StoreMainPanel():base(EUILayer.Normal, EUIRepelType.RepelOthers, EUIRepelType.PenetrationOther)
    {
        customRepelGroupId = 511;
    }

    public void Open(object obj)
    {
        // The argument must be a Proto_SC_Shop; any other type leaves m_Info null, and the next
        // line then fails.
        m_Info = obj as Proto_SC_Shop;
        m_Uid = m_Info.KUid;
        isOpen = true;
        Open();
    }

    protected override void OnShow()
    {
        m_Txt_Title.text = "商 店";
        // The collections and all listeners are created on each show, and OnDestroy clears the
        // collections.
        storeItemDict = new Dictionary<int, Com_StoreItem>();
        commodityList = new List<Proto_ShopItemData>();
        items = new List<Proto_ShopItemData>();
        m_Btn_Close.onClick.AddListener(() =>
        {
            HideMe();
        });

        m_Btn_Background.onClick.AddListener(() =>
        {
            HideMe();
        });

        storePage = new CustomToggle[] { m_Tog_Tab_1, m_Tog_Tab_2, m_Tog_Tab_3, m_Tog_Tab_4, m_Tog_Tab_5 };
        classPage = new CustomToggle[] { m_Tog_Class1, m_Tog_Class2, m_Tog_Class3, m_Tog_Class4 };

        m_GRoll_itemList.OnCellValid = OnCellCallback;

        for (int i = 0; i < storePage.Length; i++)
        {
            int index = i;
            // Turning a tab on requests that tab's list from the server using the shopType entry's
            // Index. The grid is refilled later, when the reply reaches OnEvent.
            storePage[index].onValueChanged.AddListener(delegate (bool ison) {
                if (ison)
                {
                    Proto_ShopTabData data = Manager<ShopManager>.Instance.shopType[index];
                    Manager<ShopManager>.Instance.SendGetStoreList("商品列表", m_Uid, data.Index);
                    selectedPage = index;

                    // The third tab (index 2) is the only one that shows the integral currency.
                    if(selectedPage == 2)
                    {
                        m_Currency.ShowIntegral();
                    }
                    else
                    {
                        m_Currency.HideIntegral();
                    }

                    // Deselects any chosen cell, so the detail panel does not keep showing an item
                    // from the previous tab.
                    foreach (var item in storeItemDict.Values)
                    {
                        if(item.toggle.isOn)
                        {
                            item.toggle.isOn = false;
                        }
                    }
                }
            });
        }

        for (int i = 0; i < classPage.Length; i++)
        {
            int index = i;
            classPage[index].onValueChanged.AddListener(delegate (bool ison) {
                if (ison)
                {
                    selectedClass = index;
                    // Class 0 shows everything, class 1 shows items with a Special price, and
                    // classes 2 and 3 show items of Type 1 and Type 2. For example, items with
                    // Special values 0, 5 and 0 give one row under class 1.
                    if (index == 0)
                    {
                        commodityList = items;
                    }
                    else if (index == 1)
                    {
                        commodityList = new List<Proto_ShopItemData>();
                        commodityList = items.FindAll(p => p.Special > 0);
                    }
                    else if (index == 2)
                    {
                        commodityList = new List<Proto_ShopItemData>();
                        commodityList = items.FindAll(p => p.Type == 1);
                    }
                    else if (index == 3)
                    {
                        commodityList = new List<Proto_ShopItemData>();
                        commodityList = items.FindAll(p => p.Type == 2);
                    }
                    // A new list deselects any chosen item, as a tab switch does. Load takes only
                    // a count; rows are filled lazily through OnCellCallback, which indexes
                    // commodityList.
                    foreach (var item in storeItemDict.Values) item.toggle.isOn = false;
                    m_GRoll_itemList.Load(commodityList.Count);
                }
            });
        }

        m_Btn_Buy.onClick.AddListener(delegate () {
            BuyCommodity();
        });

        TrustEventHandle(Manager<ShopManager>.Instance.OnEvent.Add(OnEvent));
        m_Com_Mulit.Init(OnChangeUid, "", true);

        // Runs the first refresh with the data passed to Open, so the grid fills without waiting
        // for a server event.
        OnEvent(SHOP_TYPE_EVENT.REFRESH, m_Info);
        isOpen = false;
    }

    protected override void OnDestroy()
    {
        foreach (var item in storeItemDict)
        {
            item.Value.ClearGeneralObjects();
        }
        storeItemDict.Clear();
        storeItemDict = null;

        // Detaches the cell callback, so the grid cannot call into this panel after its lists are
        // set to null.
        m_GRoll_itemList.OnCellValid = null;

        commodityList.Clear();
        commodityList = null;
        items.Clear();
        items = null;

        m_Info = null;
        selectedPage = 0;
    }

    /// <summary>
    /// Hides all five tab toggles, then shows and names one per shopType entry. shopType must
    /// therefore have at most five entries.
    /// </summary>
    private void RefreshStorePage()
    {
        for (int i = 0; i < storePage.Length; i++)
        {
            storePage[i].gameObject.SetActive(false);
        }

        var list = Manager<ShopManager>.Instance.shopType;
        for (int i = 0; i < list.Count; i++)
        {
            storePage[i].Txt_Name.text = list[i].Name;
            storePage[i].Txt_UnName.text = list[i].Name;
            storePage[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called when the account uid changes. It resets the right side to its empty state and
    /// rebuilds the tabs for that uid.
    /// </summary>
    private void OnChangeUid(string uid)
    {
        m_Uid = uid;
        m_Currency.SetUid(uid);
        m_Obj_rightEmpty.SetActive(true);
        m_Obj_right.SetActive(false);
        RefreshStorePage();
        // A TabIndex of 3 in the last shop data opens the third tab (index 2); otherwise the
        // previously selected page is re-selected.
        if(m_Info.TabIndex == 3)
        {
            storePage[2].isOn = true;
            m_Currency.ShowIntegral();
        }
        else
        {
            if (!isOpen)
                storePage[selectedPage].IsOn = true;
            m_Currency.HideIntegral();
        }
    }

    private void OnCellCallback(int index, GameObject _obj)
    {
        // A recycled GameObject keeps its instance ID, so its Com_StoreItem is built and attached
        // to the grid's ToggleGroup only once. That keeps at most one cell selected.
        int id = _obj.GetInstanceID();
        if (!storeItemDict.ContainsKey(id))
        {
            Com_StoreItem cell = new Com_StoreItem();
            cell.InitGeneralObjects(_obj);
            var toggleGroup = m_GRoll_itemList.GetComponent<ToggleGroup>();
            cell.toggle.group = toggleGroup;
            storeItemDict.Add(id, cell);
        }

        if (!commodityList[index].Isband && selectedPage == 0)
        {
            priceType = -1;
        }
        GetPriceType(commodityList[index]);
        // Currency resolution: on page 0, an item with Isband false is priced in the currency for
        // type -1; otherwise the tab's CurrencyType is used.
        storeItemDict[id].SetShopItemData(commodityList[index], GetCurrType(priceType), m_Uid);
        // Cells are reused for different rows, so the old listener, which captured an earlier
        // index, is removed before a new one is added.
        storeItemDict[id].toggle.onValueChanged.RemoveAllListeners();
        storeItemDict[id].toggle.onValueChanged.AddListener(delegate (bool ison) {
            storeItemDict[id].SetNameColor(ison);
            if (ison)
            {
                selectedIndex = index;
                if(m_Obj_rightEmpty.activeSelf)
                {
                    m_Obj_rightEmpty.SetActive(false);
                    m_Obj_right.SetActive(true);
                }

                var data = commodityList[index];
                GetPriceType(data);
                // A positive Special price replaces the normal Price. For example, Special 80 and
                // Price 100 give 80, and Special 0 gives 100.
                price = data.Special > 0 ? data.Special : data.Price;
                // Resets the quantity to 1 and shows the cost of a single unit until the quantity
                // control calls RefreshCurr again.
                RefreshCurr(1);

                // Items without Args show the quantity editor, capped by GetMaxNum. Args[0] equal
                // to 1 shows the skin view. Any other first Arg leaves both views as they were.
                if (data.Args.Count == 0)
                {
                    m_Com_ItemInfoInStore.collector.gameObject.SetActive(true);
                    m_Com_SkinInfoInStore.collector.gameObject.SetActive(false);
                    int maxNum = GetMaxNum();
                    m_Com_ItemInfoInStore.SetData(data, RefreshCurr, maxNum);
                }
                else if(data.Args[0] == 1)
                {
                    m_Com_ItemInfoInStore.collector.gameObject.SetActive(false);
                    m_Com_SkinInfoInStore.collector.gameObject.SetActive(true);
                    m_Com_SkinInfoInStore.SetData(data);
                }
            }
            else
            {
                selectedIndex = -1;
                m_Obj_rightEmpty.SetActive(true);
                m_Obj_right.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Used as the quantity callback of the item detail view. It stores the count for the purchase
    /// and shows count times unit price; for example, 3 at 50 shows 150.
    /// </summary>
    private void RefreshCurr(int num)
    {
        var curr = GetCurrType(priceType);
        itemNum = num;
        m_Com_Money.SetData(m_Uid, curr, itemNum * price);
    }

    private int GetMaxNum()
    {
        var curr = GetCurrType(priceType);
        // Depends on selectedIndex, price and priceType all having been set for the chosen row
        // before this call.
        var havePrice = Manager<RoleManager>.Instance.GetCurrenyNum(m_Uid, curr);
        var data = commodityList[selectedIndex];

        // A free item is capped only by its purchase limit, or at 999 if it has none. For example,
        // LimitMax 10 with LimitNum 4 gives 6.
        if (price == 0)
        {
            if(data.Type > 0)
            {
                return data.LimitMax - data.LimitNum;
            }
            return 999;
        }

        // Otherwise the cap is how many units the held amount covers, and for limited types the
        // smaller of that and the remaining limit. For example, holding 1000 at a price of 30
        // gives 33, then 6 if only 6 remain under the limit.
        var num = havePrice / price;
        if(data.Type > 0)
        {
            if (num >= data.LimitMax - data.LimitNum)
            {
                return data.LimitMax - data.LimitNum;
            }
            return num;
        }
        return num;
    }

    /// <summary>
    /// Maps 1 to crystal, 2 to gold, 11 to share points and -1 to the all-crystal currency. Any
    /// other value falls back to crystal.
    /// </summary>
    private PROTO_CURRENCY GetCurrType(int type)
    {
        var curr = PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL;
        if (type == 1)
        {
            curr = PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL;
        }
        else if (type == 2)
        {
            curr = PROTO_CURRENCY.PROTO_CURRENCY_GOLD;
        }
        else if (type == 11)
        {
            curr = PROTO_CURRENCY.PROTO_CURRENCY_SHARE_POINT;
        }
        else if (type == -1)
        {
            curr = PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL_ALL;
        }
        return curr;
    }

    /// <summary>
    /// Writes the shared priceType field instead of returning it, so every later GetCurrType call
    /// uses the currency of the last row passed here.
    /// </summary>
    private void GetPriceType(Proto_ShopItemData data)
    {
        if (!data.Isband && selectedPage == 0)
        {
            priceType = -1;
            return;
        }
        priceType = Manager<ShopManager>.Instance.shopType[selectedPage].CurrencyType;
    }

    public void HideMe()
    {
        // Resets the detail side so the next open starts with no item shown.
        m_Obj_rightEmpty.SetActive(true);
        m_Obj_right.SetActive(false);
        Close();
    }

    private void BuyCommodity()
    {
        if (selectedIndex == -1)
        {
            Manager<NotifyManager>.Instance.Tip("请先选择要购买的商品");
            return;
        }
        // IsFlag on the money component gates the purchase; if it is false, a tip is shown and no
        // confirmation opens.
        if (!m_Com_Money.IsFlag)
        {
            Manager<NotifyManager>.Instance.Tip("您身上的货币不足");
            return;
        }
        var data = commodityList[selectedIndex];
        // The confirmation shows the money component's current amount and the chosen quantity. Its
        // confirm action is BuyCommoditySure, and data.Item must have at least one entry.
        Manager<NotifyManager>.Instance.ShowBuyItemPanel("购买商品", GetCurrType(priceType), m_Com_Money.m_Num, itemNum, BuyCommoditySure, data.Item[0].Item);
    }

    private void BuyCommoditySure()
    {
        // The selection can be cleared while the confirmation is open, so it is checked again
        // here.
        if (selectedIndex == -1)
            return;
        var data = commodityList[selectedIndex];
        // Sends the shop's TabIndex and the row's Index with itemNum, the last quantity passed to
        // RefreshCurr.
        Manager<ShopManager>.Instance.SendBuy("购买商品", m_Info.TabIndex, data.Index, itemNum, m_Uid);
    }

    private void OnEvent(SHOP_TYPE_EVENT type, object obj)
    {
        var info = obj as Proto_SC_Shop;
        // Every event, of either type, replaces the current uid with the one carried in the shop
        // data.
        m_Uid = info.KUid;
        if (type == SHOP_TYPE_EVENT.REFRESH)
        {
            // A different TabIndex resets the filter to class 0; the same tab keeps the current
            // class. In both cases, turning the class toggle on hands the new items to the class
            // listener, which filters and reloads the grid.
            if(m_Info.TabIndex != info.TabIndex)
            {
                m_Info = info;
                items = info.Items.ToList();
                classPage[0].IsOn = true;
            }
            else
            {
                m_Info = info;
                items = info.Items.ToList();
                classPage[selectedClass].IsOn = true;
            }
           
        }
        else if (type == SHOP_TYPE_EVENT.REFRESH_ONE)
        {
            // A single-item update replaces the entry with the same Index or appends it if none
            // matches, then re-selects the current class so the grid shows the change.
            var index = items.FindIndex(p => p.Index == info.Items[0].Index);
            if(index != -1)
            {
                items[index] = info.Items[0];
            }
            else
            {
                items.Add(info.Items[0]);
            }

            classPage[selectedClass].IsOn = true;
        }
    }
}
