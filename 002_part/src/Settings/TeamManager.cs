/// <summary>The team: MultiInfo lists the members this client plays (uid, online), as the server last sent it.</summary>
public class TeamManager : Manager<TeamManager>
{
    public Proto_SC_MultiInfo MultiInfo;

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_TEAM_MULTI_FUNC, OnMultiInfo);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_TEAM_MULTI_FUNC, OnMultiInfo);
    }

    private void OnMultiInfo(byte[] data)
    {
        MultiInfo = NetManager.ReadMsg<Proto_SC_MultiInfo>(data);
    }
}
