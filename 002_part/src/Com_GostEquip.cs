/*
 * Shows one equipment slot of a pet: an empty marker, or the item's icon and name. SetData records
 * the owner uid, the pet index and the item config. The click handler uses that config to decide
 * between opening an item chooser for the empty slot and asking to unequip the current item.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Com_GostEquip : IUIGeneral
{
    private CustomButton m_Button;
    private string m_Kuid;
    private int m_PetIndex;
    /// <summary>
    /// Null both for an empty slot and for an id missing from the item table; OnClickEquip treats
    /// either case as empty.
    /// </summary>
    private cfg.Item.ItemConfig m_EquipConfig;

    public const string RESPATH = "assets/res/prefabs/ui/common/com_gostequip.prefab";

    public ReferenceCollector collector;
    public GameObject m_Obj_Empty;
    public Image m_Img_Equip;
    public TextMeshProUGUI m_Txt_Name;

    private void OnClickEquip()
    {
        if (m_EquipConfig == null)
        {
            // Opens the chooser for this owner and pet index; the title text and the number 3 are
            // passed through as they stand.
            Manager<ItemManager>.Instance.OpenChoseItem("筛选道具", 3, m_Kuid, m_PetIndex);
        }
        else
        {
            Manager<NotifyManager>.Instance.ShowMessageBox("是否要卸下" + m_EquipConfig.Secretname + "?", "", () =>
            {
                // Confirming sends an equip request with -1 as the item for this pet slot.
                Manager<PetManager>.Instance.SendPetEquip("卸下装备", -1, m_PetIndex, m_Kuid);
            }, "", "", MessageBoxType.Confirm, null);   
        }
    }
    
    public void SetData(int equipId, string uid, int petIndex)
    {
        m_Kuid = uid;
        m_PetIndex = petIndex;
        // Ids of zero or below mean no equipment.
        if (equipId < 1)
        {
            m_EquipConfig = null;
            m_Obj_Empty.SetActive(true);
            m_Img_Equip.gameObject.SetActive(false);
            m_Txt_Name.text = "未配置";
        }
        else
        {
            m_Obj_Empty.SetActive(false);
            m_Img_Equip.gameObject.SetActive(true);
            m_EquipConfig = Manager<cfg.ConfigManager>.Instance.GetTbItemConfig().GetOrDefault(equipId);
            // For an id not in the table, the slot keeps the filled layout, but the icon and name
            // keep whatever they showed before.
            if (m_EquipConfig != null)
            {
                Manager<ItemManager>.Instance.LoadSprite(m_Img_Equip, (uint) m_EquipConfig.Imagenumber);
                m_Txt_Name.text = m_EquipConfig.Secretname;
            }
        }
    }

    private void OnInit()
    {
        // The button is the CustomButton on the collector's own object, not an entry of
        // ReferenceMap.
        m_Button = collector.GetComponent<CustomButton>();
        m_Button.onClick.AddListener(OnClickEquip);
    }

    private void OnClear()
    {
        m_Button = null;
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector lcollector = collectorObj.GetComponent<ReferenceCollector>();
        if (lcollector != null)
        {
            InitGeneralObjects(lcollector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Obj_Empty = objs[0] as GameObject;
        m_Img_Equip = objs[1] as Image;
        m_Txt_Name = objs[2] as TextMeshProUGUI;
        OnInit();
    }

    public void ClearGeneralObjects()
    {
        OnClear();
        collector = null;
        m_Obj_Empty = null;
        m_Img_Equip = null;
        m_Txt_Name = null;
    }
}
