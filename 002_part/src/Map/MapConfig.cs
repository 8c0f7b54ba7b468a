using System.Collections.Generic;
using System.Linq;

namespace cfg
{
    public partial class ConfigManager
    {
        public Map.TbWarpConfig GetTbWarpConfig() => Load<Map.TbWarpConfig>("TbWarpConfig");
        public Map.TbMapInfoConfig GetTbMapInfoConfig() => Load<Map.TbMapInfoConfig>("TbMapInfoConfig");
    }
}

namespace cfg.Map
{
    /// <summary>A warp: stepping on the cell of the first floor leads to the cell of the second.</summary>
    public class WarpConfig
    {
        public int Id;
        public int FromMapId, FromX, FromY;
        public int ToMapId, ToX, ToY;
    }

    public class TbWarpConfig : Table<WarpConfig>
    {
    }

    /// <summary>The walk value (a MapHit) of a ground picture that has no picture metadata.</summary>
    public class MapInfoConfig
    {
        public int Id;
        public int Hit;
    }

    public class TbMapInfoConfig : Table<MapInfoConfig>
    {
        private Dictionary<int, MapInfoConfig> m_ById;

        /// <summary>Looked up from the loading thread too, so the index is built once, whole.</summary>
        public MapInfoConfig GetOrDefault(int id)
        {
            Dictionary<int, MapInfoConfig> byId = m_ById ??= DataList.ToDictionary(row => row.Id);
            return byId.TryGetValue(id, out MapInfoConfig row) ? row : null;
        }
    }
}
