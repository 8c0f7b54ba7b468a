using UnityEngine;

/// <summary>A money badge; the panels that hold one only bind it.</summary>
public class Com_Money : IUIGeneral
{
    public ReferenceCollector collector;

    public string GetResPath()
    {
        return UINameToPath.GetUiPath("Com_Money");
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ExportUI>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
    }
}
