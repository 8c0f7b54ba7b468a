/*
 * Binds the item tooltip's attribute rows from a ReferenceCollector: each attribute gets a row
 * GameObject and a value text. It can be bound from a GameObject that carries the collector, or
 * directly from a collector such as an embedded sub-view's. The collector is kept until
 * ClearGeneralObjects drops it.
 */
using TMPro;
using UnityEngine;

/// <summary>The tooltip's attribute rows: a value text and its row per attribute; the panel fills them.</summary>
public class Com_ItemAttributes : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/iteminfopanel/com_itemattributes.prefab";

    /// <summary>
    /// The collector of the last bind; it is null before the first bind and again after
    /// ClearGeneralObjects.
    /// </summary>
    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_AttackPower, m_Txt_DefencePower, m_Txt_Agility, m_Txt_MagicPower, m_Txt_Recovery;
    public TextMeshProUGUI m_Txt_Poison, m_Txt_Sleep, m_Txt_Stone, m_Txt_Drunk, m_Txt_Confusion, m_Txt_Amnesia;
    public TextMeshProUGUI m_Txt_Critical, m_Txt_Counter, m_Txt_Hitrate, m_Txt_Avoid, m_Txt_HP, m_Txt_MP, m_Txt_Charm, m_Txt_Adm, m_Txt_Rss;
    public GameObject m_Obj_AttackPower, m_Obj_DefencePower, m_Obj_Agility, m_Obj_MagicPower, m_Obj_Recovery;
    public GameObject m_Obj_Poison, m_Obj_Sleep, m_Obj_Stone, m_Obj_Drunk, m_Obj_Confusion, m_Obj_Amnesia;
    public GameObject m_Obj_Critical, m_Obj_Counter, m_Obj_Hitrate, m_Obj_Avoid, m_Obj_HP, m_Obj_MP, m_Obj_Charm, m_Obj_Adm, m_Obj_Rss;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        // This delegates to the collector overload, so both ways of binding read the same order.
        // An object without a ReferenceCollector fails here with a null reference.
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    /// <summary>The view lists each row as its GameObject followed by its value text.</summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        // The map must hold 40 entries in this fixed order, 20 attribute pairs from attack power
        // to Rss. A shorter map throws IndexOutOfRangeException, and an entry of the wrong type
        // binds as null because of the as casts. For example, HP is the sixteenth attribute (index
        // 15), so its row sits at 2 × 15 = 30 and its text at 31.
        Object[] objs = collector.ReferenceMap;
        m_Obj_AttackPower = objs[0] as GameObject;
        m_Txt_AttackPower = objs[1] as TextMeshProUGUI;
        m_Obj_DefencePower = objs[2] as GameObject;
        m_Txt_DefencePower = objs[3] as TextMeshProUGUI;
        m_Obj_Agility = objs[4] as GameObject;
        m_Txt_Agility = objs[5] as TextMeshProUGUI;
        m_Obj_MagicPower = objs[6] as GameObject;
        m_Txt_MagicPower = objs[7] as TextMeshProUGUI;
        m_Obj_Recovery = objs[8] as GameObject;
        m_Txt_Recovery = objs[9] as TextMeshProUGUI;
        m_Obj_Poison = objs[10] as GameObject;
        m_Txt_Poison = objs[11] as TextMeshProUGUI;
        m_Obj_Sleep = objs[12] as GameObject;
        m_Txt_Sleep = objs[13] as TextMeshProUGUI;
        m_Obj_Stone = objs[14] as GameObject;
        m_Txt_Stone = objs[15] as TextMeshProUGUI;
        m_Obj_Drunk = objs[16] as GameObject;
        m_Txt_Drunk = objs[17] as TextMeshProUGUI;
        m_Obj_Confusion = objs[18] as GameObject;
        m_Txt_Confusion = objs[19] as TextMeshProUGUI;
        m_Obj_Amnesia = objs[20] as GameObject;
        m_Txt_Amnesia = objs[21] as TextMeshProUGUI;
        m_Obj_Critical = objs[22] as GameObject;
        m_Txt_Critical = objs[23] as TextMeshProUGUI;
        m_Obj_Counter = objs[24] as GameObject;
        m_Txt_Counter = objs[25] as TextMeshProUGUI;
        m_Obj_Hitrate = objs[26] as GameObject;
        m_Txt_Hitrate = objs[27] as TextMeshProUGUI;
        m_Obj_Avoid = objs[28] as GameObject;
        m_Txt_Avoid = objs[29] as TextMeshProUGUI;
        m_Obj_HP = objs[30] as GameObject;
        m_Txt_HP = objs[31] as TextMeshProUGUI;
        m_Obj_MP = objs[32] as GameObject;
        m_Txt_MP = objs[33] as TextMeshProUGUI;
        m_Obj_Charm = objs[34] as GameObject;
        m_Txt_Charm = objs[35] as TextMeshProUGUI;
        m_Obj_Adm = objs[36] as GameObject;
        m_Txt_Adm = objs[37] as TextMeshProUGUI;
        m_Obj_Rss = objs[38] as GameObject;
        m_Txt_Rss = objs[39] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        // Only the collector is dropped; the row and text fields keep their references until the
        // next bind overwrites them.
        collector = null;
    }
}
