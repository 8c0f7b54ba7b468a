/*
 * A server-list row view. It binds the button, the name text and four status markers from the
 * collector, and keeps the markers in an array indexed by the server's hot value. When the row is
 * clicked, it reports its row index through the callback given in SetData.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>One row of the server list: the server's name and status marker, calling back with its index when clicked.</summary>
public class Com_Server : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/routeselectpanel/com_server.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Btn_Server;
    public TextMeshProUGUI m_Txt_Name;
    public GameObject m_Obj_StatusGrey;
    public GameObject m_Obj_StatusGreen;
    public GameObject m_Obj_StatusOrange;
    public GameObject m_Obj_StatusRed;

    private GameObject[] m_Hots;

    private int m_Index;
    private Action<int> m_OnClick;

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
        m_Btn_Server = references[0] as CustomButton;
        m_Txt_Name = references[1] as TextMeshProUGUI;
        m_Obj_StatusGrey = references[2] as GameObject;
        m_Obj_StatusGreen = references[3] as GameObject;
        m_Obj_StatusOrange = references[4] as GameObject;
        m_Obj_StatusRed = references[5] as GameObject;
        // Indexed by the server's hot value, as the panel's own markers are.
        m_Hots = new[] { m_Obj_StatusGrey, m_Obj_StatusGreen, m_Obj_StatusOrange, m_Obj_StatusRed };
        // The listener is added once here but reads m_Index and m_OnClick at click time. Each
        // SetData therefore retargets the row without adding listeners, and after
        // ClearGeneralObjects a click does nothing.
        m_Btn_Server.onClick.AddListener(() => m_OnClick?.Invoke(m_Index));
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Server = null;
        m_Txt_Name = null;
        m_Obj_StatusGrey = null;
        m_Obj_StatusGreen = null;
        m_Obj_StatusOrange = null;
        m_Obj_StatusRed = null;
        m_Hots = null;
        m_OnClick = null;
    }

    public void SetData(ServerInfo info, int index, Action<int> onClick)
    {
        m_Index = index;
        m_OnClick = onClick;
        m_Txt_Name.text = info.name;
        for (int i = 0; i < m_Hots.Length; i++)
        {
            // Exactly one marker is on for hot 0 to 3, e.g. hot 2 shows only the orange one; any
            // other value hides all four.
            m_Hots[i].SetActive(i == info.hot);
        }
    }
}
