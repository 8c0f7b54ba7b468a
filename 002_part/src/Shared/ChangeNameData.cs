/// <summary>What a name box names.</summary>
public class ChangeNameData
{
    public enum ChangeNameType
    {
        BPName
    }
}
