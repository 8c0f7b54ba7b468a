/*
 * Displays one flash-sale entry and handles buying it. SetData fills the goods icon, name, prices
 * and remaining stock from a Proto_FlashSale_Item, then picks one of two countdowns. Before the
 * start time, startTimer ticks OnStartTimeCountDown and the buy button is hidden. Once started,
 * CheckEndTime hands over to endTimer and OnEndTimeCountDown. CheckBuyState sets the button's
 * label and grey state. OnClickBuy either sends the purchase for a currency price or goes through
 * a recharge tip whose callback sends the same request. InitGeneralObjects must run before
 * SetData, and ClearGeneralObjects destroys both timers.
 */
using System;
using PROTOCOL.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Com_SuperSellItem : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/supersellpanel/com_supersellitem.prefab";
    /// <summary>
    /// Holds the prefab's reference list; InitGeneralObjects reads widgets from it by fixed slot
    /// position.
    /// </summary>
    public ReferenceCollector collector;

    private void OnInit()
    {
        m_Btn_Buy.onClick.AddListener(OnClickBuy);
    }

    private void OnClear()
    {
        startTimer?.Destroy();
        startTimer = null;
        endTimer?.Destroy();
        endTimer = null;
    }

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        var temp = collectorObj.GetComponent<ReferenceCollector>();
        if (temp != null)
        {
            InitGeneralObjects(temp);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        m_Com_Item = new Com_Item();
        // Slots 0 to 8 are read by position, so the order here must match the order of the
        // collector's entries on the prefab.
        m_Com_Item.InitGeneralObjects(collector.ReferenceMap[0] as ExportUI);
        m_Txt_Name = collector.ReferenceMap[1] as TMPro.TextMeshProUGUI;
        m_Txt_LeftGoods = collector.ReferenceMap[2] as TMPro.TextMeshProUGUI;
        m_Txt_Origin = collector.ReferenceMap[3] as TMPro.TextMeshProUGUI;
        m_Txt_Sell = collector.ReferenceMap[4] as TMPro.TextMeshProUGUI;
        m_Obj_StartTime = collector.ReferenceMap[5] as UnityEngine.GameObject;
        m_Txt_StartTime = collector.ReferenceMap[6] as TMPro.TextMeshProUGUI;
        m_Txt_EndTime = collector.ReferenceMap[7] as TMPro.TextMeshProUGUI;
        m_Btn_Buy = collector.ReferenceMap[8] as CustomButton;

        // Registers the buy handler only after m_Btn_Buy is assigned from slot 8.
        OnInit();
    }

    public void ClearGeneralObjects()
    {
        // Timers are destroyed before the widget references are dropped, so no pending tick can
        // write to a nulled field.
        OnClear();
        collector = null;
        m_Com_Item.ClearGeneralObjects();
        m_Com_Item = null;
        m_Txt_Name = null;
        m_Txt_LeftGoods = null;
        m_Txt_Origin = null;
        m_Txt_Sell = null;
        m_Obj_StartTime = null;
        m_Txt_StartTime = null;
        m_Txt_EndTime = null;
        m_Btn_Buy = null;
    }

