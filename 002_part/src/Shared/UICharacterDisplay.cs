/*
 * Shows a character model in a UI frame: Com_UICharacterDisplay binds the prefab's model Image.
 * UICharacterDisplay, built on that Image, records the character, weapon, body, action and facing,
 * and sets the sprite loaded for the character id.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ActionType
{
    Stand,
    Attack
}

/// <summary>The eight directions a model faces, turning clockwise.</summary>
public enum Direction
{
    Down,
    LeftDown,
    Left,
    LeftUp,
    Up,
    RightUp,
    Right,
    RightDown
}

/// <summary>The frame a character model is shown in.</summary>
public class Com_UICharacterDisplay : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_uicharacterdisplay.prefab";

    public ReferenceCollector collector;
    public Image m_Img_Model;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        // The first reference must be the model Image; otherwise the field is null.
        m_Img_Model = collector.ReferenceMap[0] as Image;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Img_Model = null;
    }
}

/// <summary>A character model shown in a Com_UICharacterDisplay: its model (with weapon and body), action and direction.</summary>
public class UICharacterDisplay
{
    private Image m_Model;

    public uint CharacterId { get; private set; }
    public uint WeaponId { get; private set; }
    public uint BodyId { get; private set; }
    public ActionType Action { get; private set; }
    public Direction Direction { get; private set; } = Direction.Down;

    public static UICharacterDisplay Create(Com_UICharacterDisplay view, bool loop, object owner = null)
    {
        return new UICharacterDisplay { m_Model = view.m_Img_Model };
    }

    public void SetCharacter(uint id, uint weapon = 0, uint body = 0)
    {
        CharacterId = id;
        WeaponId = weapon;
        BodyId = body;
        // Only the character id picks the sprite; the weapon and body ids are just kept.
        m_Model.sprite = Resources.Load<Sprite>("assets/res/character/" + id + ".png");
    }

    public void Play(ActionType action, Direction direction)
    {
        // Only records the action and facing; the sprite is not changed.
        Action = action;
        Direction = direction;
    }

    /// <summary>Turns the model one direction, clockwise or back.</summary>
    public void Rotate(bool clockwise)
    {
        // Adding 7 modulo 8 steps back one: Down (0) turning back gives RightDown (7), and
        // RightDown turning clockwise wraps to Down.
        Direction = (Direction)(((int)Direction + (clockwise ? 1 : 7)) % 8);
    }

    public void Destroy()
    {
        // The null check lets Destroy run twice.
        if (m_Model != null) m_Model.sprite = null;
        m_Model = null;
    }
}
