using System.Collections.Generic;

namespace cfg
{
    public partial class ConfigManager
    {
        public Skill.TbJobsConfig GetTbJobsConfig() => Load<Skill.TbJobsConfig>("TbJobsConfig");
        public Other.TbAreaBaseConfig GetTbAreaBaseConfig() => Load<Other.TbAreaBaseConfig>("TbAreaBaseConfig");
    }
}

namespace cfg.Skill
{
    /// <summary>A job: its flag sprite name (may be empty) and its name, keyed by the job id.</summary>
    public class JobsConfig : KeyedRow
    {
        public string JOBFLG;
        public string JOBSNAME;
    }

    public class TbJobsConfig : KeyedTable<JobsConfig>
    {
    }
}

namespace cfg.Other
{
    /// <summary>Gathering: the level it opens at, the tip below it and the level cap by job (job % 10).</summary>
    public class TbAreaBaseConfig
    {
        public int OpenLevel;
        public string OpenLevelTip;
        public List<int> JobMax = new List<int>();
    }
}
