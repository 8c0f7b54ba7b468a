/*
 * Lets the player pick one of up to five pets for a given uid and returns the chosen pet's index
 * through a callback. Open records the uid, the callback and an optional list of shown indices,
 * and resets the selection. OnShow fills five slot widgets from PlayerDataHolder, swaps in a
 * placeholder when no slot holds a pet in use, narrows the visible slots, and preselects the first
 * visible used pet. Slot clicks update the selected index through OnClickPet. Submit hands that
 * index to the callback, or shows a tip when nothing is selected.
 */
using System;
using System.Collections.Generic;
using Moli;
using cfg;
using cfg.Pet;
using MoliProto;
using Hotfix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class PetSelectPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/petselectpanel.prefab";
    public ReferenceCollector collector;
    public Button m_Btn_Background;
    public CustomButton m_Btn_Close;
    public TextMeshProUGUI m_Txt_Title;
    public ScrollRect m_URollv_Pet;
    public Com_PetListTog m_Com_PetListTog1;
    public Com_PetListTog m_Com_PetListTog2;
    public Com_PetListTog m_Com_PetListTog3;
    public Com_PetListTog m_Com_PetListTog4;
    public Com_PetListTog m_Com_PetListTog5;
    public GameObject m_Obj_Hide;
    public CustomButton m_Btn_Submit;
    private Com_PetListTog[] m_Com_PetTogs;
    System.Action<int> m_Callback;
    private string m_Uid;
    private int m_Index;
    /// <summary>
    /// Pet indices whose slots stay visible; when null, HidePetTogs changes nothing.
    /// </summary>
    private List<int> m_hidePetTogs;
    private bool m_hideLocked;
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
    /// Each Com_PetListTog is created and bound from the ExportUI at indices 4 to 8, and
    /// ClearGeneralObjects clears each of them before dropping it.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = collector.ReferenceMap;
        m_Btn_Background = objs[0] as Button;
        m_Btn_Close = objs[1] as CustomButton;
        m_Txt_Title = objs[2] as TextMeshProUGUI;
        m_URollv_Pet = objs[3] as ScrollRect;
        m_Com_PetListTog1 = new();
        m_Com_PetListTog1.InitGeneralObjects(objs[4] as ExportUI);
        m_Com_PetListTog2 = new();
        m_Com_PetListTog2.InitGeneralObjects(objs[5] as ExportUI);
        m_Com_PetListTog3 = new();
        m_Com_PetListTog3.InitGeneralObjects(objs[6] as ExportUI);
        m_Com_PetListTog4 = new();
        m_Com_PetListTog4.InitGeneralObjects(objs[7] as ExportUI);
        m_Com_PetListTog5 = new();
        m_Com_PetListTog5.InitGeneralObjects(objs[8] as ExportUI);
        m_Obj_Hide = objs[9] as GameObject;
        m_Btn_Submit = objs[10] as CustomButton;
    }

    public void ClearGeneralObjects()
    {
        this.collector = null;
        m_Btn_Background = null;
        m_Btn_Close = null;
        m_Txt_Title = null;
        m_URollv_Pet = null;
        m_Com_PetListTog1.ClearGeneralObjects();
        m_Com_PetListTog1 = null;
        m_Com_PetListTog2.ClearGeneralObjects();
        m_Com_PetListTog2 = null;
        m_Com_PetListTog3.ClearGeneralObjects();
        m_Com_PetListTog3 = null;
        m_Com_PetListTog4.ClearGeneralObjects();
        m_Com_PetListTog4 = null;
        m_Com_PetListTog5.ClearGeneralObjects();
        m_Com_PetListTog5 = null;
        m_Obj_Hide = null;
        m_Btn_Submit = null;
    }

    #region Mono Functions

    public PetSelectPanel() : base(EUILayer.tip, EUIRepelType.None, EUIRepelType.None)
    {

    }

    /// <summary>
    /// m_Index starts at -1, meaning no selection, until a slot click sets it.
    /// </summary>
    public void Open(string uid, System.Action<int> _callback, List<int> hidePetTogs = null, bool hideLocked = false)
    {
        m_Uid = uid;
        m_Callback = _callback;
        m_Index = -1;
        m_hidePetTogs = hidePetTogs;
        m_hideLocked = hideLocked;
        Open();
    }

    protected override void OnShow()
    {
        // The array puts the five slot widgets in one order for the loops below.
        m_Com_PetTogs = new Com_PetListTog[5];
        m_Com_PetTogs[0] = m_Com_PetListTog1;
        m_Com_PetTogs[1] = m_Com_PetListTog2;
        m_Com_PetTogs[2] = m_Com_PetListTog3;
        m_Com_PetTogs[3] = m_Com_PetListTog4;
        m_Com_PetTogs[4] = m_Com_PetListTog5;
        m_Btn_Background.onClick.AddListener(Close);
        m_Btn_Close.onClick.AddListener(Close);
        m_Btn_Submit.onClick.AddListener(OnClickSubmit);
        // The list must have at least five entries. An entry may be null, and it is still passed
        // to SetData.
        var list = PlayerDataHolder.GetPetDatasFromUid(m_Uid);
        var count = 0;
        for (var i = 0; i < 5; i++)
        {
            var petData = list[i];
            m_Com_PetTogs[i].SetData(petData, OnClickPet);
            if (petData != null && petData.useFlag == 1)
            {
                count++;
            }
        }

        // The placeholder replaces the scroll view when no slot has useFlag 1.
        if (count > 0)
        {
            m_URollv_Pet.gameObject.SetActive(true);
            m_Obj_Hide.SetActive(false);
        }
        else
        {
            m_URollv_Pet.gameObject.SetActive(false);
            m_Obj_Hide.SetActive(true);
        }

        // With hideLocked, pets with LockStatus 0 are added to a copy of the visible list (an
        // empty one when none was given), so the caller's list stays as it was.
        if (m_hideLocked)
        {
            m_hidePetTogs = m_hidePetTogs == null ? new List<int>() : new List<int>(m_hidePetTogs);
            foreach (var t in m_Com_PetTogs)
            {
                if (t.PetInfo != null && t.PetInfo.data != null && t.PetInfo.data.LockStatus == 0)
                {
                    m_hidePetTogs.Add(t.PetInfo.data.Index);
                }
            }
        }

        HidePetTogs();

        // Selecting the first shown slot with a pet lets its click callback set m_Index, so a
        // default pet is chosen when any pet is shown.
        foreach (var t in m_Com_PetTogs)
        {
            // Slots hidden by HidePetTogs or without a pet in use are skipped.
            if (t.collector.gameObject.activeSelf && t.PetInfo != null && t.PetInfo.useFlag == 1)
            {
                t.Toggle.IsOn = true;
                break;
            }
        }
    }

    protected override void OnDestroy()
    {
        // Without a new Open, a later submit calls no callback.
        m_Callback = null;
        m_hidePetTogs = null;
    }

    private void OnClickPet(object _obj)
    {
        // The callback receives the slot's PetData as an object; the selection stored is its
        // data.Index, not the slot position.
        var data = (PetData) _obj;
        m_Index = data.data.Index;
    }

    private void OnClickSubmit()
    {
        // Submit closes the panel only when a pet is selected; otherwise a tip shows and the panel
        // stays open.
        if (m_Index > -1)
        {
            m_Callback?.Invoke(m_Index);
            Close();
        }
        else
        {
            Manager<NotifyManager>.Instance.Tip("您尚未选中宠物");
        }
    }

    /// <summary>
    /// Hides all five slots, then shows each slot whose useFlag is not 0 and whose index appears in
    /// the list. A duplicate index just activates the same slot again, and an empty list leaves
    /// every slot hidden.
    /// </summary>
    public void HidePetTogs()
    {
        if (m_hidePetTogs != null)
        {
            foreach (var tog in m_Com_PetTogs)
            {
                tog.collector.gameObject.SetActive(false);
            }

            for (var j = 0; j < m_hidePetTogs.Count; j++)
            {
                for (var z =0; z < m_Com_PetTogs.Length; z++)
                {
                    var petInfo = m_Com_PetTogs[z].PetInfo;
                    // useFlag is checked before data, so slots without a pet never reach
                    // data.Index.
                    if (petInfo != null && petInfo.useFlag != 0)
                    {
                        if (petInfo.data.Index == m_hidePetTogs[j])
                        {
                            m_Com_PetTogs[z].collector.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    #endregion
}
