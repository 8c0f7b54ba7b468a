using System.Collections.Generic;
using System.Linq;

/// <summary>The skills: each skill's techs by level (index = level - 1), from the tech table.</summary>
public partial class SkillManager : Manager<SkillManager>
{
    public Dictionary<int, List<cfg.Skill.TechConfig>> SkillToTechMaps { get; } = new Dictionary<int, List<cfg.Skill.TechConfig>>();

    protected override void OnInit()
    {
        foreach (var skill in Manager<cfg.ConfigManager>.Instance.GetTbTechConfig().DataList.GroupBy(t => t.SkillId))
            SkillToTechMaps[skill.Key] = skill.OrderBy(t => t.Level).ToList();
    }
}
