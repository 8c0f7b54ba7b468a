// Stand-in for the SuperScrollView plug-in's LoopListView2 and LoopListViewItem2: a list that asks its
// caller for the row of each index and recycles the rows by prefab. There is no viewport, so every
// index is shown; the row prefabs are the children of the ScrollRect's content named after them.
// A shown row is named after its prefab and index ("Com_PageToggle0"), a pooled one "Com_PageToggle(Clone)".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour
    {
        internal string m_PrefabName;

        public bool IsInitHandlerCalled { get; set; }
    }

    public class LoopListView2 : MonoBehaviour
    {
        private Func<LoopListView2, int, LoopListViewItem2> m_OnGetItemByIndex;
        private int m_Count;
        private readonly List<LoopListViewItem2> m_Shown = new List<LoopListViewItem2>();
        private readonly List<LoopListViewItem2> m_Pool = new List<LoopListViewItem2>();

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex)
        {
            m_OnGetItemByIndex = onGetItemByIndex;
            SetListItemCount(itemTotalCount);
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            m_Count = itemCount;
            RefreshAllShownItem();
        }

        /// <summary>Gives the shown rows back to the pool and asks for the row of every index again.</summary>
        public void RefreshAllShownItem()
        {
            m_Pool.AddRange(m_Shown);
            m_Shown.Clear();
            for (int i = 0; i < m_Count; i++)
            {
                LoopListViewItem2 item = m_OnGetItemByIndex(this, i);
                if (item == null) continue;
                item.gameObject.name = item.m_PrefabName + i;
                item.transform.SetAsLastSibling();
                m_Shown.Add(item);
            }
            foreach (LoopListViewItem2 item in m_Pool)
            {
                item.gameObject.name = item.m_PrefabName + "(Clone)";
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>A pooled row of the prefab, or a new clone of it.</summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            LoopListViewItem2 item = m_Pool.Find(p => p.m_PrefabName == itemPrefabName);
            if (item != null) m_Pool.Remove(item);
            else
            {
                Transform content = GetComponent<ScrollRect>().content;
                GameObject prefab = content.Find(itemPrefabName).gameObject;
                prefab.SetActive(false);
                item = Instantiate(prefab, content).AddComponent<LoopListViewItem2>();
                item.m_PrefabName = itemPrefabName;
            }
            item.gameObject.SetActive(true);
            return item;
        }

        /// <summary>Every row is shown, so nothing moves.</summary>
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
        }
    }
}
