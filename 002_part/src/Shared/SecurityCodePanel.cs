/// <summary>The security code screen: type 1 sets a new code, type 0 unlocks the item or pet at index.</summary>
public class SecurityCodePanel : PlainPanel
{
    public string Uid;
    public int Type;
    public bool Flag;
    public int Index;

    public SecurityCodePanel() : base(EUILayer.Popup)
    {
    }

    public void Open(string uid, int type, bool flag = true, int index = 0)
    {
        Uid = uid;
        Type = type;
        Flag = flag;
        Index = index;
        Open();
    }
}
