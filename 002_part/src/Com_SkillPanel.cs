/*
 * Builds and refreshes a character's skill page. InitGeneralObjects creates sixteen skill slot
 * widgets and ten technique widgets from the prefab's referenced objects. ShowSkillPanel stores
 * the character uid and fills the slots from PlayerDataHolder. Clicking an equipped skill shows
 * its level, experience and techniques; clicking a technique shows its description and, for some
 * skills, a use button that sends the technique through RoleManager. Selection markers live in
 * m_NowSelect and m_techSelectObj, and the last chosen technique is kept in m_magicData and
 * m_techData for UseTechCallback.
 */
using UnityEngine.UI;
using Framework;
using cfg;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine;
using TMPro;
using System;
using LZ4;
using DG.Tweening;
using cfg.Item;
using cfg.Map;
using UnityEngine.Rendering;

public class Com_SkillPanel : IUIGeneral
{
    public const string RESPATH = "assets/res/prefabs/ui/panels/roleinfopanel/com_skillpanel.prefab";

    public ReferenceCollector collector;

    /// <summary>
    /// 职业名称
    /// </summary>
    public TextMeshProUGUI m_Txt_Job;

    public TextMeshProUGUI m_Txt_SkillNum;

    public CustomButton m_Btn_Add;

    public ScrollRect m_URollv_Skill;

    public Com_Skill m_Com_Skill1;
    public Com_Skill m_Com_Skill2;
    public Com_Skill m_Com_Skill3;
    public Com_Skill m_Com_Skill4;
    public Com_Skill m_Com_Skill5;
    public Com_Skill m_Com_Skill6;
    public Com_Skill m_Com_Skill7;
    public Com_Skill m_Com_Skill8;
    public Com_Skill m_Com_Skill9;
    public Com_Skill m_Com_Skill10;
    public Com_Skill m_Com_Skill11;
    public Com_Skill m_Com_Skill12;
    public Com_Skill m_Com_Skill13;
    public Com_Skill m_Com_Skill14;
    public Com_Skill m_Com_Skill15;
    public Com_Skill m_Com_Skill16;

    public Image m_Img_Drag;

    public TextMeshProUGUI m_Txt_Level;

    public Slider m_USld_SkillEXPSlider;

    public TextMeshProUGUI m_Txt_SkillEXPValue;


    public ScrollRect m_URollv_Tech;

    public Com_Tech m_Com_Tech1;
    public Com_Tech m_Com_Tech2;
    public Com_Tech m_Com_Tech3;
    public Com_Tech m_Com_Tech4;
    public Com_Tech m_Com_Tech5;
    public Com_Tech m_Com_Tech6;
    public Com_Tech m_Com_Tech7;
    public Com_Tech m_Com_Tech8;
    public Com_Tech m_Com_Tech9;
    public Com_Tech m_Com_Tech10;

    public GameObject m_Obj_NoSkillText;
    public TextMeshProUGUI m_Txt_SkillDescribe;

    public CustomButton m_Btn_UseSkillBtn;

    /// <summary>
    /// Filled in OnInit with the same instances as the numbered fields, so slots can be reached by
    /// index. Index 15 of m_SkillButtons is used as the add-skill entry, not for a learned skill.
    /// </summary>
    private Com_Skill[] m_SkillButtons;
    private Com_Tech[] m_BtnTechs;
    /// <summary>
    /// Select marker of the skill slot clicked last, hidden again when another slot is clicked.
    /// m_techSelectObj does the same for techniques.
    /// </summary>
    private GameObject m_NowSelect;
    private GameObject m_techSelectObj;

