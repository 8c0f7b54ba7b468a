using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A price: the currency's icon and the amount, coloured by whether the character can pay it.</summary>
public class Com_Money : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_money.prefab";

    public ReferenceCollector collector;
    public Image m_Img_Icon;
    public TextMeshProUGUI m_Txt_Num;
    public int m_Num;
    public bool IsFlag;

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
        m_Txt_Num = collector.ReferenceMap[1] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
    }

    /// <summary>IsFlag tells whether uid holds num of the currency; affordable amounts show in enoughColor, others red.</summary>
    public void SetData(string uid, PROTO_CURRENCY currency, int num, bool showColor = true, string enoughColor = "#FFFFFF")
    {
        m_Num = num;
        IsFlag = Manager<RoleManager>.Instance.GetCurrenyNum(uid, currency) >= num;
        m_Img_Icon.LoadSpriteFromProject(Manager<RoleManager>.Instance.GetCurrenyRes(currency));
        m_Txt_Num.text = num.ToString();
        if (showColor) m_Txt_Num.color = IsFlag && ColorUtility.TryParseHtmlString(enoughColor, out Color color) ? color : Color.red;
    }
}
