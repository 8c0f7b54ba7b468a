using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A skill slot: the skill's icon and name, or the "learn" entry; a tap calls back.</summary>
public class Com_Skill : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_skill.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Button;
    public Image m_Img_Icon;
    public TextMeshProUGUI m_Txt_Name;
    public GameObject m_Obj_Select;
    public GameObject m_Obj_Add;
    private object m_Param;
    private Action<object> m_OnClick;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        m_Img_Icon = collector.ReferenceMap[0] as Image;
        m_Txt_Name = collector.ReferenceMap[1] as TextMeshProUGUI;
        m_Obj_Select = collector.ReferenceMap[2] as GameObject;
        m_Obj_Add = collector.ReferenceMap[3] as GameObject;
        m_Button = collector.GetComponent<CustomButton>();
        m_Button.onClick.AddListener(OnClickSkill);
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Button = null;
        m_OnClick = null;
    }

    public void SetEnable(bool enable)
    {
        m_Button.interactable = enable;
    }

    /// <summary>Shows the skill; a tap calls onClick with it. The drag image is the one the slots share.</summary>
    public void SetData(MagicData magic, Image dragImg, Action<object> onClick)
    {
        Show(magic, onClick);
        m_Img_Icon.LoadSpriteFromProject("assets/res/art/ui/atlastex/skill/" + magic.skillId + ".png");
        m_Txt_Name.text = magic.name;
    }

    /// <summary>Shows the slot as the "learn" entry; a tap calls onClick.</summary>
    public void Add(Action<object> onClick)
    {
        Show(null, onClick);
        m_Img_Icon.sprite = null;
        m_Txt_Name.text = "";
    }

    public void OnClickSkill()
    {
        m_OnClick?.Invoke(m_Param);
    }

    private void Show(object param, Action<object> onClick)
    {
        m_Param = param;
        m_OnClick = onClick;
        collector.gameObject.SetActive(true);
        m_Obj_Add.SetActive(param == null);
        m_Obj_Select.SetActive(false);
    }
}
