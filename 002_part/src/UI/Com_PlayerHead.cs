/*
 * A portrait view. It binds its button, head image, frame image, selection marker and name text
 * from the collector by position, and loads the head and frame sprites from resource paths built
 * from numbers. SetData fills the head and name from a player; SetEmpty blanks them and hides the
 * selection marker.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A portrait: the head picture, its frame, the selection frame and the name.</summary>
public class Com_PlayerHead : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_playerhead.prefab";

    public ReferenceCollector collector;
    public CustomButton button;
    public Image m_Img_Head;
    /// <summary>
    /// Another name for the head image; both read the same field.
    /// </summary>
    public Image m_Img_Icon => m_Img_Head;
    public Image m_Img_Box;
    public GameObject m_Obj_Select;
    public TextMeshProUGUI m_Txt_Name;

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
        var references = collector.ReferenceMap;
        button = references[0] as CustomButton;
        m_Img_Head = references[1] as Image;
        m_Img_Box = references[2] as Image;
        m_Obj_Select = references[3] as GameObject;
        m_Txt_Name = references[4] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        button = null;
        m_Img_Head = null;
        m_Img_Box = null;
        m_Obj_Select = null;
        m_Txt_Name = null;
    }

    public void SetEmpty()
    {
        // The frame sprite is left as it is.
        m_Img_Head.sprite = null;
        m_Txt_Name.text = "";
        m_Obj_Select.SetActive(false);
    }

    public void SetHead(int portraitId)
    {
        // Example: portraitId 12 loads "assets/res/ui/head/12.png".
        m_Img_Head.sprite = Resources.Load<Sprite>("assets/res/ui/head/" + portraitId + ".png");
    }

    public void SetBox(int type, int level)
    {
        // Example: type 2 and level 3 load "assets/res/ui/headbox/2_3.png".
        m_Img_Box.sprite = Resources.Load<Sprite>("assets/res/ui/headbox/" + type + "_" + level + ".png");
    }

    public void SetData(PlayerData player)
    {
        // Only the head and the name change; the frame and the selection marker keep their state.
        SetHead(player.head);
        m_Txt_Name.text = player.name;
    }
}
