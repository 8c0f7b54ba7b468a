/*
 * Binds the help box's prefab pieces from its ReferenceCollector by slot, then fills in its title
 * and text and moves it. The close button hides the collector's game object. InitGeneralObjects
 * must run before SetData or SetPosition, because both use the fields it binds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The crafting panel's help box: a title and a text at a place; its close button hides it.</summary>
public class Com_MakePanelTips : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/makepanel/com_makepaneltips.prefab";

    public ReferenceCollector collector;
    public Button m_Btn_Close;
    public TextMeshProUGUI m_Txt_Title;
    public TextMeshProUGUI m_Txt_Content;

    public string GetResPath() => RESPATH;

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var lcollector = collectorObj.GetComponent<ReferenceCollector>();
        // Without a ReferenceCollector on the object nothing is bound, and the fields keep their
        // earlier values.
        if (lcollector != null) InitGeneralObjects(lcollector);
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        // The map's order is fixed: slot 0 is the close button, 1 the title, 2 the text. A slot
        // holding another type yields null here.
        m_Btn_Close = objs[0] as Button;
        m_Txt_Title = objs[1] as TextMeshProUGUI;
        m_Txt_Content = objs[2] as TextMeshProUGUI;
        m_Btn_Close.onClick.AddListener(() => collector.gameObject.SetActive(false));
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Close = null;
        m_Txt_Title = null;
        m_Txt_Content = null;
    }

    public void SetData(string title, string content)
    {
        m_Txt_Title.text = title;
        m_Txt_Content.text = content;
    }

    public void SetPosition(Vector2 position)
    {
        ((RectTransform)collector.transform).anchoredPosition = position;
    }
}
