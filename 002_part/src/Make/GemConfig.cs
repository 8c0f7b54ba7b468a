using System.Collections.Generic;

namespace cfg
{
    public partial class ConfigManager
    {
        public Item.TbGemCostConfig GetTbGemCostConfig() => Load<Item.TbGemCostConfig>("TbGemCostConfig");
        public Item.TbGemBaseConfig GetTbGemBaseConfig() => Load<Item.TbGemBaseConfig>("TbGemBaseConfig");
    }
}

namespace cfg.Item
{
    public class GemCostItem
    {
        public int Id;
        public int Count;
    }

    /// <summary>Wash and upgrade of a gem level (Id): rates in 1/100 %, gold and materials.</summary>
    public class GemCostConfig : KeyedRow
    {
        public int Xlrate, Xlmb, Sjrate, Sjmb;
        public List<GemCostItem> XlCostItem, SjCostItem;
    }

    public class TbGemCostConfig : KeyedTable<GemCostConfig>
    {
    }

    /// <summary>How many equal gems a wash (Bsxl) and an upgrade (Bssj) take.</summary>
    public class TbGemBaseConfig
    {
        public int Bsxl, Bssj;
    }
}
