/// <summary>The lock screen over everything.</summary>
public class ScreenLocker : PlainPanel
{
    public ScreenLocker() : base(EUILayer.Error)
    {
    }
}
