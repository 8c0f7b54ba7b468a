/*
 * Defines a member row that binds a name label and an amount label, and a family red-packet popup
 * that uses it. RedPacketPanel is opened with a packet through Open(info). Pressing the open
 * button sends that packet's id to FamilyManager, and FamilyManager events switch the panel from
 * the unopened view to the result. A grab event replaces the stored packet and lists every
 * claimant by cloning a template row into the scroll view; an over event shows the empty-handed
 * result. The subscription made in OnShow is removed in OnDestroy.
 */
using Moli;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class Com_Member : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/redpacketpanel/com_member.prefab";

    public ReferenceCollector collector;
    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_GetNum;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    /// <summary>
    /// Index 0 must be the name text and index 1 the amount text; an element of the wrong type
    /// becomes null through the as cast.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] objs = collector.ReferenceMap;
        m_Txt_Name = objs[0] as TextMeshProUGUI;
        m_Txt_GetNum = objs[1] as TextMeshProUGUI;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Txt_Name = null;
        m_Txt_GetNum = null;
    }
}

public class RedPacketPanel : UIPanel, IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/redpacketpanel/redpacketpanel.prefab";

    public ReferenceCollector collector;
    public Button m_Btn_Bg;
    public GameObject m_Obj_NotOpen;
    public TextMeshProUGUI m_Txt_Notice;
    public CustomButton m_Btn_Open;
    public GameObject m_Obj_Open;
    public GameObject m_Obj_Get;
    public TextMeshProUGUI m_Txt_SelfGetNum;
    public ScrollRect m_URollv_Member;
    /// <summary>
    /// Template row taken from the prefab. ShowResult clones its GameObject for each claimant and
    /// never writes its labels, and the template is not stored in m_Members.
    /// </summary>
    public Com_Member m_Com_Member;
    public GameObject m_Obj_NotGet;

    /// <summary>
    /// Claimant rows keyed by list index. Rows are reused across results and only hidden when the
    /// list gets shorter.
    /// </summary>
    private Dictionary<int, Com_Member> m_Members;
    /// <summary>
    /// Handle returned by the FamilyManager subscription, kept so that OnDestroy removes exactly
    /// this handler.
    /// </summary>
    private Hotfix.Core.MEventHandle m_Event;
    private Proto_RedPacket_Info m_RedPacketInfo;
    private float m_ClilckTime;

    public string GetResPath()
    {
        return RESPATH;
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        ReferenceCollector collector = collectorObj.GetComponent<ReferenceCollector>();
        if (collector != null)
        {
            InitGeneralObjects(collector);
        }
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        UnityEngine.Object[] objs = collector.ReferenceMap;
        m_Btn_Bg = objs[0] as Button;
        m_Obj_NotOpen = objs[1] as GameObject;
        m_Txt_Notice = objs[2] as TextMeshProUGUI;
        m_Btn_Open = objs[3] as CustomButton;
        m_Obj_Open = objs[4] as GameObject;
        m_Obj_Get = objs[5] as GameObject;
        m_Txt_SelfGetNum = objs[6] as TextMeshProUGUI;
        m_URollv_Member = objs[7] as ScrollRect;
        m_Com_Member = new Com_Member();
        m_Com_Member.InitGeneralObjects(objs[8] as ExportUI);
        m_Obj_NotGet = objs[9] as GameObject;
    }

    public void ClearGeneralObjects()
    {
        collector = null;
        m_Btn_Bg = null;
        m_Obj_NotOpen = null;
        m_Txt_Notice = null;
        m_Btn_Open = null;
        m_Obj_Open = null;
        m_Obj_Get = null;
        m_Txt_SelfGetNum = null;
        m_URollv_Member = null;
        m_Com_Member.ClearGeneralObjects();
        m_Com_Member = null;
        m_Obj_NotGet = null;
    }

    public RedPacketPanel() : base(EUILayer.PopUp, EUIRepelType.Single_NotC, EUIRepelType.Single_NotC_Single)
    {
        customRepelGroupId = 511;
    }

    /// <summary>
    /// Stores the packet before Open() because OnShow reads its Fname and the event handler
    /// compares its Id.
    /// </summary>
    public void Open(Proto_RedPacket_Info info)
    {
        m_RedPacketInfo = info;
        Open();
    }

    protected override void OnShow()
    {
        m_Members = new Dictionary<int, Com_Member>();
        m_Event = Manager<FamilyManager>.Instance.OnEvent.Add(OnEvent);
        m_Btn_Bg.onClick.AddListener(Close);
        m_Btn_Open.onClick.AddListener(OnClickOpenBtn);
        m_Txt_Notice.text = m_RedPacketInfo.Fname + "发了手气红包，快来抢啊！";
        m_Obj_NotOpen.SetActive(true);
        m_Obj_Open.SetActive(false);
        m_ClilckTime = 0;
    }

    protected override void OnDestroy()
    {
        // Clears the references of every cloned row; the template row is cleared separately in
        // ClearGeneralObjects.
        foreach (var com in m_Members.Values)
        {
            com.ClearGeneralObjects();
        }
        m_Members.Clear();
        m_Members = null;
        Manager<FamilyManager>.Instance.OnEvent.Remove(m_Event);
        m_Event = null;
        m_RedPacketInfo = null;
    }

    void OnClickOpenBtn()
    {
        // Presses less than 0.1 s after the last send are dropped, e.g. a send at 5.00 s blocks a
        // press at 5.05 s but not one at 5.12 s.
        if (Time.time - m_ClilckTime < 0.1f)
        {
            return;
        }
        Manager<FamilyManager>.Instance.SendRedPacketMsg(m_RedPacketInfo.Id);
        m_ClilckTime = Time.time;
    }

    void OnEvent(FamilyEventType type, object obj)
    {
        switch (type)
        {
            case FamilyEventType.RedPacket_Get:
                Proto_RedPacket_Info info = obj as Proto_RedPacket_Info;
                // Events for other packets, or with a payload that is not a Proto_RedPacket_Info,
                // are ignored. A match replaces the stored info with the event's copy before the
                // result is drawn.
                if (info != null && info.Id == m_RedPacketInfo.Id)
                {
                    m_RedPacketInfo = info;
                    ShowResult();
                    m_Obj_NotOpen.SetActive(false);
                    m_Obj_Open.SetActive(true);
                }
                break;
            case FamilyEventType.RedPacket_Over:
                // The payload must be a boxed int, since the cast unboxes it. A matching id shows
                // the opened view in the not-received state.
                if ((int)obj == m_RedPacketInfo.Id)
                {
                    m_Obj_NotOpen.SetActive(false);
                    m_Obj_Open.SetActive(true);
                    m_Obj_Get.SetActive(false);
                    m_Obj_NotGet.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    void ShowResult()
    {
        // My above zero means the player received an amount, which is then shown; zero or less
        // shows the not-received state.
        bool hasSelfGet = m_RedPacketInfo.My > 0;
        m_Obj_Get.SetActive(hasSelfGet);
        m_Obj_NotGet.SetActive(!hasSelfGet);
        if (hasSelfGet)
        {
            m_Txt_SelfGetNum.text = m_RedPacketInfo.My.ToString();
        }
        // All existing rows are hidden first, so after a list of 5 names a list of 3 reuses rows 0
        // to 2 and leaves rows 3 and 4 hidden.
        foreach (var com in m_Members.Values)
        {
            com.collector.gameObject.SetActive(false);
        }
        // Name and Num are parallel lists, so Num needs at least as many entries as Name.
        for (int i = 0; i < m_RedPacketInfo.Name.Count; i++)
        {
            int key = i;
            Com_Member member;
            if (!m_Members.ContainsKey(key))
            {
                member = new Com_Member();
                GameObject childGameObj = UnityEngine.Object.Instantiate(m_Com_Member.collector.gameObject, m_URollv_Member.content);
                member.InitGeneralObjects(childGameObj);
                m_Members.Add(key, member);
            }
            else
            {
                member = m_Members[key];
            }
            member.m_Txt_Name.text = m_RedPacketInfo.Name[i];
            member.m_Txt_GetNum.text = string.Format("领取{0}鼠钻", m_RedPacketInfo.Num[i]);
            member.collector.gameObject.SetActive(true);
        }
    }
}
