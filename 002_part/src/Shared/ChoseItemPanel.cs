/// <summary>The item picker: a kind of items of the character's bag, under a title.</summary>
public class ChoseItemPanel : PlainPanel
{
    public string Title;
    public int Kind;
    public string Uid;

    public ChoseItemPanel() : base(EUILayer.Popup)
    {
    }

    public void Open(string title, int kind, string uid)
    {
        Title = title;
        Kind = kind;
        Uid = uid;
        Open();
    }
}
