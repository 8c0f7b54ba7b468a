using System.Linq;
using Hotfix.Core;

/// <summary>
/// Gathering: sends the area requests and takes the area data; the first data opens the gathering
/// screen, later data goes to it through OnEvent.
/// </summary>
public class CollectionManager : Manager<CollectionManager>
{
    public readonly MEvent<object> OnEvent = new MEvent<object>();

    /// <summary>Whether withdrawn items go to the bag (else to the account storage), for every character.</summary>
    public bool IsPutInBag { get; set; }

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_AREA_FUNC, OnArea);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_AREA_FUNC, OnArea);
    }

    private void OnArea(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_AREA>(data);
        if (UIManager.OpenPanels.OfType<CollectionPanel>().Any()) OnEvent.Dispatch(info);
        else UIManager.GetUIPanel<CollectionPanel>().Open(info.KUid, info);
    }

    /// <summary>An area request; slot is the 1-based backpack slot, page the 1-based gathering page.</summary>
    public void SendArea(string type, string uid, int slot = 0, int num = 0, int itemIndex = -1, int page = 0)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_AREA_FUNC,
            new Proto_CS_Area { Type = type, KUid = uid ?? "", Slot = slot, Num = num, ItemIndex = itemIndex, Page = page });
    }
}
