using UnityEngine;

public partial class ScreenTransitionPanel
{
    /// <summary>The last capture of the screen; a blank screen-sized one until the first capture.</summary>
    public static Texture2D captureTextureWhite = new Texture2D(Screen.width, Screen.height);
}
