/// <summary>The kind of a confirm box.</summary>
public enum MessageBoxType
{
    Confirm
}
