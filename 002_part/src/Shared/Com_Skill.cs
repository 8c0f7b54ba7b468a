using System;
using TMPro;
using UnityEngine;

/// <summary>A skill slot: the skill's name, the select marker, and a tap passing the skill on.</summary>
public class Com_Skill : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_skill.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Btn_Skill;
    public TextMeshProUGUI m_Txt_Name;
    public GameObject m_Obj_Select;
    private Proto_TechData m_Tech;
    private Action<object> m_OnClick;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ExportUI>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Btn_Skill = objs[0] as CustomButton;
        m_Txt_Name = objs[1] as TextMeshProUGUI;
        m_Obj_Select = objs[2] as GameObject;
        m_Btn_Skill.onClick.AddListener(() => m_OnClick?.Invoke(m_Tech));
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Skill = null;
        m_Txt_Name = null;
        m_Obj_Select = null;
        m_OnClick = null;
    }

    /// <summary>Shows the slot with the tech; a tap calls onClick with the tech.</summary>
    public void SetData(Proto_TechData tech, Action<object> onClick)
    {
        m_Tech = tech;
        m_OnClick = onClick;
        collector.gameObject.SetActive(true);
        m_Txt_Name.text = tech.Name;
        m_Obj_Select.SetActive(false);
    }
}
