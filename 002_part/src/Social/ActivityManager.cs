using System.Linq;
using Hotfix.Core;

public enum ACTIVITY_TYPE_EVENT
{
    /// <summary>Payload: Proto_SC_Activity.</summary>
    ACTIVITY,
    /// <summary>Payload: Proto_SC_FiveCharDraw.</summary>
    FIVE_BLESSING
}

/// <summary>
/// The activities' requests and replies, and the flash sale's and special offer's purchases. The activity list is kept for the activity window, which a
/// page reply opens when it is closed; the five-blessing snapshot opens its wheel likewise. Every
/// reply is raised on OnEvent.
/// </summary>
public class ActivityManager : Manager<ActivityManager>
{
    public readonly MEvent<ACTIVITY_TYPE_EVENT, object> OnEvent = new MEvent<ACTIVITY_TYPE_EVENT, object>();

    /// <summary>The last activity list ("活动列表"); the window builds its tabs from it.</summary>
    public Proto_SC_Activity activeListInfo { get; set; }

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_ACTIVITY_FUNC, OnActivity);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_FIVE_BLESSING_FUNC, OnFiveBlessing);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_ACTIVITY_FUNC, OnActivity);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_FIVE_BLESSING_FUNC, OnFiveBlessing);
    }

    private void OnActivity(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_Activity>(data);
        if (info.Type == "活动列表") activeListInfo = info;
        if (UIManager.OpenPanels.OfType<ActivityPanel>().Any()) OnEvent.Dispatch(ACTIVITY_TYPE_EVENT.ACTIVITY, info);
        else if (info.Type != "活动列表" && activeListInfo != null) UIManager.GetUIPanel<ActivityPanel>().Open(info);
    }

    private void OnFiveBlessing(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_FiveCharDraw>(data);
        if (UIManager.OpenPanels.OfType<FiveBlessingPanel>().Any()) OnEvent.Dispatch(ACTIVITY_TYPE_EVENT.FIVE_BLESSING, info);
        else if (info.Type == "活动信息") UIManager.GetUIPanel<FiveBlessingPanel>().Open(info);
    }

    public void SendActivity(string type, string uid, int id, int num, string str)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_ACTIVITY_FUNC, new Proto_CS_Activity { Type = type, Uid = uid ?? "", Id = id, Num = num, Str = str ?? "" });
    }

    public void SendFiveBlessing(string type, string uid, int id, string str)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_FIVE_BLESSING_FUNC, new Proto_CS_FiveBlessing { Type = type, Uid = uid ?? "", Id = id, Str = str ?? "" });
    }

    /// <summary>Set while the world boss waits for the player; its panel comes back after a battle then.</summary>
    public bool worldBossWaiting;

    public void OpenWorldBOSSPanel()
    {
        if (worldBossWaiting)
            UIManager.GetUIPanel<WorldBOSSPanel>().Open();
    }

    public void SendSuperSellMsg(string type, string uid, int goodsId)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_FLASHSALE_FUNC, new Proto_CS_FlashSale { Type = type, KUid = uid, GoodsId = goodsId });
    }

    public void SendSuperSellSingle(string type, string uid, int goodsId)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_SPECIAL_OFFER_FUNC, new Proto_CS_FlashSale { Type = type, KUid = uid, GoodsId = goodsId });
    }
}

public class WorldBOSSPanel : PlainPanel
{
    public WorldBOSSPanel() : base(EUILayer.Panel)
    {
    }
}
