/// <summary>The item picker: Kind 1 picks an item for the pet, 2 a gathering tool, 3 the pet's equipment.</summary>
public class ChoseItemPanel : PlainPanel
{
    public string Title;
    public int Kind;
    public string Uid;
    public int PetIndex;

    public ChoseItemPanel() : base(EUILayer.Popup)
    {
    }

    public void Open(string title, int kind, string uid, int petIndex)
    {
        Title = title;
        Kind = kind;
        Uid = uid;
        PetIndex = petIndex;
        Open();
    }
}
