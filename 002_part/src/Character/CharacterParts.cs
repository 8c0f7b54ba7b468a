using System;
using Google.Protobuf.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>One tech of the selected skill: its name, a lock when it is not usable yet, and the selection frame.</summary>
public class Com_Tech : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_tech.prefab";

    public ReferenceCollector collector;
    public Image m_Img_Select;
    public TextMeshProUGUI m_Txt_Name;
    public GameObject m_Obj_Lock;
    private MagicData m_Magic;
    private Proto_TechData m_Tech;
    private Action<MagicData, Proto_TechData> m_OnClick;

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
        m_Img_Select = collector.ReferenceMap[0] as Image;
        m_Txt_Name = collector.ReferenceMap[1] as TextMeshProUGUI;
        m_Obj_Lock = collector.ReferenceMap[2] as GameObject;
        collector.GetComponent<CustomButton>().onClick.AddListener(OnClickBtn);
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_OnClick = null;
    }

    /// <summary>Shows the tech (an empty one hides the slot); a tap calls onClick with the skill and the tech.</summary>
    public void SetData(string uid, MagicData magic, Proto_TechData tech, Action<MagicData, Proto_TechData> onClick)
    {
        m_Magic = magic;
        m_Tech = tech;
        m_OnClick = onClick;
        collector.gameObject.SetActive(tech != null);
        m_Img_Select.gameObject.SetActive(false);
        if (tech == null) return;
        m_Txt_Name.text = tech.Name;
        m_Obj_Lock.SetActive(!tech.Use);
    }

    /// <summary>A tap on an empty tech does nothing.</summary>
    public void OnClickBtn()
    {
        if (m_Tech == null) return;
        m_OnClick?.Invoke(m_Magic, m_Tech);
    }
}

/// <summary>A gathering page tab: its toggle, the on-state look, the level label and a red dot.</summary>
public class Com_CollectionMenu : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/collectionpanel/com_collectionmenu.prefab";

    public ReferenceCollector collector;
    public CustomToggle Toggle;
    public GameObject m_Obj_On;
    public GameObject m_Obj_Dot;
    public TextMeshProUGUI m_Txt_Level;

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
        Toggle = collector.ReferenceMap[0] as CustomToggle;
        m_Obj_On = collector.ReferenceMap[1] as GameObject;
        m_Obj_Dot = collector.ReferenceMap[2] as GameObject;
        m_Txt_Level = collector.ReferenceMap[3] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        Toggle = null;
    }

    public void SetOnClickTogge(bool isOn)
    {
        m_Obj_On.SetActive(isOn);
    }
}

/// <summary>A row of the gathering page: its value text.</summary>
public class Com_CollenctTable : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/collectionpanel/com_collencttable.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Value;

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
        m_Txt_Value = collector.ReferenceMap[0] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Value = null;
    }
}

/// <summary>The skill learning screen.</summary>
public class SkillLearnPanel : PlainPanel
{
    public SkillLearnPanel() : base(EUILayer.Panel)
    {
    }
}

/// <summary>The gathering manual, shown at the character's page levels.</summary>
public class collectionTipPanel : PlainPanel
{
    public RepeatedField<int> Levels;

    public collectionTipPanel() : base(EUILayer.Popup)
    {
    }

    public void Open(RepeatedField<int> levels)
    {
        Levels = levels;
        Open();
    }
}

/// <summary>Buys or adds gathering time for the character.</summary>
public class CollectTimePanel : PlainPanel
{
    public string Uid;
    public Proto_SC_AREA Info;

    public CollectTimePanel() : base(EUILayer.Popup)
    {
    }

    public void Open(string uid, Proto_SC_AREA info)
    {
        Uid = uid;
        Info = info;
        Open();
    }
}

/// <summary>Shows a head icon by id (as Com_PlayerHead does).</summary>
public class ResourceManagerHotfix : Manager<ResourceManagerHotfix>
{
    public void SetPlayerHeadIcon(Image image, uint headId)
    {
        image.sprite = Resources.Load<Sprite>("assets/res/ui/head/" + headId + ".png");
    }
}
