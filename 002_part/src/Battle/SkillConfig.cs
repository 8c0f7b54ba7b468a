namespace cfg
{
    public partial class ConfigManager
    {
        public Skill.TbSkillConfig GetTbSkillConfig() => Load<Skill.TbSkillConfig>("TbSkillConfig");
        public Skill.TbTechConfig GetTbTechConfig() => Load<Skill.TbTechConfig>("TbTechConfig");
    }

    /// <summary>How a tech is played: a weapon's attack, a plain one, or nothing.</summary>
    public enum SKILLACTION_CONFIG
    {
        NORMAL,
        KNIFF,
        BOW,
        BOOMERANG,
        NO_ACTION
    }

    /// <summary>What is shown before a tech plays: nothing, or the field's flash.</summary>
    public enum PREVEFFECT_CONFIG
    {
        NONE,
        SHINE
    }
}

namespace cfg.Skill
{
    public class SkillConfig : KeyedRow
    {
        public string Name;
    }

    public class TbSkillConfig : KeyedTable<SkillConfig>
    {
    }

    /// <summary>A skill's tech at a level; CheckWeapon plays the action of the weapon held instead of Action.</summary>
    public class TechConfig : KeyedRow
    {
        public int SkillId;
        public int Level;
        public PREVEFFECT_CONFIG PrevEffect;
        public bool CheckWeapon;
        public SKILLACTION_CONFIG Action;
    }

    public class TbTechConfig : Table<TechConfig>
    {
    }
}