    /// <summary>
    /// Technique picked last through TechCallBack. UseTechCallback does nothing while either field
    /// is null, e.g. before any technique was clicked or after OnClear.
    /// </summary>
    private MagicData m_magicData;
    private Proto_TechData m_techData;
    private string m_Uid;
    /// <summary>
    /// ui初始化时会调用
    /// </summary>
    void OnInit()
    {
        // Clicking only sends a request with a fixed label through RoleManager; nothing on this
        // page is redrawn here.
        m_Btn_Add.onClick.AddListener(() =>
        { 
            Manager<RoleManager>.Instance.SendPlayerSkills("新增技能栏");
        });

        // The sizes 16 and 10 must match the number of widgets created in InitGeneralObjects,
        // since LoadSkills and ShowCurrSkillInfo index these arrays directly.
        m_SkillButtons = new Com_Skill[16];
        m_SkillButtons[0] = m_Com_Skill1;
        m_SkillButtons[1] = m_Com_Skill2;
        m_SkillButtons[2] = m_Com_Skill3;
        m_SkillButtons[3] = m_Com_Skill4;
        m_SkillButtons[4] = m_Com_Skill5;
        m_SkillButtons[5] = m_Com_Skill6;
        m_SkillButtons[6] = m_Com_Skill7;
        m_SkillButtons[7] = m_Com_Skill8;
        m_SkillButtons[8] = m_Com_Skill9;
        m_SkillButtons[9] = m_Com_Skill10;
        m_SkillButtons[10] = m_Com_Skill11;
        m_SkillButtons[11] = m_Com_Skill12;
        m_SkillButtons[12] = m_Com_Skill13;
        m_SkillButtons[13] = m_Com_Skill14;
        m_SkillButtons[14] = m_Com_Skill15;
        m_SkillButtons[15] = m_Com_Skill16;

        m_BtnTechs = new Com_Tech[10];
        m_BtnTechs[0] = m_Com_Tech1; 
        m_BtnTechs[1] = m_Com_Tech2; 
        m_BtnTechs[2] = m_Com_Tech3; 
        m_BtnTechs[3] = m_Com_Tech4; 
        m_BtnTechs[4] = m_Com_Tech5; 
        m_BtnTechs[5] = m_Com_Tech6; 
        m_BtnTechs[6] = m_Com_Tech7; 
        m_BtnTechs[7] = m_Com_Tech8; 
        m_BtnTechs[8] = m_Com_Tech9; 
        m_BtnTechs[9] = m_Com_Tech10;

        m_Btn_UseSkillBtn.onClick.AddListener(UseTechCallback);
    }

