/*
 * Turns one skill sub-command, held as a string token array, into a CommandEntry tree and then
 * plays it as a battle action coroutine. ParseCommand reads tokens whose layout depends on the
 * skill id, fills topEntry and its EntryList, and adds the attacker and defender indices it reads
 * to actionRoleSet. CheckShineBack has to run before Execute: it looks up the skill and tech
 * configs and is the only place that sets validCmd. Execute builds an action through
 * ActionFactory, waits for it, and hands it back to the factory. OnDestroy hands back an action
 * that is still held, and SetGlobalTimeScale forwards the time scale to it.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using cfg.Coroutine;
using cfg.Dungeon_inside;
using cfg.Event;
using cfg.Extern;
using cfg.Glossary;
using cfg.Skill;
using DG.Tweening;
using Entity;
using EnumDefine.Form;
using Form.Config;
using dalbevo.Configs;
using dalbevo.Configs.Art;
using dalbevo.Configs.Controller;
using Main.View;
using Moli;
using Vector2 = UnityEngine.Vector2;
using UnityEngine.U2D;

public class SkillCommand : BattleCommandBase
{
    /// <summary>
    /// Filled only by the skill 93 branch. topEntry.SummonList is then given this same list object.
    /// </summary>
    public List<EntryInfo> entryInfoList;
    /// <summary>
    /// Set only for skills 98 to 105. It selects which per-target layout the dance branch parses.
    /// </summary>
    public B_DANCE danceType;
    /// <summary>
    /// The action that is playing. It is non-null only between ActionFactory.Create and
    /// ActionFactory.Collect, so OnDestroy can tell whether an action still has to be returned.
    /// </summary>
    private BaseAction m_Action;
    /// <summary>
    /// Set by CheckShineBack. Execute dereferences this and m_TechConfig without a null check and
    /// relies on validCmd being true.
    /// </summary>
    private cfg.Skill.SkillConfig m_SkillConfig;
    private cfg.Skill.TechConfig m_TechConfig;
    /// <summary>
    /// False by default and set true only in CheckShineBack after both config lookups succeed.
    /// Execute therefore finishes at once if CheckShineBack was skipped or failed.
    /// </summary>
    private bool validCmd;

    /// <summary>
    /// Every read uses ++subCmdIndex, so on return the ref index points at the last token consumed.
    /// Reads of subCmdArr[subCmdIndex + 1] only peek at the next token without consuming it. Target
    /// lists stop when that next token is "FF", and the "FF" token itself is left unread.
    /// </summary>
    protected override void ParseCommand (ref int subCmdIndex)
    {
        entryInfoList = new List<EntryInfo> ();
        topEntry = new CommandEntry ();
        // The skill id and level are packed into one value: the high 16 bits hold the id and the
        // low 16 bits hold the level. For example, 2162691 (0x00210003) gives skill id 33 and
        // level 3.
        int skillAndLevel = getIntNum (subCmdArr [++subCmdIndex]);
        topEntry.SkillId = (skillAndLevel >> 16) & 65535;
        topEntry.SkillLevel = skillAndLevel & 65535;
        // Branches ending in return parse their own full layout. Branches ending in break, and any
        // id not listed (there is no default), fall through to the generic layout after the
        // switch.
        switch (topEntry.SkillId)
        {
            // Skill 12 reads mp, weapon, attacker and one number into topEntry itself. It reads no
            // target list and does no "FF" scan, and the flag is forced to zero.
            case 12:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                topEntry.CommandFlag = (BM_FLAG)0;
                topEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
                return;
            }
            // These ids use the generic layout below.
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
                break;
            // All targets share the top attacker. Each target is read as defender, flag, num, then
            // exnum if the flag marks extra damage, then an optional animator number.
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 31:
            case 61:
            case 62:
            case 63:
            case 82:
            case 83:
            case 85:
            case 96:
            case 97:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                topEntry.MultiplayAttack = true;
                while (subCmdIndex < subCmdArr.Length && subCmdArr [subCmdIndex + 1] != "FF")
                {
                    CommandEntry commandEntry = new CommandEntry ();
                    commandEntry.vicariousIndex = -1;
                    commandEntry.panicflg = -1;
                    commandEntry.attackerIndex = topEntry.attackerIndex;
                    commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                    actionRoleSet.Add (commandEntry.defenderindex);
                    commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                    commandEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
                    if (commandEntry.IsExDamage)
                    {
                        commandEntry.exnum = getIntNum (subCmdArr [++subCmdIndex]);
                    }

                    // This peeks without consuming. A next value of 255, or one from 0 to 19, is
                    // taken as not an animator number, so ChangeAnimatorNo stays 0. Any other
                    // value, for example 25, becomes ChangeAnimatorNo, and the index then advances
                    // past it plus two more tokens.
                    int nextValue = getIntNum (subCmdArr [subCmdIndex + 1]);
                    if (nextValue == 255 || (nextValue >= 0 && nextValue < 20))
                    {
                        commandEntry.ChangeAnimatorNo = 0;
                        topEntry.EntryList.Add (commandEntry);
                    }
                    else
                    {
                        commandEntry.ChangeAnimatorNo = getIntNum (subCmdArr [++subCmdIndex]);
                        // The two tokens after the animator number are skipped without being
                        // stored.
                        subCmdIndex += 2;
                        topEntry.EntryList.Add (commandEntry);
                    }
                }

                return;
            }
            // Each target in this list carries only a defender index and a flag. num is set to -1
            // because no amount token is present.
            case 32:
            case 33:
            case 34:
            case 35:
            case 36:
            case 37:
            case 38:
            case 39:
            case 40:
            case 41:
            case 42:
            case 43:
            case 44:
            case 45:
            case 46:
            case 47:
            case 48:
            case 49:
            case 54:
            case 55:
            case 56:
            case 57:
            case 58:
            case 59:
            case 60:
            case 64:
            case 65:
            case 66:
            case 67:
            case 86:
            case 257:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                topEntry.MultiplayAttack = true;
                while (subCmdIndex < subCmdArr.Length && subCmdArr [subCmdIndex + 1] != "FF")
                {
                    CommandEntry commandEntry = new CommandEntry ();
                    commandEntry.vicariousIndex = -1;
                    commandEntry.panicflg = -1;
                    commandEntry.num = -1;
                    commandEntry.attackerIndex = topEntry.attackerIndex;
                    commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                    actionRoleSet.Add (commandEntry.defenderindex);
                    commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                    topEntry.EntryList.Add (commandEntry);
                }

                return;
            }
            // Only the header (mp, weapon, attacker) is read. EntryList stays empty, and no "FF"
            // is looked for here.
            case 50:
            case 51:
            case 52:
            case 53:
            case 88:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                return;
            }
            // These ids use the generic layout below.
            case 68:
            case 69:
            case 70:
            case 71:
                break;
            // Skill 72 has a fixed shape. A first target entry is always read. A second target is
            // read only if the first flag has NORMAL. A third entry with its own attacker is read
            // unless the next token is "FF".
            case 72:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                CommandEntry commandEntry = new CommandEntry ();
                commandEntry.vicariousIndex = -1;
                commandEntry.panicflg = -1;
                commandEntry.attackerIndex = topEntry.attackerIndex;
                commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (commandEntry.defenderindex);
                commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                commandEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.EntryList.Add (commandEntry);
                if (commandEntry.CommandFlag.HasFlag (BM_FLAG.NORMAL))
                {
                    commandEntry = new CommandEntry ();
                    commandEntry.vicariousIndex = -1;
                    commandEntry.panicflg = -1;
                    commandEntry.attackerIndex = topEntry.attackerIndex;
                    commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                    actionRoleSet.Add (commandEntry.defenderindex);
                    commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                    commandEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
                    if (commandEntry.IsExDamage)
                    {
                        commandEntry.exnum = getIntNum (subCmdArr [++subCmdIndex]);
                    }

                    // Only this second entry can carry a bodyguard index. Unlike the generic path,
                    // that index is not added to actionRoleSet.
                    if (commandEntry.CommandFlag.HasFlag (BM_FLAG.BODYGUARD))
                    {
                        commandEntry.vicariousIndex = getIntNum (subCmdArr [++subCmdIndex]);
                    }

                    topEntry.EntryList.Add (commandEntry);
                }

                // This only peeks, so the "FF" terminator stays unconsumed for the caller.
                if (subCmdArr [subCmdIndex + 1] == "FF")
                {
                    return;
                }

                // The third entry reads its own attacker index from the stream instead of copying
                // topEntry.attackerIndex. So it can describe an action by a different role.
                commandEntry = new CommandEntry ();
                commandEntry.vicariousIndex = -1;
                commandEntry.panicflg = -1;
                commandEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (commandEntry.attackerIndex);
                commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (commandEntry.defenderindex);
                commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                commandEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
                if (commandEntry.IsExDamage)
                {
                    commandEntry.exnum = getIntNum (subCmdArr [++subCmdIndex]);
                }

                topEntry.EntryList.Add (commandEntry);
                return;
            }
            // These ids use the generic layout below. Skill 81 also reads recoverNum there.
            case 73:
            case 74:
            case 75:
            case 76:
            case 77:
            case 78:
            case 79:
            case 80:
            case 81:
                break;
            case 84:
                break;
            case 87:
                break;
            // These ids use the generic layout below.
            case 89:
            case 90:
            case 91:
            case 92:
                break;
            // Skill 93 reads a list of summoned units until "FF". Each unit takes nine tokens:
            // index, name, base image, level, hp, max hp, mp, max mp and flag. The name is
            // converted with NetworkUtils.UStr.
            case 93:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                while (subCmdArr [subCmdIndex + 1] != "FF")
                {
                    EntryInfo item = new EntryInfo ();
                    item.index = getIntNum (subCmdArr [++subCmdIndex]);
                    actionRoleSet.Add (item.index);
                    item.name = NetworkUtils.UStr (subCmdArr [++subCmdIndex]);
                    item.baseimageNo = getIntNum (subCmdArr [++subCmdIndex]);
                    item.lv = getIntNum (subCmdArr [++subCmdIndex]);
                    item.hp = getIntNum (subCmdArr [++subCmdIndex]);
                    item.maxhp = getIntNum (subCmdArr [++subCmdIndex]);
                    item.mp = getIntNum (subCmdArr [++subCmdIndex]);
                    item.maxmp = getIntNum (subCmdArr [++subCmdIndex]);
                    item.flg = (BC_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                    entryInfoList.Add (item);
                }

                // This shares the list reference, so later changes to entryInfoList are visible
                // through SummonList.
                topEntry.SummonList = entryInfoList;
                return;
            }
            // These ids use the generic layout below. Skill 94 also reads panicflg there.
            case 94:
            case 95:
                break;
            // Dance skills carry an extra danceType token between the weapon and the attacker. The
            // per-target layout then depends on danceType.
            case 98:
            case 99:
            case 100:
            case 101:
            case 102:
            case 103:
            case 104:
            case 105:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
                danceType = (B_DANCE)getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                switch (danceType)
                {
                    // For these dances each target is read as defender index and flag only, with
                    // num fixed at -1.
                    case B_DANCE.POISON:
                    case B_DANCE.SLEEP:
                    case B_DANCE.STONE:
                    case B_DANCE.INEBRIETY:
                    case B_DANCE.CONFUSION:
                    case B_DANCE.FORGET:
                    case B_DANCE.DEATH:
                    case B_DANCE.STATUS_RECOVER:
                    {
                        while (subCmdIndex < subCmdArr.Length && subCmdArr [subCmdIndex + 1] != "FF")
                        {
                            CommandEntry commandEntry = new CommandEntry ();
                            commandEntry.vicariousIndex = -1;
                            commandEntry.panicflg = -1;
                            commandEntry.num = -1;
                            commandEntry.attackerIndex = topEntry.attackerIndex;
                            commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                            actionRoleSet.Add (commandEntry.defenderindex);
                            commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                            topEntry.EntryList.Add (commandEntry);
                        }

                        break;
                    }
                    // For these dances each target is read as a defender index only. The flag is
                    // forced to 0 and num is fixed at -1.
                    case B_DANCE.POWER:
                    case B_DANCE.PET_RETURN:
                    {
                        while (subCmdIndex < subCmdArr.Length && subCmdArr [subCmdIndex + 1] != "FF")
                        {
                            CommandEntry commandEntry = new CommandEntry ();
                            commandEntry.vicariousIndex = -1;
                            commandEntry.panicflg = -1;
                            commandEntry.num = -1;
                            commandEntry.attackerIndex = topEntry.attackerIndex;
                            commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                            actionRoleSet.Add (commandEntry.defenderindex);
                            commandEntry.CommandFlag = (BM_FLAG)0;
                            topEntry.EntryList.Add (commandEntry);
                        }

                        break;
                    }
                    // For these dances each target is read as defender, flag, num, plus exnum when
                    // the flag marks extra damage.
                    case B_DANCE.REVIVE:
                    case B_DANCE.BOMB:
                    case B_DANCE.SACRIFICE:
                    {
                        while (subCmdIndex < subCmdArr.Length && subCmdArr [subCmdIndex + 1] != "FF")
                        {
                            CommandEntry commandEntry = new CommandEntry ();
                            commandEntry.vicariousIndex = -1;
                            commandEntry.panicflg = -1;
                            commandEntry.attackerIndex = topEntry.attackerIndex;
                            commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                            actionRoleSet.Add (commandEntry.defenderindex);
                            commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
                            commandEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
                            if (commandEntry.IsExDamage)
                            {
                                commandEntry.exnum = getIntNum (subCmdArr [++subCmdIndex]);
                            }

                            topEntry.EntryList.Add (commandEntry);
                        }

                        break;
                    }
                    // POSITION reads nothing after the attacker. Dance values not listed also read
                    // nothing.
                    case B_DANCE.POSITION:
                        break;
                }

                return;
            }
            // Skill 1007 has no weapon token. Its single defender and number are stored on
            // topEntry itself, and EntryList stays empty.
            case 1007:
            {
                topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
                topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.attackerIndex);
                topEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (topEntry.defenderindex);
                topEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
                return;
            }
        }
        // Generic layout, reached by the break branches and by unlisted ids. It reads mp and
        // weapon, then an optional shared attacker, then target entries until "FF".
        topEntry.mp = getIntNum (subCmdArr [++subCmdIndex]);
        topEntry.Weapon = (WeaponType)getIntNum (subCmdArr [++subCmdIndex]);
        // This tests the first character of the weapon token just consumed. An 's' means one
        // shared attacker index follows and MultiplayAttack is set. Otherwise every entry reads
        // its own attacker.
        if (subCmdArr [subCmdIndex] [0] == 's')
        {
            topEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
            actionRoleSet.Add (topEntry.attackerIndex);
            topEntry.MultiplayAttack = true;
        }
        // Per-entry order: attacker (only when not shared), defender, flag, num, exnum if extra
        // damage, recoverNum for skill 81, bodyguard index, panicflg for skill 94, then the
        // optional animator number. For skills 81 and 94 the extra token is skipped when the entry
        // is a counter.
        while (subCmdIndex < subCmdArr.Length && subCmdArr [subCmdIndex + 1] != "FF")
        {
            CommandEntry commandEntry = new CommandEntry ();
            if (topEntry.MultiplayAttack)
            {
                commandEntry.attackerIndex = topEntry.attackerIndex;
            }
            else
            {
                commandEntry.attackerIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (commandEntry.attackerIndex);
            }

            commandEntry.defenderindex = getIntNum (subCmdArr [++subCmdIndex]);
            actionRoleSet.Add (commandEntry.defenderindex);
            commandEntry.CommandFlag = (BM_FLAG)getIntNum (subCmdArr [++subCmdIndex]);
            commandEntry.num = getIntNum (subCmdArr [++subCmdIndex]);
            if (commandEntry.IsExDamage)
            {
                commandEntry.exnum = getIntNum (subCmdArr [++subCmdIndex]);
            }

            if (topEntry.SkillId == 81 && !commandEntry.IsCounter)
            {
                commandEntry.recoverNum = getIntNum (subCmdArr [++subCmdIndex]);
            }

            if (commandEntry.IsBodyGuard)
            {
                commandEntry.vicariousIndex = getIntNum (subCmdArr [++subCmdIndex]);
                actionRoleSet.Add (commandEntry.vicariousIndex);
            }

            if (topEntry.SkillId == 94 && !commandEntry.IsCounter)
            {
                commandEntry.SkillId = topEntry.SkillId;
                commandEntry.panicflg = getIntNum (subCmdArr [++subCmdIndex]);
            }

            // This uses the same animator lookahead as the multi-target branch: 255 or 0 to 19
            // means no animator number; anything else is read and followed by two skipped tokens.
            int nextValue = getIntNum (subCmdArr [subCmdIndex + 1]);
            if (nextValue == 255 || (nextValue >= 0 && nextValue < 20))
            {
                commandEntry.ChangeAnimatorNo = 0;
                topEntry.EntryList.Add (commandEntry);
            }
            else
            {
                commandEntry.ChangeAnimatorNo = getIntNum (subCmdArr [++subCmdIndex]);
                subCmdIndex += 2;
                topEntry.EntryList.Add (commandEntry);
            }
        }

        // This needs at least one parsed entry, because Enumerable.First throws
        // InvalidOperationException on an empty list.
        if (topEntry.SkillId == 5)
        {
            topEntry.EntryList.First().IsGuardBreak = true;
        }

        // Without a shared attacker, topEntry takes its attacker from the first entry, so that
        // entry has to exist.
        if (!topEntry.MultiplayAttack)
        {
            topEntry.attackerIndex = topEntry.EntryList.First().attackerIndex;
            return;
        }
    }

    /// <summary>
    /// Loads the skill config and requires a tech list with at least SkillLevel entries. The tech
    /// for level L sits at index L - 1; for example, level 3 reads index 2 and needs a Count of 3
    /// or more. Returns true only when that tech's PrevEffect is SHINE.
    /// </summary>
    public override bool CheckShineBack ()
    {
        m_SkillConfig = Manager<cfg.ConfigManager>.Instance.GetTbSkillConfig ().GetOrDefault (this.topEntry.SkillId);
        if (m_SkillConfig == null
            || !Manager<SkillManager>.Instance.SkillToTechMaps.ContainsKey (this.topEntry.SkillId)
            || Manager<SkillManager>.Instance.SkillToTechMaps [this.topEntry.SkillId].Count < topEntry.SkillLevel)
        {
            return false;
        }

        validCmd = true;
        // validCmd is set before this lookup, so the index rule above is what keeps the read in
        // range.
        m_TechConfig = Manager<SkillManager>.Instance.SkillToTechMaps[this.topEntry.SkillId][this.topEntry.SkillLevel - 1];
        return m_TechConfig.PrevEffect == cfg.PREVEFFECT_CONFIG.SHINE;
    }

    /// <summary>
    /// A coroutine. It checks for a Stop status on entry and after each DoAction. On Stop it exits
    /// without setting IsFinished and without collecting the action, so m_Action stays set for
    /// OnDestroy.
    /// </summary>
    public override IEnumerator Execute ()
    {
        if (BattleCommandRunner.runningStatus == RunningStatus.Stop)
        {
            yield break;
        }
        Manager<BattleManager>.Instance.BattleLog ($"SkillCommand 战斗行动相关 开始执行");
        if (!validCmd)
        {
            IsFinished = true;
            Manager<BattleManager>.Instance.BattleLog ($"SkillCommand 完毕 1");
            yield break;
        }

        CheckBattleRole (topEntry);
        // SkillName comes from the config looked up in CheckShineBack, not from the parsed tokens.
        topEntry.SkillName = m_SkillConfig.Name;
        // When CheckWeapon is true, the action type comes from the parsed weapon: knife, bow and
        // boomerang get their own actions, and every other weapon plays NORMAL. Otherwise the
        // tech's own Action is used.
        if (m_TechConfig.CheckWeapon)
        {
            topEntry.Perform = m_TechConfig;
            switch (topEntry.Weapon)
            {
                case WeaponType.KNIFE:
                    m_Action = ActionFactory.Create(cfg.SKILLACTION_CONFIG.KNIFF, topEntry);
                    break;
                case WeaponType.BOW:
                    m_Action = ActionFactory.Create(cfg.SKILLACTION_CONFIG.BOW, topEntry);
                    break;
                case WeaponType.BOOMERANG:
                    m_Action = ActionFactory.Create(cfg.SKILLACTION_CONFIG.BOOMERANG, topEntry);
                    break;
                default:
                    m_Action = ActionFactory.Create(cfg.SKILLACTION_CONFIG.NORMAL, topEntry);
                    break;
            }
            Manager<BattleManager>.Instance.BattleLog ("m_Action.DoAction 1");
            yield return m_Action.DoAction();
            if (BattleCommandRunner.runningStatus == RunningStatus.Stop)
            {
                yield break;
            }

            // The action goes back to the factory and the field is cleared. This stops OnDestroy
            // from collecting it a second time and stops SetGlobalTimeScale from reaching a
            // returned action.
            ActionFactory.Collect(m_Action);
            m_Action = null;
        }
        else
        {
            // NO_ACTION finishes the command without creating or playing any action.
            if (m_TechConfig.Action == cfg.SKILLACTION_CONFIG.NO_ACTION)
            {
                IsFinished = true;
                Manager<BattleManager>.Instance.BattleLog ($"SkillCommand 完毕 2");
                yield break;
            }

            topEntry.Perform = m_TechConfig;
            m_Action = ActionFactory.Create(m_TechConfig.Action, topEntry);
            Manager<BattleManager>.Instance.BattleLog ("m_Action.DoAction 2");
            yield return m_Action.DoAction();
            if (BattleCommandRunner.runningStatus == RunningStatus.Stop)
            {
                yield break;
            }

            ActionFactory.Collect(m_Action);
            m_Action = null;
        }
        IsFinished = true;
        Manager<BattleManager>.Instance.BattleLog ("SkillCommand 完毕 3");
    }

    /// <summary>
    /// This collects an action left behind when Execute stopped during DoAction. It does nothing
    /// once Execute has already collected its action.
    /// </summary>
    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        if (this.m_Action != null)
        {
            ActionFactory.Collect(m_Action);
            m_Action = null;
        }
    }

    /// <summary>
    /// This keeps a playing action's speed in step with the new scale. When no action is held, only
    /// the base class gets the value.
    /// </summary>
    public override void SetGlobalTimeScale (float value)
    {
        base.SetGlobalTimeScale (value);
        if (this.m_Action != null)
        {
            this.m_Action.SetGlobalTimeScale (value);
        }
    }
}
