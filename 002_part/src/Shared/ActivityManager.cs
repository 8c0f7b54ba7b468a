/// <summary>Requests of the activities: the flash sale's and the special offer's purchases.</summary>
public class ActivityManager : Manager<ActivityManager>
{
    public void SendSuperSellMsg(string type, string uid, int goodsId)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_FLASHSALE_FUNC, new Proto_CS_FlashSale { Type = type, KUid = uid, GoodsId = goodsId });
    }

    public void SendSuperSellSingle(string type, string uid, int goodsId)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_SPECIAL_OFFER_FUNC, new Proto_CS_FlashSale { Type = type, KUid = uid, GoodsId = goodsId });
    }
}