    /// <summary>
    /// 界面销毁时会调用
    /// </summary>
    void OnClear()
    {
        // Each child widget is cleared before the array is dropped, so the widgets release their
        // own references too.
        if (m_BtnTechs != null)
        {
            foreach (Com_Tech item in m_BtnTechs)
            {
                item.ClearGeneralObjects();
            }
            m_BtnTechs = null;
        }
        foreach (var item in m_SkillButtons)
        {
            item.ClearGeneralObjects();
        }
        m_SkillButtons = null;
        m_NowSelect = null;


        m_magicData = null;
        m_techData = null;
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
    /// ReferenceMap positions are fixed: 0–3 are the header, 4–19 the sixteen skill slots, 20–23
    /// the level and experience widgets, 24 the technique scroll view, 25–34 the ten technique
    /// slots and 35–37 the description area. Each slot is a nested ExportUI handed to its own
    /// widget's InitGeneralObjects. OnInit runs last because it reads the widgets created here.
    /// </summary>
    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        var objs = this.collector.ReferenceMap;
        m_Txt_Job = objs[0] as TextMeshProUGUI;
        m_Txt_SkillNum = objs[1] as TextMeshProUGUI;
        m_Btn_Add = objs[2] as CustomButton;
        m_URollv_Skill = objs[3] as ScrollRect;


        m_Com_Skill1 = new Com_Skill();
        m_Com_Skill1.InitGeneralObjects(objs[4] as ExportUI);

        m_Com_Skill2 = new Com_Skill();
        m_Com_Skill2.InitGeneralObjects(objs[5] as ExportUI);

        m_Com_Skill3 = new Com_Skill();
        m_Com_Skill3.InitGeneralObjects(objs[6] as ExportUI);
        
        m_Com_Skill4 = new Com_Skill();
        m_Com_Skill4.InitGeneralObjects(objs[7] as ExportUI);
        
        m_Com_Skill5 = new Com_Skill();
        m_Com_Skill5.InitGeneralObjects(objs[8] as ExportUI);
        
        m_Com_Skill6 = new Com_Skill();
        m_Com_Skill6.InitGeneralObjects(objs[9] as ExportUI);
        
        m_Com_Skill7 = new Com_Skill();
        m_Com_Skill7.InitGeneralObjects(objs[10] as ExportUI);
        
        m_Com_Skill8 = new Com_Skill();
        m_Com_Skill8.InitGeneralObjects(objs[11] as ExportUI);

        m_Com_Skill9 = new Com_Skill();
        m_Com_Skill9.InitGeneralObjects(objs[12] as ExportUI);

        m_Com_Skill10 = new Com_Skill();
        m_Com_Skill10.InitGeneralObjects(objs[13] as ExportUI);

        m_Com_Skill11 = new Com_Skill();
        m_Com_Skill11.InitGeneralObjects(objs[14] as ExportUI);

        m_Com_Skill12 = new Com_Skill();
        m_Com_Skill12.InitGeneralObjects(objs[15] as ExportUI);

        m_Com_Skill13 = new Com_Skill();
        m_Com_Skill13.InitGeneralObjects(objs[16] as ExportUI);

        m_Com_Skill14 = new Com_Skill();
        m_Com_Skill14.InitGeneralObjects(objs[17] as ExportUI);

        m_Com_Skill15 = new Com_Skill();
        m_Com_Skill15.InitGeneralObjects(objs[18] as ExportUI);

        m_Com_Skill16 = new Com_Skill();
        m_Com_Skill16.InitGeneralObjects(objs[19] as ExportUI);


        m_Img_Drag = objs[20] as Image;
        m_Txt_Level = objs[21] as TextMeshProUGUI;
        m_USld_SkillEXPSlider = objs[22] as Slider;
        m_Txt_SkillEXPValue = objs[23] as TextMeshProUGUI;

        m_URollv_Tech = objs[24] as ScrollRect;

        m_Com_Tech1 = new Com_Tech();
        m_Com_Tech1.InitGeneralObjects(objs[25] as ExportUI);
        
        m_Com_Tech2 = new Com_Tech();
        m_Com_Tech2.InitGeneralObjects(objs[26] as ExportUI);
        
        m_Com_Tech3 = new Com_Tech();
        m_Com_Tech3.InitGeneralObjects(objs[27] as ExportUI);
        
        m_Com_Tech4 = new Com_Tech();
        m_Com_Tech4.InitGeneralObjects(objs[28] as ExportUI);
        
        m_Com_Tech5 = new Com_Tech();
        m_Com_Tech5.InitGeneralObjects(objs[29] as ExportUI);
        
        m_Com_Tech6 = new Com_Tech();
        m_Com_Tech6.InitGeneralObjects(objs[30] as ExportUI);
        
        m_Com_Tech7 = new Com_Tech();
        m_Com_Tech7.InitGeneralObjects(objs[31] as ExportUI); 
        
        m_Com_Tech8 = new Com_Tech();
        m_Com_Tech8.InitGeneralObjects(objs[32] as ExportUI);
        
        m_Com_Tech9 = new Com_Tech();
        m_Com_Tech9.InitGeneralObjects(objs[33] as ExportUI);
        
        m_Com_Tech10 = new Com_Tech();
        m_Com_Tech10.InitGeneralObjects(objs[34] as ExportUI);

        m_Obj_NoSkillText = objs[35] as GameObject;
        m_Txt_SkillDescribe = objs[36] as TextMeshProUGUI;
        m_Btn_UseSkillBtn = objs[37] as CustomButton;
        OnInit();
    }
    /// <summary>
    /// OnClear runs first, while the arrays still hold the widgets, before the numbered fields are
    /// released one by one.
    /// </summary>
    public void ClearGeneralObjects()
    {
        OnClear();
        collector = null;
        m_Txt_Job = null;
        m_Txt_SkillNum = null;
        m_Btn_Add = null;
        m_URollv_Skill = null;

        m_Com_Skill1.ClearGeneralObjects();
        m_Com_Skill1 = null;
        m_Com_Skill2.ClearGeneralObjects();
        m_Com_Skill2 = null;
        m_Com_Skill3.ClearGeneralObjects();
        m_Com_Skill3 = null;
        m_Com_Skill4.ClearGeneralObjects();
        m_Com_Skill4 = null;
        m_Com_Skill5.ClearGeneralObjects();
        m_Com_Skill5 = null;
        m_Com_Skill6.ClearGeneralObjects();
        m_Com_Skill6 = null;
        m_Com_Skill7.ClearGeneralObjects();
        m_Com_Skill7 = null;
        m_Com_Skill8.ClearGeneralObjects();
        m_Com_Skill8 = null;
        m_Com_Skill9.ClearGeneralObjects();
        m_Com_Skill9 = null;
        m_Com_Skill10.ClearGeneralObjects();
        m_Com_Skill10 = null;
        m_Com_Skill11.ClearGeneralObjects();
        m_Com_Skill11 = null;
        m_Com_Skill12.ClearGeneralObjects();
        m_Com_Skill12 = null;
        m_Com_Skill13.ClearGeneralObjects();
        m_Com_Skill13 = null;
        m_Com_Skill14.ClearGeneralObjects();
        m_Com_Skill14 = null;
        m_Com_Skill15.ClearGeneralObjects();
        m_Com_Skill15 = null;
        m_Com_Skill16.ClearGeneralObjects();
        m_Com_Skill16 = null;

        
        m_Img_Drag = null;
        m_Txt_Level = null;
        m_USld_SkillEXPSlider = null;
        m_Txt_SkillEXPValue = null;

        m_URollv_Tech = null;

        m_Com_Tech1.ClearGeneralObjects();
        m_Com_Tech1 = null;

        m_Com_Tech2.ClearGeneralObjects();
        m_Com_Tech2 = null;

        m_Com_Tech3.ClearGeneralObjects();
        m_Com_Tech3 = null;

        m_Com_Tech4.ClearGeneralObjects();
        m_Com_Tech4 = null;

        m_Com_Tech5.ClearGeneralObjects();
        m_Com_Tech5 = null;

        m_Com_Tech6.ClearGeneralObjects();
        m_Com_Tech6 = null;

        m_Com_Tech7.ClearGeneralObjects();
        m_Com_Tech7 = null;

        m_Com_Tech8.ClearGeneralObjects();
        m_Com_Tech8 = null;

        m_Com_Tech9.ClearGeneralObjects();
        m_Com_Tech9 = null;

        m_Com_Tech10.ClearGeneralObjects();
        m_Com_Tech10 = null;


        m_Obj_NoSkillText = null;
        m_Txt_SkillDescribe = null;
        m_Btn_UseSkillBtn = null;
    }

