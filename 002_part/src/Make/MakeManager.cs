using System.Collections.Generic;
using Hotfix.Core;

public enum MakeViewType
{
    Make,
    Repair,
    Identify,
    GemStone,
    Mosaic,
    Enchant
}

public enum MAKE_TYPE_EVENT
{
    PRODUCTION,
    RECIPE,
    GEMSTONE
}

/// <summary>
/// Crafting: sends the recipe, repair/identify and gem requests and raises their replies as OnEvent;
/// keeps the recipe groups of the last "发送类型" reply and the choices that outlive the panel.
/// </summary>
public class MakeManager : Manager<MakeManager>
{
    /// <summary>The first bag slot after the worn ones.</summary>
    public static int maxItemSize => ItemManager.maxItemSize;

    public readonly MEvent<MAKE_TYPE_EVENT, object> OnEvent = new MEvent<MAKE_TYPE_EVENT, object>();
    public readonly MEvent<MakeViewType, int> OnViewTypeEvent = new MEvent<MakeViewType, int>();

    public Proto_SC_Recipe listInfo { get; set; }
    /// <summary>The last chosen recipe group and recipe in it.</summary>
    public int MakeTree { get; set; }
    public int MakeChild { get; set; }
    public bool IsPutInBag { get; set; }
    public bool IsUseBag { get; set; }

    /// <summary>Gem item id to gem level (the key of TbGemCostConfig): the items of the gem types 38 and 39.</summary>
    public readonly Dictionary<int, int> mAllGemId = new Dictionary<int, int>();

    protected override void OnInit()
    {
        foreach (var item in Manager<cfg.ConfigManager>.Instance.GetTbItemConfig().DataList)
            if (item.Type == 38 || item.Type == 39) mAllGemId[item.Id] = item.Level;
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_RECIPE_FUNC, OnRecipe);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_PRODUCTION_FUNC, OnProduction);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_GEMSTONE_FUNC, OnGemStone);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_RECIPE_FUNC, OnRecipe);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_PRODUCTION_FUNC, OnProduction);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_GEMSTONE_FUNC, OnGemStone);
    }

    private void OnRecipe(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_Recipe>(data);
        if (info.Type == "发送类型") listInfo = info;
        OnEvent.Dispatch(MAKE_TYPE_EVENT.RECIPE, info);
    }

    private void OnProduction(byte[] data)
    {
        OnEvent.Dispatch(MAKE_TYPE_EVENT.PRODUCTION, NetManager.ReadMsg<Proto_SC_Production>(data));
    }

    private void OnGemStone(byte[] data)
    {
        OnEvent.Dispatch(MAKE_TYPE_EVENT.GEMSTONE, NetManager.ReadMsg<Proto_SC_GemStone>(data));
    }

    /// <summary>A recipe request: "获取类型", "获取数据" (id: recipe item) or "制造道具" (id: recipe, index: gem bag slot or -1).</summary>
    public void SendRecipe(string type, string uid, int id = 0, int index = -1, int num = 1)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_RECIPE_FUNC, new Proto_CS_Recipe
        {
            Type = type, Uid = uid, Id = id, Index = index, Num = num, IsPutInBag = IsPutInBag, IsUseBag = IsUseBag
        });
    }

    /// <summary>"修理道具" or "鉴定道具" of the item in the bag slot.</summary>
    public void SendProduction(string type, string uid, int index)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PRODUCTION_FUNC, new Proto_CS_Production { Type = type, Uid = uid, Index = index });
    }

    /// <summary>"宝石洗练" or "宝石升阶" of the gem item id.</summary>
    public void SendGemMessage(string type, int id, string uid)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_GEMSTONE_FUNC, new Proto_CS_GemStone { Type = type, Id = id, Uid = uid });
    }
}

/// <summary>A recipe group of the accordion: its flat row range, header first, children after it when expanded.</summary>
public class TaskTreeViewItemCountData
{
    public int mTreeItemIndex;
    public int mChildCount;
    public int mBeginIndex;
    public int mEndIndex;
    public bool mIsExpand;

    public bool IsChild(int index) => index != mBeginIndex;

    public int GetChildIndex(int index) => index - mBeginIndex - 1;
}
