using System;
using TMPro;
using UnityEngine;

/// <summary>
/// One character slot: a saved account, or the empty slot that creates a new character. A click
/// calls back with (isNewSlot, index).
/// </summary>
public class Com_RoleList : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/routeselectpanel/com_rolelist.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Btn_Role;
    public TextMeshProUGUI m_Txt_Name;
    public GameObject m_Obj_Create;

    private int m_Index;
    private bool m_IsNew;
    private Action<bool, int> m_Callback;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ExportUI>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var references = collector.ReferenceMap;
        m_Btn_Role = references[0] as CustomButton;
        m_Txt_Name = references[1] as TextMeshProUGUI;
        m_Obj_Create = references[2] as GameObject;
        m_Btn_Role.onClick.AddListener(() => m_Callback?.Invoke(m_IsNew, m_Index));
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Role = null;
        m_Txt_Name = null;
        m_Obj_Create = null;
        m_Callback = null;
    }

    /// <summary>A null account makes the create slot; an account without a login name is an empty slot and gives false.</summary>
    public bool SetData(AccountInfo account, int index, Action<bool, int> callback)
    {
        m_Index = index;
        m_Callback = callback;
        m_IsNew = account == null;
        if (!m_IsNew && string.IsNullOrEmpty(account.cdkey))
        {
            collector.gameObject.SetActive(false);
            return false;
        }
        m_Txt_Name.text = m_IsNew ? "" : account.cdkey;
        m_Obj_Create.SetActive(m_IsNew);
        return true;
    }
}
