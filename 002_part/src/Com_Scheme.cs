/*
 * Shows one scheme entry and lets the user rename it. InitGeneralObjects binds the prefab's
 * referenced objects by fixed position and wires the rename button. SetName records which scheme
 * the entry stands for, and SetHighLight swaps between the selected and unselected look. SetName
 * must run before the rename button is clicked, because the rename request is sent with the uid
 * and index it stores.
 */
using UnityEngine.UI;
using cfg;
using Framework;
using UnityEngine;
using TMPro;
using Newtonsoft.Json;
using LZ4;
using DG.Tweening;
using cfg.Item;
using cfg.Map;
using UnityEngine.Rendering;

public class Com_Scheme : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/roleinfopanel/com_scheme.prefab";

    public ReferenceCollector collector;


    public GameObject m_Obj_SelectScheme;

    public TextMeshProUGUI m_Txt_SchemeName;

    public TextMeshProUGUI m_Txt_UnSchemeName;

    public CustomButton m_Btn_ChangeName;

    public CustomButton Button;

    private int m_Index;

    private string uid;
    /// <summary>
    /// ui初始化时会调用
    /// </summary>
    void OnInit()
    {
        Button = collector.GetComponent<CustomButton>();

        m_Btn_ChangeName.onClick.AddListener(OnClickChangeNameCallback);
    }

    /// <summary>
    /// 界面销毁时会调用
    /// </summary>
    void OnClear()
    {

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
    /// ReferenceMap slots are read by position, so slots 0–3 must stay in this order on the
    /// prefab's ReferenceCollector. A slot holding another type gives null through the as cast, not
    /// an exception.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = this.collector.ReferenceMap;
        m_Obj_SelectScheme = objs[0] as GameObject;
        m_Txt_SchemeName = objs[1] as TextMeshProUGUI;
        m_Txt_UnSchemeName = objs[2] as TextMeshProUGUI;
        m_Btn_ChangeName = objs[3] as CustomButton;
        OnInit();
    }
    public void ClearGeneralObjects()
    {
        OnClear();
        collector = null;
        m_Obj_SelectScheme = null;
        m_Txt_SchemeName = null;
        m_Txt_UnSchemeName = null;
        m_Btn_ChangeName = null;
    }


    /// <summary>
    /// Both labels get the same text because SetHighLight keeps only one of them visible at a time.
    /// </summary>
    public void SetName(string name, int index, string kuid)
    {
        m_Index = index;
        uid = kuid;
        m_Txt_SchemeName.text = name;
        m_Txt_UnSchemeName.text = name;
    }
    public void ReshreshName(string name)
    {
        m_Txt_SchemeName.text = name;
        m_Txt_UnSchemeName.text = name;
    }

    /// <summary>
    /// The selected state shows the highlight object, the selected label and the rename button. The
    /// unselected state shows only the other label.
    /// </summary>
    public void SetHighLight(bool isLight)
    {

        m_Obj_SelectScheme.SetActive(isLight);
        m_Txt_SchemeName.gameObject.SetActive(isLight);
        m_Txt_UnSchemeName.gameObject.SetActive(!isLight);
        m_Btn_ChangeName.gameObject.SetActive(isLight);
    }

    private void OnClickChangeNameCallback()
    {
        // The dialog callback forwards the typed name with the uid and index saved by SetName. The
        // labels are not changed here; only SetName or ReshreshName update them.
        Manager<NotifyManager>.Instance.ShowChangeName("请输入新的方案名称:", "方案名称", "请输入方案名称", (string Str) =>
        {

            Manager<RoleManager>.Instance.SendChangeBPName(uid, m_Index, Str);

        }, ChangeNameData.ChangeNameType.BPName);
    }
}
