/*
 * Binds the battle screen's widgets, turns their clicks into BattleManager.OnEvent dispatches, and
 * redraws itself from the events the battle dispatches back. InitGeneralObjects must run before
 * OnShow, because OnShow wires the buttons it bound. The player's skill, item and pet-out buttons
 * share one scroll grid, m_GRoll_List, which ShowList refills each time. The pet's techs use the
 * separate m_GRoll_PetSkill grid. The static OnBattleEvent opens the panel when the battle is
 * entered and closes it when the battle is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The battle's screen: the round, the countdowns, the player's and the pet's command rows, the auto toggle and
/// the speed. Its buttons raise the operations that BattleProcesser handles; a list shows the account's skills'
/// techs, bag items or pets, and the chosen entry is the operation's argument.
/// </summary>
public class BattlePanel : UIPanel, IUIGeneral
{
    public TextMeshProUGUI m_Txt_Round;
    public TextMeshProUGUI m_Txt_CountDown;
    public TextMeshProUGUI m_Txt_AutoCountDown;
    public TextMeshProUGUI m_Txt_Choice;
    public GameObject m_Obj_Player;
    public CustomButton m_Btn_Attack;
    public CustomButton m_Btn_Skill;
    public CustomButton m_Btn_Guard;
    public CustomButton m_Btn_Escape;
    public CustomButton m_Btn_Position;
    public CustomButton m_Btn_Item;
    public CustomButton m_Btn_PetOut;
    public CustomButton m_Btn_PetBack;
    public LoopGridScroll m_GRoll_List;
    public GameObject m_Obj_Pet;
    public LoopGridScroll m_GRoll_PetSkill;
    public CustomToggle m_Tog_Auto;
    public CustomButton m_Btn_Speed;
    public TextMeshProUGUI m_Txt_Speed;

    public BattlePanel() : base(EUILayer.Bottom)
    {
    }

    /// <summary>Opens the panel as the battle is entered and closes it as the battle is left.</summary>
    public static void OnBattleEvent(BATTLE_TYPE_EVENT type, object _obj)
    {
        // Every event type other than entering or leaving the battle is ignored here.
        if (type == BATTLE_TYPE_EVENT.ENTER_BATTEL)
        {
            UIManager.GetUIPanel<BattlePanel>().Open();
        }
        else if (type == BATTLE_TYPE_EVENT.OUT_BATTEL)
        {
            UIManager.GetUIPanel<BattlePanel>().Close();
        }
    }

    public string GetResPath()
    {
        return UINameToPath.GetUiPath(GetType().Name);
    }

    public void InitGeneralObjects(GameObject collectorObj)
    {
        // The fields are read by fixed slot, 0 to 18, so the collector's list must keep this
        // order. A wrongly typed slot gives null through the as cast instead of throwing.
        UnityEngine.Object[] objs = collectorObj.GetComponent<ReferenceCollector>().ReferenceMap;
        m_Txt_Round = objs[0] as TextMeshProUGUI;
        m_Txt_CountDown = objs[1] as TextMeshProUGUI;
        m_Txt_AutoCountDown = objs[2] as TextMeshProUGUI;
        m_Txt_Choice = objs[3] as TextMeshProUGUI;
        m_Obj_Player = objs[4] as GameObject;
        m_Btn_Attack = objs[5] as CustomButton;
        m_Btn_Skill = objs[6] as CustomButton;
        m_Btn_Guard = objs[7] as CustomButton;
        m_Btn_Escape = objs[8] as CustomButton;
        m_Btn_Position = objs[9] as CustomButton;
        m_Btn_Item = objs[10] as CustomButton;
        m_Btn_PetOut = objs[11] as CustomButton;
        m_Btn_PetBack = objs[12] as CustomButton;
        m_GRoll_List = objs[13] as LoopGridScroll;
        m_Obj_Pet = objs[14] as GameObject;
        m_GRoll_PetSkill = objs[15] as LoopGridScroll;
        m_Tog_Auto = objs[16] as CustomToggle;
        m_Btn_Speed = objs[17] as CustomButton;
        m_Txt_Speed = objs[18] as TextMeshProUGUI;
    }

    /// <summary>
    /// Clears every reference InitGeneralObjects binds. A field added there needs clearing here
    /// too.
    /// </summary>
    public void ClearGeneralObjects()
    {
        m_Txt_Round = m_Txt_CountDown = m_Txt_AutoCountDown = m_Txt_Choice = m_Txt_Speed = null;
        m_Obj_Player = m_Obj_Pet = null;
        m_Btn_Attack = m_Btn_Skill = m_Btn_Guard = m_Btn_Escape = m_Btn_Position = m_Btn_Item = m_Btn_PetOut = m_Btn_PetBack = m_Btn_Speed = null;
        m_GRoll_List = m_GRoll_PetSkill = null;
        m_Tog_Auto = null;
    }

    protected override void OnShow()
    {
        TrustEventHandle(Manager<BattleManager>.Instance.OnEvent.Add(OnEvent));
        // The attack operation carries a new, empty Proto_TechData. Guard, escape, position and
        // pet-back carry null.
        m_Btn_Attack.onClick.AddListener(() => Dispatch(BATTLE_TYPE_EVENT.PLAYER_ATTACK_OPERATION, new Proto_TechData()));
        m_Btn_Guard.onClick.AddListener(() => Dispatch(BATTLE_TYPE_EVENT.PLAYER_GUARD_OPERATION, null));
        m_Btn_Escape.onClick.AddListener(() => Dispatch(BATTLE_TYPE_EVENT.PLAYER_ESCAPE_OPERATION, null));
        m_Btn_Position.onClick.AddListener(() => Dispatch(BATTLE_TYPE_EVENT.PLAYER_POS_OPERATION, null));
        m_Btn_PetBack.onClick.AddListener(() => Dispatch(BATTLE_TYPE_EVENT.PLAYER_PET_BACK_OPERATION, null));
        m_Btn_Skill.onClick.AddListener(() =>
        {
            // Gathers the non-null techs of every non-null magic entry of the acting account into
            // one flat list.
            var techs = PlayerDataHolder.GetMagicDatasFromUid(BattleDataHolder.CurrentAccount).Values.Where(m => m != null)
                .SelectMany(m => m.techs.Where(t => t != null)).ToList();
            ShowList(m_GRoll_List, techs, t => t.Name, t => Dispatch(BATTLE_TYPE_EVENT.PLAYER_TECH_OPERATION, t));
        });
        m_Btn_Item.onClick.AddListener(() =>
        {
            // Only items whose useFlag is 1 are offered.
            var items = PlayerDataHolder.GetItemDatasFromUid(BattleDataHolder.CurrentAccount).Where(i => i.useFlag == 1).ToList();
            ShowList(m_GRoll_List, items, i => i.data.Name, i => Dispatch(BATTLE_TYPE_EVENT.PLAYER_ITEM_OPERATION, i));
        });
        m_Btn_PetOut.onClick.AddListener(() =>
        {
            List<PetData> pets = PlayerDataHolder.GetPetDatasFromUid(BattleDataHolder.CurrentAccount);
            // The list holds slot numbers rather than pets. Choosing the third pet therefore
            // dispatches 2, and slots whose useFlag is not 1 are skipped.
            var slots = Enumerable.Range(0, pets.Count).Where(i => pets[i].useFlag == 1).ToList();
            ShowList(m_GRoll_List, slots, i => pets[i].data.ShowName, i => Dispatch(BATTLE_TYPE_EVENT.PLAYER_PET_OUT_OPERATION, i));
        });
        m_Tog_Auto.onValueChanged.AddListener(isOn => Dispatch(BATTLE_TYPE_EVENT.AUTO_OPERATION, isOn));
        m_Btn_Speed.onClick.AddListener(() =>
        {
            // Flips between 1 and 2: exactly 1 becomes 2, and any other value becomes 1. The label
            // follows the chosen scale at once.
            float scale = Manager<BattleManager>.Instance.BattleTimeScale == 1f ? 2f : 1f;
            Dispatch(BATTLE_TYPE_EVENT.TIME_SCALE, scale);
            m_Txt_Speed.text = "x" + scale;
        });
        // Shows the scale in force when the panel opens, such as "x1".
        m_Txt_Speed.text = "x" + Manager<BattleManager>.Instance.BattleTimeScale;
    }

    private static void Dispatch(BATTLE_TYPE_EVENT type, object arg)
    {
        Manager<BattleManager>.Instance.OnEvent.Dispatch(type, arg);
    }

    /// <summary>Lists the entries by name; a click empties the list and hands over its entry.</summary>
    private static void ShowList<T>(LoopGridScroll list, List<T> entries, Func<T, string> name, Action<T> choose)
    {
        // The cell's first reference is its label. Old listeners are removed first, so a cell
        // filled again answers only for its current row.
        list.OnCellValid = (row, cell) =>
        {
            (cell.GetComponent<ReferenceCollector>().ReferenceMap[0] as TextMeshProUGUI).text = name(entries[row]);
            CustomButton button = cell.GetComponent<CustomButton>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // The list is emptied before choose runs. The entry still reaches it, because the
                // closure holds entries and row.
                list.Load(0);
                choose(entries[row]);
            });
        };
        // A count of zero, such as no usable items, shows an empty grid.
        list.Load(entries.Count);
    }

    private void OnEvent(BATTLE_TYPE_EVENT type, object _obj)
    {
        switch (type)
        {
            case BATTLE_TYPE_EVENT.SHOW_PLAYER_UI:
                // Showing or hiding the player's row always empties the shared list, so no stale
                // skill, item or pet choices remain.
                m_Obj_Player.SetActive((bool)_obj);
                // The player's row comes before the pet's, so showing it ends a pet row left open.
                if ((bool)_obj) m_Obj_Pet.SetActive(false);
                m_GRoll_List.Load(0);
                break;
            case BATTLE_TYPE_EVENT.SHOW_PET_UI:
                m_Obj_Pet.SetActive((bool)_obj);
                // A battlePetID of -1 means no pet is out, and the pet-skill grid is then loaded
                // empty.
                short petIndex = PlayerDataHolder.GetPlayerFromUid(BattleDataHolder.CurrentAccount).battlePetID;
                var skills = petIndex > -1 ? PlayerDataHolder.GetPetDatasFromUid(BattleDataHolder.CurrentAccount)[petIndex].data.PetSkills.ToList() : new List<Proto_TechData>();
                ShowList(m_GRoll_PetSkill, skills, t => t.Name, t =>
                {
                    // Choosing a pet tech hides the pet row before the operation is sent.
                    m_Obj_Pet.SetActive(false);
                    Dispatch(BATTLE_TYPE_EVENT.PLAYER_PET_TECH_OPERATION, t);
                });
                break;
            case BATTLE_TYPE_EVENT.SHOW_AUTO_UI:
                // Setting the toggle without notification keeps it in step with the battle without
                // raising AUTO_OPERATION back to the battle.
                m_Tog_Auto.SetIsOnWithoutNotify((bool)_obj);
                break;
            case BATTLE_TYPE_EVENT.ROUND:
                m_Txt_Round.text = _obj.ToString();
                break;
            case BATTLE_TYPE_EVENT.COUNTDOWN:
                m_Txt_CountDown.text = _obj.ToString();
                break;
            case BATTLE_TYPE_EVENT.AUTO_COUNTDOWN_UI:
                m_Txt_AutoCountDown.text = _obj.ToString();
                break;
            case BATTLE_TYPE_EVENT.SHOW_SKILL_PLAYER:
            case BATTLE_TYPE_EVENT.SHOW_SKILL_PET:
                // Anything that is not a Proto_TechData, or null, blanks the choice text.
                m_Txt_Choice.text = (_obj as Proto_TechData)?.Name ?? "";
                break;
            case BATTLE_TYPE_EVENT.SHOW_SKILL_ITEM:
                // Shows the chosen item's configured name in the same choice line that techs use.
                m_Txt_Choice.text = ((ItemData)_obj).data.Name;
                break;
        }
    }
}
