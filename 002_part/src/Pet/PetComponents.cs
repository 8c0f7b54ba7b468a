using System;
using System.Linq;
using Hotfix.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class Proto_PetInfo
{
    /// <summary>The name the player gave the pet, else its own.</summary>
    public string ShowName => string.IsNullOrEmpty(FreeName) ? Name : FreeName;
}

/// <summary>A sub-view of the pet screens: its view is bound by position from its collector.</summary>
public abstract class PetComBase : IUIGeneral
{
    public ReferenceCollector collector;

    public string GetResPath()
    {
        return UINameToPath.GetUiPath(GetType().Name);
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        InitGeneralObjects(collectorObj.GetComponent<ReferenceCollector>());
    }

    public void InitGeneralObjects(ReferenceCollector collector)
    {
        this.collector = collector;
        Bind(collector.ReferenceMap);
    }

    public virtual void ClearGeneralObjects()
    {
        collector = null;
    }

    protected abstract void Bind(UnityEngine.Object[] objs);
}

/// <summary>A head slot of the pet screen: the pet's head, or the empty mark, and a red dot for unspent points.</summary>
public class Com_PetHeadBtn : PetComBase
{
    public CustomToggle Toggle;
    public Image m_Img_Head;
    public GameObject m_Obj_Empty;
    public GameObject m_Obj_Red;
    public PetData Info;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        Toggle = objs[0] as CustomToggle;
        m_Img_Head = objs[1] as Image;
        m_Obj_Empty = objs[2] as GameObject;
        m_Obj_Red = objs[3] as GameObject;
    }

    /// <summary>Dragging a head onto another slot is no part of the pet screens, so the drag arguments go unused.</summary>
    public void SetData(PetData info, bool canDrag, Image dragImage)
    {
        Info = info;
        bool use = info != null && info.useFlag == 1;
        m_Img_Head.gameObject.SetActive(use);
        m_Obj_Empty.SetActive(!use);
        if (use) m_Img_Head.sprite = Resources.Load<Sprite>("assets/res/ui/head/" + info.data.Imgnumber + ".png");
    }

    public void ShowRedPoint(int pointValue)
    {
        m_Obj_Red.SetActive(pointValue > 0);
    }
}

/// <summary>A slot of the pet picker: only a slot with a pet can be chosen.</summary>
public class Com_PetListTog : PetComBase
{
    public CustomToggle Toggle;
    public TextMeshProUGUI m_Txt_Name;
    public PetData PetInfo;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        Toggle = objs[0] as CustomToggle;
        m_Txt_Name = objs[1] as TextMeshProUGUI;
    }

    public void SetData(PetData info, Action<object> onClick)
    {
        PetInfo = info;
        bool use = info != null && info.useFlag == 1;
        m_Txt_Name.text = use ? info.data.ShowName : "";
        Toggle.interactable = use;
        Toggle.onValueChanged.RemoveAllListeners();
        Toggle.onValueChanged.AddListener(ison =>
        {
            if (ison && use) onClick(info);
        });
    }
}

public class Com_PetHead : PetComBase
{
    public Image m_Img_Head;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Img_Head = objs[0] as Image;
    }

    public void SetData(Proto_PetInfo info)
    {
        m_Img_Head.sprite = Resources.Load<Sprite>("assets/res/ui/head/" + info.Imgnumber + ".png");
    }
}

public class Com_DropDownButton : PetComBase
{
    protected override void Bind(UnityEngine.Object[] objs)
    {
    }
}

public class Com_Race : PetComBase
{
    public Image m_Img_Race;
    public TextMeshProUGUI m_Txt_Race;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Img_Race = objs[0] as Image;
        m_Txt_Race = objs[1] as TextMeshProUGUI;
    }

    public void SetData(int tribe)
    {
        m_Img_Race.LoadSpriteFromProject($"assets/res/art/ui/atlastex/pet/icon_race{tribe}.png");
        m_Txt_Race.text = Manager<PetManager>.Instance.GetTribe(tribe);
    }
}

