/*
 * A character switcher. Init rebuilds one toggle per account character under the collector's
 * object, all in one ToggleGroup, picks the starting character and reports it once. User switches
 * go through Select, which keeps the current and the previous uid so that ReturnLastSelect can
 * undo the latest switch without calling back. ClearGeneralObjects destroys the created toggles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The character switcher shown on many panels: one toggle per character of the account.</summary>
public class Com_Mulit : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/common/com_mulit.prefab";

    public ReferenceCollector collector;

    private readonly List<Toggle> m_Toggles = new List<Toggle>();
    private readonly List<string> m_Uids = new List<string>();
    private Action<string> m_OnChangeUid;
    private string m_CurUid;
    private string m_LastUid;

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
    }

    public void ClearGeneralObjects()
    {
        foreach (Toggle toggle in m_Toggles)
            UnityEngine.Object.Destroy(toggle.gameObject);
        m_Toggles.Clear();
        m_Uids.Clear();
        m_OnChangeUid = null;
        collector = null;
    }

    /// <summary>Lists the characters, selects uid (or the selected character) and calls back with it at once.</summary>
    public void Init(Action<string> onChangeUid, string uid = "", bool flag = false)
    {
        // The callback is detached while the toggles are rebuilt and set again only after the
        // loop, so rebuilding never reports a switch; Init then reports the starting uid exactly
        // once.
        m_OnChangeUid = null;
        foreach (Toggle toggle in m_Toggles)
            UnityEngine.Object.Destroy(toggle.gameObject);
        m_Toggles.Clear();
        m_Uids.Clear();
        m_Uids.AddRange(PlayerDataHolder.Players.Keys);
        if (string.IsNullOrEmpty(uid))
            uid = PlayerDataHolder.GetPlayerFromUid(PlayerDataHolder.SelectPlayerUid) != null ? PlayerDataHolder.SelectPlayerUid : PlayerDataHolder.MainPlayerUid;
        ToggleGroup group = collector.gameObject.GetComponent<ToggleGroup>() ?? collector.gameObject.AddComponent<ToggleGroup>();
        for (int i = 0; i < m_Uids.Count; i++)
        {
            var obj = new GameObject("Player_" + i);
            obj.transform.SetParent(collector.transform, false);
            Toggle toggle = obj.AddComponent<Toggle>();
            toggle.group = group;
            toggle.SetIsOnWithoutNotify(m_Uids[i] == uid);
            // A per-iteration copy is needed because the loop variable i is shared by all the
            // closures and would hold the final count when a toggle fires.
            string itemUid = m_Uids[i];
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn) Select(itemUid);
            });
            m_Toggles.Add(toggle);
        }
        m_CurUid = m_LastUid = uid;
        m_OnChangeUid = onChangeUid;
        m_OnChangeUid?.Invoke(uid);
    }

    /// <summary>Goes back to the character picked before the last switch, without calling back.</summary>
    public void ReturnLastSelect()
    {
        // Example: the switcher started on A and was then switched to B, so last is A and current
        // is B; this call shows A again. m_LastUid stays A, so a repeat call changes nothing.
        m_CurUid = m_LastUid;
        for (int i = 0; i < m_Toggles.Count; i++)
            m_Toggles[i].SetIsOnWithoutNotify(m_Uids[i] == m_CurUid);
    }

    private void Select(string uid)
    {
        // Reselecting the current character is ignored, so the previous uid is not overwritten
        // with itself.
        if (uid == m_CurUid) return;
        m_LastUid = m_CurUid;
        m_CurUid = uid;
        m_OnChangeUid?.Invoke(uid);
    }
}
