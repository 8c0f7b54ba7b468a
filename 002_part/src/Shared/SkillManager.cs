using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>The skills: each skill's techs by level (index = level - 1), from the tech table; shows a skill's tip.</summary>
public class SkillManager : Manager<SkillManager>
{
    public Dictionary<int, List<cfg.Skill.TechConfig>> SkillToTechMaps { get; } = new Dictionary<int, List<cfg.Skill.TechConfig>>();

    protected override void OnInit()
    {
        foreach (var skill in Manager<cfg.ConfigManager>.Instance.GetTbTechConfig().DataList.GroupBy(t => t.SkillId))
            SkillToTechMaps[skill.Key] = skill.OrderBy(t => t.Level).ToList();
    }

    public void ShowSkill(Proto_TechData tech, Vector2 pos)
    {
        UIManager.GetUIPanel<SkillTipPanel>().Open(tech, pos);
    }
}

/// <summary>The tip of a skill at a position: its name and its description; a tap on the background closes it.</summary>
public class SkillTipPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/skilltippanel.prefab";

    private UnityEngine.UI.Button m_Btn_Bg;
    private RectTransform m_Tran_Main;
    private TextMeshProUGUI m_Txt_Name;
    private TextMeshProUGUI m_Txt_Memo;
    private Proto_TechData m_Tech;
    private Vector2 m_Pos;

    public SkillTipPanel() : base(EUILayer.tip)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Btn_Bg = objs[0] as UnityEngine.UI.Button;
        m_Tran_Main = objs[1] as RectTransform;
        m_Txt_Name = objs[2] as TextMeshProUGUI;
        m_Txt_Memo = objs[3] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        m_Btn_Bg = null;
        m_Tran_Main = null;
        m_Txt_Name = null;
        m_Txt_Memo = null;
    }

    public void Open(Proto_TechData tech, Vector2 pos)
    {
        m_Tech = tech;
        m_Pos = pos;
        Open();
        // Open on an open tip only shows it again, so it is refilled here.
        m_Tran_Main.anchoredPosition = m_Pos;
        m_Txt_Name.text = m_Tech.Name;
        m_Txt_Memo.text = m_Tech.Memo;
    }

    protected override void OnShow()
    {
        m_Btn_Bg.onClick.AddListener(Close);
    }
}
