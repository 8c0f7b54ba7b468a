using TMPro;
using UnityEngine.UI;

/// <summary>The game's button: a Button with the game's own look.</summary>
public class CustomButton : Button
{
    public TextMeshProUGUI Title;

    /// <summary>Greys the button out and stops it taking clicks, or brings it back.</summary>
    public void SetGray(bool gray)
    {
        interactable = !gray;
        if (image != null) image.color = gray ? UnityEngine.Color.gray : UnityEngine.Color.white;
    }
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
        set
        {
            // Setting it always notifies, also when the value stays as it was.
            if (isOn == value) onValueChanged.Invoke(value);
            else isOn = value;
        }
    }
}
