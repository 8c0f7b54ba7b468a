/*
 * View wrappers for the family window's prefabs. Each one names its prefab path, binds its child
 * widgets by position from the ReferenceCollector's ReferenceMap, and drops them again in
 * ClearGeneralObjects. The list row and the member row fill their texts from a server record in
 * SetTempInfo. The activity card only exposes its texts and buttons for its owner to fill and
 * wire, while the tips popup wires its own close button. The GameObject overload of
 * InitGeneralObjects needs a ReferenceCollector on the object, and the prefab's reference order
 * must match the indices read here.
 */
using TMPro;
using UnityEngine;

/// <summary>A row of the family list: name, level, members, president and the own-family mark.</summary>
public class Com_FamilyListTemplate : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/familypanel/com_familylisttemplate.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Level;
    public TextMeshProUGUI m_Txt_People;
    public TextMeshProUGUI m_Txt_President;
    public GameObject m_Obj_Own;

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
        // The indices follow the prefab's reference order: 0 name, 1 level, 2 member count, 3
        // president, 4 own-family mark. A reference of another type makes the "as" cast give null.
        Object[] objs = collector.ReferenceMap;
        m_Txt_Name = objs[0] as TextMeshProUGUI;
        m_Txt_Level = objs[1] as TextMeshProUGUI;
        m_Txt_People = objs[2] as TextMeshProUGUI;
        m_Txt_President = objs[3] as TextMeshProUGUI;
        m_Obj_Own = objs[4] as GameObject;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Name = null;
        m_Txt_Level = null;
        m_Txt_People = null;
        m_Txt_President = null;
        m_Obj_Own = null;
    }

    public void SetTempInfo(Proto_FamilyListInfo info, int index, bool isOwnFamily)
    {
        m_Txt_Name.text = info.Name;
        m_Txt_Level.text = info.Level.ToString();
        // Shows the current count over the maximum, e.g. Num 12 and Maxnum 30 give "12/30".
        m_Txt_People.text = string.Format("{0}/{1}", info.Num, info.Maxnum);
        m_Txt_President.text = info.PresidentName;
        // The mark follows the caller's flag in both directions, so a reused row is also switched
        // off when the family is not the player's own.
        m_Obj_Own.SetActive(isOwnFamily);
    }
}

/// <summary>A row of the member list: name and rank.</summary>
public class Com_FamilyMemberListTemplate : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/familypanel/com_familymemberlisttemplate.prefab";

    /// <summary>
    /// Rank names indexed by the member's Identity, 0 to 4; the order of this array is the mapping
    /// from rank number to text.
    /// </summary>
    private static readonly string[] s_JobName = { "待审核", "成员", "骨干", "副会长", "会长" };

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Job;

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
        m_Txt_Name = collector.ReferenceMap[0] as TextMeshProUGUI;
        m_Txt_Job = collector.ReferenceMap[1] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Name = null;
        m_Txt_Job = null;
    }

    public void SetTempInfo(Proto_FamilyMemberInfo info, int index)
    {
        m_Txt_Name.text = info.Name;
        // Identity indexes s_JobName directly, so a value below 0 or above 4 throws
        // IndexOutOfRangeException.
        m_Txt_Job.text = s_JobName[info.Identity];
    }
}

/// <summary>A family activity card: title, text, its enter button and its rules button.</summary>
public class Com_FamilyActivityTemplate : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/familypanel/com_familyactivitytemplate.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Title;
    public TextMeshProUGUI m_Txt_Message;
    public CustomButton m_Btn_Submit;
    public CustomButton m_Btn_Detail;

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
        // The order is title, message, enter button, rules button. The card sets no texts and adds
        // no listeners itself, so its owner fills and wires them after binding.
        Object[] objs = collector.ReferenceMap;
        m_Txt_Title = objs[0] as TextMeshProUGUI;
        m_Txt_Message = objs[1] as TextMeshProUGUI;
        m_Btn_Submit = objs[2] as CustomButton;
        m_Btn_Detail = objs[3] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Title = null;
        m_Txt_Message = null;
        m_Btn_Submit = null;
        m_Btn_Detail = null;
    }
}

/// <summary>A rules popup with a title and a text; its close button hides it.</summary>
public class Com_Tips : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_tips.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Title;
    public TextMeshProUGUI m_Txt_Message;
    public CustomButton m_Btn_Close;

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
        Object[] objs = collector.ReferenceMap;
        m_Txt_Title = objs[0] as TextMeshProUGUI;
        m_Txt_Message = objs[1] as TextMeshProUGUI;
        m_Btn_Close = objs[2] as CustomButton;
        // The listener captures the collector parameter rather than the field, so it still hides
        // the popup after ClearGeneralObjects has nulled the fields.
        m_Btn_Close.onClick.AddListener(() => collector.gameObject.SetActive(false));
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Title = null;
        m_Txt_Message = null;
        m_Btn_Close = null;
    }
}
