/*
 * Shows a popup tooltip for one item. It has two modes: a live item record filled by SetData, or a
 * config entry looked up by id and filled by ShowTemplate. Open stores an ItemInfoData, and OnShow
 * sends it to one of the two modes by showType. While the panel is open, ItemManager SHOW_ITEMINFO
 * events refill it the same way, and EXIT_ITEMINFO closes it. InitGeneralObjects must bind the
 * widgets before OnShow runs. Action buttons report a click type and the item's slot index to the
 * caller's callback, then close. A press outside the main rect closes the panel a few frames later
 * and calls the hide callback. A timer refreshes the remaining-time text.
 */
using cfg;
using cfg.Item;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Google.Protobuf.Collections;
using Hotfix.Core.Script.ActorSys.Param;
using Hotfix.Core.Script.ActorSys.Param.Mono;
using Hotfix.Core.Script.CommandFiltering;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoPanel : UIPanel,IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/iteminfopanel/iteminfopanel.prefab";

    /// <summary>
    /// Holder of every widget reference; InitGeneralObjects reads its ReferenceMap by fixed
    /// position.
    /// </summary>
    public ReferenceCollector collector;

    public Button m_Btn_MaskBg;
    public GameObject m_Obj_Main;
    public Image m_Img_Label;
    public CustomButton m_Btn_Security;

    public TextMeshProUGUI m_Txt_Name;
    public Com_Item m_Com_Item;

    public GameObject m_Obj_Type;
    public TextMeshProUGUI m_Txt_Type;

    public GameObject m_Obj_Level;
    public TextMeshProUGUI m_Txt_Level;

    public GameObject m_Obj_Durable;
    public TextMeshProUGUI m_Txt_Durable;

    public TextMeshProUGUI m_Txt_Status;
    public TextMeshProUGUI m_Txt_petExpPool;
    public TextMeshProUGUI m_Txt_Jewelry;

    public GameObject m_Obj_TimeCountDown;
    public TextMeshProUGUI m_Txt_RemainTime;

    public Com_ItemAttributes m_Com_ItemAttributes;
    public Com_ItemAttributes m_Com_Enchant;

    public Button m_Btn_Memo;
    public TextMeshProUGUI m_Txt_Memo;
    public RectTransform m_Tran_MemoStatus;

    public GameObject m_Obj_ItemUse;

    public CustomButton m_Btn_ItemMore;

    public GameObject m_Obj_ItemMore;
    public CustomButton m_Btn_ItemCompound;

    public CustomButton m_Btn_Split;
    public CustomButton m_Btn_ItemDiscard2;
    public CustomButton m_Btn_ItemDiscard;
    public CustomButton m_Btn_Use;
    public CustomButton m_Btn_Split2;
    public CustomButton m_Btn_ItemAppraisal;

    public GameObject m_Obj_EquipUse;

    public CustomButton m_Btn_EquipMore;

    public GameObject m_Obj_EquipMore;

    public CustomButton m_Btn_EquipDiscard2;
    public CustomButton m_Btn_Repair;
    public CustomButton m_Btn_EquipDiscard;
    public CustomButton m_Btn_EquipUse;
    public CustomButton m_Btn_Remove;
    public CustomButton m_Btn_Appraisal;

    public GameObject m_Obj_Warehouse;
    public CustomButton m_Btn_Putin;
    public CustomButton m_Btn_TakeOut;

    /// <summary>
    /// Set only by SetData. Every action button passes a click type and m_Info.Index to it.
    /// ShowTemplate leaves it as it was.
    /// </summary>
    private Action<ITEM_INFO_CLICK_TYPE, int> m_Callback;
    /// <summary>
    /// Called only when the panel closes after a press outside m_Obj_Main (see OnFrameCallback),
    /// not when an action button closes it. Both SetData and ShowTemplate set it.
    /// </summary>
    private Action m_HideCallback;
    /// <summary>
    /// The item record from the last SetData; the action handlers and OnTimeCountDown read its
    /// fields. ShowTemplate does not change it.
    /// </summary>
    private Proto_ItemData m_Info;

    /// <summary>
    /// Raised by a press outside the main rect. OnFrameCallback closes the panel only if the flag
    /// is still set, so clearing it in OnEvent cancels a pending close.
    /// </summary>
    private bool m_IsHide;
    /// <summary>
    /// Id of the pending frame invoke, or 0 when none is pending. It is killed before a new one is
    /// scheduled, so at most one close is queued at a time.
    /// </summary>
    private int m_TimeId;
    /// <summary>
    /// Arrow children found by name under the two "more" buttons in OnShow. If either child is
    /// missing, Find returns null and the .gameObject access there throws.
    /// </summary>
    private GameObject m_ItemMoreUp;
    private GameObject m_ItemMoreDown;
    private GameObject m_EquipMoreUp;
    private GameObject m_EquipMoreDown;
    /// <summary>
    /// Holds up to two description lines, Exp1 first and then Exp2, rebuilt on each refill.
    /// OnClickMemo switches between them only when there are exactly two.
    /// </summary>
    private List<string> m_Memos;
    /// <summary>
    /// Position in m_Memos of the line now shown; 0 pairs with a status scale of y = -1 and 1 with
    /// y = 1.
    /// </summary>
    private int m_MemoIndex;
    /// <summary>
    /// The payload handed to Open; OnShow reads it to pick the display mode and the mask
    /// visibility.
    /// </summary>
    private ItemInfoData m_itemInfoData;
    /// <summary>
    /// Created in OnShow with OnTimeCountDown as its callback. Every SetData and ShowTemplate stops
    /// it, and only SetData restarts it, for items with ExpireSec.
    /// </summary>
    private Timer m_Timer;
    /// <summary>
    /// Slot index of the item last shown by SetData. OnItemDataChanged uses it to find the same
    /// item in the refreshed pack.
    /// </summary>
    private int m_itemIndex;
    /// <summary>
    /// Copied from info.Modify just before SetData calls SetEquip. It decides whether SetEquip
    /// prints raw numbers or percentages relative to 100.
    /// </summary>
    private int modify;

    public string GetResPath()
    {
        return RESPATH;
    }

    /// <summary>
    /// Binds nothing when the object has no ReferenceCollector, so every widget field stays as it
    /// was.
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
    /// Each field comes from a fixed position, 0 through 43, in ReferenceMap, so the prefab's
    /// collector list must keep this order and hold at least 44 entries. A wrong type at a position
    /// makes the `as` cast yield null rather than throw. Positions 5, 17 and 18 are wrapped in
    /// sub-component objects that bind their own children from the ExportUI found there.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] objs = collector.ReferenceMap;

        this.m_Btn_MaskBg = objs[0] as Button;
        this.m_Obj_Main = objs[1] as GameObject;
        this.m_Img_Label = objs[2] as Image;
        this.m_Btn_Security = objs[3] as CustomButton;
        this.m_Txt_Name = objs[4] as TextMeshProUGUI;
        this.m_Com_Item = new Com_Item();
        this.m_Com_Item.InitGeneralObjects(objs[5] as ExportUI);
        this.m_Obj_Type = objs[6] as GameObject;
        this.m_Txt_Type = objs[7] as TextMeshProUGUI;
        this.m_Obj_Level = objs[8] as GameObject;
        this.m_Txt_Level = objs[9] as TextMeshProUGUI;
        this.m_Obj_Durable = objs[10] as GameObject;
        this.m_Txt_Durable = objs[11] as TextMeshProUGUI;
        this.m_Txt_Status = objs[12] as TextMeshProUGUI;
        this.m_Txt_petExpPool = objs[13] as TextMeshProUGUI;
        this.m_Txt_Jewelry = objs[14] as TextMeshProUGUI;
        this.m_Obj_TimeCountDown = objs[15] as GameObject;
        this.m_Txt_RemainTime = objs[16] as TextMeshProUGUI;
        this.m_Com_ItemAttributes = new Com_ItemAttributes();
        this.m_Com_ItemAttributes.InitGeneralObjects(objs[17] as ExportUI);
        this.m_Com_Enchant = new Com_ItemAttributes();
        this.m_Com_Enchant.InitGeneralObjects(objs[18] as ExportUI);
        this.m_Btn_Memo = objs[19] as Button;
        this.m_Txt_Memo = objs[20] as TextMeshProUGUI;
        this.m_Tran_MemoStatus = objs[21] as RectTransform;
        this.m_Obj_ItemUse = objs[22] as GameObject;
        this.m_Btn_ItemMore = objs[23] as CustomButton;
        this.m_Obj_ItemMore = objs[24] as GameObject;
        this.m_Btn_ItemCompound = objs[25] as CustomButton;
        this.m_Btn_Split = objs[26] as CustomButton;
        this.m_Btn_ItemDiscard2 = objs[27] as CustomButton;
        this.m_Btn_ItemDiscard = objs[28] as CustomButton;
        this.m_Btn_Use = objs[29] as CustomButton;
        this.m_Btn_Split2 = objs[30] as CustomButton;
        this.m_Btn_ItemAppraisal = objs[31] as CustomButton;
        this.m_Obj_EquipUse = objs[32] as GameObject;
        this.m_Btn_EquipMore = objs[33] as CustomButton;
        this.m_Obj_EquipMore = objs[34] as GameObject;
        this.m_Btn_EquipDiscard2 = objs[35] as CustomButton;
        this.m_Btn_Repair = objs[36] as CustomButton;
        this.m_Btn_EquipDiscard = objs[37] as CustomButton;
        this.m_Btn_EquipUse = objs[38] as CustomButton;
        this.m_Btn_Remove = objs[39] as CustomButton;
        this.m_Btn_Appraisal = objs[40] as CustomButton;
        this.m_Obj_Warehouse = objs[41] as GameObject;
        this.m_Btn_Putin = objs[42] as CustomButton;
        this.m_Btn_TakeOut = objs[43] as CustomButton;
    }

    /// <summary>
    /// Must follow InitGeneralObjects, because the three sub-components are dereferenced to clear
    /// their own bindings before the fields are dropped.
    /// </summary>
    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_Btn_MaskBg = null;
        this.m_Obj_Main = null;
        this.m_Img_Label = null;
        this.m_Btn_Security = null;
        this.m_Txt_Name = null;
        this.m_Com_Item.ClearGeneralObjects();
        this.m_Com_Item = null;
        this.m_Obj_Type = null;
        this.m_Txt_Type = null;
        this.m_Obj_Level = null;
        this.m_Txt_Level = null;
        this.m_Obj_Durable = null;
        this.m_Txt_Durable = null;
        this.m_Txt_Status = null;
        this.m_Txt_petExpPool = null;
        this.m_Txt_Jewelry = null;
        this.m_Obj_TimeCountDown = null;
        this.m_Txt_RemainTime = null;
        this.m_Com_ItemAttributes.ClearGeneralObjects();
        this.m_Com_ItemAttributes = null;
        this.m_Com_Enchant.ClearGeneralObjects();
        this.m_Com_Enchant = null;
        this.m_Btn_Memo = null;
        this.m_Txt_Memo = null;
        this.m_Tran_MemoStatus = null;
        this.m_Obj_ItemUse = null;
        this.m_Btn_ItemMore = null;
        this.m_Obj_ItemMore = null;
        this.m_Btn_ItemCompound = null;
        this.m_Btn_Split = null;
        this.m_Btn_ItemDiscard2 = null;
        this.m_Btn_ItemDiscard = null;
        this.m_Btn_Use = null;
        this.m_Btn_Split2 = null;
        this.m_Btn_ItemAppraisal = null;
        this.m_Obj_EquipUse = null;
        this.m_Btn_EquipMore = null;
        this.m_Obj_EquipMore = null;
        this.m_Btn_EquipDiscard2 = null;
        this.m_Btn_Repair = null;
        this.m_Btn_EquipDiscard = null;
        this.m_Btn_EquipUse = null;
        this.m_Btn_Remove = null;
        this.m_Btn_Appraisal = null;
        this.m_Obj_Warehouse = null;
        this.m_Btn_Putin = null;
        this.m_Btn_TakeOut = null;
    }

    /// <summary>
    /// Registers the panel on the popup layer with no repel types on either side.
    /// </summary>
    public ItemInfoPanel() : base(EUILayer.Popup, EUIRepelType.None, EUIRepelType.None, 0)
    {
    }

    /// <summary>
    /// The argument must be an ItemInfoData, or the cast throws InvalidCastException. It is stored
    /// before base.Open so that OnShow finds it.
    /// </summary>
    public void Open(object _obj)
    {
        m_itemInfoData = (ItemInfoData)_obj;
        base.Open();
    }

    /// <summary>
    /// Each show subscribes to item events and item data changes, creates the countdown timer,
    /// finds the arrow children and wires every button. Only then is the payload sent to SetData or
    /// ShowTemplate, which need the timer and the memo list to exist. An unrecognised showType
    /// leaves the widgets as the prefab or last fill left them.
    /// </summary>
    protected override void OnShow()
    {
        m_IsHide = false;
        // The handle is handed to TrustEventHandle. OnDestroy removes only the OnItemDataChanged
        // subscription explicitly.
        TrustEventHandle(Manager<ItemManager>.Instance.OnEvent.Add(OnEvent));
        PlayerDataHolder.OnItemDataChanged += OnItemDataChanged;
        m_Timer = Timer.Create(OnTimeCountDown, 1, 10000, false, 1);
        // A fresh list per show. SetData and ShowTemplate clear it before each refill, so lines
        // from an earlier item never pile up.
        m_Memos = new List<string>();
        m_ItemMoreUp = m_Btn_ItemMore.transform.Find("ArrowUp").gameObject;
        m_ItemMoreDown = m_Btn_ItemMore.transform.Find("ArrowDown").gameObject;
        m_EquipMoreUp = m_Btn_EquipMore.transform.Find("ArrowUp").gameObject;
        m_EquipMoreDown = m_Btn_EquipMore.transform.Find("ArrowDown").gameObject;
        // Only the up arrows are turned on here. The down arrows keep their prefab state until a
        // toggle or an outside press sets them.
        m_ItemMoreUp.SetActive(true);
        m_EquipMoreUp.SetActive(true);
        // Several buttons share handlers. Both discard buttons of each group go to OnClickDiscard,
        // Split and Split2 go to OnClickSplit, Use and EquipUse go to OnClickUse, and both
        // appraisal buttons go to OnClickAppraisal.
        m_Btn_ItemMore.onClick.AddListener(OnClickItemMore);
        m_Btn_ItemDiscard.onClick.AddListener(OnClickDiscard);
        m_Btn_Split.onClick.AddListener(OnClickSplit);
        m_Btn_Split2.onClick.AddListener(OnClickSplit);
        m_Btn_ItemDiscard2.onClick.AddListener(OnClickDiscard);
        m_Btn_Use.onClick.AddListener(OnClickUse);
        m_Btn_EquipMore.onClick.AddListener(OnClickEquipMore);
        m_Btn_EquipDiscard2.onClick.AddListener(OnClickDiscard);
        m_Btn_Repair.onClick.AddListener(OnClickRepair);
        m_Btn_EquipDiscard.onClick.AddListener(OnClickDiscard);
        m_Btn_EquipUse.onClick.AddListener(OnClickUse);
        m_Btn_Remove.onClick.AddListener(OnClickRemove);
        m_Btn_Appraisal.onClick.AddListener(OnClickAppraisal);
        m_Btn_Putin.onClick.AddListener(OnClickPutin);
        m_Btn_TakeOut.onClick.AddListener(OnClickTakeOut);
        m_Btn_ItemAppraisal.onClick.AddListener(OnClickAppraisal);
        m_Btn_Memo.onClick.AddListener(OnClickMemo);
        m_Btn_ItemCompound.onClick.AddListener(OnClickItemCompound);

        if (m_itemInfoData != null)
        {
            if (m_itemInfoData.showType == ITEM_INFO_SHOW_TYPE.DEFAULT)
            {
                SetData(m_itemInfoData.info, m_itemInfoData.anchoredPosition, m_itemInfoData.anchorMin,
                    m_itemInfoData.anchorMax, m_itemInfoData.Poinv, m_itemInfoData.type, m_itemInfoData._callback, m_itemInfoData._hidecallback);
            }
            else if (m_itemInfoData.showType == ITEM_INFO_SHOW_TYPE.TEMPLATE)
            {
                ShowTemplate(m_itemInfoData.id, m_itemInfoData.anchoredPosition, m_itemInfoData.anchorMin, m_itemInfoData.anchorMax, m_itemInfoData.Poinv, m_itemInfoData._hidecallback);
            }
        }

        m_Btn_MaskBg.gameObject.SetActive(m_itemInfoData.isOpenMask);

        // Raised once the content is filled; Update below handles the press-outside close and the
        // closing of the "more" menus.
        NeedUpdate = true;
    }

    /// <summary>
    /// Unsubscribes the data-change handler and drops the callbacks and the item record. It kills
    /// any pending frame invoke so a queued close cannot run after teardown, and destroys the
    /// timer.
    /// </summary>
    protected override void OnDestroy()
    {
        PlayerDataHolder.OnItemDataChanged -= OnItemDataChanged;
        m_Memos.Clear();
        m_Memos = null;
        m_Callback = null;
        m_HideCallback = null;
        m_Info = null;
        if (m_TimeId != 0)
        {
            Timer.KillInvoke(m_TimeId);
        }

        m_TimeId = 0;
        m_Timer?.Destroy();
        m_Timer = null;
        m_IsHide = false;
    }

    private void OnEvent(ITEM_TYPE_EVENT type, object _obj)
    {
        switch (type)
        {
            case ITEM_TYPE_EVENT.SHOW_ITEMINFO:
                {
                    // Clearing the flag here cancels a close scheduled by an earlier outside
                    // press. If a SHOW_ITEMINFO event arrives within the frame delay after such a
                    // press, the panel stays open and shows the new data.
                    m_IsHide = false;
                    // The payload must be an ItemInfoData; any other object makes the cast throw.
                    ItemInfoData p = (ItemInfoData)_obj;
                    if (p.showType == ITEM_INFO_SHOW_TYPE.DEFAULT)
                    {
                        SetData(p.info, p.anchoredPosition, p.anchorMin,
                            p.anchorMax, p.Poinv, p.type, p._callback, p._hidecallback);
                    }
                    else if (p.showType == ITEM_INFO_SHOW_TYPE.TEMPLATE)
                    {
                        ShowTemplate(p.id, p.anchoredPosition, p.anchorMin, p.anchorMax, p.Poinv, p._hidecallback);
                    }
                }
                break;
            case ITEM_TYPE_EVENT.EXIT_ITEMINFO:
                // Closes without calling the hide callback; that callback belongs to the
                // outside-press path only.
                Close();
                break;
        }
    }

    private void OnClickMemo()
    {
        if (m_Memos.Count == 2)
        {
            if (m_MemoIndex == 0)
            {
                m_MemoIndex = 1;
                m_Tran_MemoStatus.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                m_MemoIndex = 0;
                m_Tran_MemoStatus.localScale = new Vector3(1, -1, 1);
            }

            m_Txt_Memo.text = m_Memos[m_MemoIndex];
        }
    }

    /// <summary>
    /// Opens or shuts the item "more" menu. Update also closes it when a press lands outside both
    /// the menu and this button.
    /// </summary>
    private void OnClickItemMore()
    {
        m_Obj_ItemMore.SetActive(!m_Obj_ItemMore.activeSelf);
        // The arrow state is read after the toggle, so the arrow always matches the menu's new
        // visibility: down while open, up while closed, as a press outside leaves it.
        m_ItemMoreDown.SetActive(m_Obj_ItemMore.activeSelf);
        m_ItemMoreUp.SetActive(!m_Obj_ItemMore.activeSelf);
    }

    /// <summary>
    /// Each action handler follows one pattern: report a click type with m_Info.Index, then Close.
    /// m_Info comes from SetData, which is the only place the action groups are turned on;
    /// ShowTemplate hides them all.
    /// </summary>
    private void OnClickItemCompound() //合成
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.COMPOUND, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Reached from both discard buttons of the item group and both of the equipment group.
    /// </summary>
    private void OnClickDiscard()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.DISCARD, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Reached from Split, inside the "more" menu, and from Split2, which SetData shows directly
    /// for stacks that are not usable.
    /// </summary>
    private void OnClickSplit()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.SPLIT, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Reached from Use and EquipUse. SetPetExpItem may relabel the Use button, but the click type
    /// stays USE.
    /// </summary>
    private void OnClickUse()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.USE, m_Info.Index);
        Close();
    }

    /// <summary>
    /// The same toggle as OnClickItemMore, applied to the equipment menu and its arrows.
    /// </summary>
    private void OnClickEquipMore()
    {
        m_Obj_EquipMore.SetActive(!m_Obj_EquipMore.activeSelf);
        m_EquipMoreDown.SetActive(m_Obj_EquipMore.activeSelf);
        m_EquipMoreUp.SetActive(!m_Obj_EquipMore.activeSelf);
    }

    /// <summary>
    /// The Repair button sits in the equipment "more" menu, which SetData shows only when
    /// durability is below maximum.
    /// </summary>
    private void OnClickRepair()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.REPAIR, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Remove is shown in place of EquipUse for slot indexes below 8.
    /// </summary>
    private void OnClickRemove()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.REMOVE, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Reached from both appraisal buttons; SetData shows them only while the appraisal flag is
    /// missing.
    /// </summary>
    private void OnClickAppraisal()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.APPRAISAL, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Put-in and take-out are shown only in the two warehouse panel types.
    /// </summary>
    private void OnClickPutin()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.PUTIN, m_Info.Index);
        Close();
    }

    private void OnClickTakeOut()
    {
        m_Callback?.Invoke(ITEM_INFO_CLICK_TYPE.TAKEOUT, m_Info.Index);
        Close();
    }

    /// <summary>
    /// Fills the panel from a live item record. It stores the callbacks and slot index, places the
    /// main rect where the caller asked, and picks the action buttons by panel type and item flags.
    /// It then builds the name and memo lines, shows type, durability, level and attributes only
    /// for appraised items, and sets up the expiry line and the jewelry text.
    /// </summary>
    private void SetData(Proto_ItemData info, Vector2 anchoredPosition, Vector2 anchorMin,
        Vector2 anchorMax, Vector2 pivot, ITEM_INFO_PANEL_TYPE type, Action<ITEM_INFO_CLICK_TYPE, int> _callback, Action _hidecallback)
    {
        m_Info = info;
        m_Callback = _callback;
        m_HideCallback = _hidecallback;
        // Kept apart from m_Info so OnItemDataChanged can match the slot after the item data is
        // replaced.
        m_itemIndex = info.Index;

        // Anchors, position and pivot all come from the caller, so the panel can be placed next to
        // whichever slot opened it.
        RectTransform trs = m_Obj_Main.GetComponent<RectTransform>();

        trs.anchorMin = anchorMin;
        trs.anchorMax = anchorMax;
        trs.anchoredPosition = anchoredPosition;
        trs.pivot = pivot;

        // An item without the appraisal flag is treated as unappraised: only the appraisal and
        // discard actions are offered, and its stats are hidden below.
        bool isAppraisal = info.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL);
        // Chooses between the equipment button group and the plain item group in the backpack
        // case, and between the two label sprites further down.
        bool isEquip = Manager<ItemManager>.Instance.IsEquip(info);

        // May be null for an id missing from the table; the name then falls back to info.Name and
        // no memo lines are added.
        ItemConfig itemConfig = Manager<ConfigManager>.Instance.GetTbItemConfig().GetOrDefault(info.Id);

        if (info != null)
        {
            // The action button groups are set up for the panel type only when UseFlag is set. An
            // item without it gets none, as with type NONE.
                switch (info.UseFlag ? type : ITEM_INFO_PANEL_TYPE.NONE)
                {
                    case ITEM_INFO_PANEL_TYPE.NONE:
                        m_Obj_ItemUse.SetActive(false);
                        m_Obj_EquipUse.SetActive(false);
                        m_Obj_Warehouse.SetActive(false);
                        m_Btn_Security.gameObject.SetActive(false);
                        break;
                    // Backpack view: the warehouse group is hidden and exactly one of the
                    // equipment or item groups is shown, depending on isEquip.
                    case ITEM_INFO_PANEL_TYPE.BACKPACK:
                        m_Obj_Warehouse.SetActive(false);
                        m_Obj_EquipUse.SetActive(isEquip);
                        m_Obj_ItemUse.SetActive(!isEquip);
                        if (isEquip)
                        {
                            // While unappraised, the equipment offers only Appraisal and a direct
                            // discard; More, Use and Remove are hidden.
                            m_Btn_Appraisal.gameObject.SetActive(!isAppraisal);
                            if (!isAppraisal)
                            {
                                m_Btn_EquipMore.gameObject.SetActive(false);
                                m_Btn_EquipUse.gameObject.SetActive(false);
                                m_Btn_Remove.gameObject.SetActive(false);
                                m_Btn_EquipDiscard.gameObject.SetActive(true);
                            }
                            else
                            {
                                bool isRepair = false;
                                if (info.Type <= 14) //武器衣服类
                                {
                                    // Repair is offered only when durability is below its maximum.
                                    // For example, 30/50 shows the More button and hides the
                                    // direct discard, while 50/50, or a max of 0, shows only the
                                    // discard.
                                    if (info.MaxDurable > 0 && info.MinDurable != info.MaxDurable)
                                    {
                                        isRepair = true;
                                    }
                                }

                                m_Btn_EquipMore.gameObject.SetActive(isRepair);
                                m_Btn_EquipDiscard.gameObject.SetActive(!isRepair);
                                m_Obj_EquipMore.SetActive(false);

                                // The variable is reused for a slot test: indexes below 8 get
                                // Remove, all others get EquipUse.
                                isRepair = info.Index < 8;
                                m_Btn_Remove.gameObject.SetActive(isRepair);
                                m_Btn_EquipUse.gameObject.SetActive(!isRepair);
                            }
                        }
                        else
                        {
                            bool showMore = false;
                            // A stack of more than one, or one of the two listed ids, gets the
                            // extra actions. Those same two ids also get the Compound button in
                            // the usable branch.
                            if (info.Pile > 1 || info.Id == 661378 || info.Id == 661377)
                            {
                                showMore = true;
                            }

                            m_Btn_ItemAppraisal.gameObject.SetActive(!isAppraisal);
                            // Unappraised items get only Appraisal and a direct discard.
                            if (!isAppraisal)
                            {
                                m_Btn_Split2.gameObject.SetActive(false);
                                m_Btn_Use.gameObject.SetActive(false);
                                m_Obj_ItemMore.gameObject.SetActive(false);
                                m_Btn_ItemDiscard.gameObject.SetActive(true);
                                m_Btn_ItemMore.gameObject.SetActive(false);
                            }
                            else if (info.TypeUseFlag)
                            {
                                m_Btn_Split2.gameObject.SetActive(false);
                                m_Btn_Use.gameObject.SetActive(true);
                                m_Obj_ItemMore.gameObject.SetActive(false);
                                m_Btn_ItemDiscard.gameObject.SetActive(!showMore);
                                m_Btn_ItemMore.gameObject.SetActive(showMore);
                                m_Btn_ItemCompound.gameObject.SetActive(info.Id == 661378 ||
                                                                        info.Id == 661377);
                            }
                            else
                            {
                                m_Btn_Split2.gameObject.SetActive(showMore);
                                m_Obj_ItemMore.gameObject.SetActive(false);
                                m_Btn_ItemDiscard.gameObject.SetActive(true);
                                m_Btn_Use.gameObject.SetActive(false);
                                m_Btn_ItemMore.gameObject.SetActive(false);
                            }
                        }

                        // Only the backpack view shows the lock button and sets the Use button
                        // title; every other case hides the lock button.
                        RefreshLockState(info.Locked, info.Index);
                        SetPetExpItem(info);
                        break;
                    // Warehouse views hide both use groups and show only the matching put-in or
                    // take-out button.
                    case ITEM_INFO_PANEL_TYPE.WAREHOUSE_PUTIN:
                        m_Obj_ItemUse.SetActive(false);
                        m_Obj_EquipUse.SetActive(false);
                        m_Obj_Warehouse.SetActive(true);
                        m_Btn_Putin.gameObject.SetActive(true);
                        m_Btn_TakeOut.gameObject.SetActive(false);
                        m_Btn_Security.gameObject.SetActive(false);
                        break;
                    case ITEM_INFO_PANEL_TYPE.WAREHOUSE_TAKEOUT:
                        m_Obj_ItemUse.SetActive(false);
                        m_Obj_EquipUse.SetActive(false);
                        m_Obj_Warehouse.SetActive(true);
                        m_Btn_Putin.gameObject.SetActive(false);
                        m_Btn_TakeOut.gameObject.SetActive(true);
                        m_Btn_Security.gameObject.SetActive(false);
                        break;
                }

            //带有Label供信息展示，只有物品、武器、衣服、项链、帽子叫装备类信息，不鉴定只显示名、数量、图标、icon
            m_Memos.Clear();

            if (itemConfig != null)
            {
                // The config label is appended only while unappraised. For example, name "Sword"
                // with label "A" shows "Sword(A)", and an empty label shows the bare name.
                if (!isAppraisal && !string.IsNullOrEmpty(itemConfig.Label))
                {
                    m_Txt_Name.text = info.Name + "(" + itemConfig.Label + ")";
                }
                else
                {
                    m_Txt_Name.text = info.Name;
                }

                // Exp1 and Exp2 are message ids. A zero id, a missing row or an empty message is
                // skipped, so m_Memos ends with zero, one or two lines in that order.
                if (itemConfig.Exp1 != 0)
                {
                    cfg.Message.MsgConfig msg1 =
                        Manager<ConfigManager>.Instance.GetTbMsgConfig().GetOrDefault(itemConfig.Exp1);
                    if (msg1 != null && !string.IsNullOrEmpty(msg1.Msg))
                    {
                        m_Memos.Add(msg1.Msg);
                    }
                }

                if (itemConfig.Exp2 != 0)
                {
                    cfg.Message.MsgConfig msg2 =
                        Manager<ConfigManager>.Instance.GetTbMsgConfig().GetOrDefault(itemConfig.Exp2);
                    if (msg2 != null && !string.IsNullOrEmpty(msg2.Msg))
                    {
                        m_Memos.Add(msg2.Msg);
                    }
                }
            }
            else
            {
                m_Txt_Name.text = info.Name;
            }

            m_Com_Item.SetData(info, false, false, false);

            //基础信息，未鉴定之前不显示属性
            {
                // Unappraised: type, durability, level, attributes, status and the memo marker are
                // hidden. The memo text is set to a fixed string, and the corner label gets the 03
                // sprite.
                if (!isAppraisal)
                {
                    m_Obj_Type.SetActive(false);
                    m_Obj_Durable.SetActive(false);
                    m_Obj_Level.SetActive(false);
                    m_Txt_Memo.text = "尚未鉴定";
                    m_Img_Label.LoadSpriteFromProject(
                        "assets/res/art/ui/atlastex/common_moli/img_jiaobiao03.png");
                    m_Com_ItemAttributes.collector.gameObject.SetActive(false);
                    m_Txt_Status.gameObject.SetActive(false);
                    m_Tran_MemoStatus.gameObject.SetActive(false);
                }
                else
                {
                    m_Obj_Type.SetActive(isEquip);
                    m_Obj_Durable.SetActive(true);
                    m_Txt_Type.text = info.TypeName;
                    // A max durability of 0 or -1 is shown as "1/1"; otherwise min/max, such as
                    // "30/50".
                    if (info.MaxDurable == 0 || info.MaxDurable == -1)
                        m_Txt_Durable.text = "1/1";
                    else
                        m_Txt_Durable.text = string.Format("{0}/{1}", info.MinDurable, info.MaxDurable);

                    if (info.Level > 0)
                    {
                        m_Obj_Level.SetActive(true);
                        m_Txt_Level.text = info.Level.ToString();
                    }
                    else
                    {
                        m_Obj_Level.SetActive(false);
                    }

                    // Starts on the first line with the marker at y = -1, the state OnClickMemo
                    // expects for index 0.
                    if (m_Memos.Count > 0)
                    {
                        m_Txt_Memo.text = m_Memos[0];
                        m_MemoIndex = 0;
                        m_Tran_MemoStatus.localScale = new Vector3(1, -1, 1);
                    }

                    m_Btn_Memo.gameObject.SetActive(m_Memos.Count > 0);
                    // The marker is shown only when there are exactly two lines, the same
                    // condition under which OnClickMemo switches.
                    m_Tran_MemoStatus.gameObject.SetActive(m_Memos.Count == 2);

                    bool showStatus = false;
                    // The text is cleared and then built up, so with both flags the two phrases
                    // appear in flag order, each followed by a space.
                    m_Txt_Status.text = "";
                    if (info.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_LOGOUT_PASS))
                    {
                        m_Txt_Status.text = "登出消失 ";
                        showStatus = true;
                    }

                    if (info.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_DICE_PASS))
                    {
                        m_Txt_Status.text += "绑定道具 ";
                        showStatus = true;
                    }

                    m_Txt_Status.gameObject.SetActive(showStatus);

                    // modify is stored before the SetEquip calls because SetEquip reads it. Each
                    // attribute row is shown only for a nonzero value.
                    if (isEquip)
                    {
                        modify = info.Modify;
                        m_Img_Label.LoadSpriteFromProject(
                            "assets/res/art/ui/atlastex/common_moli/img_jiaobiao01.png");

                        // showStatus is reused here for the attribute block, which stays hidden
                        // unless at least one row is shown.
                        showStatus = false;
                        if (SetEquip(info.Equip.AttackPower, m_Com_ItemAttributes.m_Txt_AttackPower,
                                m_Com_ItemAttributes.m_Obj_AttackPower))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.DefencePower, m_Com_ItemAttributes.m_Txt_DefencePower,
                                m_Com_ItemAttributes.m_Obj_DefencePower))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Agility, m_Com_ItemAttributes.m_Txt_Agility,
                                m_Com_ItemAttributes.m_Obj_Agility))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.MagicPower, m_Com_ItemAttributes.m_Txt_MagicPower,
                                m_Com_ItemAttributes.m_Obj_MagicPower))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Recovery, m_Com_ItemAttributes.m_Txt_Recovery,
                                m_Com_ItemAttributes.m_Obj_Recovery))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Poison, m_Com_ItemAttributes.m_Txt_Poison,
                                m_Com_ItemAttributes.m_Obj_Poison))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Sleep, m_Com_ItemAttributes.m_Txt_Sleep,
                                m_Com_ItemAttributes.m_Obj_Sleep))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Stone, m_Com_ItemAttributes.m_Txt_Stone,
                                m_Com_ItemAttributes.m_Obj_Stone))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Drunk, m_Com_ItemAttributes.m_Txt_Drunk,
                                m_Com_ItemAttributes.m_Obj_Drunk))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Confusion, m_Com_ItemAttributes.m_Txt_Confusion,
                                m_Com_ItemAttributes.m_Obj_Confusion))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Amnesia, m_Com_ItemAttributes.m_Txt_Amnesia,
                                m_Com_ItemAttributes.m_Obj_Amnesia))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.ModCritical, m_Com_ItemAttributes.m_Txt_Critical,
                                m_Com_ItemAttributes.m_Obj_Critical))
                        {
                            showStatus = true;
                        }


                        if (SetEquip(info.Equip.ModCounter, m_Com_ItemAttributes.m_Txt_Counter,
                                m_Com_ItemAttributes.m_Obj_Counter))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.ModHitrate, m_Com_ItemAttributes.m_Txt_Hitrate,
                                m_Com_ItemAttributes.m_Obj_Hitrate))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.ModAvoid, m_Com_ItemAttributes.m_Txt_Avoid,
                                m_Com_ItemAttributes.m_Obj_Avoid))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Hp, m_Com_ItemAttributes.m_Txt_HP,
                                m_Com_ItemAttributes.m_Obj_HP))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Forcepoint, m_Com_ItemAttributes.m_Txt_MP,
                                m_Com_ItemAttributes.m_Obj_MP))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.FixCharm, m_Com_ItemAttributes.m_Txt_Charm,
                                m_Com_ItemAttributes.m_Obj_Charm))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Adm, m_Com_ItemAttributes.m_Txt_Adm,
                                m_Com_ItemAttributes.m_Obj_Adm))
                        {
                            showStatus = true;
                        }

                        if (SetEquip(info.Equip.Rss, m_Com_ItemAttributes.m_Txt_Rss,
                                m_Com_ItemAttributes.m_Obj_Rss))
                        {
                            showStatus = true;
                        }

                        m_Com_ItemAttributes.collector.gameObject.SetActive(showStatus);
                    }
                    else
                    {
                        m_Img_Label.LoadSpriteFromProject(
                            "assets/res/art/ui/atlastex/common_moli/img_jiaobiao02.png");
                        m_Com_ItemAttributes.collector.gameObject.SetActive(false);
                    }
                }

                // Called after the sprite choice so the image takes the size of whichever corner
                // label was loaded.
                m_Img_Label.SetNativeSize();
            }

            //是否有时间限制
            m_Timer.Stop();
            // The countdown row appears when either expiry field is positive. When both are set,
            // ExpireSec wins and ExpiredDate is ignored.
            if (info.ExpiredDate > 0 || info.ExpireSec > 0)
            {
                m_Obj_TimeCountDown.SetActive(true);

                if (info.ExpireSec > 0)
                {
                    // The timer is restarted for each item with ExpireSec and stopped above for
                    // any other. The immediate call fills the text at once instead of waiting for
                    // the first one-second tick.
                    m_Timer.ReStart();
                    OnTimeCountDown();
                }
                else if (info.ExpiredDate > 0)
                {
                    // The date value is converted via its string form and printed with minutes
                    // precision.
                    string date = TimeFormat.GetDateTime(info.ExpiredDate.ToString())
                        .ToString("yyyy-MM-dd HH:mm");
                    m_Txt_RemainTime.text = "到期时间：" + date;
                }
            }
            else
            {
                m_Obj_TimeCountDown.SetActive(false);
            }

            // The jewelry line is shown whenever the string is not empty.
            if (info.Jewelry != String.Empty)
            {
                m_Txt_Jewelry.gameObject.SetActive(true);
                m_Txt_Jewelry.text = info.Jewelry;
            }
            else
            {
                m_Txt_Jewelry.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns whether the row was shown, and the caller uses that to decide the whole block's
    /// visibility. A value of 0 hides the row. With modify at 0 the raw number is printed, so 12
    /// shows "12" and -5 shows "-5".
    /// </summary>
    private bool SetEquip(int value, TextMeshProUGUI tmp, GameObject _obj)
    {
        if (value != 0)
        {
            if (modify == 0)
            {
                tmp.text = value.ToString();
                _obj.SetActive(true);
            }
            else
            {
                // With a nonzero modify the value is shown as a percentage relative to 100. For
                // example, 115 shows "+15%", 100 shows "0%" and 85 shows "-15%".
                int ups = value - 100;

                tmp.text = ups > 0 ? string.Format("+{0}%", ups) : string.Format("{0}%", ups);
                _obj.SetActive(true);
            }

            return true;
        }

        _obj.SetActive(false);
        return false;
    }

    /// <summary>
    /// Runs after the frame delay set in Update. It always clears m_TimeId. It closes only if
    /// m_IsHide survived the delay, calling the hide callback before Close.
    /// </summary>
    private void OnFrameCallback()
    {
        Timer.KillInvoke(m_TimeId);
        m_TimeId = 0;

        if (m_IsHide)
        {
            m_IsHide = false;
            m_HideCallback?.Invoke();
            Close();
        }
    }

    /// <summary>
    /// Acts only on the frame the left mouse button goes down. First, a press outside the main rect
    /// schedules a delayed close. Then each open "more" menu is closed when the press falls outside
    /// both the menu and its toggle button. Leaving out the button lets its own onClick, which
    /// fires on release, do the toggle instead of being undone by this close.
    /// </summary>
    protected override void Update()
    {
        if (!gameObject.activeSelf)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(
                    m_Obj_Main.GetComponent<RectTransform>(), Input.mousePosition, UIManager.UICamera))
            {
                m_IsHide = true;
                // The earlier invoke is killed so only the newest press schedules a close.
                if (m_TimeId != 0)
                {
                    Timer.KillInvoke(m_TimeId);
                }

                // The 8 passed to AddFrameInvoke delays the close, so a SHOW_ITEMINFO event
                // arriving meanwhile can clear m_IsHide and keep the panel open.
                m_TimeId = Timer.AddFrameInvoke(8, OnFrameCallback);
            }

            if (m_Obj_EquipMore.activeSelf)
            {
                RectTransform more = m_Obj_EquipMore.GetComponent<RectTransform>();
                RectTransform tran = m_Btn_EquipMore.GetComponent<RectTransform>();
                if (!RectTransformUtility.RectangleContainsScreenPoint(more, Input.mousePosition, UIManager.UICamera) &&
                    !RectTransformUtility.RectangleContainsScreenPoint(tran, Input.mousePosition, UIManager.UICamera))
                {
                    m_Obj_EquipMore.SetActive(false);
                    m_EquipMoreUp.SetActive(true);
                    m_EquipMoreDown.SetActive(false);
                }
            }

            if (m_Obj_ItemMore.activeSelf)
            {
                RectTransform more = m_Obj_ItemMore.GetComponent<RectTransform>();
                RectTransform tran = m_Btn_ItemMore.GetComponent<RectTransform>();
                if (!RectTransformUtility.RectangleContainsScreenPoint(more, Input.mousePosition, UIManager.UICamera) &&
                    !RectTransformUtility.RectangleContainsScreenPoint(tran, Input.mousePosition, UIManager.UICamera))
                {
                    m_Obj_ItemMore.SetActive(false);
                    m_ItemMoreUp.SetActive(true);
                    m_ItemMoreDown.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Fills the panel from config alone for an item id, with no live record. An unknown id returns
    /// at once, leaving the previous content and hide callback in place. All action groups, the
    /// countdown, the lock button and the jewelry line are hidden. m_Info and m_Callback are not
    /// touched.
    /// </summary>
    public void ShowTemplate(int id, Vector2 anchoredPosition, Vector2 anchorMin,
        Vector2 anchorMax, Vector2 pivot, Action _hidecallback)
    {
        ItemConfig itemConfig = Manager<ConfigManager>.Instance.GetTbItemConfig().GetOrDefault(id);
        if (itemConfig == null)
        {
            return;
        }

        m_HideCallback = _hidecallback;
        m_Timer.Stop();
        m_Obj_TimeCountDown.SetActive(false);
        m_Obj_ItemUse.SetActive(false);
        m_Obj_EquipUse.SetActive(false);
        m_Obj_Warehouse.SetActive(false);
        m_Obj_Type.SetActive(true);
        m_Obj_Durable.SetActive(true);

        RectTransform trs = m_Obj_Main.GetComponent<RectTransform>();

        trs.anchorMin = anchorMin;
        trs.anchorMax = anchorMax;
        trs.anchoredPosition = anchoredPosition;
        trs.pivot = pivot;

        // In this mode, whether an item counts as equipment depends only on the config Type being
        // below 23.
        bool isEquip = itemConfig.Type < 23;
        m_Txt_Name.text = itemConfig.Secretname;
        // The icon is loaded straight from the config image number, and the count text is cleared
        // since there is no stack.
        Manager<ItemManager>.Instance.LoadSprite(m_Com_Item.m_Img_Icon, (uint)itemConfig.Imagenumber);
        m_Com_Item.m_Txt_Num.text = "";
        ItemTypeConfig ItmeTypeConfig =
            Manager<ConfigManager>.Instance.GetTbItemTypeConfig().GetOrDefault(itemConfig.Type);
        // A type id missing from the type table shows a fixed fallback text.
        if (ItmeTypeConfig == null)
            m_Txt_Type.text = "未知";
        else
            m_Txt_Type.text = ItmeTypeConfig.Name;

        if (itemConfig.Level > 0)
        {
            m_Obj_Level.SetActive(true);
            m_Txt_Level.text = itemConfig.Level.ToString();
        }
        else
        {
            m_Obj_Level.SetActive(false);
        }

        // Same durability rule as SetData, applied to the config min and max: 0 or -1 shows "1/1".
        if (itemConfig.DurabilityMax == 0 || itemConfig.DurabilityMax == -1)
            m_Txt_Durable.text = "1/1";
        else
            m_Txt_Durable.text = string.Format("{0}/{1}", itemConfig.DurabilityMin, itemConfig.DurabilityMax);

        // Builds the memo lines by the same rules as SetData: skip zero ids, missing rows and
        // empty messages.
        m_Memos.Clear();
        if (itemConfig.Exp1 != 0)
        {
            cfg.Message.MsgConfig msg1 =
                Manager<ConfigManager>.Instance.GetTbMsgConfig().GetOrDefault(itemConfig.Exp1);
            if (msg1 != null && !string.IsNullOrEmpty(msg1.Msg))
            {
                m_Memos.Add(msg1.Msg);
            }
        }

        if (itemConfig.Exp2 != 0)
        {
            cfg.Message.MsgConfig msg2 =
                Manager<ConfigManager>.Instance.GetTbMsgConfig().GetOrDefault(itemConfig.Exp2);
            if (msg2 != null && !string.IsNullOrEmpty(msg2.Msg))
            {
                m_Memos.Add(msg2.Msg);
            }
        }

        if (m_Memos.Count > 0)
        {
            m_Txt_Memo.text = m_Memos[0];
            m_MemoIndex = 0;
            m_Tran_MemoStatus.localScale = new Vector3(1, -1, 1);
        }

        m_Btn_Memo.gameObject.SetActive(m_Memos.Count > 0);
        m_Tran_MemoStatus.gameObject.SetActive(m_Memos.Count == 2);

        bool showStatus = false;
        m_Txt_Status.text = "";
        // The config flags map to the same two status phrases that SetData derives from the item
        // flags.
        if (itemConfig.Dropatlogout)
        {
            m_Txt_Status.text = "登出消失 ";
            showStatus = true;
        }

        if (itemConfig.Vanishatdrop)
        {
            m_Txt_Status.text += "绑定道具 ";
            showStatus = true;
        }

        m_Txt_Status.gameObject.SetActive(showStatus);

        // Equipment gets the 01 label and attribute ranges from SetAttr; anything else gets the 02
        // label and no attribute block.
        if (!isEquip)
        {
            m_Img_Label.LoadSpriteFromProject(
                "assets/res/art/ui/atlastex/common_moli/img_jiaobiao02.png");
            m_Com_ItemAttributes.collector.gameObject.SetActive(false);
        }
        else
        {
            m_Img_Label.LoadSpriteFromProject(
                "assets/res/art/ui/atlastex/common_moli/img_jiaobiao01.png");

            showStatus = false;
            if (SetAttr(itemConfig.AttackMin, itemConfig.AttackMax, m_Com_ItemAttributes.m_Txt_AttackPower,
                    m_Com_ItemAttributes.m_Obj_AttackPower))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.DefenceMin, itemConfig.DefenceMax, m_Com_ItemAttributes.m_Txt_DefencePower,
                    m_Com_ItemAttributes.m_Obj_DefencePower))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.AgilityMin, itemConfig.AgilityMax, m_Com_ItemAttributes.m_Txt_Agility,
                    m_Com_ItemAttributes.m_Obj_Agility))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.MagicMin, itemConfig.MagicMax, m_Com_ItemAttributes.m_Txt_MagicPower,
                    m_Com_ItemAttributes.m_Obj_MagicPower))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.RecoveryMin, itemConfig.RecoveryMax, m_Com_ItemAttributes.m_Txt_Recovery,
                    m_Com_ItemAttributes.m_Obj_Recovery))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.PoisonMin, itemConfig.PoisonMax, m_Com_ItemAttributes.m_Txt_Poison,
                    m_Com_ItemAttributes.m_Obj_Poison))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.SleepMin, itemConfig.SleepMax, m_Com_ItemAttributes.m_Txt_Sleep,
                    m_Com_ItemAttributes.m_Obj_Sleep))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.StoneMin, itemConfig.StoneMax, m_Com_ItemAttributes.m_Txt_Stone,
                    m_Com_ItemAttributes.m_Obj_Stone))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.DrunkMin, itemConfig.DrunkMax, m_Com_ItemAttributes.m_Txt_Drunk,
                    m_Com_ItemAttributes.m_Obj_Drunk))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.ConfusionMin, itemConfig.ConfusionMax, m_Com_ItemAttributes.m_Txt_Confusion,
                    m_Com_ItemAttributes.m_Obj_Confusion))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.AmnesiaMin, itemConfig.AmnesiaMax, m_Com_ItemAttributes.m_Txt_Amnesia,
                    m_Com_ItemAttributes.m_Obj_Amnesia))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.CriticalMin, itemConfig.CriticalMax, m_Com_ItemAttributes.m_Txt_Critical,
                    m_Com_ItemAttributes.m_Obj_Critical))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.CounterMin, itemConfig.CounterMax, m_Com_ItemAttributes.m_Txt_Counter,
                    m_Com_ItemAttributes.m_Obj_Counter))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.HitrateMin, itemConfig.HitrateMax, m_Com_ItemAttributes.m_Txt_Hitrate,
                    m_Com_ItemAttributes.m_Obj_Hitrate))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.AvoidMin, itemConfig.AvoidMax, m_Com_ItemAttributes.m_Txt_Avoid,
                    m_Com_ItemAttributes.m_Obj_Avoid))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.HpMin, itemConfig.HpMax, m_Com_ItemAttributes.m_Txt_HP,
                    m_Com_ItemAttributes.m_Obj_HP))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.FpMin, itemConfig.FpMax, m_Com_ItemAttributes.m_Txt_MP,
                    m_Com_ItemAttributes.m_Obj_MP))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.CharismaMin, itemConfig.CharismaMax, m_Com_ItemAttributes.m_Txt_Charm,
                    m_Com_ItemAttributes.m_Obj_Charm))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.AdmMin, itemConfig.AdmMax, m_Com_ItemAttributes.m_Txt_Adm,
                    m_Com_ItemAttributes.m_Obj_Adm))
            {
                showStatus = true;
            }

            if (SetAttr(itemConfig.RssMin, itemConfig.RssMax, m_Com_ItemAttributes.m_Txt_Rss,
                    m_Com_ItemAttributes.m_Obj_Rss))
            {
                showStatus = true;
            }

            m_Com_ItemAttributes.collector.gameObject.SetActive(showStatus);
        }

        m_Img_Label.SetNativeSize();
        m_Btn_Security.gameObject.SetActive(false);

        m_Txt_Jewelry.gameObject.SetActive(false);
    }

    /// <summary>
    /// Bound by RefreshLockState with the lock state and slot index captured at that time. If the
    /// selected player has no lock code set (lockFlag 0), it opens the code panel to set one and
    /// stops. Otherwise an unlocked item (state 0) sends the lock request directly. A locked item
    /// opens the code panel with the slot index, so unlocking goes through code entry.
    /// </summary>
    private void OnClickSecurityCallback(int state, int haveIndex)
    {
        var secPanel = UIManager.GetUIPanel<SecurityCodePanel>();
        PlayerData player = PlayerDataHolder.GetPlayerFromUid(PlayerDataHolder.SelectPlayerUid);
        //未设置密码
        if (player.lockFlag == 0)
        {
            secPanel.Open(PlayerDataHolder.SelectPlayerUid, 1);
            return;
        }

        if (state == 0)
        {
            // The request carries a fixed Type string, the slot index and the selected player's
            // uid.
            Proto_CS_Lock info = new Proto_CS_Lock();
            info.Type = "上锁道具";
            info.Index = haveIndex;
            info.KUid = PlayerDataHolder.SelectPlayerUid;

            Manager<RoleManager>.Instance.SendSecurityInfo(info);
        }
        else
        {
            secPanel.Open(PlayerDataHolder.SelectPlayerUid, 0, false, haveIndex);
        }
    }

    /// <summary>
    /// Shows the row when either bound is nonzero and returns that result. Positive values get a
    /// "+". Equal bounds show one value: 5 and 5 give "+5". Otherwise it shows a range: 3 and 8
    /// give "+3~+8", and -2 and 4 give "-2~+4". With 0 and 0 the row is hidden, though its text is
    /// still set to "0".
    /// </summary>
    private bool SetAttr(int min, int max, TextMeshProUGUI text, GameObject obj)
    {
        bool flg = min != 0 || max != 0;
        obj.SetActive(flg);
        string minstr;
        if (min > 0)
        {
            minstr = string.Format("+{0}", min);
        }
        else
        {
            minstr = string.Format("{0}", min);
        }

        string maxstr;
        if (max > 0)
        {
            maxstr = string.Format("+{0}", max);
        }
        else
        {
            maxstr = string.Format("{0}", max);
        }

        if (min == max)
            text.text = minstr;
        else
            text.text = minstr + "~" + maxstr;

        return flg;
    }

    /// <summary>
    /// Remaining seconds are ExpireSec minus server time, split by TimeSpan into days, hours,
    /// minutes and seconds, each padded to two digits. For example, 90061 s is 1 day, 1 hour, 1
    /// minute and 1 second, giving "01" for each. Padding is a minimum, so 120 days prints "120".
    /// At zero or below, it prints zeros. m_Info must be set, which holds because only SetData
    /// restarts the timer.
    /// </summary>
    private void OnTimeCountDown()
    {
        int serverTime = TimeManager.GetServerTime();
        int leftTimeSec = m_Info.ExpireSec - serverTime;
        if (leftTimeSec > 0)
        {
            TimeSpan span = TimeSpan.FromSeconds(leftTimeSec);
            m_Txt_RemainTime.text = "剩余时间：" + span.Days.ToString("D2") + "天" + span.Hours.ToString("D2") + "小时" +
                                    span.Minutes.ToString("D2") + "分" + span.Seconds.ToString("D2") + "秒";
        }
        else
        {
            m_Txt_RemainTime.text = string.Format("剩余时间：{0}天{1}小时{2}分{3}秒", 0, 0, 0, 0);
        }
    }

    //道具信息进行了更新
    private void OnItemDataChanged(string uid)
    {
        // Only the lock icon is refreshed, and only while it is shown (a bag item of the selected
        // character). The rest of the tooltip keeps the values from the last SetData, matched by
        // slot index.
        if (uid != PlayerDataHolder.SelectPlayerUid || !m_Btn_Security.gameObject.activeSelf)
            return;
        // Every entry in the pack is scanned and entries without data are skipped. Each entry
        // whose index matches the shown slot refreshes the lock icon with its current lock state.
        var pack = PlayerDataHolder.GetItemDatasFromUid(uid);
        foreach (var pData in pack)
        {
            if (pData.data == null)
                continue;
            if (pData.data.Index == m_itemIndex)
            {
                RefreshLockState(pData.data.Locked, m_itemIndex);
            }
        }
    }

    /// <summary>
    /// Shows the lock button with the locked or unlocked sprite, chosen by whether locked is 0. Old
    /// listeners are removed first so a single handler holds the current state and index; otherwise
    /// every refresh would add another handler and one click would send several requests.
    /// </summary>
    private void RefreshLockState(int locked, int index)
    {
        m_Btn_Security.gameObject.SetActive(true);
        m_Btn_Security.image.LoadSpriteFromProject(locked == 0
            ? "Assets/Res/Art/UI/AtlasTex/Common_Moli/com_img_unlock.png"
            : "Assets/Res/Art/UI/AtlasTex/Common_Moli/com_img_lock1.png");
        m_Btn_Security.onClick.RemoveAllListeners();
        m_Btn_Security.onClick.AddListener(() => OnClickSecurityCallback(locked, index));
    }

    /// <summary>
    /// 设置宠物经验道具描述
    /// </summary>
    /// <param name="data"></param>
    private void SetPetExpItem(Proto_ItemData data)
    {
        // The title follows AttackPower: 0 and 1 each pick their own text. When DefencePower
        // equals Agility, the title is overridden to the plain use text. For example, AttackPower
        // 1 with 40/100 keeps the second text, while 100/100 switches to the use text.
        if (data.Type == (uint)PROTO_ITEM_TYPE.PROTO_ITEM_TYPE_EQUIP) //宠物经验道具
        {
            if (data.Equip.AttackPower == 0) //未采集
            {
                m_Btn_Use.Title.text = "采集";
            }
            else if (data.Equip.AttackPower == 1) //已采集
            {
                m_Btn_Use.Title.text = "取消采集";
            }

            if (data.Equip.DefencePower == data.Equip.Agility) //当前value是否等于最大上限
            {
                m_Btn_Use.Title.text = "使 用";
            }

            m_Txt_petExpPool.gameObject.SetActive(true);
            // Shows the pool as current/max taken from DefencePower and Agility, such as "40/100".
            m_Txt_petExpPool.text = string.Format("经验：{0}/{1}", data.Equip.DefencePower, data.Equip.Agility);
        }
        else
        {
            // The same Use button is reused across items, so its title is reset here and the pool
            // line hidden for every other item type.
            m_Btn_Use.Title.text = "使 用";
            m_Txt_petExpPool.gameObject.SetActive(false);
        }
    }
}
