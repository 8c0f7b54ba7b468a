/// <summary>
/// Requests of the activities: the flash sale's and the special offer's purchases; the world boss's panel
/// comes back after a battle while the boss waits for the player.
/// </summary>
public class ActivityManager : Manager<ActivityManager>
{
    /// <summary>Set while the world boss waits for the player.</summary>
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
