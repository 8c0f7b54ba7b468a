using System.Collections.Generic;

namespace cfg
{
    public partial class ConfigManager
    {
        public Pet.TbPetResetBaseConfig GetTbPetResetBaseConfig() => Load<Pet.TbPetResetBaseConfig>("TbPetResetBaseConfig");
        public Pet.TbPetResetRateConfig GetTbPetResetRateConfig() => Load<Pet.TbPetResetRateConfig>("TbPetResetRateConfig");
        public Pet.TbEnemyCommBaseConfig GetTbEnemyCommBaseConfig() => Load<Pet.TbEnemyCommBaseConfig>("TbEnemyCommBaseConfig");
        public Pet.TbTribeConfig GetTbTribeConfig() => Load<Pet.TbTribeConfig>("TbTribeConfig");
    }
}

namespace cfg.Pet
{
    /// <summary>The reroll settings: the mutation reset potion, the reroll count each luck level needs, the reroll costs.</summary>
    public class TbPetResetBaseConfig
    {
        public int MutationItem;
        public List<int> Luck = new List<int>();
        public int ItemCost;
        public int CrystalCost;
    }

    /// <summary>The odds of a luck level, per 100000: full, level 1, level 2 and level 3.</summary>
    public class PetResetRateConfig
    {
        public List<int> Rate = new List<int>();
    }

    public class TbPetResetRateConfig
    {
        public Dictionary<int, PetResetRateConfig> DataMap = new Dictionary<int, PetResetRateConfig>();
    }

    /// <summary>A pet of the bond list: its rarity, model and name.</summary>
    public class EnemyCommBaseConfig : KeyedRow
    {
        public int ETRARE;
        public int ETIMGNUMBER;
        public string ETNAME;
    }

    public class TbEnemyCommBaseConfig : KeyedTable<EnemyCommBaseConfig>
    {
    }

    public class TribeConfig : KeyedRow
    {
        public string Name;
    }

    public class TbTribeConfig : KeyedTable<TribeConfig>
    {
    }
}
