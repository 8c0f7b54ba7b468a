/*
 * Declares the row shapes of the item, item-type, currency-type and message tables. Each is a
 * KeyedRow found by Id through its own KeyedTable subclass. Json.NET fills these public fields by
 * name from each table's file, so a field's name has to match its JSON key.
 */
namespace cfg.Item
{
    public class ItemConfig : KeyedRow
    {
        public string Label;
        public int Imagenumber;
        public int Type;
        public string Secretname;
        public int Level;
        /// <summary>
        /// Each pair holds two bounds exactly as the file gives them; nothing here checks their
        /// order.
        /// </summary>
        public int DurabilityMin, DurabilityMax;
        public int Exp1, Exp2;
        public bool Dropatlogout, Vanishatdrop;
        public int AttackMin, AttackMax, DefenceMin, DefenceMax, AgilityMin, AgilityMax, MagicMin, MagicMax;
        public int RecoveryMin, RecoveryMax, PoisonMin, PoisonMax, SleepMin, SleepMax, StoneMin, StoneMax;
        public int DrunkMin, DrunkMax, ConfusionMin, ConfusionMax, AmnesiaMin, AmnesiaMax, CriticalMin, CriticalMax;
        public int CounterMin, CounterMax, HitrateMin, HitrateMax, AvoidMin, AvoidMax, HpMin, HpMax, FpMin, FpMax;
        public int CharismaMin, CharismaMax, AdmMin, AdmMax, RssMin, RssMax;
    }

    /// <summary>
    /// The empty subclasses give each table its own type, which is the type ConfigManager's Load
    /// creates, caches and casts back to.
    /// </summary>
    public class TbItemConfig : KeyedTable<ItemConfig>
    {
    }

    /// <summary>An item type's name, keyed by ItemConfig.Type.</summary>
    public class ItemTypeConfig : KeyedRow
    {
        public string Name;
    }

    public class TbItemTypeConfig : KeyedTable<ItemTypeConfig>
    {
    }

    /// <summary>A currency's sprite name and display name (row 0 crystal, row 1 gold).</summary>
    public class CurrencyTypeConfig : KeyedRow
    {
        public string Image;
        public string Name;
    }

    public class TbCurrencyTypeConfig : KeyedTable<CurrencyTypeConfig>
    {
    }
}

namespace cfg.Message
{
    public class MsgConfig : KeyedRow
    {
        public string Msg;
    }

    public class TbMsgConfig : KeyedTable<MsgConfig>
    {
    }
}

namespace cfg.Store
{
}
