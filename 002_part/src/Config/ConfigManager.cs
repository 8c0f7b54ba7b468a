/*
 * Reads each config table on demand from a JSON file in a static folder and caches it for the life
 * of the manager instance. A typed getter passes the table's name, and Load lower-cases that name
 * into the file name, creates an empty table and fills its public fields from the file with
 * Json.NET. It stores the table so later calls get the same object. ConfigFolder must be set
 * before the first getter runs, because Path.Combine throws on a null folder.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace cfg
{
    /// <summary>A config table: its rows in file order.</summary>
    public class Table<TRow>
    {
        /// <summary>
        /// A public field, so Json.NET fills it from the file's DataList array; a new table starts
        /// with it empty.
        /// </summary>
        public List<TRow> DataList = new List<TRow>();
    }

    /// <summary>Loads each config table from its JSON file (the table's name, lower case) in the config folder, once.</summary>
    public partial class ConfigManager : Manager<ConfigManager>
    {
        public static string ConfigFolder;

        private readonly Dictionary<string, object> m_Tables = new Dictionary<string, object>();

        private T Load<T>(string name) where T : new()
        {
            if (!m_Tables.TryGetValue(name, out object table))
            {
                // For example, "TbItemConfig" becomes <ConfigFolder>/tbitemconfig.json, while the
                // cache key keeps the name's original case.
                string path = Path.Combine(ConfigFolder, name.ToLowerInvariant() + ".json");
                m_Tables[name] = table = new T();
                // PopulateObject fills the existing instance rather than creating one, so the file
                // must hold a JSON object whose DataList array supplies the rows.
                JsonConvert.PopulateObject(File.ReadAllText(path), table);
            }
            return (T)table;
        }

        public Player.TbNamePreConfig GetTbNamePreConfig() => Load<Player.TbNamePreConfig>("TbNamePreConfig");
        public Player.TbNameMidConfig GetTbNameMidConfig() => Load<Player.TbNameMidConfig>("TbNameMidConfig");
        public Player.TbNameEndConfig GetTbNameEndConfig() => Load<Player.TbNameEndConfig>("TbNameEndConfig");
        public Item.TbItemConfig GetTbItemConfig() => Load<Item.TbItemConfig>("TbItemConfig");
        public Item.TbItemTypeConfig GetTbItemTypeConfig() => Load<Item.TbItemTypeConfig>("TbItemTypeConfig");
        public Item.TbCurrencyTypeConfig GetTbCurrencyTypeConfig() => Load<Item.TbCurrencyTypeConfig>("TbCurrencyTypeConfig");
        public Message.TbMsgConfig GetTbMsgConfig() => Load<Message.TbMsgConfig>("TbMsgConfig");
    }
}

namespace cfg.Player
{
    public class NameConfig
    {
        public string Name;
    }

    public class TbNamePreConfig : Table<NameConfig>
    {
    }

    public class TbNameMidConfig : Table<NameConfig>
    {
    }

    public class TbNameEndConfig : Table<NameConfig>
    {
    }
}

namespace cfg.Common
{
}
