/*
 * Panel on the Error layer with repel mode Never. Its only bound widget is the m_ScreenClickEffect
 * transform, taken from slot 0 of its ReferenceCollector.
 */
using UnityEngine;
using DG.Tweening;
using Hotfix.Core;

public class ScreenClickEffectPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/screenclickeffectpanel.prefab";

    public ReferenceCollector collector;
    public Transform m_ScreenClickEffect;

    public string GetResPath()
    {
        return RESPATH;
    }

    /// <summary>
    /// Does nothing when the object carries no ReferenceCollector.
    /// </summary>
    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var references = collector.ReferenceMap;
        // The cast yields null if slot 0 holds something other than a Transform.
        this.m_ScreenClickEffect = references[0] as UnityEngine.Transform;
    }

    /// <summary>
    /// Nulls both references so that the panel keeps no widget after teardown.
    /// </summary>
    public void ClearGeneralObjects()
    {
        this.collector = null;
        this.m_ScreenClickEffect = null;
    }
    public ScreenClickEffectPanel() : 
            base(EUILayer.Error, repleMode: EUIRepelType.Never)
    {
    }

    protected override void OnShow()
    {
    }

    private void playEffect(Vector3 worldPos)
    {
    }

    protected override void OnDestroy()
    {
    }
}
