/*
 * Checks that a panel name maps to its lowercase prefab path and that an unknown name gives null.
 */
using Xunit;

public class UINameToPathTests
{
    [Fact]
    public void KnownNameGivesItsPrefabPathAndUnknownGivesNull()
    {
        Assert.Equal("assets/res/prefabs/ui/panels/loginpanel/loginpanel.prefab", UINameToPath.GetUiPath("LoginPanel"));
        Assert.Null(UINameToPath.GetUiPath("NoSuchPanel"));
    }
}