/// <summary>An element of the pet card drawn as a slider.</summary>
public abstract class Com_Element : PetComBase
{
    public Slider m_USld_Element;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_USld_Element = objs[0] as Slider;
    }
}

public class Com_Earth : Com_Element
{
}

public class Com_Water : Com_Element
{
}

public class Com_Fire : Com_Element
{
}

public class Com_Wind : Com_Element
{
}

/// <summary>How often the pet's base values were rerolled.</summary>
public class Com_RefinementNumIcon : PetComBase
{
    public TextMeshProUGUI m_Txt_Num;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Num = objs[0] as TextMeshProUGUI;
    }

    public void SetData(Proto_PetInfo info)
    {
        m_Txt_Num.text = info.PetResetTime.ToString();
    }
}

/// <summary>The growth badge: how far the base values are below their highest, and the rare mark.</summary>
public class Com_PetAttrStatus : PetComBase
{
    public TextMeshProUGUI m_Txt_Value;
    public GameObject m_Obj_Rare;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Value = objs[0] as TextMeshProUGUI;
        m_Obj_Rare = objs[1] as GameObject;
    }

    public void SetData(int value, int rare)
    {
        m_Txt_Value.text = value.ToString();
        m_Obj_Rare.SetActive(rare > 0);
    }
}

/// <summary>A base value bar: the value against its highest, both drawn against a shared scale, and its stars.</summary>
public class Com_AttributeBar : PetComBase
{
    public TextMeshProUGUI m_Txt_Value;
    public Image m_Img_Now;
    public Image m_Img_Max;
    public TextMeshProUGUI m_Txt_Star;
    public GameObject m_Obj_Up;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Value = objs[0] as TextMeshProUGUI;
        m_Img_Now = objs[1] as Image;
        m_Img_Max = objs[2] as Image;
        m_Txt_Star = objs[3] as TextMeshProUGUI;
        m_Obj_Up = objs[4] as GameObject;
    }

    public void SetData(int now, int max, int nowStar, int scaleMax, int initStar)
    {
        m_Txt_Value.text = $"{now}/{max}";
        m_Img_Now.fillAmount = scaleMax > 0 ? (float)now / scaleMax : 0;
        m_Img_Max.fillAmount = scaleMax > 0 ? (float)max / scaleMax : 0;
        m_Txt_Star.text = nowStar.ToString();
        // The arrow marks stars gained since the pet was born.
        m_Obj_Up.SetActive(nowStar > initStar);
    }
}

/// <summary>The attributes tab: the pet's values and its growth badge.</summary>
public class Com_PetAttribute : PetComBase
{
    public TextMeshProUGUI m_Txt_Hp;
    public TextMeshProUGUI m_Txt_Mp;
    public TextMeshProUGUI m_Txt_AttackPower;
    public TextMeshProUGUI m_Txt_DefencePower;
    public TextMeshProUGUI m_Txt_Agility;
    public TextMeshProUGUI m_Txt_MagicPower;
    public Com_PetAttrStatus m_Com_PetAttrStatus;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Hp = objs[0] as TextMeshProUGUI;
        m_Txt_Mp = objs[1] as TextMeshProUGUI;
        m_Txt_AttackPower = objs[2] as TextMeshProUGUI;
        m_Txt_DefencePower = objs[3] as TextMeshProUGUI;
        m_Txt_Agility = objs[4] as TextMeshProUGUI;
        m_Txt_MagicPower = objs[5] as TextMeshProUGUI;
        m_Com_PetAttrStatus = new Com_PetAttrStatus();
        m_Com_PetAttrStatus.InitGeneralObjects(objs[6] as ExportUI);
    }

    public void SetData(PetData info)
    {
        Fill(info.data);
    }

    /// <summary>Shows the values the pet has after its mutation was reset.</summary>
    public void SetMutationData(Proto_SC_PetMutation info)
    {
        Fill(info.Info);
    }

    private void Fill(Proto_PetInfo info)
    {
        m_Txt_Hp.text = info.MaxHp.ToString();
        m_Txt_Mp.text = info.MaxMp.ToString();
        m_Txt_AttackPower.text = info.AttackPower.ToString();
        m_Txt_DefencePower.text = info.DefencePower.ToString();
        m_Txt_Agility.text = info.Agility.ToString();
        m_Txt_MagicPower.text = info.MagicPower.ToString();
    }
}

