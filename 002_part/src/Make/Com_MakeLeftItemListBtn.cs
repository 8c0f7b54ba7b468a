using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A row of the crafting panel's left list: a recipe, or an item to repair, identify or refine.</summary>
public class Com_MakeLeftItemListBtn : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/makepanel/com_makeleftitemlistbtn.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Button;
    public Image m_Img_Icon;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Level;
    public GameObject m_Obj_Select;

    private Proto_ItemData m_Data;
    private int m_Index;
    private int m_ChildIndex;

    public string GetResPath() => RESPATH;

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var lcollector = collectorObj.GetComponent<ReferenceCollector>();
        if (lcollector != null) InitGeneralObjects(lcollector);
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Button = collector.GetComponent<CustomButton>();
        m_Img_Icon = objs[0] as Image;
        m_Txt_Name = objs[1] as TextMeshProUGUI;
        m_Txt_Level = objs[2] as TextMeshProUGUI;
        m_Obj_Select = objs[3] as GameObject;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Button = null;
        m_Img_Icon = null;
        m_Txt_Name = null;
        m_Txt_Level = null;
        m_Obj_Select = null;
    }

    /// <summary>A list row: calls back with its item and row.</summary>
    public void Init(Action<Proto_ItemData, int> onClick)
    {
        m_Button.onClick.AddListener(() => onClick(m_Data, m_Index));
    }

    /// <summary>A recipe row: calls back with its recipe, group and place in the group.</summary>
    public void Init(Action<Proto_ItemData, int, int> onClick)
    {
        m_Button.onClick.AddListener(() => onClick(m_Data, m_Index, m_ChildIndex));
    }

    /// <summary>An item row; a gem row also shows its pile.</summary>
    public void SetData(Proto_ItemData data, int index, bool isGem = false)
    {
        m_Data = data;
        m_Index = index;
        Manager<ItemManager>.Instance.LoadSprite(m_Img_Icon, (uint)data.Grano);
        m_Txt_Name.text = isGem ? $"{data.Name}×{data.Pile}" : data.Name;
        m_Txt_Level.text = $"Lv.{data.Level}";
    }

    /// <summary>A recipe row of a group of the given level.</summary>
    public void SetData(Proto_ItemData data, int treeIndex, int childIndex, int level)
    {
        SetData(data, treeIndex);
        m_ChildIndex = childIndex;
        m_Txt_Level.text = $"Lv.{level}";
    }

    public void SetItemSelected(bool selected, MakeViewType type)
    {
        m_Obj_Select.SetActive(selected);
    }
}
