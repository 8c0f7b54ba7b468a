/*
 * Shows the player's currency totals in a bar of buttons and text fields, and keeps them current
 * through PlayerDataHolder.OnGoldChanged. InitGeneralObjects binds the fields by index and then
 * runs OnInit. OnInit subscribes to the event, wires each button, fills the texts once and then
 * asks RoleManager for a currency update. SetUid chooses whose data is shown, and every refresh
 * reads that player's record afresh. ClearGeneralObjects undoes the wiring through OnClear before
 * it drops the references.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class Com_Currency : IUIGeneral
{
    /// <summary>
    /// Player whose currencies are shown and who is passed to RoleManager and the recharge panel.
    /// When it is empty at refresh, it is filled from PlayerDataHolder.SelectPlayerUid and then
    /// kept.
    /// </summary>
    private string m_Uid;

    public const string RESPATH = "assets/res/prefabs/ui/common/old/com_currency.prefab";

    public ReferenceCollector collector;
    public RectTransform m_Tran_Main;
    public Button m_Btn_Gold;
    public TextMeshProUGUI m_Txt_Gold;
    public Button m_Btn_Integral;
    public TextMeshProUGUI m_Txt_Integral;
    public Button m_Btn_ShenMi;
    public TextMeshProUGUI m_Txt_ShenMi;
    public Button m_Btn_Vigor;
    public TextMeshProUGUI m_Txt_Vigor;
    public CustomButton m_Btn_VigorAdd;
    public Button m_Btn_CrystalLock;
    public TextMeshProUGUI m_Txt_CrystalLock;
    public Button m_Btn_Crystal;
    public TextMeshProUGUI m_Txt_Crystal;
    public CustomButton m_Btn_CrystalAdd;

    /// <summary>
    /// Refreshes at once, so InitGeneralObjects must already have bound the text fields.
    /// </summary>
    public void SetUid(string uid)
    {
        m_Uid = uid;
        OnGoldChanged(uid);
    }

    /// <summary>
    /// The uid argument is not read: the texts always follow m_Uid, so any event raised redraws
    /// this player's values.
    /// </summary>
    private void OnGoldChanged(string uid)
    {
        if (string.IsNullOrEmpty(m_Uid))
        {
            m_Uid = PlayerDataHolder.SelectPlayerUid;
        }

        var pb = PlayerDataHolder.GetPlayerFromUid(m_Uid);
        m_Txt_Gold.text = pb.gold.ToString();
        // Vigor shows as current over daily amount, e.g. 30 and 120 give "30/120".
        m_Txt_Vigor.text = pb.vigor + "/" + pb.dayVigor;
        m_Txt_Crystal.text = pb.crystal.ToString();
        m_Txt_CrystalLock.text = pb.lockCrystal.ToString();
        m_Txt_Integral.text = pb.integralNum.ToString();
        m_Txt_ShenMi.text = pb.petResetItemNum.ToString();
    }

    private void ShowMoneyTips(Vector2 position, PROTO_CURRENCY type)
    {
        // Each button passes its own fixed position and currency type, and the tip is for m_Uid.
        Manager<RoleManager>.Instance.ShowMoneyTips(m_Uid, type, position, false);
    }

    /// <summary>
    /// 显示充值与积分
    /// </summary>
    public void ShowIntegral()
    {
        // The integral and vigor buttons are kept mutually exclusive; the other currency buttons
        // are not touched.
        m_Btn_Integral.gameObject.SetActive(true);
        m_Btn_Vigor.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示体力充值
    /// </summary>
    public void HideIntegral()
    {
        m_Btn_Integral.gameObject.SetActive(false);
        m_Btn_Vigor.gameObject.SetActive(true);
    }

    private void OnInit()
    {
        // With no main player yet, nothing is subscribed or wired and the texts stay as in the
        // prefab. OnClear can still run later, since removing absent handlers does nothing.
        if (string.IsNullOrEmpty(PlayerDataHolder.MainPlayerUid))
        {
            return;
        }

        PlayerDataHolder.OnGoldChanged += OnGoldChanged;

        // The lambdas read m_Uid when clicked, so a later SetUid changes which player the actions
        // target.
        m_Btn_VigorAdd.onClick.AddListener(() => { Manager<RoleManager>.Instance.SendOpenVigor(m_Uid); });

        m_Btn_CrystalAdd.onClick.AddListener(() =>
        {
            var panel = UIManager.GetUIPanel<RechargePanel>();
            panel.Open(m_Uid);
        });

        m_Btn_Gold.onClick.AddListener(() =>
        {
            ShowMoneyTips(new Vector2(-315, 306), PROTO_CURRENCY.PROTO_CURRENCY_GOLD);
        });

        m_Btn_Vigor.onClick.AddListener(() =>
        {
            ShowMoneyTips(new Vector2(-110, 306), PROTO_CURRENCY.PROTO_CURRENCY_CARD);
        });

        m_Btn_ShenMi.onClick.AddListener(() =>
        {
            ShowMoneyTips(new Vector2(-110, 306), PROTO_CURRENCY.PROTO_CURRENCY_ITEMSTONE);
        });

        m_Btn_CrystalLock.onClick.AddListener(() =>
        {
            ShowMoneyTips(new Vector2(105, 306), PROTO_CURRENCY.PROTO_CURRENCY_BIND_CRYSTAL);
        });

        m_Btn_Crystal.onClick.AddListener(() =>
        {
            ShowMoneyTips(new Vector2(246, 306), PROTO_CURRENCY.PROTO_CURRENCY_CRYSTAL);
        });

        // Draws from local data first, then requests a currency update from the server.
        OnGoldChanged(m_Uid);
        Manager<RoleManager>.Instance.SendPlayerUpdate((uint)UpdateType.UpdateType_Currency);
    }

    private void OnClear()
    {
        // The event and the button listeners added in OnInit go, so a widget initialised again on
        // the same objects wires each button once.
        PlayerDataHolder.OnGoldChanged -= OnGoldChanged;
        m_Btn_VigorAdd.onClick.RemoveAllListeners();
        m_Btn_CrystalAdd.onClick.RemoveAllListeners();
        m_Btn_Gold.onClick.RemoveAllListeners();
        m_Btn_Vigor.onClick.RemoveAllListeners();
        m_Btn_ShenMi.onClick.RemoveAllListeners();
        m_Btn_CrystalLock.onClick.RemoveAllListeners();
        m_Btn_Crystal.onClick.RemoveAllListeners();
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

    /// <summary>
    /// ReferenceMap entries are read by position, so their order in the prefab must match these
    /// indices. An entry of another type casts to null and fails on first use.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Tran_Main = objs[0] as RectTransform;
        m_Btn_Gold = objs[1] as Button;
        m_Txt_Gold = objs[2] as TextMeshProUGUI;
        m_Btn_Integral = objs[3] as Button;
        m_Txt_Integral = objs[4] as TextMeshProUGUI;
        m_Btn_ShenMi = objs[5] as Button;
        m_Txt_ShenMi = objs[6] as TextMeshProUGUI;
        m_Btn_Vigor = objs[7] as Button;
        m_Txt_Vigor = objs[8] as TextMeshProUGUI;
        m_Btn_VigorAdd = objs[9] as CustomButton;
        m_Btn_CrystalLock = objs[10] as Button;
        m_Txt_CrystalLock = objs[11] as TextMeshProUGUI;
        m_Btn_Crystal = objs[12] as Button;
        m_Txt_Crystal = objs[13] as TextMeshProUGUI;
        m_Btn_CrystalAdd = objs[14] as CustomButton;
        OnInit();
    }

    public void ClearGeneralObjects()
    {
        // OnClear runs first because it needs the button references that are nulled after it.
        OnClear();
        collector = null;
        m_Tran_Main = null;
        m_Btn_Gold = null;
        m_Txt_Gold = null;
        m_Btn_Integral = null;
        m_Txt_Integral = null;
        m_Btn_ShenMi = null;
        m_Txt_ShenMi = null;
        m_Btn_Vigor = null;
        m_Txt_Vigor = null;
        m_Btn_VigorAdd = null;
        m_Btn_CrystalLock = null;
        m_Txt_CrystalLock = null;
        m_Btn_Crystal = null;
        m_Txt_Crystal = null;
        m_Btn_CrystalAdd = null;
    }
}
