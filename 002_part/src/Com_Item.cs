/*
 * Shows one item slot: icon, stack count, name, label, lock and use overlays, durability and a
 * selection tick. The ItemData and counted overloads funnel into SetData(Proto_ItemData, ...), the
 * only setter that stores m_Info, which setItemStatus and RefreshDurability read. SetEmpty resets
 * texts and overlays and is the first step of the simpler setters. A message-box entry keeps its
 * data and index so a click can pass them to the callback from SetOnClickCallback.
 * InitGeneralObjects must run before any setter.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class Com_Item : IUIGeneral
{
    /// <summary>
    /// Found on the root object in OnInit and released in OnClear; it is null if the root has none.
    /// </summary>
    public PointerClickListener Button;
    
    /// <summary>
    /// Set only by SetData(Proto_ItemData, ...) and cleared by SetEmpty, so the other setters leave
    /// whatever item was stored before.
    /// </summary>
    private Proto_ItemData m_Info;
    public CustomButton m_Button;

    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_item.prefab";

    public ReferenceCollector collector;
    public GameObject m_Obj_Select;
    public GameObject m_Obj_Add;
    public GameObject m_Obj_Info;
    public GameObject m_Obj_Locker;
    public Image m_Img_Durability;
    public Image m_Img_Icon;
    public GameObject m_Obj_Appraisal;
    public TextMeshProUGUI m_Txt_Num;
    public Image m_Img_Label;
    public TextMeshProUGUI m_Txt_Label;
    public GameObject m_Obj_Use;
    public TextMeshProUGUI m_Txt_Durability;
    public GameObject m_Obj_GouXuan;
    public TextMeshProUGUI m_Txt_Name;
    public GameObject m_Obj_Dot;
    public CustomButton m_Btn_Detial;

    public Proto_ItemData ItemInfo
    {
        get
        {
            return m_Info;
        }
    }
    
    /// <summary>
    /// Last message-box entry given to SetData(Proto_MessageBox, int); it is passed, with m_Index,
    /// to m_messageCallback on click.
    /// </summary>
    public Proto_MessageBox m_messageInfo;
    private Action<Proto_MessageBox, int> m_messageCallback;
    private int m_Index;

    private bool lockflag = false;
    private bool useflag = true; 
    
    private bool isnameflg = false;
    /// <summary>
    /// The setter checks m_Txt_Name so it can be set before binding. SetData(Proto_ItemData, ...)
    /// later sets the name's visibility from its own argument instead.
    /// </summary>
    public bool IsNameFlag
    {
        get {
            return isnameflg;
        }
        set
        {
            isnameflg = value;
            if (m_Txt_Name != null)
                m_Txt_Name.gameObject.SetActive(isnameflg);
        }
    }
    /// <summary>
    /// This setter and LockFlag's both call setItemStatus, which uses the bound objects without
    /// null checks.
    /// </summary>
    public bool UseFlag
    {
        get
        {
            return useflag;
        }
        set
        {
            useflag = value;
            setItemStatus();
        }
    }
    public bool LockFlag
    {
        get {
            return lockflag;
        }
        set {
            lockflag = value;
            setItemStatus();
        }
    }
    /// <summary>
    /// Lock wins over use: a locked slot hides the icon and use overlay and shows the locker. An
    /// unlocked, unusable slot shows the overlay unless the stored item has Locked equal to 1. For
    /// example, lockflag false, useflag false and Locked 0 show both icon and overlay.
    /// </summary>
    private void setItemStatus()
    {
        this.m_Img_Icon.gameObject.SetActive(!lockflag);
        m_Obj_Locker.gameObject.SetActive(lockflag);
        m_Obj_Use.gameObject.SetActive(!lockflag &&!useflag);
        if (m_Info!=null)
        {
            if(m_Obj_Use.activeSelf &&m_Info.Locked == 1){
                 m_Obj_Use.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Percent uses integer division: 3/10 gives 30 and a yellow half-transparent tint, 1/10 gives
    /// 10 and red, and 6/10 gives 60 and no tint. Items with MaxDurable of 1 or less show "1/1".
    /// Empty or unusable items hide both parts.
    /// </summary>
    public void RefreshDurability()
    {
        m_Txt_Durability.gameObject.SetActive(false);
        m_Img_Durability.gameObject.SetActive(false);
        if (ItemInfo == null || !ItemInfo.UseFlag)
        {
            return;
        }
        if (ItemInfo.MaxDurable > 1)
        {
            m_Txt_Durability.text = $"{ItemInfo.MinDurable}/{ItemInfo.MaxDurable}";
            int percent = ItemInfo.MinDurable * 100 / ItemInfo.MaxDurable;
            if (percent <= 50 && percent > 10)
            {
                m_Img_Durability.gameObject.SetActive(true);
                m_Img_Durability.color = new Color(1,1,0,0.5f);
            }
            else if (percent <= 10)
            {
                m_Img_Durability.gameObject.SetActive(true);
                m_Img_Durability.color = new Color(1, 0, 0, 0.5f);
            }
            else
            {
                m_Img_Durability.gameObject.SetActive(false);
            }
        }
        else
        {
            m_Txt_Durability.text = "1/1";
            m_Img_Durability.gameObject.SetActive(false);
        }
        m_Txt_Durability.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does not store m_Info and leaves the label and lock state as they were. A GraNo of 0 hides
    /// the icon. The appraisal marker changes only when showAppaisal is true, and it is shown for
    /// items lacking the appraisal flag.
    /// </summary>
    public void SetData(Proto_Bank_UpdateItem info, bool showAppaisal = false)
    {
        SpriteLoader.Get(m_Img_Icon.gameObject).SetToNull();
        m_Txt_Name.text = "";
        if (info.GraNo == 0)
        {
            m_Img_Icon.enabled = false;
        }
        else
        {
            m_Img_Icon.enabled = true;
            Manager<ItemManager>.Instance.LoadSprite(this.m_Img_Icon, (uint) info.GraNo);
        }
        if (info.Pile > 1)
        {
            m_Txt_Num.text = info.Pile.ToString();
        }
        else
        {
            m_Txt_Num.text = "";
        }

        if (showAppaisal)
        {
            var isAppraisal = info.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL);
            m_Obj_Appraisal.SetActive(!isAppraisal);
        }
    }
    
    public void SetAdd(bool flg)
    {
        if (flg)
        {
            m_Obj_Info.SetActive(false);
            m_Obj_Add.SetActive(true); 
        }
        else
        {
            m_Obj_Info.SetActive(true);
            m_Obj_Add.SetActive(false);            
        }
    }

    public void SetEmpty()
    {
        // Clears the sprite, stored item, texts, appraisal, use overlay, label, tick and add mode.
        // The icon's enabled state, lock overlay, name visibility and durability are left
        // unchanged.
        SpriteLoader.Get(m_Img_Icon.gameObject).SetToNull();
        this.m_Info = null;
        m_Txt_Num.text = "";
        m_Txt_Name.text = "";
        this.m_Obj_Appraisal.SetActive(false);
        m_Obj_Use.SetActive(false);
        m_Img_Label.gameObject.SetActive(false);
        SetSelected(false);
        SetAdd(false);
    }

    public void SetData(ItemData info, bool isNum = true,bool isName = false, bool isisAppaisal = true)
    {
        SetData(info.data, isNum, isName, isisAppaisal);
    }
    
    public void SetData(Proto_ItemData info, int num,bool isName = false, bool isisAppaisal = true)
    {
        SetData(info, true, isName, isisAppaisal);
        // The given num replaces the pile text even when it is 0 or 1.
        m_Txt_Num.text = num.ToString();
    }

    public void SetVisible(bool flg)
    {
        collector.gameObject.SetActive(flg);
    }

    public void SetData(Proto_ItemData info, bool isNum = true, bool isName = false, bool isisAppaisal = true)
    {
        if (info != null)
        {
            this.m_Info = info;
            m_Img_Durability.gameObject.SetActive(false);
            m_Txt_Durability.gameObject.SetActive(false);
            // Resetting LockFlag re-runs setItemStatus with the new m_Info already stored, so the
            // use overlay follows this item's Locked value.
            LockFlag = false;
            if (info == null || !info.UseFlag)
            {
                // Unusable items end as an empty slot, and SetEmpty clears the m_Info just stored.
                SetEmpty();
                return;
            }
            var isAppraisal = info.Flg.HasFlag(PROTO_ITEM_FLAG.PROTO_ITEM_FLAG_APPRAISAL);
            m_Obj_Appraisal.SetActive(!isAppraisal && isisAppaisal);
            SetAdd(false);
            if (isNum)
            {
                m_Txt_Num.gameObject.SetActive(true);
                if (info.Pile > 1)
                {
                    m_Txt_Num.text = info.Pile.ToString();
                }
                else
                {
                    m_Txt_Num.text = "";
                }
            }
            else
            {
                m_Txt_Num.gameObject.SetActive(false);
            }
            // This item type loads its icon from the project atlas folder by Grano at the sprite's
            // native size; other types go through ItemManager.
            if (info.Type == (uint)PROTO_ITEM_TYPE.PROTO_ITEM_TYPE_PET_MOUNTAINTOUR)
            {
                SpriteLoaderExtension.LoadSpriteFromProject(m_Img_Icon, $"assets/res/art/ui/atlastex/item/{info.Grano}.png").SetNativeSize();
            }
            else
            {
                Manager<ItemManager>.Instance.LoadSprite(m_Img_Icon, (uint)info.Grano);
            }
            m_Txt_Name.gameObject.SetActive(isName);
            m_Txt_Name.text = info.Name;
            if (isisAppaisal)
            {
                bool hasLabel = false;
                cfg.Item.ItemConfig itemConfig = Manager<cfg.ConfigManager>.Instance.GetTbItemConfig().GetOrDefault(info.Id);
                if (itemConfig != null && !string.IsNullOrEmpty(itemConfig.Label))
                {
                    hasLabel = true;
                }

                if (hasLabel)
                {
                    this.m_Img_Label.gameObject.SetActive(true);
                    this.m_Txt_Label.text = itemConfig.Label;
                }
                else
                {
                    this.m_Img_Label.gameObject.SetActive(false);
                }
            }
            else
            {
                this.m_Img_Label.gameObject.SetActive(false);
            }

            // Runs after the config label, so this label appears even when isisAppaisal is false.
            if (info.Type == (uint)PROTO_ITEM_TYPE.PROTO_ITEM_TYPE_EQUIP && info.Equip.AttackPower == 1)
            {
                m_Img_Label.gameObject.SetActive(true);
                m_Txt_Label.text = "采集中";
            }
        }
        else
        {
            SetEmpty();
        }
    }

    public void SetData(Proto_MessageBox rdata, int rIndex)
    {
        SetData(rdata.Item, true, false, false);
        // Rewrites Need on the passed object when it is 0. The text is need over owned: white when
        // enough is owned, otherwise red. For example, Need 5 and Nums 3 give a red "5/3".
        if (rdata.Need == 0)
        {
            rdata.Need = rdata.Nums;
        }
        m_Txt_Num.text = string.Format("{0}/{1}", rdata.Need, rdata.Nums);
        m_Txt_Num.color = rdata.Nums >= rdata.Need ? new Color32(255, 255, 255, 255) : Color.red;
        m_messageInfo = rdata;
        m_Index = rIndex;
    }

    public void SetOnClickCallback(Action<Proto_MessageBox, int> action)
    {
        m_messageCallback = action;
    }

    private void onClickCallback()
    {
        // Uses whatever the last message-box SetData stored, and does nothing when no callback is
        // set.
        m_messageCallback?.Invoke(m_messageInfo,m_Index);
    }
    
    public void SetData(MyEntity info)
    {
        Manager<ItemManager>.Instance.LoadSprite(m_Img_Icon, info.avatarID);
        // This is a cast, so objectData of another type throws InvalidCastException.
        var itemData = (ItemEntityData)info.objectData;
        if (itemData.pile > 1)
        {
            m_Txt_Num.text = itemData.pile.ToString();
        }
        else
        {
            m_Txt_Num.text = "";
        }
    }
    
    public void SetSimpleData(int icon, int num, bool showOne = false)
    {
        SetEmpty();
        Manager<ItemManager>.Instance.LoadSprite(m_Img_Icon, (uint)icon);
        // showOne lets a count of 1 show: num 1 gives "1" with showOne and empty text without it.
        // Counts of 0 or less are always empty.
        if (showOne)
        {
            m_Txt_Num.text = num > 0 ? num.ToString() : "";
        }
        else
        {
            m_Txt_Num.text = num > 1 ? num.ToString() : "";
        }
    }

    public void SetDataById(int id, int num, bool showOne = false)
    {
        var itemConfig = Manager<cfg.ConfigManager>.Instance.GetTbItemConfig().GetOrDefault(id);
        if (itemConfig != null)
        {
            SetSimpleData(itemConfig.Imagenumber, num, showOne);
        }
        else
        {
            SetEmpty();
        }
    }

    public void SetDataWithColor(int id, int num, int maxNum = 1)
    {
        var itemConfig = Manager<cfg.ConfigManager>.Instance.GetTbItemConfig().GetOrDefault(id);
        if (itemConfig != null)
        {
            SetSimpleData(itemConfig.Imagenumber, num);
            // Shows count against required in one color while short and another once reached; e.g.
            // 2 and 5 give "2/5" in the first color. maxNum defaults to 1.
            if (num < maxNum)
            {
                m_Txt_Num.text = $"<color=#f7534b>{num}/{maxNum}</color>";
            }
            else
            {
                m_Txt_Num.text = $"<color=#04ed1a>{num}/{maxNum}</color>";
            }
        }
        else
        {
            SetEmpty();
        }
    }
    
    public void SetCurrenyData(string name, int num,int id = -1)
    {
        SetEmpty();
        m_Img_Icon.enabled = true;
        // The name "2" is looked up in the item atlas folder, and any other name in the
        // common_moli folder.
        if (name == "2")
        {
            SpriteLoaderExtension.LoadSpriteFromProject(m_Img_Icon, "assets/res/art/ui/atlastex/item/" + name + ".png").SetNativeSize();
        }
        else
        {
            SpriteLoaderExtension.LoadSpriteFromProject(m_Img_Icon, "assets/res/art/ui/atlastex/common_moli/" + name + ".png").SetNativeSize();
        }
        string Strnum = "";
        // For id -1, counts are shortened with integer division: 25000 gives "2万", 150000000 gives
        // "1亿", 9999 stays "9999" and 0 gives empty text. For id 4, the count is divided by 60,
        // e.g. 150 gives "2分". Any other id leaves the text empty.
        if (id == -1)
        {
            if (num == 0)
            {
                Strnum = "";
            }
            else if (num >= 10000 && num < 100000000)
            {
                Strnum = (num / 10000).ToString() + "万";
            }
            else if (num >= 100000000)
            {
                Strnum = (num / 100000000).ToString() + "亿";
            }
            else
            {
                Strnum = num.ToString();
            }   
        }
        else if (id == 4)
        {
            Strnum = $"{num / 60}分";       
        }
        m_Txt_Num.text = Strnum;
    }
    
    /// <summary>
    /// Uses the same shortening as SetCurrenyData's id -1 case, with the icon always taken from the
    /// Common_Moli folder.
    /// </summary>
    public void SetEXPData(string name, int num)
    {
        SetEmpty();
        m_Img_Icon.enabled = true;
        SpriteLoaderExtension.LoadSpriteFromProject(m_Img_Icon, "assets/res/art/ui/atlastex/Common_Moli/" + name + ".png").SetNativeSize();
        string Strnum = "";
        if (num == 0)
        {
            Strnum = "";
        }
        else if (num >= 10000 && num < 100000000)
        {
            Strnum = (num / 10000).ToString() + "万";
        }
        else if (num >= 100000000)
        {
            Strnum = (num / 100000000).ToString() + "亿";
        }
        else
        {
            Strnum = num.ToString();
        }
        m_Txt_Num.text = Strnum;
    }
    
    //网络数据货币
    public void SetCurrencyData(PROTO_CURRENCY type, int num)
    {
        SetEmpty();
        m_Img_Icon.enabled = true;
        // The icon path comes from RoleManager for the currency type, and the number formatting
        // matches SetEXPData.
        var res = Manager<RoleManager>.Instance.GetCurrenyRes(type);
        SpriteLoaderExtension.LoadSpriteFromProject(m_Img_Icon, res).SetNativeSize();
        string Strnum = "";
        if (num == 0)
        {
            Strnum = "";
        }
        else if (num >= 10000 && num < 100000000)
        {
            Strnum = (num / 10000).ToString() + "万";
        }
        else if (num >= 100000000)
        {
            Strnum = (num / 100000000).ToString() + "亿";
        }
        else
        {
            Strnum = num.ToString();
        }
        m_Txt_Num.text = Strnum;
    }

    public void SetSelected(bool selected)
    {
        // SetEmpty also clears this tick.
        m_Obj_GouXuan.SetActive(selected);
    }

    private void OnInit()
    {
        // Both components are optional on the root; only the CustomButton gets the message-box
        // click handler.
        Button = collector.gameObject.GetComponent<PointerClickListener>();
        m_Button = collector.gameObject.GetComponent<CustomButton>();
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(onClickCallback);
        }
    }

    private void OnClear()
    {
        if (m_Button != null)
        {
            // Removes only the handler added in OnInit, so other listeners on the button stay.
            m_Button.onClick.RemoveListener(onClickCallback);
        }
        Button = null;
        collector = null;
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector lcollector = collectorObj.GetComponent<ReferenceCollector>();
        if (lcollector != null)
        {
            InitGeneralObjects(lcollector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        // Positions in ReferenceMap must match the prefab's order; an entry of another type casts
        // to null.
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Obj_Select = objs[0] as GameObject;
        m_Obj_Add = objs[1] as GameObject;
        m_Obj_Info = objs[2] as GameObject;
        m_Obj_Locker = objs[3] as GameObject;
        m_Img_Durability = objs[4] as Image;
        m_Img_Icon = objs[5] as Image;
        m_Obj_Appraisal = objs[6] as GameObject;
        m_Txt_Num = objs[7] as TextMeshProUGUI;
        m_Img_Label = objs[8] as Image;
        m_Txt_Label = objs[9] as TextMeshProUGUI;
        m_Obj_Use = objs[10] as GameObject;
        m_Txt_Durability = objs[11] as TextMeshProUGUI;
        m_Obj_GouXuan = objs[12] as GameObject;
        m_Txt_Name = objs[13] as TextMeshProUGUI;
        m_Obj_Dot = objs[14] as GameObject;
        m_Btn_Detial = objs[15] as CustomButton;
        OnInit();
    }

    public void ClearGeneralObjects()
    {
        OnClear();
        collector = null;
        m_Obj_Select = null;
        m_Obj_Add = null;
        m_Obj_Info = null;
        m_Obj_Locker = null;
        m_Img_Durability = null;
        m_Img_Icon = null;
        m_Obj_Appraisal = null;
        m_Txt_Num = null;
        m_Img_Label = null;
        m_Txt_Label = null;
        m_Obj_Use = null;
        m_Txt_Durability = null;
        m_Obj_GouXuan = null;
        m_Txt_Name = null;
        m_Obj_Dot = null;
        m_Btn_Detial = null;
    }
}
