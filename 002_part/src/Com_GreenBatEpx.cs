/*
 * Drives a progress bar made of a Slider on the collector's object and a text field from
 * ReferenceMap. SetData shows a count against a maximum, or a full bar when capped.
 * SetPersentsData shows the same fill with a percentage label. Both need InitGeneralObjects to
 * have found the Slider first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class Com_GreenBatEpx : IUIGeneral
{
    private UnityEngine.UI.Slider m_Slider;

    public const string RESPATH = "assets/res/prefabs/ui/common/com_greenbatepx.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Value;

    /// <summary>
    /// max of -1 means the level is capped: the bar is filled and shows "MAX". Otherwise value is
    /// shown against max, e.g. 40 and 200 give "40/200".
    /// </summary>
    public void SetData(long value, long max)
    {
        m_Slider.minValue = 0;
        if (max != -1)
        {
            m_Slider.maxValue = max;
            m_Slider.value = value;
            m_Txt_Value.text = $"{value}/{max}";
        }
        else
        {
            // Using 1 of 1 fills the bar whatever range it held before.
            m_Slider.maxValue = 1;
            m_Slider.value = 1;
            m_Txt_Value.text = "MAX";
        }
    }

    /// <summary>
    /// Shows value over max as a percentage with two decimals, e.g. 50 and 200 give "25.00%". The
    /// slider range is set to max as given.
    /// </summary>
    public void SetPersentsData(float value, float max)
    {
        m_Slider.minValue = 0;
        m_Slider.maxValue = max;
        m_Slider.value = value;
        float percents = value / max *100;
        m_Txt_Value.text = percents.ToString("F2")+"%";
    }
    
    private void OnInit()
    {
        // The Slider is looked up on the root rather than listed in ReferenceMap; it is null if
        // the root has none.
        m_Slider = collector.gameObject.GetComponent<UnityEngine.UI.Slider>();
    }

    private void OnClear()
    {
        m_Slider = null;
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector lcollector = collectorObj.GetComponent<ReferenceCollector>();
        if (lcollector != null)
        {
            InitGeneralObjects(lcollector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Txt_Value = objs[0] as TextMeshProUGUI;
        OnInit();
    }

    public void ClearGeneralObjects()
    {
        OnClear();
        collector = null;
        m_Txt_Value = null;
    }
}
