/// <summary>What the client holds about the signed-in account and its characters; other areas extend it.</summary>
public static partial class PlayerDataHolder
{
    public static string accountId;
    public static string accountPwd;
}
