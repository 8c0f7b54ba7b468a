using UnityEngine;
using UnityEngine.UI;

/// <summary>The model frame of a character or pet preview.</summary>
public class Com_PetAnimator : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_petanimator.prefab";

    public ReferenceCollector collector;
    public Image m_Img_Model;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ExportUI>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        m_Img_Model = collector.ReferenceMap[0] as Image;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Img_Model = null;
    }

    public CharacterDisplayer ToCharacterDisplayer()
    {
        return new CharacterDisplayer(m_Img_Model);
    }
}

/// <summary>Where a preview draws: the model image.</summary>
public class CharacterDisplayer
{
    public readonly Image Model;

    public CharacterDisplayer(Image model)
    {
        Model = model;
    }
}

/// <summary>Turns a preview through its eight directions.</summary>
public class UIDisplaySys
{
    public int Direction { get; private set; }

    public void Rotate(bool clockwise)
    {
        Direction = (Direction + (clockwise ? 1 : 7)) % 8;
    }
}

/// <summary>A character or pet model shown in a panel: its animation id drawn in the displayer.</summary>
public class UICharacterEntity
{
    private CharacterDisplayer m_Displayer;

    public UICharacterEntity(CharacterDisplayer displayer)
    {
        m_Displayer = displayer;
    }

    public UIDisplaySys UIDisplaySys { get; } = new UIDisplaySys();
    public int CharacterId { get; private set; }

    public void SetData(int characterId, bool loop, int action = 0)
    {
        CharacterId = characterId;
        m_Displayer.Model.sprite = Resources.Load<Sprite>("assets/res/character/" + characterId + ".png");
    }

    public void Destroy()
    {
        if (m_Displayer.Model != null) m_Displayer.Model.sprite = null;
        m_Displayer = null;
    }
}
