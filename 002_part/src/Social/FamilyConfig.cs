using System.Collections.Generic;
using System.Linq;

namespace cfg
{
    public partial class ConfigManager
    {
        public Family.TbFamilyConfig GetTbFamilyConfig() => Load<Family.TbFamilyConfig>("TbFamilyConfig");
        public Family.TbFamilyExpandConfig GetTbFamilyExpandConfig() => Load<Family.TbFamilyExpandConfig>("TbFamilyExpandConfig");
        public Family.TbFamilyTrialBossConfig GetTbFamilyTrialBossConfig() => Load<Family.TbFamilyTrialBossConfig>("TbFamilyTrialBossConfig");
    }
}

namespace cfg.Family
{
    /// <summary>The family activities' names, card texts and rules (one row).</summary>
    public class FamilyConfig
    {
        public string Actity1Name, Actity1Message, Actity1Detial;
        public string Actity2Name, Actity2Message, Actity2Detial;
    }

    public class TbFamilyConfig : Table<FamilyConfig>
    {
    }

    /// <summary>An extension step: the member cap it gives (rows in rising order).</summary>
    public class FamilyExpandConfig
    {
        public int Maxnum;
    }

    public class TbFamilyExpandConfig : Table<FamilyExpandConfig>
    {
    }

    /// <summary>A trial boss: its name and the model it shows.</summary>
    public class FamilyTrialBossConfig : KeyedRow
    {
        public string BossName;
        public int BoosImage;
    }

    public class TbFamilyTrialBossConfig : Table<FamilyTrialBossConfig>
    {
        private Dictionary<int, FamilyTrialBossConfig> m_DataMap;

        public Dictionary<int, FamilyTrialBossConfig> DataMap => m_DataMap ??= DataList.ToDictionary(row => row.Id);
    }
}
