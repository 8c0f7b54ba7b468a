using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of recycled cells cloned from its cell template: Load sets the row count and calls
/// OnCellValid for each visible row with the cell that shows it.
/// </summary>
public class LoopGridScroll : MonoBehaviour
{
    public ReferenceCollector CellPrefab;
    public Action<int, GameObject> OnCellValid;

    private readonly List<GameObject> m_Cells = new List<GameObject>();
    private int m_Start;

    public void Load(int count, int startIndex = 0)
    {
        CellPrefab.gameObject.SetActive(false);
        m_Start = startIndex;
        for (int i = m_Cells.Count; i < count - startIndex; i++)
        {
            GameObject cell = Instantiate(CellPrefab.gameObject, transform);
            cell.name = CellPrefab.name + i;
            m_Cells.Add(cell);
        }
        for (int i = 0; i < m_Cells.Count; i++)
        {
            m_Cells[i].SetActive(startIndex + i < count);
            if (startIndex + i < count) OnCellValid?.Invoke(startIndex + i, m_Cells[i]);
        }
    }

    /// <summary>Calls OnCellValid again for each shown row.</summary>
    public void Refresh()
    {
        for (int i = 0; i < m_Cells.Count; i++)
            if (m_Cells[i].activeSelf) OnCellValid?.Invoke(m_Start + i, m_Cells[i]);
    }

    /// <summary>Every row is shown, so nothing moves.</summary>
    public void ScrollTo(int row)
    {
    }
}
