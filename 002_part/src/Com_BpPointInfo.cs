/*
 * Binds one stat row of a prefab to its name label, value label and arrow image, and shows a base
 * value with an optional signed bonus. InitGeneralObjects must run before NameText or SetValue,
 * because both write through the bound references.
 */
using Moli;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Com_BpPointInfo : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/roleinfopanel/com_bppointinfo.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_NameText;
    public TextMeshProUGUI m_Txt_Value;
    public Image m_Img_JianTou;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    /// <summary>
    /// Reads the references by position, so indices 0, 1 and 2 of ReferenceMap must hold the name
    /// text, the value text and the arrow image in that order; an element of another type becomes
    /// null through the as cast.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] objs = collector.ReferenceMap;
        m_Txt_NameText = objs[0] as TextMeshProUGUI;
        m_Txt_Value = objs[1] as TextMeshProUGUI;
        m_Img_JianTou = objs[2] as Image;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_NameText = null;
        m_Txt_Value = null;
        m_Img_JianTou = null;
    }

    public string NameText { set { m_Txt_NameText.text = value; } }

    /// <summary>
    /// A zero addValue shows only the base value and hides the arrow. Otherwise the sign picks the
    /// arrow sprite and the bonus is added in a colored tag, e.g. (50, -3) shows "50" followed by a
    /// colored "-3".
    /// </summary>
    public void SetValue(int value, int addValue)
    {
        if (addValue == 0)
        {
            m_Txt_Value.text = value.ToString();
            m_Img_JianTou.gameObject.SetActive(false);
        }
        else if (addValue > 0)
        {
            m_Txt_Value.text = string.Format("{0}<color=#EC630E>+{1}</color>", value, addValue);
            m_Img_JianTou.LoadSpriteFromProject("assets/res/art/ui/atlastex/Pet/icon_ascension.png");
            m_Img_JianTou.gameObject.SetActive(true);
        }
        else
        {
            m_Txt_Value.text = string.Format("{0}<color=#EC630E>-{1}</color>", value, System.Math.Abs(addValue));
            m_Img_JianTou.LoadSpriteFromProject("assets/res/art/ui/atlastex/Pet/icon_debuffs.png");
            m_Img_JianTou.gameObject.SetActive(true);
        }
    }
}
