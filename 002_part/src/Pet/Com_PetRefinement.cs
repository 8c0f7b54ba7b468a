using System;
using cfg;
using TMPro;
using UnityEngine;

/// <summary>
/// The reroll tab: the pet's base values and luck. A reroll (after the confirm, unless the player
/// turned it off) asks the server; its result plays, then waits to be kept or dropped. From the
/// first reroll until then the reroll is open (m_Info is the result) and the screen is locked
/// through RESETING.
/// </summary>
public class Com_PetRefinement : PetComBase
{
    private const float AnimationTime = 0.5f;

    public TextMeshProUGUI m_Txt_Name;
    public TextMeshProUGUI m_Txt_Luck;
    public TextMeshProUGUI m_Txt_Before;
    public GameObject m_Obj_After;
    public TextMeshProUGUI m_Txt_After;
    public CustomButton m_Btn_Tip;
    public CustomButton m_Btn_Reset;
    public CustomButton m_Btn_Save;
    public CustomButton m_Btn_Cancel;
    public Proto_PetInfo m_Info;
    private string m_Uid;
    private Proto_PetInfo m_Pet;
    private float m_AnimTime;

    protected override void Bind(UnityEngine.Object[] objs)
    {
        m_Txt_Name = objs[0] as TextMeshProUGUI;
        m_Txt_Luck = objs[1] as TextMeshProUGUI;
        m_Txt_Before = objs[2] as TextMeshProUGUI;
        m_Obj_After = objs[3] as GameObject;
        m_Txt_After = objs[4] as TextMeshProUGUI;
        m_Btn_Tip = objs[5] as CustomButton;
        m_Btn_Reset = objs[6] as CustomButton;
        m_Btn_Save = objs[7] as CustomButton;
        m_Btn_Cancel = objs[8] as CustomButton;
        m_Btn_Tip.onClick.AddListener(() => UIManager.GetUIPanel<PetRefrineNoticePanel>().Open(m_Pet));
        m_Btn_Reset.onClick.AddListener(OnClickReset);
        m_Btn_Save.onClick.AddListener(() => Manager<PetManager>.Instance.SendPetReset("替换", m_Uid, m_Pet.Index));
        m_Btn_Cancel.onClick.AddListener(OnClickCancel);
        ShowResult(false);
    }

    /// <summary>
    /// flg marks a new pet, page or kept result, which ends an open reroll; without it the values are only redrawn.
    /// A pet update re-selects the same pet from new data with flg, and keeps the reroll open.
    /// </summary>
    public void SetData(string uid, Proto_PetInfo info, bool flg)
    {
        bool update = m_Pet != null && info != m_Pet && info.Index == m_Pet.Index && uid == m_Uid;
        m_Uid = uid;
        m_Pet = info;
        if (flg && m_Info != null && !update)
        {
            Finish();
        }
        m_Txt_Name.text = info.ShowName;
        m_Txt_Luck.text = info.ResetInfo.Luck.ToString();
        m_Txt_Before.text = Bases(info);
    }

    public void PlayAnimation()
    {
        m_Info = Manager<PetManager>.Instance.ResetResult;
        m_AnimTime = AnimationTime;
        ShowResult(false);
        Manager<PetManager>.Instance.OnEvent.Dispatch(PET_TYPE_EVENT.RESETING, true);
    }

    public void OnUpdate()
    {
        if (m_AnimTime <= 0)
        {
            return;
        }
        m_AnimTime -= Time.deltaTime;
        if (m_AnimTime <= 0)
        {
            m_Txt_After.text = Bases(m_Info);
            m_Txt_Luck.text = m_Info.ResetInfo.Luck.ToString();
            ShowResult(true);
        }
    }

    /// <summary>Drops the open reroll and tells the server.</summary>
    public void OnClickCancel()
    {
        Manager<PetManager>.Instance.SendPetReset("取消洗档", m_Uid, m_Pet.Index);
        Finish();
    }

    private void OnClickReset()
    {
        var config = Manager<ConfigManager>.Instance.GetTbPetResetBaseConfig();
        // Stones pay while there are enough of them, crystals otherwise.
        int type = PlayerDataHolder.GetPlayerFromUid(m_Uid).petResetItemNum >= config.ItemCost ? 1 : 0;
        Action send = () => Manager<PetManager>.Instance.SendPetReset("洗档", m_Uid, m_Pet.Index, type);
        if (PlayerDataHolder.ResetPetTipFlag)
        {
            send();
        }
        else
        {
            UIManager.GetUIPanel<PetResetConfirmPanel>().Open(m_Pet.ShowName, type == 1 ? config.ItemCost : config.CrystalCost, send, type);
        }
    }

    private void Finish()
    {
        m_Info = null;
        m_AnimTime = 0;
        ShowResult(false);
        m_Txt_Luck.text = m_Pet.ResetInfo.Luck.ToString();
        Manager<PetManager>.Instance.OnEvent.Dispatch(PET_TYPE_EVENT.RESETING, false);
    }

    private void ShowResult(bool show)
    {
        m_Obj_After.SetActive(show);
        m_Btn_Save.gameObject.SetActive(show);
        m_Btn_Cancel.gameObject.SetActive(show);
    }

    private static string Bases(Proto_PetInfo info)
    {
        return string.Join(" ", Manager<PetManager>.Instance.GetPetFileValue(info));
    }
}
