/*
 * Open stores the character's uid, the confirm label, the callback and the filter, then shows the
 * panel. OnShow wires the buttons, gathers the occupied slots that pass the filter into m_Indexs,
 * and gives their count to the grid scroll, which asks for each row through OnCellValid. A click
 * on a row stores that row in m_Select and refreshes the grid. Confirm maps the selected row back
 * to a bag slot through m_Indexs.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Picks an item of a character's bag: lists the occupied slots that the filter lets through; a click
/// selects one, the confirm button hands its bag slot to the caller and closes.
/// </summary>
public class ItemSelectPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/itemselectpanel.prefab";

    public ReferenceCollector collector;
    public CustomButton m_Btn_Close;
    public CustomButton m_Btn_Confirm;
    public TextMeshProUGUI m_Txt_Confirm;
    public LoopGridScroll m_GRoll_ItemList;

    private string m_Uid;
    private string m_ButtonText;
    private Action<int> m_OnSelect;
    private Func<int, bool> m_Filter;
    /// <summary>
    /// Row to bag slot: row r of the grid shows bag[m_Indexs[r]]. For example, if occupied slots 3
    /// and 7 pass the filter, they become rows 0 and 1, and confirming row 1 hands 7 to the caller.
    /// </summary>
    private readonly List<int> m_Indexs = new List<int>();
    /// <summary>
    /// This is a grid row, not a bag slot. It stays -1 until a row is clicked, so confirming
    /// without a choice only closes the panel.
    /// </summary>
    private int m_Select = -1;

    public ItemSelectPanel() : base(EUILayer.Popup)
    {
    }

    public string GetResPath() => RESPATH;

    public void InitGeneralObjects(GameObject collectorObj)
    {
        collector = collectorObj.GetComponent<ReferenceCollector>();
        var objs = collector.ReferenceMap;
        m_Btn_Close = objs[0] as CustomButton;
        m_Btn_Confirm = objs[1] as CustomButton;
        m_Txt_Confirm = objs[2] as TextMeshProUGUI;
        m_GRoll_ItemList = objs[3] as LoopGridScroll;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Close = m_Btn_Confirm = null;
        m_Txt_Confirm = null;
        m_GRoll_ItemList = null;
    }

    /// <summary>onSelect gets the bag slot of the chosen item; filter gets each occupied bag slot.</summary>
    public void Open(string uid, string buttonText, Action<int> onSelect, Func<int, bool> filter)
    {
        m_Uid = uid;
        m_ButtonText = buttonText;
        m_OnSelect = onSelect;
        m_Filter = filter;
        base.Open();
    }

    protected override void OnShow()
    {
        m_Txt_Confirm.text = m_ButtonText;
        m_Btn_Close.onClick.AddListener(Close);
        m_Btn_Confirm.onClick.AddListener(() =>
        {
            if (m_Select >= 0) m_OnSelect(m_Indexs[m_Select]);
            Close();
        });
        var bag = PlayerDataHolder.GetItemDatasFromUid(m_Uid);
        for (int i = 0; i < bag.Count; i++)
            if (bag[i].useFlag == 1 && m_Filter(i)) m_Indexs.Add(i);
        m_GRoll_ItemList.OnCellValid = (row, cell) =>
        {
            var item = new Com_Item();
            item.InitGeneralObjects(cell);
            item.SetData(bag[m_Indexs[row]]);
            // The chosen row is lit when row == m_Select; a click changes m_Select and then calls
            // Refresh on the grid.
            item.SetSelected(row == m_Select);
            item.Button.onClick = _ =>
            {
                // Each handler captures the row of the cell call that built it, so a click stores
                // that cell's own row.
                m_Select = row;
                m_GRoll_ItemList.Refresh();
            };
        };
        m_GRoll_ItemList.Load(m_Indexs.Count);
    }
}