#region ExportFields
public Com_Item m_Com_Item;
public TMPro.TextMeshProUGUI m_Txt_Name;
public TMPro.TextMeshProUGUI m_Txt_LeftGoods;
public TMPro.TextMeshProUGUI m_Txt_Origin;
public TMPro.TextMeshProUGUI m_Txt_Sell;
public UnityEngine.GameObject m_Obj_StartTime;
public TMPro.TextMeshProUGUI m_Txt_StartTime;
public TMPro.TextMeshProUGUI m_Txt_EndTime;
public CustomButton m_Btn_Buy;
#endregion

    /// <summary>
    /// Both timers are created lazily on first need and reused on later SetData calls through
    /// SetLoop and ReStart.
    /// </summary>
    private Timer startTimer;
    private Timer endTimer;
    private Proto_FlashSale_Item m_Info;
    private string m_Uid;
    /// <summary>
    /// 0 selects the flash-sale wording and SendSuperSellMsg; 1 selects the special-offer wording
    /// and SendSuperSellSingle.
    /// </summary>
    private int m_StoreType;

    public void SetData(Proto_FlashSale_Item info, string uid, int storeType)
    {
        m_Info = info;
        m_Uid = uid;
        m_StoreType = storeType;

        switch (m_Info.GoodsType)
        {
            case (int)FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_CRYSTAL:
                var crystalConfig = Manager<cfg.ConfigManager>.Instance.GetTbCurrencyTypeConfig().GetOrDefault(0);
                // Crystal goods read currency config entry 0, and gold goods read entry 1.
                // Currency goods clear the icon's click handler, while object goods open the item
                // view.
                m_Com_Item.SetCurrenyData(crystalConfig.Image, info.Money);
                m_Txt_Name.text = crystalConfig.Name;
                m_Com_Item.Button.onClick = null;
                break;
            case (int)FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_GOLD:
                var goldConfig = Manager<cfg.ConfigManager>.Instance.GetTbCurrencyTypeConfig().GetOrDefault(1);
                m_Com_Item.SetCurrenyData(goldConfig.Image, info.Money);
                m_Txt_Name.text = goldConfig.Name;
                m_Com_Item.Button.onClick = null;
                break;
            case (int)FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_OBJECT:
                m_Com_Item.SetData(m_Info.Item);
                m_Txt_Name.text = m_Info.Item.Name;
                m_Com_Item.Button.onClick = (GameObject a) =>
                {
                    Manager<ItemManager>.Instance.ShowItem(m_Info.Item);
                };
                break;
        }

        // Any BuyType other than 1, 2 or 3 leaves both price texts as they were from the previous
        // data.
        var sellName = m_StoreType == 0 ? "秒杀价" : "特价";
        switch (m_Info.BuyType)
        {
            case 1:
                var gold = Manager<RoleManager>.Instance.GetCurrenyResName(PROTO_CURRENCY.PROTO_CURRENCY_GOLD);
                // The sprite index comes from ChatManager's asset table, keyed by the currency's
                // resource name, so that name must be present there or the indexer will fail.
                m_Txt_Origin.text = string.Format("原价：<sprite={0}><color=#ec6e23>{1}</color>", Manager<ChatManager>.Instance.OtherAssetDic[gold], m_Info.OrgPrice.ToString());
                m_Txt_Sell.text = string.Format("{0}：<sprite={1}><color=#ec6e23>{2}</color>", sellName, Manager<ChatManager>.Instance.OtherAssetDic[gold], m_Info.NowPrice.ToString());
                break;
            case 2:
                var crystal = Manager<RoleManager>.Instance.GetCurrenyResName(PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL);
                m_Txt_Origin.text = string.Format("原价：<sprite={0}><color=#ec6e23>{1}</color>", Manager<ChatManager>.Instance.OtherAssetDic[crystal], m_Info.OrgPrice.ToString());
                m_Txt_Sell.text = string.Format("{0}：<sprite={1}><color=#ec6e23>{2}</color>", sellName, Manager<ChatManager>.Instance.OtherAssetDic[crystal], m_Info.NowPrice.ToString());
                break;
            case 3:
                m_Txt_Origin.text = "原价：￥<color=#ec6e23>" + m_Info.OrgPrice.ToString() + "</color>";
                m_Txt_Sell.text = sellName + "：￥<color=#ec6e23>" + m_Info.NowPrice.ToString() + "</color>";
                break;
        }

        m_Txt_LeftGoods.text = m_Info.Nums.ToString();

        int nowTime = TimeManager.GetServerTime();
        // The value is seconds until the start, in server time. For example, StartTime 1000 with
        // server time 880 gives 120, so the start countdown runs.
        int startTime = m_Info.StartTime - nowTime;
        if (startTime > 0)
        {
            // The loop count is the remaining seconds plus 3600. For example, 120 seconds left
            // gives 3720.
            int endCount = startTime + 3600;
            if (startTimer == null)
            {
                startTimer = Timer.Create(OnStartTimeCountDown, 1, endCount);
            }
            else
            {
                startTimer.SetLoop(endCount);
            }
            startTimer.ReStart();
            m_Obj_StartTime.SetActive(true);
            m_Btn_Buy.gameObject.SetActive(false);
            // The end countdown from an earlier entry is stopped and its text cleared, so only the
            // start countdown shows.
            endTimer?.Stop();
            m_Txt_EndTime.text = "";
            // Writes the text at once instead of waiting for the first timer tick.
            OnStartTimeCountDown();
        }
        else
        {
            CheckEndTime();
        }
    }

    private void OnStartTimeCountDown()
    {
        int nowTime = TimeManager.GetServerTime();
        int startTime = m_Info.StartTime - nowTime;
        // At zero it still shows 00:00:00. Only a negative value moves to the end phase.
        if (startTime >= 0)
        {
            TimeSpan t = TimeSpan.FromSeconds(startTime);
            if (t.Days > 0)
            {
                // The day field appears only when at least one whole day remains. For example,
                // 90061 seconds becomes "01:01:01:01", while 3725 becomes "01:02:05".
                m_Txt_StartTime.text = t.Days.ToString("D2") + ":" + t.Hours.ToString("D2") + ":" + t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
            }
            else
            {
                m_Txt_StartTime.text = t.Hours.ToString("D2") + ":" + t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
            }
        }
        else
        {
            // Once the start time has passed, the same tick switches this entry into the running
            // state.
            CheckEndTime();
        }
    }

    private void CheckEndTime()
    {
        int nowTime = TimeManager.GetServerTime();
        int endTime = m_Info.EndTime - nowTime;
        // The timer is set up only while the sale is running. If the end has already passed, the
        // code below still runs, and OnEndTimeCountDown then clears the text and sets the button
        // state.
        if (endTime > 0)
        {
            int endCount = endTime + 3600;
            if (endTimer == null)
            {
                endTimer = Timer.Create(OnEndTimeCountDown, 1, endCount);
            }
            else
            {
                endTimer.SetLoop(endCount);
            }
            endTimer.ReStart();
            CheckBuyState();
        }

        // These run in both cases, so the start block is always hidden and the buy button shown
        // once the start time has passed.
        m_Obj_StartTime.SetActive(false);
        m_Btn_Buy.gameObject.SetActive(true);
        startTimer?.Stop();
        OnEndTimeCountDown();
    }

    private void OnEndTimeCountDown()
    {
        int nowTime = TimeManager.GetServerTime();
        int endTime = m_Info.EndTime - nowTime;
        if (endTime >= 0)
        {
            TimeSpan t = TimeSpan.FromSeconds(endTime);
            string eventName = m_StoreType == 0 ? "秒杀结束" : "活动结束";
            if (t.Days > 0)
            {
                m_Txt_EndTime.text = eventName + "：" + t.Days.ToString("D2") + ":" + t.Hours.ToString("D2") + ":" + t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
            }
            else
            {
                m_Txt_EndTime.text = eventName + "：" + t.Hours.ToString("D2") + ":" + t.Minutes.ToString("D2") + ":" + t.Seconds.ToString("D2");
            }
        }
        else
        {
            // After the end time the timer stops and the button is re-evaluated, which makes it
            // grey and expired unless a payment is still pending.
            endTimer?.Stop();
            m_Txt_EndTime.text = "";
            CheckBuyState();
        }
    }

    private void CheckBuyState()
    {
        // The checks are ordered. A pending payment (PayTime still in the future) keeps the button
        // active even after the end or at zero stock; expiry is tested before stock.
        if (m_Info.PayTime >= TimeManager.GetServerTime())
        {
            m_Btn_Buy.SetGray(false);
            m_Btn_Buy.Title.text = "继续支付";
        }
        else if (m_Info.EndTime <= TimeManager.GetServerTime())
        {
            m_Btn_Buy.SetGray(true);
            m_Btn_Buy.Title.text = "已过期";
        }
        else if (m_Info.Nums <= 0)
        {
            m_Btn_Buy.SetGray(true);
            m_Btn_Buy.Title.text = "售 罄";
        }
        else
        {
            m_Btn_Buy.SetGray(false);
            var text = m_StoreType == 0 ? "抢 购" : "购 买";
            m_Btn_Buy.Title.text = text;
        }
    }

    private void OnClickBuy()
    {
        // Object goods need a free bag cell, and GetFirtEmptyCell returning 0 is treated as having
        // none.
        if (m_Info.GoodsType == (int)FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_OBJECT && Manager<ItemManager>.Instance.GetFirtEmptyCell(m_Uid) == 0)
        {
            Manager<NotifyManager>.Instance.Tip("没有空的背包栏位了");
            return;
        }

        // Compares BuyType against the goods-type enum values. Both currency cases send the
        // purchase directly, and any other BuyType goes through the recharge path below.
        if(m_Info.BuyType == (int)FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_GOLD || 
            m_Info.BuyType == (int)FLASHSALE_SHOP_TYPE.FLASHSALE_SHOP_TYPE_CRYSTAL)
        {
            // Store types other than 0 and 1 send nothing.
            if (m_StoreType == 0)
            {
                Manager<ActivityManager>.Instance.SendSuperSellMsg("购买商品", m_Uid, m_Info.GoodsId);
            }
            else if (m_StoreType == 1)
            {
                Manager<ActivityManager>.Instance.SendSuperSellSingle("购买商品", m_Uid, m_Info.GoodsId);
            }
        }
        else
        {
            var tipInfo = new RechargeTip();
            // The prompt and the charged amount both use NowPrice, and ChargeId identifies the
            // charge item.
            tipInfo.Info = string.Format("确认花费￥{0}参与秒杀", m_Info.NowPrice);
            tipInfo.MoneyNum = m_Info.NowPrice;
            tipInfo.ID = m_Info.ChargeId;
            tipInfo.Type = RechargeTipType.superSell;
            tipInfo.Uid = m_Uid;
            // The purchase request is sent from this callback, after the recharge flow started by
            // SendS2CGetPlats, not directly from the click.
            tipInfo.RechargeAction = RechargeTipCallback;
            Manager<RechargeManager>.Instance.SendS2CGetPlats(m_Uid, tipInfo);
        }
    }

    /// <summary>
    /// Sends the same request as the currency branch of OnClickBuy, chosen by m_StoreType.
    /// </summary>
    private void RechargeTipCallback()
    {
        if (m_StoreType == 0)
        {
            Manager<ActivityManager>.Instance.SendSuperSellMsg("购买商品", m_Uid, m_Info.GoodsId);
        }
        else if(m_StoreType == 1)
        {
            Manager<ActivityManager>.Instance.SendSuperSellSingle("购买商品", m_Uid, m_Info.GoodsId);
        }
    }
}
