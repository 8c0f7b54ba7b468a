/*
 * Drives one entry in a list of job schemes. SetData fills the entry from the Proto_SwitchJob at
 * its position or, when the list is shorter, shows it as a locked slot. Clicking a filled entry
 * reports its scheme id and position to the caller's action, and the lock button sends a request
 * to open a storage slot. The delete button asks for confirmation before sending a delete for the
 * scheme, and ShowSelected only toggles the selection image.
 */
using UnityEngine.UI;
using System;
using Framework;
using cfg;
using System.Collections.Generic;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine;
using TMPro;
using LZ4;
using DG.Tweening;
using cfg.Item;

public class Com_SwitchJob : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/roleinfopanel/com_switchjob.prefab";

    public ReferenceCollector collector;

    public GameObject m_Obj_Info;

    public Image m_Img_Selected;

    public Image m_Img_JobFlg;

    public TextMeshProUGUI m_Txt_Name;

    public Button m_Btn_Selected;

    public CustomButton m_Btn_Delete;

    public Image m_Img_Curr;

    public GameObject m_Obj_Lock;

    public Button m_Btn_Lock;

    /// <summary>
    /// Caller's selection handler, called with the scheme id first and the entry position second.
    /// </summary>
    private Action<int, int> m_action;
    private int m_JobId;

    private string m_Uid;

    private int m_Index;

    private string m_name;
    private int m_SchemeId;
    private bool m_Detele;

    /// <summary>
    /// ui初始化时会调用
    /// </summary>
    void OnInit()
    {
        m_Btn_Selected.onClick.AddListener(OnClickItemCallback);
        m_Btn_Lock.onClick.AddListener(OnClickLockCallback);
        m_Btn_Delete.onClick.AddListener(OnClickDeleteCallback);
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

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = this.collector.ReferenceMap;
        m_Obj_Info = objs[0]  as GameObject;
        m_Img_Selected = objs[1] as Image;
        m_Img_JobFlg = objs[2] as Image;
        m_Txt_Name = objs[3] as TextMeshProUGUI;
        m_Btn_Selected = objs[4] as Button;
        m_Btn_Delete = objs[5] as CustomButton;
        m_Img_Curr = objs[6] as Image;
        m_Obj_Lock = objs[7] as GameObject;
        m_Btn_Lock = objs[8] as Button;
        OnInit();
    }
    public void ClearGeneralObjects()
    {
        OnClear();
        collector = null;
        m_Obj_Info = null;
        m_Img_Selected = null;
        m_Img_JobFlg = null;
        m_Txt_Name = null;
        m_Btn_Selected = null;
        m_Btn_Delete = null;
        m_Img_Curr = null;
        m_Obj_Lock = null;
        m_Btn_Lock = null;

    }

    /// <summary>
    /// An entry is filled only when index is below joblist.Count; with two schemes, indexes 0 and 1
    /// show jobs and index 2 shows the lock. The job config is looked up by Jbid for the icon and
    /// name, and an empty icon name clears the sprite instead of loading one. The current marker
    /// shows when nowId equals the scheme's own Index, not the entry position.
    /// </summary>
    public void SetData(string uid, int index, System.Collections.Generic.List<Proto_SwitchJob> joblist, int nowId, Action<int,int> action)
    {
        m_Uid = uid;
        m_action = action;
        m_Index = index;
        if (joblist.Count > index)  //已有的方案
        {
            m_JobId = joblist[index].Jbid;
            m_SchemeId = joblist[index].Index;
            m_Detele = joblist[index].Del;
            //填充信息
           cfg.Skill.JobsConfig jobConfig = Manager<cfg.ConfigManager>.Instance.GetTbJobsConfig().GetOrDefault(m_JobId);

            if (!string.IsNullOrEmpty(jobConfig.JOBFLG))
            {
                SpriteLoaderExtension.LoadSpriteFromProject(m_Img_JobFlg, "assets/res/art/ui/atlastex/common_elravex/" + jobConfig.JOBFLG + ".png");
            }
            else
            {
                SpriteLoader.Get(m_Img_JobFlg.gameObject).SetToNull();
            }
            
            m_Txt_Name.text = jobConfig.JOBSNAME;
            m_name = jobConfig.JOBSNAME;

            // The delete button is visible only for schemes whose Del flag is set.
            m_Btn_Delete.gameObject.SetActive(m_Detele);
            m_Img_Curr.gameObject.SetActive(nowId == m_SchemeId);

            m_Obj_Info.SetActive(true);
            m_Obj_Lock.SetActive(false);
        } else
        {
            m_Obj_Info.SetActive(false);
            m_Obj_Lock.SetActive(true);
        }
    }

    private void OnClickItemCallback()
    {
        m_action?.Invoke(m_SchemeId,m_Index);
    }



    /// <summary>
    /// -1 is passed in place of a scheme id, because a locked slot has no scheme yet.
    /// </summary>
    private void OnClickLockCallback()
    {
        //发协议开通
        Manager<RoleManager>.Instance.SendChangeJob("开通储存",m_Uid,-1);
    }

    /// <summary>
    /// The message shows a 1-based position (m_Index + 1) and the job name saved by SetData. The
    /// delete request itself carries the scheme id, not the position.
    /// </summary>
    private void OnClickDeleteCallback()
    {
        if (m_Detele)
        {
            string tips = string.Format("您是否删除第{0}个{1}职业 ? (删除后该职业将消失)", m_Index+1, m_name);
            Manager<NotifyManager>.Instance.ShowMessageBox(tips, "确认删除", () =>
            {
                Manager<RoleManager>.Instance.SendChangeJob("删除职业", m_Uid, m_SchemeId);
            });
        } else
        {
            Manager<NotifyManager>.Instance.Tip("默认职业方案不可以删除哦！");
        }
    }

    public void ShowSelected(bool show)
    {
        m_Img_Selected.gameObject.SetActive(show);
    }
}
