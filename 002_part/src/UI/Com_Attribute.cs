using UnityEngine;

/// <summary>An element badge; the creation screen only binds it.</summary>
public class Com_Attribute : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_attribute.prefab";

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
