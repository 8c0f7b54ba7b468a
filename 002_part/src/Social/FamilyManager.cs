using System.Linq;
using Hotfix.Core;

public enum FamilyEventType
{
    /// <summary>Payload: Proto_SC_Family.</summary>
    Normal,
    /// <summary>Payload: Proto_SC_FamilyTrial.</summary>
    Trial,
    /// <summary>Payload: Proto_RedPacket_Info.</summary>
    RedPacket_Get,
    /// <summary>Payload: the envelope's id (int).</summary>
    RedPacket_Over
}

/// <summary>
/// The family's requests and replies: the family list opens the family window when it is closed, a
/// handed-out red envelope opens the envelope popup, and every reply is raised on OnEvent.
/// </summary>
public class FamilyManager : Manager<FamilyManager>
{
    public readonly MEvent<FamilyEventType, object> OnEvent = new MEvent<FamilyEventType, object>();

    /// <summary>A family id to look up once the family list has loaded; "" for none.</summary>
    public string LookFamilyId { get; set; } = "";

    /// <summary>The activity names and texts of the family window.</summary>
    public cfg.Family.FamilyConfig FamilyCfg => Manager<cfg.ConfigManager>.Instance.GetTbFamilyConfig().DataList[0];

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_FAMILY_FUNC, OnFamily);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_FAMILY_TRIAL_FUNC, OnTrial);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_RED_PACKET_FUNC, OnRedPacket);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_FAMILY_FUNC, OnFamily);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_FAMILY_TRIAL_FUNC, OnTrial);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_RED_PACKET_FUNC, OnRedPacket);
    }

    private void OnFamily(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_Family>(data);
        if (info.Type == "家族列表" && !UIManager.OpenPanels.OfType<familyPanel>().Any())
        {
            UIManager.GetUIPanel<familyPanel>().Open(info);
            return;
        }
        OnEvent.Dispatch(FamilyEventType.Normal, info);
    }

    private void OnTrial(byte[] data)
    {
        OnEvent.Dispatch(FamilyEventType.Trial, NetManager.ReadMsg<Proto_SC_FamilyTrial>(data));
    }

    private void OnRedPacket(byte[] data)
    {
        var msg = NetManager.ReadMsg<Proto_SC_RedPacket>(data);
        switch (msg.Type)
        {
            case PROTO_REDPACKET_TYPE.New:
                UIManager.GetUIPanel<RedPacketPanel>().Open(msg.Info);
                break;
            case PROTO_REDPACKET_TYPE.Get:
                OnEvent.Dispatch(FamilyEventType.RedPacket_Get, msg.Info);
                break;
            case PROTO_REDPACKET_TYPE.Over:
                OnEvent.Dispatch(FamilyEventType.RedPacket_Over, msg.Info.Id);
                break;
        }
    }

    /// <summary>s1: a family or member id (or the name on create); s2: the verification code (the memo on create); s3: a memo.</summary>
    public void SendFamily(string type, int num = 0, string s1 = "", string s2 = "", string s3 = "")
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_FAMILY_FUNC, new Proto_CS_Family { Type = type, Num = num, Str1 = s1 ?? "", Str2 = s2 ?? "", Str3 = s3 ?? "" });
    }

    public void SendFamilyTrial(string type)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_FAMILY_TRIAL_FUNC, new Proto_CS_FamilyTrial { Type = type });
    }

    public void SendFamilyBrawl(string type)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_FAMILY_BRAWL_FUNC, new Proto_CS_FamilyBrawl { Type = type });
    }

    public void SendRedPacketMsg(int id)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_RED_PACKET_FUNC, new Proto_CS_RedPacket { Id = id });
    }
}