/// <summary>The file value tab: the five base value bars, scaled to the largest highest value, and "now/total".</summary>
public class Com_PetAttributeBar : PetComBase
{
    public TextMeshProUGUI m_Txt_Total;
    private Com_AttributeBar[] m_Bars;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Total = objs[0] as TextMeshProUGUI;
        m_Bars = new Com_AttributeBar[5];
        for (int i = 0; i < m_Bars.Length; i++)
        {
            m_Bars[i] = new Com_AttributeBar();
            m_Bars[i].InitGeneralObjects(objs[i + 1] as ExportUI);
        }
    }

    public void SetData(PetData info)
    {
        Proto_PetInfo p = info.data;
        PetManager manager = Manager<PetManager>.Instance;
        int[] now = manager.GetPetFileValue(p);
        int[] max = { p.Maxvitalbase, p.Maxstrbase, p.Maxtghbase, p.Maxquickbase, p.Maxmagicbase };
        int[] star = { p.NowVitalStar, p.NowStrStar, p.NowTghStar, p.NowQuickStar, p.NowMagicStar };
        int[] init = { p.Initvitalstar, p.Initstrstar, p.Inittghstar, p.Initquickstar, p.Initmagicstar };
        for (int i = 0; i < m_Bars.Length; i++) m_Bars[i].SetData(now[i], max[i], star[i], max.Max(), init[i]);
        m_Txt_Total.text = $"{manager.GetPetNowBaseValue(p)}/{manager.GetPetTotalBaseValue(p)}";
    }
}

/// <summary>The skills tab: the pet's skills, a tap showing the skill, and "skills/slots".</summary>
public class Com_PetSkill : PetComBase
{
    public TextMeshProUGUI m_Txt_Slot;
    private Com_Skill[] m_Skills;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Slot = objs[0] as TextMeshProUGUI;
        m_Skills = new Com_Skill[10];
        for (int i = 0; i < m_Skills.Length; i++)
        {
            m_Skills[i] = new Com_Skill();
            m_Skills[i].InitGeneralObjects(objs[i + 1] as ExportUI);
        }
    }

    public void SetData(PetData info, string uid)
    {
        var skills = info.data.PetSkills;
        for (int i = 0; i < m_Skills.Length; i++)
        {
            m_Skills[i].collector.gameObject.SetActive(false);
            if (i < skills.Count) m_Skills[i].SetData(skills[i], tech => Manager<SkillManager>.Instance.ShowSkill((Proto_TechData)tech, Vector2.zero));
        }
        m_Txt_Slot.text = $"{skills.Count}/{info.data.Slot}";
    }
}

/// <summary>The pet book tab: asks the server for the character's book and shows how many of its pets were had.</summary>
public class Com_PetBook : PetComBase
{
    public TextMeshProUGUI m_Txt_Count;
    private MEventHandle m_Handle;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Count = objs[0] as TextMeshProUGUI;
        m_Handle = Manager<PetManager>.Instance.OnEvent.Add(OnEvent);
    }

    public override void ClearGeneralObjects()
    {
        Manager<PetManager>.Instance.OnEvent.Remove(m_Handle);
        base.ClearGeneralObjects();
    }

    public void OnOpen(string uid)
    {
        collector.gameObject.SetActive(true);
        GetDataByUid(uid);
    }

    public void ClosePetBook()
    {
        collector.gameObject.SetActive(false);
    }

    public void GetDataByUid(string uid)
    {
        m_Txt_Count.text = "";
        Manager<PetManager>.Instance.SendPetBook(uid);
    }

    private void OnEvent(PET_TYPE_EVENT type, object obj)
    {
        if (type == PET_TYPE_EVENT.BOOK)
        {
            var book = (Proto_SC_PetBook)obj;
            m_Txt_Count.text = $"{book.Pets.Count(p => p.Have)}/{book.Pets.Count}";
        }
    }
}
