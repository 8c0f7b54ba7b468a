using System;
using System.Linq;

public enum RechargeTipType
{
    common,
    invest,
    supreCard,
    superSell,
    treasureHunt,
    battleSpeed,
    monthCard
}

/// <summary>A top-up to confirm: what is bought, its price, the charge id, whose and what runs on confirm.</summary>
public class RechargeTip
{
    public string Info;
    public int MoneyNum;
    public int ID;
    public RechargeTipType Type;
    public string Uid;
    public Action RechargeAction;
    public int CommodityNum;
}

/// <summary>
/// Top-ups: asks for the payment channels (the reply opens the confirmation for the kept tip) and
/// places the order (the reply shows its pay code). Payment itself is the billing service's: no
/// reply here reports a payment as made.
/// </summary>
public class RechargeManager : Manager<RechargeManager>
{
    public RechargeTip RechargeTipData;

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_RECHARGE_PLATS_FUNC, OnPlats);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_RECHARGE_FUNC, OnRecharge);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_RECHARGE_PLATS_FUNC, OnPlats);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_RECHARGE_FUNC, OnRecharge);
    }

    public void SendS2CGetPlats(string uid, RechargeTip tip)
    {
        RechargeTipData = tip;
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_RECHARGE_PLATS_FUNC, new Proto_CS_RechargePlats { KUid = uid, Id = tip.ID });
    }

    public void SendC2SRecharge(string uid, string plat, int id)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_RECHARGE_FUNC, new Proto_CS_Recharge { KUid = uid, Plat = plat, Id = id });
    }

    private void OnPlats(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_RechargePlats>(data);
        UIManager.GetUIPanel<RechargeTipPanel>().Open(info.Id, info.Plats.ToDictionary(p => p.Plat, p => p.Name));
    }

    private void OnRecharge(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_Recharge>(data);
        UIManager.OpenPanels.OfType<RechargeTipPanel>().FirstOrDefault()?.ShowPayCode(info.Url, info.OrderId, info.Message);
    }
}
