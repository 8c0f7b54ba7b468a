using TMPro;
using UnityEngine.UI;

/// <summary>The game's button: a Button with the game's own look.</summary>
public class CustomButton : Button
{
}

/// <summary>The game's toggle: labels for the on and off states and a caller-defined tag.</summary>
public class CustomToggle : Toggle
{
    public TextMeshProUGUI Txt_Name;
    public TextMeshProUGUI Txt_UnName;
    public int SignInt;

    public bool IsOn
    {
        get { return isOn; }
        set { isOn = value; }
    }
}

/// <summary>The game's dropdown, turned by Rotation_Z degrees to fit its panel.</summary>
public class TMP_CustomDropdown : TMP_Dropdown
{
    public float Rotation_Z;
}
