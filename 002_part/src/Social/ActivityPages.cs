/*
 * UI pieces of the activity window. Com_ActivityTips is a message popup hidden by its background.
 * Com_ActivityPage is the base every page binds through; it keeps the server reply, the character
 * uid and an optional tip callback that its detail button calls. Each subclass routes its own
 * setter into that state, and the treasure hunt page also shows a key count. ActivityJackpotPanel
 * clones one item slot per prize from a hidden template.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The activity window's message popup; its background hides it.</summary>
public class Com_ActivityTips : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_activitytips.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Message;
    public Button m_Btn_Bg;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        // ReferenceMap order is fixed: the message text first, the background button second.
        m_Txt_Message = collector.ReferenceMap[0] as TextMeshProUGUI;
        m_Btn_Bg = collector.ReferenceMap[1] as Button;
        // The listener captures the parameter, not the field, so it still hides the popup after
        // ClearGeneralObjects nulls collector.
        m_Btn_Bg.onClick.AddListener(() => collector.gameObject.SetActive(false));
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Message = null;
        m_Btn_Bg = null;
    }
}

/// <summary>
/// A page of the activity window whose own content is not among these scripts: it binds its view,
/// keeps the reply and character it was given, and its detail button (when the view has one) shows
/// the reply's rules through the tip the window handed it.
/// </summary>
public abstract class Com_ActivityPage : IUIGeneral
{
    public ReferenceCollector collector;
    public CustomButton m_Btn_Detail;
    public Proto_SC_Activity Info;
    public string Uid;

    private Action<string> m_ShowTip;

    public string GetResPath()
    {
        // The path comes from the runtime class name, so each subclass resolves its own prefab
        // without overriding this.
        return UINameToPath.GetUiPath(GetType().Name);
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public virtual void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        // A view with no references gets no detail button, and a first reference that is not a
        // CustomButton also leaves it null.
        m_Btn_Detail = collector.ReferenceMap.Length > 0 ? collector.ReferenceMap[0] as CustomButton : null;
        // Info and m_ShowTip are read at click time, so the button shows the tips of the latest
        // SetPage; with no tip callback the click does nothing.
        m_Btn_Detail?.onClick.AddListener(() => m_ShowTip?.Invoke(Info.Tips));
    }

    public virtual void ClearGeneralObjects()
    {
        // Uid is left as it was; only the bindings, the reply and the tip callback are reset.
        collector = null;
        m_Btn_Detail = null;
        Info = null;
        m_ShowTip = null;
    }

    protected void SetPage(Proto_SC_Activity info, string uid, Action<string> showTip = null)
    {
        // Only stores state; nothing in the view is redrawn here.
        Info = info;
        Uid = uid;
        m_ShowTip = showTip;
    }
}

public class Com_OnlineRewards : Com_ActivityPage
{
    /// <summary>
    /// Like the other pages whose setter takes a uid, this one passes no tip callback, so a detail
    /// button here shows nothing.
    /// </summary>
    public void SetOnlineRewards(Proto_SC_Activity info, string uid) => SetPage(info, uid);
}

public class Com_LevelingUp : Com_ActivityPage
{
    public void SetLevelingList(Proto_SC_Activity info, string uid) => SetPage(info, uid);
}

public class Com_Cdkey : Com_ActivityPage
{
    public void SetCDKeyView(Proto_SC_Activity info, string uid) => SetPage(info, uid);
}

public class Com_SignIn : Com_ActivityPage
{
    public void SetSignInView(Proto_SC_Activity info, string uid) => SetPage(info, uid);
}

public class Com_NewyearSignIn : Com_ActivityPage
{
    public void SetSignInView(Proto_SC_Activity info, string uid) => SetPage(info, uid);
}

public class Com_Share : Com_ActivityPage
{
    public void SetShareView(Proto_SC_Activity info, string uid) => SetPage(info, uid);
}

public class Com_FinancialProducts : Com_ActivityPage
{
    public void RefreshFinancialProducts(Proto_SC_Activity info, string uid) => SetPage(info, uid);
}

public class Com_BrightChest : Com_ActivityPage
{
    /// <summary>
    /// The chest and card pages take the uid from the reply's KUid instead of a separate argument,
    /// and they pass on the window's tip callback.
    /// </summary>
    public void RefreshData(Proto_SC_Activity info, Action<string> showTip) => SetPage(info, info.KUid, showTip);
}

public class Com_CrystalChest : Com_ActivityPage
{
    public void RefreshData(Proto_SC_Activity info, Action<string> showTip) => SetPage(info, info.KUid, showTip);
}

public class Com_SupremeCard : Com_ActivityPage
{
    public void RefreshUI(Proto_SC_Activity info, Action<string> showTip) => SetPage(info, info.KUid, showTip);
}

public class Com_MonthCard : Com_ActivityPage
{
    public void RefreshUI(Proto_SC_Activity info, Action<string> showTip) => SetPage(info, info.KUid, showTip);
}

public class Com_PVPSkyLadder : Com_ActivityPage
{
}

/// <summary>The first-recharge page: the activity and its claim state for the character.</summary>
public class Com_FirstRecharge : Com_ActivityPage
{
    public int ActivityId;
    public int Status;

    /// <summary>
    /// Neither method here calls SetPage, so Info and the tip callback keep whatever they held; the
    /// activity id and the claim status are stored apart.
    /// </summary>
    public void Show(string kuid, int activityId)
    {
        Uid = kuid;
        ActivityId = activityId;
    }

    public void UpdateState(string kuid, int status)
    {
        Uid = kuid;
        Status = status;
    }
}

public class Com_AccumulatedRecharge : Com_ActivityPage
{
    public void Show(string kuid)
    {
        Uid = kuid;
    }

    /// <summary>
    /// Uses the Uid stored by Show, so Show must come first for the reply to be tied to the right
    /// character.
    /// </summary>
    public void UpdateState(Proto_SC_Activity info) => SetPage(info, Uid);
}

/// <summary>The treasure hunt page: the pet keys got over the most there are, the exchange shop and the last draw.</summary>
public class Com_TreasureHunt : Com_ActivityPage
{
    public TextMeshProUGUI m_Txt_PetKey;
    public Dictionary<int, int> Shop;
    public List<Proto_AwardData> Draws;

    public override void InitGeneralObjects(ReferenceCollector collector)
    {
        base.InitGeneralObjects(collector);
        // The base takes reference 0 as the detail button; reference 1 must be the key text, so
        // this view needs at least two references.
        m_Txt_PetKey = collector.ReferenceMap[1] as TextMeshProUGUI;
    }

    public override void ClearGeneralObjects()
    {
        base.ClearGeneralObjects();
        m_Txt_PetKey = null;
    }

    public void RefreshTreasureHunt(Proto_SC_Activity info, string uid, Action<string> showTip) => SetPage(info, uid, showTip);

    public void RefreshExchange(Dictionary<int, int> shop, int maxPetKey, int getPetKey)
    {
        Shop = shop;
        // Shows keys got over the maximum; for example, 3 keys of 10 reads 3/10.
        m_Txt_PetKey.text = string.Format("{0}/{1}", getPetKey, maxPetKey);
    }

    public void RefreshDraw(List<Proto_AwardData> draws)
    {
        Draws = draws;
    }
}

/// <summary>The jackpot popup: one item slot per prize in the pool.</summary>
public class ActivityJackpotPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/activitypanel/activityjackpotpanel.prefab";

    public CustomButton m_Btn_Close;
    public ScrollRect m_URollv_List;
    public Com_Item m_Com_Item;

    private List<Proto_AwardData> m_Pool;
    private readonly List<Com_Item> m_Items = new List<Com_Item>();

    public ActivityJackpotPanel() : base(EUILayer.PopUp)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        UnityEngine.Object[] objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Btn_Close = objs[0] as CustomButton;
        m_URollv_List = objs[1] as ScrollRect;
        m_Com_Item = new Com_Item();
        // Reference 2 is the item slot template, bound as its own Com_Item.
        m_Com_Item.InitGeneralObjects(objs[2] as ExportUI);
    }

    public void ClearGeneralObjects()
    {
        m_Btn_Close = null;
        m_URollv_List = null;
        m_Com_Item.ClearGeneralObjects();
        m_Com_Item = null;
    }

    public void Open(List<Proto_AwardData> pool)
    {
        m_Pool = pool;
        Open();
    }

    protected override void OnShow()
    {
        m_Btn_Close.onClick.AddListener(Close);
        // The template stays hidden and is only cloned; each clone is shown and filled under the
        // scroll content, so an empty pool leaves the list empty.
        m_Com_Item.collector.gameObject.SetActive(false);
        foreach (Proto_AwardData award in m_Pool)
        {
            var com = new Com_Item();
            com.InitGeneralObjects(UnityEngine.Object.Instantiate(m_Com_Item.collector.gameObject, m_URollv_List.content));
            com.collector.gameObject.SetActive(true);
            com.SetData(award.Item, award.Count, true);
            m_Items.Add(com);
        }
    }

    protected override void OnDestroy()
    {
        // Clears each slot's bindings and forgets the pool; OnShow iterates m_Pool, so Open(pool)
        // must set a new one before the next show.
        foreach (Com_Item com in m_Items) com.ClearGeneralObjects();
        m_Items.Clear();
        m_Pool = null;
    }
}
