/*
 * Binds one pet card's widgets from a ReferenceCollector, fills them from a pet record and its
 * config, and reports clicks back to the owner. InitGeneralObjects must run before SetData,
 * because SetData draws through the character entity and widgets that binding creates.
 * ClearGeneralObjects undoes both the binding and the entity. A click hands the action given in
 * SetData copies of the pet's attribute and bond ids, along with its id, config and owned flag.
 */
using System;
using System.Collections.Generic;
using Moli;
using cfg;
using cfg.Pet;
using MoliProto;
using Hotfix.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Com_SolderPetTemplate : IUIGeneral
{
   public const string RESPATH = "assets/res/prefabs/ui/panels/petsolderpanel/com_solderpettemplate.prefab";
   public ReferenceCollector collector;
   public Image m_Img_Bg;
   public Com_PetAnimator m_Com_PetAnimator;
   public TextMeshProUGUI m_Txt_Name;
   public Image m_Img_Mask;
   public Button m_Btn_Click;
   private Proto_PetBond_Pet m_Data;
   private EnemyCommBaseConfig m_Config;
   private UICharacterEntity mCharacterEntity;
    /// <summary>
    /// Runs at the end of binding, since it needs the animator and the button already taken from
    /// the collector.
    /// </summary>
    private void OnInit()
    {
        mCharacterEntity = new UICharacterEntity(m_Com_PetAnimator.ToCharacterDisplayer());
        m_Btn_Click.onClick.AddListener(OnClickCallback);
    }

    /// <summary>
    /// Destroys the entity while the animator it wraps is still bound; ClearGeneralObjects calls
    /// this before it clears the animator.
    /// </summary>
    private void OnClear()
    {
        mCharacterEntity.Destroy();
        mCharacterEntity = null;
    }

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

   /// <summary>
   /// Reads the collector's ReferenceMap by position, so the prefab's reference order must match
   /// these indices 0 to 4.
   /// </summary>
   public void InitGeneralObjects(ReferenceCollector collector)
   {
       this.collector = collector;
       var objs = collector.ReferenceMap;
       m_Img_Bg = objs[0] as Image;
       m_Com_PetAnimator = new();
       m_Com_PetAnimator.InitGeneralObjects(objs[1] as ExportUI);
       m_Txt_Name = objs[2] as TextMeshProUGUI;
       m_Img_Mask = objs[3] as Image;
       m_Btn_Click = objs[4] as Button;
        OnInit();
   }

   public void ClearGeneralObjects()
   {
        OnClear();
        this.collector = null;
       m_Img_Bg = null;
       m_Com_PetAnimator.ClearGeneralObjects();
       m_Com_PetAnimator = null;
       m_Txt_Name = null;
       m_Img_Mask = null;
       m_Btn_Click = null;
   }

    /// <summary>
    /// The config must not be null, since RefershUI reads its rarity, image number and name right
    /// away.
    /// </summary>
    public void SetData(Proto_PetBond_Pet data, EnemyCommBaseConfig config, Action<List<int>, List<int>, int, EnemyCommBaseConfig, bool> action)
    {
        m_Data = data;
        m_Config = config;
        m_action = action;
        RefershUI();
    }

    private Action<List<int>, List<int>, int, EnemyCommBaseConfig, bool> m_action;
    
    private void RefershUI()
    {
        // Rarity 1 gets its own frame sprite; 0 and every other value load the same sprite.
        if (m_Config.ETRARE == 0)
        {
            m_Img_Bg.LoadSpriteFromProject("assets/res/art/ui/atlastex/pet/img_pinzi03.png");
        }
        else if (m_Config.ETRARE == 1)
        {
            m_Img_Bg.LoadSpriteFromProject("assets/res/art/ui/atlastex/pet/img_pinzi02.png");
        }
        else
        {
            m_Img_Bg.LoadSpriteFromProject("assets/res/art/ui/atlastex/pet/img_pinzi03.png");
        }
        
        mCharacterEntity.SetData(m_Config.ETIMGNUMBER, false);
        // The mask is shown only when Have is false.
        m_Img_Mask.gameObject.SetActive(!m_Data.Have);
        m_Txt_Name.text = m_Config.ETNAME;
    }

    #region Event
    private void OnClickCallback()
    {
        // The id lists are copied, so the receiver can change its lists without touching the pet
        // record.
        var attributes = new List<int>(m_Data.AttrIds);
        var bonds = new List<int>(m_Data.BondIds);
        m_action?.Invoke(attributes, bonds, m_Data.PetId, m_Config, m_Data.Have);
    }

    #endregion
}
