/*
 * Asks the player to confirm a pet reset, showing the pet's name, a cost amount with its currency
 * icon, and a checkbox. Open stores the name, amount, icon type and confirm action. OnShow wires
 * the four buttons and fills the texts. Only the confirm button runs the action; the background,
 * close and cancel buttons just close the panel.
 */
using System;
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

public class PetResetConfirmPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/petmainpanel/petresetconfirmpanel.prefab";
    public ReferenceCollector collector;
    public CustomButton m_Btn_Bg;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Title;
    public CustomButton m_Btn_Close;
    public Image m_Img_Icon;
    public TextMeshProUGUI m_Txt_Num;
    public CustomToggle m_Tog_Select;
    public CustomButton m_Btn_Cancel;
    public CustomButton m_Btn_Confirm;
    /// <summary>
    /// Runs once on confirm and is dropped in OnDestroy.
    /// </summary>
    private Action m_ConfirmCallback;
    private string m_Name;
    private int m_Num;
    /// <summary>
    /// Picks the icon: 0 loads one sprite, and any other value loads the other.
    /// </summary>
    private int m_Type;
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
        // Indices 0 to 8 of ReferenceMap must follow the prefab's reference order.
        m_Btn_Bg = objs[0] as CustomButton;
        m_Txt_Name = objs[1] as TextMeshProUGUI;
        m_Txt_Title = objs[2] as TextMeshProUGUI;
        m_Btn_Close = objs[3] as CustomButton;
        m_Img_Icon = objs[4] as Image;
        m_Txt_Num = objs[5] as TextMeshProUGUI;
        m_Tog_Select = objs[6] as CustomToggle;
        m_Btn_Cancel = objs[7] as CustomButton;
        m_Btn_Confirm = objs[8] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        this.collector = null;
        m_Btn_Bg = null;
        m_Txt_Name = null;
        m_Txt_Title = null;
        m_Btn_Close = null;
        m_Img_Icon = null;
        m_Txt_Num = null;
        m_Tog_Select = null;
        m_Btn_Cancel = null;
        m_Btn_Confirm = null;
    }

    #region Mono Functions

    public PetResetConfirmPanel() : base(EUILayer.tip, EUIRepelType.None, EUIRepelType.None)
    {
       
    }

    public void Open(string name, int num, Action _callback, int type)
    {
        m_ConfirmCallback = _callback;
        this.m_Name = name;
        this.m_Num = num;
        this.m_Type = type;
        Open();
    }
    
    protected override void OnShow()
    {
        m_Btn_Confirm.onClick.AddListener(OnSubmit);
        m_Btn_Cancel.onClick.AddListener(OnCancel);
        m_Btn_Close.onClick.AddListener(OnClickClose);
        m_Btn_Bg.onClick.AddListener(OnClickBack);
        
        // The name is wrapped in a TextMeshPro color tag inside a fixed prompt.
        m_Txt_Name.text = "是否确定对【<color=#3AE84A>" + m_Name + "</color>】进行洗档";
        m_Txt_Num.text = m_Num.ToString();
        if (m_Type == 0)
        {
            m_Img_Icon.LoadSpriteFromProject("assets/res/art/ui/atlastex/common_moli/icon_shuzuan.png");
        }
        else
        {
            m_Img_Icon.LoadSpriteFromProject("assets/res/art/ui/atlastex/common_moli/com_img_shenmi.png");
        }
        
    }

    protected override void OnDestroy()
    {
        m_ConfirmCallback = null;
    }

    void OnClickBack()
    {
        OnClickClose();
    }

    void OnClickClose()
    {
        Close();
    }

    /// <summary>
    /// The action runs before the flag is set and before closing, so it still sees the flag's
    /// earlier value.
    /// </summary>
    void OnSubmit()
    {
        m_ConfirmCallback?.Invoke();
        // A checked toggle sets ResetPetTipFlag to true; an unchecked one leaves it as it was,
        // since this panel never sets it to false.
        if (m_Tog_Select.isOn)
        {
            PlayerDataHolder.ResetPetTipFlag = true;
        }
        Close();
    }

    void OnCancel()
    {
        Close();
    }
    #endregion

}
