using UnityEngine;

/// <summary>A help tip on a panel.</summary>
public class Com_Tips : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_tips.prefab";

    public ReferenceCollector collector;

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
    }

    public void ClearGeneralObjects()
    {
        collector = null;
    }
}
