/// <summary>The security code screen; type 1 is the back-registration of the code.</summary>
public class SecurityCodePanel : PlainPanel
{
    public string Uid;
    public int Type;

    public SecurityCodePanel() : base(EUILayer.Panel)
    {
    }

    public void Open(string uid, int type)
    {
        Uid = uid;
        Type = type;
        Open();
    }
}

/// <summary>The lock screen over everything.</summary>
public class ScreenLocker : PlainPanel
{
    public ScreenLocker() : base(EUILayer.Error)
    {
    }
}
