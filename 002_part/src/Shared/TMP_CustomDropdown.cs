using TMPro;

/// <summary>The game's dropdown: Rotation_Z turns its arrow and list (degrees).</summary>
public class TMP_CustomDropdown : TMP_Dropdown
{
    public float Rotation_Z { get; set; }
}
