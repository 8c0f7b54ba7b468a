using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A price: the currency's icon and the amount, red when the character holds less.</summary>
public class Com_Money : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_money.prefab";

    public ReferenceCollector collector;
    public Image m_Img_Icon;
    public TextMeshProUGUI m_Txt_Num;
    /// <summary>The amount last shown.</summary>
    public int m_Num;

    public string GetResPath() => RESPATH;

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var lcollector = collectorObj.GetComponent<ReferenceCollector>();
        if (lcollector != null) InitGeneralObjects(lcollector);
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        m_Img_Icon = collector.ReferenceMap[0] as Image;
        m_Txt_Num = collector.ReferenceMap[1] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Img_Icon = null;
        m_Txt_Num = null;
    }

    public void SetData(string uid, PROTO_CURRENCY type, int num)
    {
        m_Num = num;
        m_Img_Icon.LoadSpriteFromProject(Manager<RoleManager>.Instance.GetCurrenyRes(type));
        m_Txt_Num.text = num.ToString();
        m_Txt_Num.color = Manager<RoleManager>.Instance.GetCurrenyNum(uid, type) < num ? Color.red : Color.white;
    }
}
