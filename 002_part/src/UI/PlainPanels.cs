using UnityEngine;

/// <summary>
/// A panel that the client opens but whose content is not among these scripts: it loads the empty
/// view at its UINameToPath path.
/// </summary>
public abstract class PlainPanel : UIPanel, IUIGeneral
{
    protected PlainPanel(EUILayer layer) : base(layer)
    {
    }

    public string GetResPath()
    {
        return UINameToPath.GetUiPath(GetType().Name);
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
    }

    public void ClearGeneralObjects()
    {
    }
}

public class LoginPanel : PlainPanel
{
    public LoginPanel() : base(EUILayer.Normal)
    {
    }
}

public class RechargePanel : PlainPanel
{
    public string Uid;

    public RechargePanel() : base(EUILayer.Panel)
    {
    }

    public void Open(string uid)
    {
        Uid = uid;
        Open();
    }
}

public class NoticePanel : PlainPanel
{
    public NoticePanel() : base(EUILayer.Panel)
    {
    }
}

public class LoadingPanel : PlainPanel
{
    public LoadingPanel() : base(EUILayer.Error)
    {
    }
}
