using UnityEngine;

/// <summary>The character switcher shown on many panels.</summary>
public class Com_Mulit : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_mulit.prefab";

    public ReferenceCollector collector;

    public string GetResPath()
    {
        return RESPATH;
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
