/*
 * Shows a small tip panel with a pet's damage bonus and damage reduction, placed near a given
 * position. Open stores the two rates and the position, then opens the panel. OnShow attaches the
 * close handler, clamps the position and writes both texts.
 */
using Moli;
using cfg;
using cfg.Pet;
using MoliProto;
using Hotfix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class PetRarePanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/petmainpanel/petrarepanel.prefab";
    public ReferenceCollector collector;
    public GameObject m_Obj_Rare;
    public RectTransform m_Tran_RareBg;
    public TextMeshProUGUI m_Txt_RareAttack;
    public TextMeshProUGUI m_Txt_RareDefense;
    private int m_damageRate;
    private int m_defenceRate;
    private Vector3 m_Pos;
    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Obj_Rare = objs[0] as GameObject;
        m_Tran_RareBg = objs[1] as RectTransform;
        m_Txt_RareAttack = objs[2] as TextMeshProUGUI;
        m_Txt_RareDefense = objs[3] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        this.collector = null;
        m_Obj_Rare = null;
        m_Tran_RareBg = null;
        m_Txt_RareAttack = null;
        m_Txt_RareDefense = null;
    }

    #region Mono Functions

    public PetRarePanel() : base(EUILayer.tip, EUIRepelType.None, EUIRepelType.None)
    {
       
    }

    /// <summary>
    /// The values are stored before Open because OnShow reads them.
    /// </summary>
    public void Open(int damageRate, int defenceRate, Vector3 Pos)
    {
        m_damageRate = damageRate;
        this.m_defenceRate = defenceRate;
        m_Pos = Pos;
        Open();
    }
    
    protected override void OnShow()
    {
        // Clicking the Rare object closes the panel.
        m_Obj_Rare.GetComponent<Button>().onClick.AddListener(Close);
        // Clamps the stored position to x in [-3004.75, -2994.76] and y in [-3, 3] before it
        // places the background. For example, y = 5 becomes 3 and y = -4 becomes -3.
        if (m_Pos.x > -2994.76f)
            m_Pos.x = -2994.76f;
        else if (m_Pos.x < -3004.75f)
            m_Pos.x = -3004.75f;
        if (m_Pos.y > 3f)
            m_Pos.y = 3;
        else if (m_Pos.y < -3f)
            m_Pos.y = -3;
        m_Tran_RareBg.position = m_Pos;
        // The rates are integers divided by 100 with integer division, so 1550 shows 15 and any
        // fraction is dropped; 99 shows 0.
        m_Txt_RareAttack.text = $"伤害加成增加   {m_damageRate /100}%";
        m_Txt_RareDefense.text = $"受到伤害减少   {m_defenceRate/ 100}%";
    }

    protected override void OnDestroy()
    {
        
    }
    #endregion
}