    /// <summary>
    /// The uid must be stored before LoadSkills, because every lookup there goes through
    /// PlayerDataHolder by this uid.
    /// </summary>
    public void ShowSkillPanel(string uid)
    {
        m_Uid = uid;

        LoadSkills();
    }

    /// <summary>
    /// Does nothing until OnInit has filled m_SkillButtons. It also skips the rebuild when there is
    /// no magic data for the uid.
    /// </summary>
    void LoadSkills()
    {
        if (m_SkillButtons != null)
        {
            Dictionary<int, MagicData> datas = PlayerDataHolder.GetMagicDatasFromUid(m_Uid);
            PlayerData data = PlayerDataHolder.GetPlayerFromUid(m_Uid);
            // The add button stays visible only while the skill limit is below 15, e.g. a limit of
            // 12 shows it and a limit of 15 hides it.
            m_Btn_Add.gameObject.SetActive(data.HaveSkillLimit < 15);
            // Moving the drag image to the last sibling draws it above every slot.
            m_Img_Drag.transform.SetAsLastSibling();
            if (datas != null)
            {

                //初始化
                for (int i = 0; i < m_SkillButtons.Length; i++)
                {
                    // All sixteen slots are hidden first, so slots without an equipped skill stay
                    // hidden after a reload.
                    m_SkillButtons[i].collector.gameObject.SetActive(false);
                }
               int usedCount = 0;
                // Keys 0 to 14 are read. Each skill is placed in the slot given by its own index
                // field, not by the loop counter, so the layout follows the data and not the key
                // order.
                for (int i = 0; i < 15; i++)
                {
                    var magic = datas[i];
                    // Only entries with useFlag 1 are shown and counted.
                    if (magic != null &&  magic.useFlag == 1)
                    {
                        var com_Skill = m_SkillButtons[magic.index];


                        // Slots are enabled here only outside battle; inside battle SetEnable is
                        // not called.
                        if (!BattleDataHolder.IsInBattle) 
                        {
                            com_Skill.SetEnable(true);
                     
                        }
                        // magic and com_Skill are declared inside the loop body, so each click
                        // handler captures its own skill. A click hides the previous slot's select
                        // marker, shows this one's and fills the detail area.
                        com_Skill.SetData(magic, m_Img_Drag, (object _param) => {
                            if (m_NowSelect != null)
                            {
                                m_NowSelect.SetActive(false);
                            }
                            m_NowSelect = com_Skill.m_Obj_Select;
                            m_NowSelect.SetActive(true);
                            ShowCurrSkillInfo(magic);
                        });
                        
                         //总人物掌握的技能总格数
                         usedCount += magic.requireSlot;
                    }

                }


                // usedCount is the sum of requireSlot over equipped skills, e.g. skills needing 1,
                // 2 and 1 slots give 4. With nothing equipped the detail area is reset; otherwise
                // slot 0 is clicked so the page opens with a skill shown.
                if (usedCount <=0)
                {
                      HideCurrSkillInfo();
               
                }else
                {
                       //默认选中第一个技能
                       m_SkillButtons[0].OnClickSkill();
                }


                // The reserved slot 15 becomes an entry that opens SkillLearnPanel only when free
                // slots remain and the player is not in battle. For example, a limit of 6 with 4
                // used shows it, and a limit of 4 with 4 used hides it.
                if (data.HaveSkillLimit > usedCount && !BattleDataHolder.IsInBattle)
                {
                    m_SkillButtons[15].collector.gameObject.SetActive(true);
                    m_SkillButtons[15].Add((object _param) => {
                        UIManager.GetUIPanel<SkillLearnPanel>().Open();
                    });
                } else
                {
                    m_SkillButtons[15].collector.gameObject.SetActive(false);
                }


                m_Txt_Job.text = data.JobName;
                // Shown as used/limit, e.g. "4/6".
                m_Txt_SkillNum.text = string.Format("{0}/{1}", usedCount, data.HaveSkillLimit);

            }
        }
    }

