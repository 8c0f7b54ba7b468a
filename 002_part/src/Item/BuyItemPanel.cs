/*
 * Shows a purchase confirmation on the Popup layer and runs a given action when the user confirms.
 * The Open overload first opens the panel through UIManager, which loads the prefab, binds the
 * references by their ReferenceMap index and runs OnShow. Only after that does it write the title,
 * item name, count, total and currency icon. Confirm invokes the stored action and then closes;
 * cancel only closes. Closing runs ClearGeneralObjects, which drops the action.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Confirms a purchase: the goods, the count and the total; confirm calls back and closes.</summary>
public class BuyItemPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/buyitempanel.prefab";

    public TextMeshProUGUI m_Txt_Title;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Num;
    public TextMeshProUGUI m_Txt_Price;
    public Image m_Img_Currency;
    public CustomButton m_Btn_Confirm;
    public CustomButton m_Btn_Cancel;
    private Action m_OnConfirm;

    public BuyItemPanel() : base(EUILayer.Popup)
    {
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        UnityEngine.Object[] objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Txt_Title = objs[0] as TextMeshProUGUI;
        m_Txt_Name = objs[1] as TextMeshProUGUI;
        m_Txt_Num = objs[2] as TextMeshProUGUI;
        m_Txt_Price = objs[3] as TextMeshProUGUI;
        m_Img_Currency = objs[4] as Image;
        m_Btn_Confirm = objs[5] as CustomButton;
        m_Btn_Cancel = objs[6] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        m_OnConfirm = null;
    }

    public void Open(string title, PROTO_CURRENCY currency, int totalPrice, int num, Action onConfirm, Proto_ItemData item)
    {
        // This must come before the text writes, because the fields are only bound when UIManager
        // instantiates the view.
        Open();
        m_Txt_Title.text = title;
        m_Txt_Name.text = item.Name;
        m_Txt_Num.text = num.ToString();
        m_Txt_Price.text = totalPrice.ToString();
        m_Img_Currency.LoadSpriteFromProject(Manager<RoleManager>.Instance.GetCurrenyRes(currency));
        m_OnConfirm = onConfirm;
    }

    protected override void OnShow()
    {
        m_Btn_Confirm.onClick.AddListener(() =>
        {
            m_OnConfirm?.Invoke();
            Close();
        });
        m_Btn_Cancel.onClick.AddListener(Close);
    }
}
