/*
 * Shows a payment confirmation popup for the recharge tip data held by RechargeManager, lets the
 * player pick a payment channel from a dropdown, and sends the recharge request on confirm. OnShow
 * reads m_Data and m_canPlatsDic, so the panel has to be opened through Open(id, dic), which
 * checks the id against the manager's current tip data and stores both. OnShow wires the buttons,
 * fills the dropdown and picks a layout by tip type. ShowPayCode later swaps the view to a QR code
 * of a given url, which the player can capture and save to the gallery, after which the panel
 * closes.
 */
using System;
using System.Collections.Generic;
using Moli;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RechargeTipPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/rechargepanel/rechargetippanel.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Btn_Bg;
    public CustomButton m_Btn_SubClose;
    public GameObject m_Obj_Way;
    public TextMeshProUGUI m_Txt_CommodityWay;
    public TextMeshProUGUI m_Txt_Commodity;
    public Image m_Img_Commodity;
    public TextMeshProUGUI m_Txt_Money;
    public Image m_Img_Money;
    public TextMeshProUGUI m_Txt_Tip;
    public TMP_CustomDropdown m_Drd_PayWay;
    public CustomButton m_Btn_Confirm;
    public GameObject m_Obj_PayCode;
    public TextMeshProUGUI m_Txt_PayMoney;
    public Image m_Img_PayMoney;
    public TextMeshProUGUI m_Txt_CommodityCode;
    public RawImage m_RImg_PayCode;
    public TextMeshProUGUI m_Txt_PayMessage;
    public CustomButton m_Btn_SaveCode;
    public Image m_Img_;

    /// <summary>
    /// Tip data accepted by Open(id, dic); OnShow and the pay-code view read its type, amounts, Uid
    /// and callback from here.
    /// </summary>
    RechargeTip m_Data;
    /// <summary>
    /// Maps each channel key to its display name. It is held by reference, so the Clear in
    /// OnDestroy also empties the caller's dictionary.
    /// </summary>
    Dictionary<string, string> m_canPlatsDic;
    /// <summary>
    /// Key of the channel selected in the dropdown; it stays empty when no key matches the selected
    /// text.
    /// </summary>
    string m_plat;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    /// <summary>
    /// Positional binding: ReferenceMap indices 0 to 18 must match the field order below, and an
    /// element of the wrong type becomes null through the as cast.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] objs = collector.ReferenceMap;
        m_Btn_Bg = objs[0] as CustomButton;
        m_Btn_SubClose = objs[1] as CustomButton;
        m_Obj_Way = objs[2] as GameObject;
        m_Txt_CommodityWay = objs[3] as TextMeshProUGUI;
        m_Txt_Commodity = objs[4] as TextMeshProUGUI;
        m_Img_Commodity = objs[5] as Image;
        m_Txt_Money = objs[6] as TextMeshProUGUI;
        m_Img_Money = objs[7] as Image;
        m_Txt_Tip = objs[8] as TextMeshProUGUI;
        m_Drd_PayWay = objs[9] as TMP_CustomDropdown;
        m_Btn_Confirm = objs[10] as CustomButton;
        m_Obj_PayCode = objs[11] as GameObject;
        m_Txt_PayMoney = objs[12] as TextMeshProUGUI;
        m_Img_PayMoney = objs[13] as Image;
        m_Txt_CommodityCode = objs[14] as TextMeshProUGUI;
        m_RImg_PayCode = objs[15] as RawImage;
        m_Txt_PayMessage = objs[16] as TextMeshProUGUI;
        m_Btn_SaveCode = objs[17] as CustomButton;
        m_Img_ = objs[18] as Image;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Bg = null;
        m_Btn_SubClose = null;
        m_Obj_Way = null;
        m_Txt_CommodityWay = null;
        m_Txt_Commodity = null;
        m_Img_Commodity = null;
        m_Txt_Money = null;
        m_Img_Money = null;
        m_Txt_Tip = null;
        m_Drd_PayWay = null;
        m_Btn_Confirm = null;
        m_Obj_PayCode = null;
        m_Txt_PayMoney = null;
        m_Img_PayMoney = null;
        m_Txt_CommodityCode = null;
        m_RImg_PayCode = null;
        m_Txt_PayMessage = null;
        m_Btn_SaveCode = null;
        m_Img_ = null;
    }

    /// <summary>
    /// Uses custom repel group 511, the same group id as RedPacketPanel.
    /// </summary>
    public RechargeTipPanel() : base(EUILayer.PopUp, EUIRepelType.None, EUIRepelType.Single_NotC_Single)
    {
        customRepelGroupId = 511;
    }

    /// <summary>
    /// If the manager's current tip data has a different ID, a tip is shown and the panel closes
    /// without opening. Otherwise the data and the channel dictionary are stored before Open() so
    /// that OnShow can read them.
    /// </summary>
    public void Open(int id, Dictionary<string ,string> dic)
    {
        var data = Manager<RechargeManager>.Instance.RechargeTipData;
        if (data.ID == id)
        {
            m_Data = data;
            m_canPlatsDic = dic;
        }
        else
        {
            Manager<NotifyManager>.Instance.Tip("数据错误");
            Close();
            return;
        }
        Open();
    }

    protected override void OnShow()
    {
        m_Btn_SubClose.onClick.AddListener(Close);
        m_Btn_Bg.onClick.AddListener(Close);
        m_Btn_Confirm.onClick.AddListener(OnClickConfirmCallback);
        m_Btn_SaveCode.onClick.AddListener(OnClickSaveCodeCallback);
        // Each show starts on the channel-selection view with the QR code view hidden.
        m_Obj_Way.SetActive(true);
        m_Obj_PayCode.SetActive(false);
        SetPayWayValue();
        // A type with no case leaves the labels and the commodity icon as the prefab or an earlier
        // show left them.
        switch (m_Data.Type)
        {
            case RechargeTipType.common:ShowCommon();break;
            case RechargeTipType.invest:ShowInvest();break;
            case RechargeTipType.supreCard:ShowSuperCard();break;
            case RechargeTipType.superSell:ShowSuperSell();break;
            case RechargeTipType.treasureHunt:ShowTreasureHuntSell();break;
            case RechargeTipType.battleSpeed:ShowBatttleSpeedSell();break;
            case RechargeTipType.monthCard:ShowMouthcardSell();break;
            default:
                break;
        }
    }

    protected override void OnDestroy()
    {
        m_canPlatsDic.Clear();
        m_canPlatsDic = null;
    }

    /// <summary>
    /// Rebuilds the options from the dictionary values in enumeration order. It then selects the
    /// first option and calls the handler directly, so m_plat is set for that option whether or not
    /// assigning value raises onValueChanged. The dictionary needs at least one entry, because the
    /// handler indexes options[0].
    /// </summary>
    void SetPayWayValue()
    {
        m_Drd_PayWay.Rotation_Z = 180;
        m_Drd_PayWay.options.Clear();
        foreach (var kv in m_canPlatsDic)
        {
            m_Drd_PayWay.options.Add(new TMP_Dropdown.OptionData(kv.Value));
        }
        m_Drd_PayWay.onValueChanged.AddListener(DropdownValueChanged);
        m_Drd_PayWay.value = 0;
        m_Drd_PayWay.onValueChanged?.Invoke(0);
    }

    /// <summary>
    /// Maps the chosen option's display text back to its key. If two keys share a display name, the
    /// first one enumerated wins; if nothing matches, m_plat stays empty.
    /// </summary>
    void DropdownValueChanged(int value)
    {
        m_plat = string.Empty;
        foreach (var kv in m_canPlatsDic)
        {
            if (kv.Value == m_Drd_PayWay.options[value].text)
            {
                m_plat = kv.Key;
                return;
            }
        }
    }

    /// <summary>
    /// Only the common type shows the commodity count and its icon. The other six types show the
    /// Info text in that place and hide the icon.
    /// </summary>
    void ShowCommon()
    {
        m_Txt_CommodityWay.text = "鼠钻数量";
        m_Txt_Commodity.text = m_Data.CommodityNum.ToString();
        m_Txt_Money.text = m_Data.MoneyNum.ToString();
        m_Txt_Tip.text = "如果支付遇到问题请截图联系客服处理！";
        m_Img_Commodity.gameObject.SetActive(true);
    }

    void ShowInvest()
    {
        m_Txt_CommodityWay.text = "购买类型";
        m_Txt_Commodity.text = m_Data.Info;
        m_Txt_Money.text = m_Data.MoneyNum.ToString();
        m_Txt_Tip.text = "如果支付遇到问题请截图联系客服处理！";
        m_Img_Commodity.gameObject.SetActive(false);
    }

    void ShowSuperCard()
    {
        m_Txt_CommodityWay.text = "购买类型";
        m_Txt_Commodity.text = m_Data.Info;
        m_Txt_Money.text = m_Data.MoneyNum.ToString();
        m_Txt_Tip.text = "如果支付遇到问题请截图联系客服处理！";
        m_Img_Commodity.gameObject.SetActive(false);
    }

    void ShowSuperSell()
    {
        m_Txt_CommodityWay.text = "购买类型";
        m_Txt_Commodity.text = m_Data.Info;
        m_Txt_Money.text = m_Data.MoneyNum.ToString();
        m_Txt_Tip.text = "如果支付遇到问题请截图联系客服处理！";
        m_Img_Commodity.gameObject.SetActive(false);
    }

    void ShowTreasureHuntSell()
    {
        m_Txt_CommodityWay.text = "购买类型";
        m_Txt_Commodity.text = m_Data.Info;
        m_Txt_Money.text = m_Data.MoneyNum.ToString();
        m_Txt_Tip.text = "如果支付遇到问题请截图联系客服处理！";
        m_Img_Commodity.gameObject.SetActive(false);
    }

    void ShowBatttleSpeedSell()
    {
        m_Txt_CommodityWay.text = "购买类型";
        m_Txt_Commodity.text = m_Data.Info;
        m_Txt_Money.text = m_Data.MoneyNum.ToString();
        m_Txt_Tip.text = "如果支付遇到问题请截图联系客服处理！";
        m_Img_Commodity.gameObject.SetActive(false);
    }

    void ShowMouthcardSell()
    {
        m_Txt_CommodityWay.text = "购买类型";
        m_Txt_Commodity.text = m_Data.Info;
        m_Txt_Money.text = m_Data.MoneyNum.ToString();
        m_Txt_Tip.text = "如果支付遇到问题请截图联系客服处理！";
        m_Img_Commodity.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the selected channel key with the tip's Uid and ID, then runs the tip's optional
    /// RechargeAction. The QR view is not shown here; ShowPayCode shows it.
    /// </summary>
    void OnClickConfirmCallback()
    {
        Manager<RechargeManager>.Instance.SendC2SRecharge(m_Data.Uid, m_plat, m_Data.ID);
        m_Data.RechargeAction?.Invoke();
    }

    public void ShowPayCode(string url,string orderId,string message)
    {
        QRCodeTool tool = new QRCodeTool();
        Vector2 rawSize = m_RImg_PayCode.rectTransform.sizeDelta;
        // Each side of the QR texture is the image's sizeDelta floored plus 13, e.g. 200.6 x 180.2
        // gives 213 x 193.
        Vector2Int size = Vector2Int.FloorToInt(rawSize) + Vector2Int.one * 13;
        Texture2D texture2D = tool.NormalEncodeQRCode(url, size);
        m_RImg_PayCode.texture = texture2D;
        m_Txt_PayMoney.text = m_Data.MoneyNum.ToString();
        m_Txt_CommodityCode.text = orderId;
        m_Txt_PayMessage.text = message;
        // Switches from the channel view to the code view, which now holds the amount, the order
        // id and the message.
        m_Obj_PayCode.SetActive(true);
        m_Obj_Way.SetActive(false);
    }

    void OnClickSaveCodeCallback()
    {
        // Captures the screen area covered by the pay-code view, so the saved image holds the QR
        // code together with the amount and the order id.
        UIManager.CaptureScreenTexture(OnCaptureCallback, m_Obj_PayCode.transform.rectTransform());
    }

    void OnCaptureCallback(Texture2D texture2D)
    {
        // The file name uses the seconds elapsed in the current hour, 0 to 3599, e.g. 14:05:07
        // gives TestSave307.png, so names repeat every hour. The image passed on is ScaleImg's
        // result for 512, and the captured texture is destroyed right after the call.
        NativeGallery.SaveImageToGallery(CommonUtils.ScaleImg(texture2D, 512), "Moli", "TestSave" + (DateTime.Now.Minute * 60 + DateTime.Now.Second) + ".png", OnSaveImageCallback);
        UnityEngine.Object.Destroy(texture2D);
    }

    void OnSaveImageCallback(bool success, string path)
    {
        if (success)
        {
            Manager<NotifyManager>.Instance.Tip("保存成功");
        }
        else
        {
            Manager<NotifyManager>.Instance.Tip("保存失败");
        }
        Log.Debug("====================>SaveImageToGallery:" + success + ", path=" + path + ", " + Application.persistentDataPath);
        // The panel closes after either outcome.
        Close();
    }
}