    /// <summary>
    /// Each technique in magic.techs is bound to the technique widget at the same position, so the
    /// array can be at most ten long. The first widget is clicked right after binding, which runs
    /// TechCallBack and marks it selected, so the description and use button match the first
    /// technique.
    /// </summary>
    public void ShowCurrSkillInfo(MagicData magic)
    {
        if (magic != null)
        {
            bool hasTechUnLock = false;
            for (int i = 0; i < magic.techs.Length; i++)
            {
                var btnTech = m_BtnTechs[i];
                // btnTech is declared per iteration, so each handler marks its own widget as
                // selected after updating the description.
                btnTech.SetData(m_Uid, magic, magic.techs[i], (MagicData _magic, Proto_TechData _tech) =>
                {
                    TechCallBack(_magic, _tech);
                    if (m_techSelectObj != null)
                    {
                        m_techSelectObj.SetActive(false);
                    }
                    m_techSelectObj = btnTech.m_Img_Select.gameObject;
                    m_techSelectObj.SetActive(true);
                });

                // The technique area appears only if at least one technique is non-null with Use
                // set; otherwise the no-skill text is shown instead.
                if (magic.techs[i] != null && magic.techs[i].Use)
                {
                    hasTechUnLock = true;
                }

                if (i == 0)
                {
                    btnTech.OnClickBtn();
                }
            }

            m_Txt_Level.text = string.Format("Lv.{0}", magic.level);
            // The cast to float before dividing keeps the fraction, e.g. Exp 30 and nextExp 120
            // give 0.25 instead of 0.
            m_USld_SkillEXPSlider.value = (float)magic.Exp / magic.nextExp;
            m_Txt_SkillEXPValue.text = string.Format("{0}/{1}", magic.Exp, magic.nextExp);

            m_URollv_Tech.gameObject.SetActive(hasTechUnLock);
            m_Obj_NoSkillText.SetActive(!hasTechUnLock);
        }

    }

    /// <summary>
    /// Shows the technique's Memo and remembers the skill and technique pair for UseTechCallback.
    /// </summary>
    void TechCallBack(MagicData magic, Proto_TechData tech)
    {
        m_Txt_SkillDescribe.text = tech.Memo;
        m_magicData = magic;
        m_techData = tech;

        //这里判断该技能是否需要单独配置使用按钮
        if (magic.skillId == 223 || magic.skillId == 224)
        {
            // The use button is shown only for skill ids 223 and 224. Every other skill hides it,
            // so its visibility never carries over from a previously selected technique.
            m_Btn_UseSkillBtn.gameObject.SetActive(true);
        } else
        {
            m_Btn_UseSkillBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the stored technique's Field as TECH_FIELD flags. Only when the NORMALMAP bit is set
    /// does it send the skill's slot index and the technique index through RoleManager; any other
    /// field value does nothing.
    /// </summary>
    void UseTechCallback()
    {
        if (m_magicData == null || m_techData == null)
        {
            return;
        }

        //判断该技能的使用类型
        TECH_FIELD field = (TECH_FIELD)m_techData.Field;
        if (field.HasFlag(TECH_FIELD.NORMALMAP))
        {
            //发送协议地图使用技能
            Manager<RoleManager>.Instance.SendUseTech(m_magicData.index, m_techData.Index);
        }
    }

    /// <summary>
    /// Resets the detail area to an empty level 0 state, used when no skill is equipped.
    /// </summary>
    public void HideCurrSkillInfo()
    {
        m_Txt_Level.text = "Lv.0";
        m_USld_SkillEXPSlider.value = 0;
        m_Txt_SkillEXPValue.text = "0/0";
        m_Txt_SkillDescribe.text = string.Empty;


        m_URollv_Tech.gameObject.SetActive(false);
        m_Obj_NoSkillText.SetActive(true);
    }

    /// <summary>
    /// Reloads only while the panel's own root is active; activeSelf ignores the parents, so an
    /// inactive parent does not stop the reload.
    /// </summary>
    public void RefreshSkill()
    {

        if (collector.gameObject.activeSelf)
        {
            LoadSkills();
        }
       
    }

    /// <summary>
    /// Recomputes the used/limit text and the add button from current data without rebuilding the
    /// slots. It uses the same rule as LoadSkills: requireSlot summed over keys 0–14 whose useFlag
    /// is 1.
    /// </summary>
    public void PlayerDataSkillUpdate()
    {
        var playerData = PlayerDataHolder.GetPlayerFromUid(m_Uid);

        int usedCount = 0;
        for (int i = 0; i < 15; i++)
        {
            var magic = PlayerDataHolder.GetMagicDatasFromUid(m_Uid)[i];
            if (magic != null && magic.useFlag == 1)
            {

                usedCount = usedCount + magic.requireSlot;
            }
        }

        m_Txt_SkillNum.text = string.Format("{0}/{1}", usedCount, playerData.HaveSkillLimit);
        m_Btn_Add.gameObject.SetActive(playerData.HaveSkillLimit < 15);
    }
}
