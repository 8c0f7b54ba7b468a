/*
 * Drives the client side of a turn-based battle: network handlers fill a status queue and a
 * command queue, and a chain of coroutines consumes them round by round. NextRound waits for a
 * status packet, rebuilds roles in RefreshData, then walks the account list so each local account
 * picks a player step and a pet step, sent as short pipe-separated command strings. ProcessCommand
 * waits until every account is done and a command string has arrived, then hands it to the command
 * runner, whose completion event starts NextRound again. EnterBattle and ExitBattle wrap this loop
 * with screen transitions, map, audio and UI changes, and reset shared state in BattleDataHolder
 * and BattleRoleContainer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SK;
using SK.UI.Transition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using UniRx;
using UnityEngine;

/// <summary>
/// OnInit registers the network handlers and OnDestroy removes them, so battle packets are handled
/// only between those two calls. Per-battle state is reset in OnCreateBattleCallback and
/// ExitBattle, not in the constructor.
/// </summary>
public class BattleProcesser : ProcesserBase
{
    // 每一场战斗最大剩余时间
    const int DEFAULT_ROUND_TIME = 120;
    // 一回合最大时间
    const int MAX_ROUND_DURATION = 180;
    /// <summary>
    /// Static, so the count of battle entries carries across processor instances; CheckAutoClean
    /// sets it back to zero each time it unloads assets.
    /// </summary>
    private static int s_CleanCheckCounter = 0;

    /// <summary>
    /// Emptied when a battle is created; SaveBattleString builds a new string from it on every
    /// read.
    /// </summary>
    private System.Text.StringBuilder saveBattleString = new System.Text.StringBuilder();

    public string SaveBattleString
    {
        get
        {
            return saveBattleString.ToString();
        }
    }

    // 指令执行队列
    private Queue<string> BattleCmdQueue = new Queue<string>();
    // 单位状态刷新队列
    private Queue<Proto_SC_BattleChar> BattleStatusQueue = new Queue<Proto_SC_BattleChar>();
    // 战斗指令执行器
    private BattleCommandRunner m_CommandRunner = new BattleCommandRunner();
    /// <summary>
    /// When true, AutoFight acts at once instead of after its three-second countdown, and
    /// RefreshNextRoundStatus starts no round countdown. NextRound and EnterBattle set it after the
    /// first account of a round has finished, except in P_vs_P, so later accounts in the same round
    /// skip both waits.
    /// </summary>
    private bool nextAutoFightRole = false;

    // 倒计时
    private int m_RoundTime;
    /// <summary>
    /// MP of the account currently choosing, copied from PlayerMpArrary by ChangeNextBattleRole;
    /// SendPlayerCommand compares a tech's Fp against it before it sends a skill.
    /// </summary>
    private int m_PlayerMp = 0;

    // 单位选择器
    private BattleRoleSelector m_UnitSelector = new BattleRoleSelector();
    // 玩家单位
    private BattleRole m_PlayerUnit;
    // 当前回合动画标记
    private int m_BattleAnimationFlag = 0;
    // 服务器战斗演算回数
    private int m_BattleSvTurnIndex = 0;

    /// <summary>
    /// Lines spoken by level-one enemies in P_vs_E. RefreshOtherBattleUI picks one with
    /// Random.Range(0, 6), whose upper bound is exclusive, so that bound has to stay equal to the
    /// number of entries here.
    /// </summary>
    private String[] levelOneMonsterSpeeks = { "小子，有本事你来封印我啊！", "要不要搞我下？本大爷可是1级的哟！", "啊啊啊！！", "封印师在哪里？", "还有谁？还有谁？", "你不封印我，我可逃跑了！" };
    /// <summary>
    /// Set when a battle is created and cleared by the first NextRound pass after its first status
    /// refresh. EnterBattle waits for it to drop, and while it is set NextRound skips the
    /// dead-action wait and returns before its account loop.
    /// </summary>
    private bool EncountFlag = false;
    /// <summary>
    /// Set by RefreshData when a status carries the END field flag; it stops
    /// CommandRunner_OnCompleted from starting another round and makes NextRound run the exit
    /// sequence instead.
    /// </summary>
    private bool m_BattleExitFlag = false;

    // ラウンド終了時に通知項目を読み込む
    private bool m_AudioFlag = false;
    /// <summary>
    /// 0 after a normal reward packet, 1 after a PvP reward packet; ShowBattleReslut uses it to
    /// choose between the tip list and the DP message.
    /// </summary>
    private int m_BattleResultType = 0;
    /// <summary>
    /// DP change and DP total from the PvP reward packet, shown by ShowBattleReslut after the exit
    /// transition.
    /// </summary>
    private int m_Dp = 0;
    private int m_NowDp = 0;
    /// <summary>
    /// Tips built by OnRewardCallback, then shown and cleared by ShowBattleReslut when the battle
    /// is left.
    /// </summary>
    private List<Proto_SC_ToolTip> m_BattleTools;

    /// <summary>
    /// Field flag of the last status packet; RefreshData compares it with END and turns any other
    /// value into the field attribute sprite.
    /// </summary>
    private BC_FIELD_FLAG m_PropertyIndex = BC_FIELD_FLAG.NORMAL;

    //リプレイ対戦モード
    public bool ReplayBattleFlag = false;

    // 终了战斗 释放内存的游戏对象
    private GameObject m_ObservableDisposer;

    public bool bugShowFlag = false;
    /// <summary>
    /// Reset by EnterBattle. Once level-one enemies have spoken while LevelOnePetStop is on, it
    /// keeps the speech and the auto-fight stop from repeating for the rest of that battle; with
    /// LevelOnePetStop off the speech repeats every round.
    /// </summary>
    private bool level0HasStoped = false;
    /// <summary>
    /// Seconds already counted down in the current round. It is not reset between accounts, so a
    /// later account only gets what is left: CommondTime 30 with 12 seconds used by the first
    /// account leaves a countdown of 18. NextRound and EnterBattle reset it to zero.
    /// </summary>
    private int roundPassedTime = 0;
    /// <summary>
    /// Handle returned by the BattleManager event Add in OnInit, kept so OnDestroy can remove
    /// exactly this subscription.
    /// </summary>
    private Hotfix.Core.MEventHandle m_Event;
    private MapPoint m_LastTargetPoint;
    /// <summary>
    /// Walk request that EnterBattle saved and stopped; ExitBattle resumes it if it is still valid.
    /// </summary>
    private WalkRequestInfo saveRequest;
    /// <summary>
    /// Per-second subscription for the player's command countdown or the replay start countdown.
    /// Null means none is running, which RefreshNextRoundStatus and the replay branch check before
    /// creating another.
    /// </summary>
    private IDisposable m_RoundCountdownAction;
    /// <summary>
    /// Seconds left on that countdown; the tick calls RoundTimeUp when it reaches zero.
    /// </summary>
    private int m_RoundCountdownTime;
    /// <summary>
    /// One-second ticker from StartBattleMonitor; m_SingleRoundMonitorTime counts its ticks and
    /// EndRound zeroes the count whenever a command run starts.
    /// </summary>
    private IDisposable m_SingleRoundMonitorAction;
    private int m_SingleRoundMonitorTime;

    /// <summary>
    /// Runner events are wired once here and unwired in OnDestroy; the start event runs EndRound
    /// and the completion event schedules the next NextRound, which closes the round loop.
    /// </summary>
    public BattleProcesser(GameManagerHotfix gameManagerHotfix) : base(gameManagerHotfix)
    {
        m_CommandRunner.OnStarted += CommandRunner_OnStarted;
        m_CommandRunner.OnCompleted += CommandRunner_OnCompleted;
    }

    public override void OnInit()
    {
        base.OnInit();
        // A new tip list per init; OnDestroy sets it to null, so the reward handlers depend on
        // OnInit having run.
        m_BattleTools = new List<Proto_SC_ToolTip>();
        // Every battle UI event arrives through OnEvent; the handle is kept so it can be removed
        // later.
        m_Event = Manager<BattleManager>.Instance.OnEvent.Add(OnEvent);
        // Ten protocol handlers are registered here and the same ten are unregistered in
        // OnDestroy; the two lists have to change together.
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_COMMAND_PLAYER_FUNC, OnCommandPlayerCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_COMMAND_CHAR_FUNC, OnCommandCharCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_COMMAND_STATUS_FUNC, OnCommandStatusCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_COMMAND_ACTION_FUNC, OnCommandActionCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_COMMAND_EXIT_FUNC, OnCommandExitCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_CREATE_BATTLE_FUNC, OnCreateBattleCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_REWARD_FUNC, OnRewardCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_PVP_REWARD_FUNC, OnPvpRewardCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_END_FUNC, OnBattleEndCallback);
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_UPLOAD, OnUpLoadBattleData);
        // A missing PlayerPrefs key is created with 0 so the later GetInt reads a stored value; a
        // stored 1 turns the matching BattleManager switch on.
        if (!PlayerPrefs.HasKey("StopLevelOne"))
        {
            PlayerPrefs.SetInt("StopLevelOne", 0);
        }
        Manager<BattleManager>.Instance.LevelOnePetStop = PlayerPrefs.GetInt("StopLevelOne") == 1;
        if (!PlayerPrefs.HasKey("StopFightBoss"))
        {
            PlayerPrefs.SetInt("StopFightBoss", 0);
        }
        Manager<BattleManager>.Instance.BossFightStop = PlayerPrefs.GetInt("StopFightBoss") == 1;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        ActionFactory.Clear();
        Manager<BattleManager>.Instance.OnEvent.Remove(m_Event);
        m_Event = null;

        m_BattleTools.Clear();
        m_BattleTools = null;
        ReplayBattleFlag = false;

        m_CommandRunner.Stop();
        m_CommandRunner.OnStarted -= CommandRunner_OnStarted;
        m_CommandRunner.OnCompleted -= CommandRunner_OnCompleted;
        // Destroying the disposer object ends every round coroutine tied to it with AddTo, and
        // StopBattleLoop disposes both timers, so nothing of the round loop keeps running after
        // teardown.
        UnityEngine.Object.Destroy(m_ObservableDisposer);
        m_ObservableDisposer = null;
        StopBattleLoop();

        // Shared battle state in BattleDataHolder and BattleManager goes back to its idle values
        // so a later battle starts from NONE.
        m_BattleAnimationFlag = 0;
        BattleDataHolder.BPFlag = 0;
        BattleDataHolder.battleModeFlag = BATTLE_TYPE.NONE;
        Manager<BattleManager>.Instance.FightProcessFlag = FightProcessFlag.None;

        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_COMMAND_PLAYER_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_CREATE_BATTLE_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_REWARD_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_PVP_REWARD_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_COMMAND_CHAR_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_COMMAND_STATUS_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_COMMAND_ACTION_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_COMMAND_EXIT_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_END_FUNC);
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_UPLOAD);
    }

    /// <summary>
    /// Maps each UI event to an action. Most action paths end in EndPlayerAction or EndPetAction,
    /// which add PlayerActionEnd and PetActionEnd to FightProcessFlag; NextRound and EnterBattle
    /// wait for AllEnd before moving to the next account.
    /// </summary>
    private void OnEvent(BATTLE_TYPE_EVENT type, object _obj)
    {
        switch (type)
        {
            case BATTLE_TYPE_EVENT.FORCE_EXIT:
                {
                    ForceExitBattle();
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_POS_OPERATION:
                {
                    ChangePosition();
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_ESCAPE_OPERATION:
                {
                    Escape();
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_GUARD_OPERATION:
                {
                    Guard();
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_ATTACK_OPERATION:
                {
                    // A normal attack may target one pet, friend or enemy unit; WEAPON_DIRECT adds
                    // CHECK_WEAPON to the mask handed to the selector.
                    B_TARGET target = B_TARGET.WHO | B_TARGET.IN_PET | B_TARGET.IN_FRIEND | B_TARGET.IN_ENEMY | B_TARGET.SORO;
                    if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.WEAPON_DIRECT))
                    {
                        target |= B_TARGET.CHECK_WEAPON;
                    }
                    var attackTech = (Proto_TechData)_obj;
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_SKILL_PLAYER, attackTech);
                    // The selector reports an index, but a unit still held as currentSelectedUnit
                    // overrides it, so the attack goes to the unit shown as selected.
                    m_UnitSelector.BeginSelect(target, BattleDataHolder.battlePlayerIndex, (int index) =>
                    {
                        if (m_UnitSelector.currentSelectedUnit != null)
                        {
                            index = m_UnitSelector.currentSelectedUnit.Index;
                        }
                        Attack(index);
                    }
                    );
                    break;
                }
            case BATTLE_TYPE_EVENT.END_SELECT:
                {
                    m_UnitSelector.EndSelect();
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_PET_BACK_OPERATION:
                {
                    OnPetBack();
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_PET_OUT_OPERATION:
                {
                    OnPetOut((int)_obj);
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_PET_TECH_OPERATION:
                {
                    OnPetSkillButtonClick((Proto_TechData)_obj);
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_ITEM_OPERATION:
                {
                    OnUsingItem((ItemData)_obj);
                    break;
                }
            case BATTLE_TYPE_EVENT.PLAYER_TECH_OPERATION:
                {
                    var tech = (Proto_TechData)_obj;
                    // Finds the MagicData whose skillId matches the tech; the loop stops at the
                    // first match.
                    Dictionary<int, MagicData> allMagics = PlayerDataHolder.GetMagicDatasFromUid(BattleDataHolder.CurrentAccount);
                    MagicData magic = null;
                    foreach (var i in allMagics)
                    {
                        if (i.Value.skillId == tech.SkillId)
                        {
                            magic = i.Value;
                            break;
                        }
                    }
                    var target = (B_TARGET)tech.Target;
                    if (target.HasFlag(B_TARGET.WHO))
                    {
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_SKILL_PLAYER, tech);
                    }
                    // With an index of -1 nothing is sent, yet EndPlayerAction still runs. All
                    // fields are hex: magic 10, tech 2 and target 15 give S|A|2|F.
                    m_UnitSelector.BeginSelect(target, BattleDataHolder.battlePlayerIndex, (int index) =>
                    {
                        if (index != -1)
                        {
                            BattleDataHolder.skillUsed = true;
                            Manager<BattleManager>.Instance.SendBattleCommond("S|" + magic.index.ToString("X") + '|' + tech.Index.ToString("X") + '|' + index.ToString("X"));
                            Manager<BattleManager>.Instance.PlayerActionMagics[BattleDataHolder.CurrentAccount] = true;
                        }
                        EndPlayerAction();
                    }
                    );
                    break;
                }
            // Turning auto on acts right away only when no command is playing; otherwise the next
            // RefreshNextRoundStatus calls AutoFight. Turning it off cancels a pending auto
            // countdown and, when nothing is playing, shows the player menu again.
            case BATTLE_TYPE_EVENT.AUTO_OPERATION:
                {
                    bool run = (bool)_obj;
                    Manager<BattleManager>.Instance.IsAutoBattle = run;
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_AUTO_UI, run);
                    if (run)
                    {
                        if (!Manager<BattleManager>.Instance.CmdRunningFlag)
                        {
                            nextAutoFightRole = true;
                            AutoFight();
                        }
                    }
                    else
                    {
                        if (!Manager<BattleManager>.Instance.CmdRunningFlag)
                        {
                            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PLAYER_UI, true);
                        }
                        CancelAutoFight();
                    }
                    break;
                }
            case BATTLE_TYPE_EVENT.TIME_SCALE:
                {
                    m_CommandRunner.SetGlobalTimeScale((float)_obj);
                    break;
                }
            // Acts on a role tapped directly, without opening the selector, for the first
            // unfinished step of the current account. With PLAYER_MENU_NON the player step is
            // idle. With PET_MENU_NON and no pet, the account's second player action from
            // Battleconfig[1] replaces the pet command.
            case BATTLE_TYPE_EVENT.ACTION_WITHOUT_SELECT:
                {
                    BattleRole targetRole = _obj as BattleRole;
                    if (!Manager<BattleManager>.Instance.FightProcessFlag.HasFlag(FightProcessFlag.PlayerActionEnd))
                    {
                        if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PLAYER_MENU_NON))
                        {
                            SendPlayerIdleCommand();
                        }
                        else
                        {
                            PlayerActionWithOutSelect(0, targetRole);
                        }
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.BATTLE_RUN, false);
                    }
                    else if (!Manager<BattleManager>.Instance.FightProcessFlag.HasFlag(FightProcessFlag.PetActionEnd))
                    {
                        if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET_MENU_NON))
                        {
                            if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET))
                            {
                                CheckAndSendDefaultPetCommand();
                            }
                            else
                            {
                                PlayerActionWithOutSelect(1, targetRole);
                            }
                        }
                        else
                        {
                            PetActionWithOutSelect(targetRole.Index);
                        }
                        // EndPetAction is called whatever branch ran, because
                        // PetActionWithOutSelect and the default pet command do not end the pet
                        // step themselves.
                        EndPetAction();
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.BATTLE_RUN, false);
                    }
                    break;
                }
            default:
                break;
        }
    }

    public void OnCreateBattleCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_CreateBattle>(data);
        // Outside replay playback the replay recorder is reset and the raw create packet is kept
        // as the first record of the new battle.
        if (!Manager<BattleRelpayManager>.Instance.rePlayBattle)
        {
            Manager<BattleRelpayManager>.Instance.nowRound = 0;
            Manager<BattleRelpayManager>.Instance.roundCharInfo.Clear();
            Manager<BattleRelpayManager>.Instance.roundActionInfo.Clear();
            Manager<BattleRelpayManager>.Instance.roundBattlePlayerInfo.Clear();
            Manager<BattleRelpayManager>.Instance.battleCommondList.Clear();
            Manager<BattleRelpayManager>.Instance.isBattleEnd = 0;
            Manager<BattleRelpayManager>.Instance.createBattleInfo = data;
        }
        // A positive Result both signals that a battle was created and carries its BATTLE_TYPE;
        // zero or less leaves every battle state untouched.
        if (info.Result > 0)
        {
            bugShowFlag = false;
            saveBattleString.Clear();
            ReplayBattleFlag = false;
            BattleStatusQueue.Clear();
            BattleCmdQueue.Clear();
            EncountFlag = true;
            BattleDataHolder.ReConnectFlag = false;
            m_BattleExitFlag = false;
            // During playback the mode becomes REPLAY_BATTLE so the watching paths are taken, and
            // the recorded type is kept in realBattleType.
            if (Manager<BattleRelpayManager>.Instance.rePlayBattle)
            {
                BattleDataHolder.battleModeFlag = BATTLE_TYPE.REPLAY_BATTLE;
                Manager<BattleRelpayManager>.Instance.realBattleType = (BATTLE_TYPE)info.Result;
            }
            else
            {
                BattleDataHolder.battleModeFlag = (BATTLE_TYPE)info.Result;
            }

            // 初始化选择器
            if (BattleDataHolder.LastUnit != null)
            {
                BattleDataHolder.LastUnit.SelectRole(false);
                BattleDataHolder.LastUnit = null;
            }
            BattleDataHolder.selfRoleIndex = info.Index;
            // -1 makes the round shown (turn index + 1) read 0 until a player or status packet
            // supplies the real turn.
            m_BattleSvTurnIndex = -1;
            BattleDataHolder.IsReConnectFlag = false;
            BattleDataHolder.AcountList.Clear();
            BattleRoleContainer.AccountIndexDic.Clear();

            MonoSingleton<MapManager>.instance.ClearAllPathNavigate();

            // EnterBattle is tied to the game manager, not to m_ObservableDisposer, so replacing
            // or destroying that object does not stop it.
            Observable.FromCoroutine(() => EnterBattle(info.Field))
                .DoOnError(ex => Debug.LogException(ex))
                .Subscribe()
                .AddTo(MGameManagerHotfix);
            BattleDataHolder.BattleIndex = info.Battleindex;
        }
    }

    public void OnCommandPlayerCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_BattlePlayer>(data);
        if (!Manager<BattleRelpayManager>.Instance.rePlayBattle)
        {
            // Player[0].Round keys the stored packet, so the packet is expected to hold at least
            // one player; the char and action packets of the round are stored under the same key.
            Manager<BattleRelpayManager>.Instance.nowRound = info.Player[0].Round;
            Manager<BattleRelpayManager>.Instance.roundBattlePlayerInfo[Manager<BattleRelpayManager>.Instance.nowRound] = data;
        }
        // On reconnect in a participating mode the account list is rebuilt from scratch, because
        // the loop below only appends to it.
        if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE)
        {
            if (BattleDataHolder.ReConnectFlag)
            {
                BattleDataHolder.AcountList.Clear();
            }
        }
        Manager<BattleManager>.Instance.PlayerActionMagics.Clear();
        for (int i = 0; i < info.Player.Count; i++)
        {
            Proto_BattlePlayer p = info.Player[i];
            int array_index = p.Index;
            BP_FLAG uiFlag = (BP_FLAG)p.BpFlg;
            // Watching modes only take the flags, and the last entry wins; skill flags are zeroed
            // since no menu is shown.
            if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH ||
                BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH ||
                BattleDataHolder.battleModeFlag == BATTLE_TYPE.REPLAY_BATTLE)
            {
                BattleDataHolder.BPFlag = uiFlag;
                BattleDataHolder.PlayerSkillFlag = 0;
                BattleDataHolder.PetSkillFlag = 0;
                m_BattleSvTurnIndex = p.Round;
            }
            else
            {
                // Each participating entry appends its account to AcountList, the queue
                // ChangeNextBattleRole pops, and stores its flags and limits in arrays indexed by
                // the unit's battle position.
                Manager<BattleManager>.Instance.PlayerActionMagics.Add(p.Uid, false);

                int round = p.Round;
                if (m_BattleSvTurnIndex != round)
                {
                    m_BattleSvTurnIndex = round;
                }
                string account = p.Uid;
                // 保存账户列表
                BattleDataHolder.AcountList.Add(account);
                // 保存账户跟单位位置的字典
                BattleRoleContainer.AccountIndexDic[account] = array_index;
                // 保存玩家可以携带的药瓶数量
                BattleDataHolder.ItemBoxCountArray[array_index] = p.ItemLimit;
                // 保存玩家动作标记
                BattleDataHolder.BPFlagArray[array_index] = uiFlag;
                // 技能可用标记
                BattleDataHolder.PlayerSkillFlagArray[array_index] = p.PlayerSkillFlag;
                BattleDataHolder.PetSkillFlagArray[array_index] = p.PetSkillFlag;
            }

        }
    }

    public void OnCommandCharCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_BattleChar>(data);
        if (!Manager<BattleRelpayManager>.Instance.rePlayBattle)
        {
            Manager<BattleRelpayManager>.Instance.roundCharInfo[Manager<BattleRelpayManager>.Instance.nowRound] = data;
        }
        // The raw char list is also kept in BattleManager so PlayerActionWithOutSelect and
        // PetActionWithOutSelect can read each unit's Battleconfig.
        Manager<BattleManager>.Instance.BattleChars = info.Chars;
        // After a reconnect only the newest status counts. If no command is playing, a new
        // disposer object replaces the old one, which ends round coroutines tied to it, and
        // NextRound is restarted. If one is playing, roles stop waiting for death animations so
        // the running loop can move on.
        if (BattleDataHolder.ReConnectFlag)
        {
            BattleStatusQueue.Clear();
            BattleStatusQueue.Enqueue(info);
            if (!Manager<BattleManager>.Instance.CmdRunningFlag)
            {
                if (m_ObservableDisposer != null) UnityEngine.Object.Destroy(m_ObservableDisposer);
                m_ObservableDisposer = new GameObject("ObservableDisposer");
                Observable.FromCoroutine(NextRound)
                    .Subscribe()
                    .AddTo(m_ObservableDisposer);
            }
            else
            {
                if (BattleRoleContainer.BattleRoleDic.Count > 0)
                {
                    foreach (var role in BattleRoleContainer.BattleRoleDic.Values)
                    {
                        role.NeedWaitDeadAction = false;
                    }
                }
            }
        }
        else
        {
            // Normal flow: statuses queue up and NextRound takes one per round.
            BattleStatusQueue.Enqueue(info);
        }
    }

    private void OnCommandStatusCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_BattleStatus>(data);
        if (BattleDataHolder.ReConnectFlag) BattleDataHolder.ReConnectFlag = false;
        // Status is a bitmask with one bit per unit index, and a set bit lets that unit animate.
        // Example: Status 5 (binary 101) and role index 2 give (5 >> 2) & 1 = 1, so that role's
        // time scale goes to 1.
        m_BattleAnimationFlag = info.Status.Status;
        if (!Manager<BattleManager>.Instance.CmdRunningFlag)
        {
            // Only indices 0 to 19 are checked, and only while no command is playing, because
            // ProcessCommand sets every role's time scale itself before playback.
            for (int i = 0; i < 20; i++)
            {
                BattleRole role;
                if (BattleRoleContainer.BattleRoleDic.TryGetValue(i, out role))
                {
                    if (((m_BattleAnimationFlag >> role.Index) & 0x0001) == 1)
                    {
                        role.SetTimeScale(1f);
                    }
                }
            }
        }
        m_BattleSvTurnIndex = info.Status.Turn;

    }

    public void OnCommandActionCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_BattleAction>(data);
        if (!Manager<BattleRelpayManager>.Instance.rePlayBattle)
        {
            Manager<BattleRelpayManager>.Instance.roundActionInfo[Manager<BattleRelpayManager>.Instance.nowRound] = data;
        }
        // The queue is cleared first so it holds at most one command string; a newer action packet
        // replaces one ProcessCommand has not yet taken.
        BattleCmdQueue.Clear();
        BattleCmdQueue.Enqueue(info.Str);

    }

    private void OnCommandExitCallback(byte[] data)
    {
        // With no command playing the battle is left at once. While one plays after a reconnect, a
        // synthetic status with only the END field flag is queued so RefreshData sets
        // m_BattleExitFlag after playback; in any other case the battle is left at once even
        // mid-playback.
        if (!Manager<BattleManager>.Instance.CmdRunningFlag)
        {
            ForceExitBattle();
        }
        else if (BattleDataHolder.ReConnectFlag)
        {
            BattleDataHolder.ReConnectFlag = false;
            BattleStatusQueue.Clear();
            Proto_SC_BattleChar info = new Proto_SC_BattleChar();
            info.BCFIELDFLAG = (int)BC_FIELD_FLAG.END;
            BattleStatusQueue.Enqueue(info);
        }
        else
        {
            ForceExitBattle();
        }

    }

    /// <summary>
    /// Turns the reward packet into tips for ShowBattleReslut. The first Exps entry is the player
    /// and later ones are pets by Index. Flg == 1 on an exp or skill entry adds a level-up tip
    /// right after it and sets m_AudioFlag, which picks the sound played after the tips.
    /// </summary>
    void OnRewardCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_BattleReward>(data);
        m_BattleResultType = 0;
        Proto_SC_ToolTip tip = null;
        m_BattleTools.Clear();
        m_AudioFlag = false;
        for (int i = 0; i < info.Exps.Count; i++)
        {
            tip = new Proto_SC_ToolTip();
            tip.Type = PROTO_MESSAGETIP_TYPE.PROTO_MESSAGETIP_TYPE_EXP;
            tip.Exp = new Proto_MessageTip_Exp();
            if (i == 0)
            {
                tip.Exp.Type = PROTO_EXP_TYPE.PROTO_EXP_TYPE_PLAYER;
            }
            else
            {
                tip.Exp.Type = PROTO_EXP_TYPE.PROTO_EXP_TYPE_PET;
                tip.Exp.Index = info.Exps[i].Index;
            }
            tip.Exp.Total = info.Exps[i].Num;
            tip.Exp.Ex = info.Exps[i].ExAddExp;
            m_BattleTools.Add(tip);
            if (info.Exps[i].Flg == 1)
            {
                m_AudioFlag = true;
                tip = new Proto_SC_ToolTip();
                tip.Type = PROTO_MESSAGETIP_TYPE.PROTO_MESSAGETIP_TYPE_LEVELUP;
                tip.Levelup = new Proto_LevelUp();
                if (i == 0)
                {
                    tip.Levelup.Type = PROTO_EXP_TYPE.PROTO_EXP_TYPE_PLAYER;
                    // Levels are read from the local holders when the packet arrives, so the tip
                    // shows whatever level those holders hold at that moment.
                    tip.Levelup.Level = PlayerDataHolder.playerData.level;
                }
                else
                {
                    tip.Levelup.Type = PROTO_EXP_TYPE.PROTO_EXP_TYPE_PET;
                    tip.Levelup.Index = info.Exps[i].Index;
                    tip.Levelup.Level = PlayerDataHolder.petDatas[tip.Levelup.Index].data.Level;
                }
                m_BattleTools.Add(tip);
            }
        }
        for (int i = 0; i < info.Items.Count; i++)
        {
            tip = new Proto_SC_ToolTip();
            tip.Type = PROTO_MESSAGETIP_TYPE.PROTO_MESSAGETIP_TYPE_ITEM;
            tip.Item = new Proto_MessageTip_Item();
            tip.Item.Grano = info.Items[i].Grano;
            tip.Item.Name = info.Items[i].Name;
            tip.Item.Num = 1;
            tip.Item.Operation = 0;
            m_BattleTools.Add(tip);
        }
        for (int i = 0; i < info.Skills.Count; i++)
        {
            // Skill entries with Num of zero or less produce no tip.
            if (info.Skills[i].Num > 0)
            {
                tip = new Proto_SC_ToolTip();
                tip.Type = PROTO_MESSAGETIP_TYPE.PROTO_MESSAGETIP_TYPE_EXP;
                tip.Exp = new Proto_MessageTip_Exp();
                tip.Exp.Type = PROTO_EXP_TYPE.PROTO_EXP_TYPE_SKILL;
                tip.Exp.Index = info.Skills[i].Index;
                tip.Exp.Total = info.Skills[i].Num;
                m_BattleTools.Add(tip);
                if (info.Skills[i].Flg == 1)
                {
                    m_AudioFlag = true;
                    tip = new Proto_SC_ToolTip();
                    tip.Type = PROTO_MESSAGETIP_TYPE.PROTO_MESSAGETIP_TYPE_LEVELUP;
                    tip.Levelup = new Proto_LevelUp();
                    tip.Levelup.Type = PROTO_EXP_TYPE.PROTO_EXP_TYPE_SKILL;
                    tip.Levelup.Index = info.Skills[i].Index;
                    // The new skill level is the position of the first tech whose Use is false;
                    // null slots are skipped because null?.Use == false evaluates to false.
                    // Example: used, used, unused gives level 2; if no tech is unused, Level keeps
                    // its initial value.
                    Proto_TechData[] techs = PlayerDataHolder.magicDatas[info.Skills[i].Index].techs;
                    for (int j = 0; j < techs.Length; j++)
                    {
                        if (techs[j]?.Use == false)
                        {
                            tip.Levelup.Level = j;
                            break;
                        }
                    }
                    m_BattleTools.Add(tip);
                }
            }
        }

    }

    void OnPvpRewardCallback(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_BattlePvpReward>(data);
        m_BattleResultType = 1;
        m_Dp = info.Dp;
        m_NowDp = info.NowDp;
    }

    /// <summary>
    /// Only marks the replay record as finished; leaving the battle happens through an exit packet
    /// or an END status.
    /// </summary>
    void OnBattleEndCallback(byte[] data)
    {
        Manager<BattleRelpayManager>.Instance.isBattleEnd = 1;
    }

    //中断して送信イベント
    void OnUpLoadBattleData(byte[] data)
    {
        Manager<BattleRelpayManager>.Instance.SendBattleData();
    }

    /// <summary>
    /// Closes the selector and clears the highlight of the last highlighted unit, so no selection
    /// carries over to the next account.
    /// </summary>
    private void EndSelect()
    {
        m_UnitSelector.EndSelect();
        if (BattleDataHolder.LastUnit != null)
        {
            BattleDataHolder.LastUnit.SelectRole(false);
            BattleDataHolder.LastUnit = null;
        }
    }

    // 切换战斗方
    bool ChangeNextBattleRole()
    {
        // Pops accounts from the front of AcountList until one has a known battle index, then
        // loads that account's MP, flags and skill flags into the single current-account slots of
        // BattleDataHolder and highlights its unit. Accounts without an index are dropped. Returns
        // false in watching modes or when the list runs empty.
        bool ret = false;
        if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH || BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH
            || BattleDataHolder.battleModeFlag == BATTLE_TYPE.REPLAY_BATTLE)
        {
            return false;
        }
        EndSelect();
        while (BattleDataHolder.AcountList.Count > 0)
        {
            string account = BattleDataHolder.AcountList[0];
            int index;
            if (BattleRoleContainer.AccountIndexDic.TryGetValue(account, out index))
            {
                // FightProcessFlag starts again from None for each account, so AllEnd is reached
                // again only after this account's player and pet steps.
                Manager<BattleManager>.Instance.FightProcessFlag = FightProcessFlag.None;
                Manager<BattleManager>.Instance.PlayerIndex = index;

                if (!Manager<BattleManager>.Instance.PlayerActionMagics.ContainsKey(account))
                {
                    Manager<BattleManager>.Instance.PlayerActionMagics.Add(account, false);
                }

                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SWITCH_BATTLE, account);
                BattleDataHolder.skillUsed = false;
                BattleDataHolder.PlayerMp = m_PlayerMp = BattleDataHolder.PlayerMpArrary[index];
                BattleDataHolder.battlePlayerIndex = index;
                BattleDataHolder.CurrentAccount = account;
                BattleDataHolder.BPFlag = BattleDataHolder.BPFlagArray[index];

                BattleDataHolder.PlayerSkillFlag = BattleDataHolder.PlayerSkillFlagArray[index];
                BattleDataHolder.PetSkillFlag = BattleDataHolder.PetSkillFlagArray[index];
                BattleDataHolder.AcountList.RemoveAt(0);
                BattleRole role;
                if (BattleRoleContainer.BattleRoleDic.TryGetValue(index, out role))
                {
                    role.WorldUI.SelectRole(true);
                }

                // During playback the recorded commands are printed for the newly selected
                // account.
                if (Manager<BattleRelpayManager>.Instance.rePlayBattle)
                {
                    Manager<BattleRelpayManager>.Instance.PrintBattleCommont();
                }

                ret = true;
                break;
            }
            else
            {
                BattleDataHolder.AcountList.RemoveAt(0);
            }
        }
        return ret;

    }

    /// <summary>
    /// Runs when playback of a round's command begins: EndRound stops the countdown and resets the
    /// round monitor, and unit names, bars and extra info stay hidden while animations play.
    /// </summary>
    private void CommandRunner_OnStarted()
    {
        EndRound();
        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
        {
            role.WorldUI.SetNameEnabled(false);
            role.WorldUI.SetSliderEnabled(false);
            role.WorldUI.hideBattleMore();
        }
        BattleRoleContainer.SetAllRoleTimeScale(1f);
    }

    /// <summary>
    /// Runs when playback ends: clears the running flag, restores unit UI and, unless the battle is
    /// ending, starts NextRound for the following round.
    /// </summary>
    private void CommandRunner_OnCompleted()
    {
        Manager<BattleManager>.Instance.CmdRunningFlag = false;
        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.BATTLE_RUN, false);

        if (!m_BattleExitFlag)
        {
            foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
            {
                RefreshEntityInfo(role);
            }
            // Tied to m_ObservableDisposer, so ExitBattle destroying that object also ends this
            // coroutine.
            Observable.FromCoroutine(NextRound)
                .Subscribe()
                .AddTo(m_ObservableDisposer);
        }
    }

    /// <summary>
    /// Dead units only get their name and extra info back. Living units also get a health bar by
    /// mode: in P_vs_P only on the local side, in PVP_WATCH none, and in every other mode all of
    /// them.
    /// </summary>
    private void RefreshEntityInfo(BattleRole role)
    {
        role.WorldUI.showBattleMore();
        role.WorldUI.SetNameEnabled(true);
        if (!role.IsDead)
        {
            // 写死 只有多人战斗 自己一方的血量才显示
            if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.P_vs_P)
            {
                if (Manager<BattleManager>.Instance.IsPlayerSide(role.Side))
                {
                    role.WorldUI.SetSliderEnabled(true);
                }
                else
                {
                    role.WorldUI.SetSliderEnabled(false);
                }
            }
            else if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH)
            {
                role.WorldUI.SetSliderEnabled(true);
            }
            else if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH)
            {
                role.WorldUI.SetSliderEnabled(false);
            }
            else
            {
                role.WorldUI.SetSliderEnabled(true);
            }
            role.ResetColor();
        }

    }

    // 监控战斗是否超过一定时间
    private void StartBattleMonitor()
    {
        // Any previous monitor is disposed first so only one ticker counts. It closes the
        // connection with RoundTimeOut after MAX_ROUND_DURATION ticks without EndRound resetting
        // the count, e.g. 180 one-second ticks in which no command starts playing.
        if (m_SingleRoundMonitorAction != null)
        {
            m_SingleRoundMonitorAction.Dispose();
        }
        m_SingleRoundMonitorTime = 0;
        m_SingleRoundMonitorAction = Observable.Interval(TimeSpan.FromSeconds(1))
            .Subscribe(
                _ =>
                {
                    m_SingleRoundMonitorTime++;
                    if (m_SingleRoundMonitorTime >= MAX_ROUND_DURATION)
                    {
                        NetworkManager.Client.Close(CloseReason.RoundTimeOut);
                        m_SingleRoundMonitorTime = 0;
                    }
                }
            );
    }

    /// <summary>
    /// Consumes one queued status, once per round from NextRound, which has already made sure the
    /// queue is not empty. An END field flag only marks the battle for exit. Any other status
    /// rebuilds the set of active units, creating missing roles, updating the others and destroying
    /// those no longer listed, then fixes the local side and reinitialises the selector.
    /// </summary>
    private void RefreshData()
    {
        // 开始刷新数据
        var info = BattleStatusQueue.Dequeue();
        m_PropertyIndex = (BC_FIELD_FLAG)info.BCFIELDFLAG;
        if (m_PropertyIndex == BC_FIELD_FLAG.END)
        {
            m_BattleExitFlag = true;
        }
        else
        {
            BattleRoleContainer.ActiveUnitIndexs.Clear();
            try
            {
                // In participating modes the local unit is the one of the account at the head of
                // AcountList, the first to choose this round.
                int playerIndx = -1;
                if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH
                    && BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE)
                {
                    string account = BattleDataHolder.AcountList[0];
                    BattleRoleContainer.AccountIndexDic.TryGetValue(account, out playerIndx);
                }
                for (int i = 0; i < info.Chars.Count; i++)
                {
                    Proto_BattleChar charInfo = info.Chars[i];
                    int roleindex = charInfo.Index;
                    BattleRoleContainer.ActiveUnitIndexs.Add(roleindex);

                    var data = new BattleRoleData();
                    data.Char = charInfo;
                    data.SetAttr();

                    BattleRole bosaiRole;
                    DebuffEffectManager debuffMgr;
                    // Finds the account whose unit sits at this index, copies HP and MP into its
                    // PlayerData and asks the holder to refresh it; indices held by no account
                    // skip this.
                    foreach (KeyValuePair<string, int> kvp in BattleRoleContainer.AccountIndexDic)
                    {
                        if (kvp.Value == roleindex)
                        {
                            PlayerData player = PlayerDataHolder.GetPlayerFromUid(kvp.Key);
                            player.hp = charInfo.Hp;
                            player.maxHp = charInfo.MaxHp;
                            player.mp = charInfo.Mp;
                            player.maxMp = charInfo.MaxMp;
                            PlayerDataHolder.RefreshData(DataRefreshType.PlayerData, kvp.Key);
                            break;
                        }
                    }

                    BattleDataHolder.PlayerMpArrary[roleindex] = charInfo.Mp;

                    // Existing roles are reused so their entities survive between rounds, with the
                    // attack callback cleared before new data arrives. New roles get the battle's
                    // global time scale and are stored under their server index.
                    if (BattleRoleContainer.BattleRoleDic.TryGetValue(roleindex, out bosaiRole))
                    {
                        bosaiRole.SetAttackCallback(null);
                        debuffMgr = bosaiRole.debuffEffectManager;
                    }
                    else
                    {
                        bosaiRole = new BattleRole(EntityFactory.CreateBattleCharacterEntity(data));
                        bosaiRole.Index = roleindex;
                        bosaiRole.SetGlobalTimeScale(Manager<BattleManager>.Instance.BattleTimeScale);
                        BattleRoleContainer.BattleRoleDic[roleindex] = bosaiRole;
                        debuffMgr = bosaiRole.debuffEffectManager;
                    }

                    // Effects are cleared and rebuilt from the fresh data every round.
                    debuffMgr.ClearAllEffect();

                    // 如果是1级队员 并且这只1级队员是敌方的 那么展示特技
                    if (charInfo.AnimationId != 101800 && charInfo.AnimationId != 101242
                        && charInfo.Level == 1 && BattleDataHolder.battleModeFlag == BATTLE_TYPE.P_vs_E && bosaiRole.Side == EntrySide.Left)
                    {
                        // LevelOneFlag needs all of: level 1, P_vs_E, the role on the Left side
                        // and an animation id other than the two listed; RefreshOtherBattleUI then
                        // makes that role speak.
                        data.LevelOneFlag = true;
                    }

                    debuffMgr.PerfectPet = ((BC_FLAG)charInfo.Bcflag).HasFlag(BC_FLAG.PERFECT_PET);
                    bosaiRole.RefreshData(data);

                    if (data.RideSkinGrano == 120062)
                    {
                        bosaiRole.Entity.DisplaySys.SetRide(0);// 120062也在骑兽之外单独作为皮肤使用
                    }
                }

                // A sprite number of 0 means the field has nothing to show, so the attribute
                // display is hidden.
                uint propertyId = DebuffEffectManager.GetPropertySpriteNo(m_PropertyIndex);
                if (propertyId == 0)
                {
                    MonoSingleton<MapManager>.instance.SetBattleAttrVisible(false);
                }
                else
                {
                    MonoSingleton<MapManager>.instance.SetBattleAttr(propertyId);
                }

                // 删除经过模拟战斗 已经死亡不存在的角色
                if (BattleRoleContainer.BattleRoleDic.Count > info.Chars.Count)
                {
                    // Removal runs only when the dictionary holds more roles than the packet
                    // lists. Indices missing from ActiveUnitIndexs are collected first and
                    // destroyed afterwards, because the dictionary cannot change while it is being
                    // enumerated. Example: 8 stored roles and 6 listed chars destroy the 2
                    // unlisted ones.
                    List<int> tobeDestroy = new List<int>();
                    foreach (var item in BattleRoleContainer.BattleRoleDic.Keys)
                    {
                        if (BattleRoleContainer.ActiveUnitIndexs.Contains(item))
                            continue;
                        tobeDestroy.Add(item);
                    }
                    foreach (var item in tobeDestroy)
                    {
                        BattleRoleContainer.DestoryRole(item);
                    }
                }

                // Watchers always see the local side as Right; participants take the side of their
                // own unit, and only they get a selector.
                if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH || BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH
                    || BattleDataHolder.battleModeFlag == BATTLE_TYPE.REPLAY_BATTLE)
                {
                    BattleDataHolder.battlePlayerUnitSide = EntrySide.Right;
                }
                else
                {
                    BattleRoleContainer.BattleRoleDic.TryGetValue(playerIndx, out m_PlayerUnit);
                    BattleDataHolder.battlePlayerUnitSide = m_PlayerUnit.Side;
                    m_UnitSelector.Init(BattleRoleContainer.BattleRoleDic);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and the rest of this refresh is skipped, leaving the
                // roles updated up to that point.
                Debug.LogException(ex);
            }
        }
    }

    // 此处刷新的是战斗HUD上的状态图标信息 是所有单位的
    private void RefreshDebuff(BattleRole role)
    {
        // Applies the halo effect, then at most one status icon. A dead unit that is neither
        // disappearing nor hidden shows the death effect and returns. Otherwise the abnormal
        // states are tested in a fixed order and only the first match shows, so a poisoned,
        // sleeping unit shows only poison; 0 means no icon. Sleep and stone also stop the unit's
        // animation.
        BattleRoleData roleData = role.RoleData;
        DebuffEffectManager debuffMgr = role.debuffEffectManager;
        //龙影披风
        role.DoCharacterEffect(CharacterEffectType.GuardEffect, roleData.Char.Halo);

        if (((BC_FLAG)roleData.status).HasFlag(BC_FLAG.DEATH) &&
            role.DisparingFlag != BattleRole.EnumDisappear.Disappear && !role.IsHide) // 消失中永远都是消失，不会变
        {
            debuffMgr.ShowDeadEffect();
            return;
        }
        uint spriteNo = 0;
        if (((BC_FLAG)roleData.status).HasFlag(BC_FLAG.ABNORMAL_POISON))
        {
            spriteNo = 110075u; //毒中毒
        }
        else if (((BC_FLAG)roleData.status).HasFlag(BC_FLAG.ABNORMAL_SLEEP))
        {
            spriteNo = 110076u; //睡眠
            role.AnimationSpeed = 0;
        }
        else if (((BC_FLAG)roleData.status).HasFlag(BC_FLAG.ABNORMAL_STONE))
        {
            spriteNo = 110077u; //石化
            role.AnimationSpeed = 0;
        }
        else if (((BC_FLAG)roleData.status).HasFlag(BC_FLAG.ABNORMAL_INEBRIETY))
        {
            spriteNo = 110078u; //酒后
        }
        else if (((BC_FLAG)roleData.status).HasFlag(BC_FLAG.ABNORMAL_CONFUSION))
        {
            spriteNo = 110079u; //混乱
        }
        else if (((BC_FLAG)roleData.status).HasFlag(BC_FLAG.ABNORMAL_FORGET))
        {
            spriteNo = 110080u; //遗忘
        }
        debuffMgr.ShowNormalDebuffEffect(spriteNo);
        // Reverse is tested apart from the other states, so it is shown on top of any icon.
        if ((((BC_FLAG)roleData.status).HasFlag(BC_FLAG.REVERSE_TYPE)))
        {
            debuffMgr.ShowReverseEffect();
        }
    }

    /// <summary>
    /// Entry sequence started by OnCreateBattleCallback. It waits for the map warp and for any
    /// previous battle to finish leaving, starts NextRound (which blocks until the first status
    /// arrives), and switches the screen through two cross-block transitions while the battle map
    /// loads. It then waits for NextRound to clear EncountFlag before the first account chooses,
    /// and repeats choose-and-wait for each remaining account as NextRound does in later rounds.
    /// </summary>
    private IEnumerator EnterBattle(int battleMapField)
    {
        level0HasStoped = false;
        Manager<BattleWatchManager>.Instance.m_BulletQue.Clear();
        m_CommandRunner.Init();
        SingletonExt<EventCenter>.Instance.ScreenEffect.Dispatch(SCREEN_EFFECT_TYPE.BATTLE_OUT_FRONT);
        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ENTER_BATTEL, null);
        // IsInBattle stays true until ExitBattle finishes, so this setup waits for any earlier
        // exit to complete.
        yield return new WaitUntil(() => MonoSingleton<GameManagerHotfix>.instance.mapProcesser.warpCompleted && !BattleDataHolder.IsInBattle);
        // Counts this battle toward the periodic asset unload.
        BattleProcesser.CheckAutoClean();
        BattleRoleContainer.SetAllRoleTimeScale(1f);
        // A disposer object is created only if none exists; every round coroutine of this battle
        // is tied to it.
        if (m_ObservableDisposer == null) m_ObservableDisposer = new GameObject("ObservableDisposer");
        if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH
            && BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE)
        {
            // Participants locate their own unit through the main player's account; TryGetValue
            // yields 0 when the account has no index yet.
            int index;
            BattleRoleContainer.AccountIndexDic.TryGetValue(PlayerDataHolder.MainPlayerUid, out index);
            BattleDataHolder.battlePlayerIndex = index;
        }
        // NextRound starts before the transition and waits on the status queue in the meantime.
        Observable.FromCoroutine(NextRound)
                .Subscribe()
                .AddTo(m_ObservableDisposer);
        BattleDataHolder.IsInBattle = true;
        SingletonExt<EventCenter>.Instance.EnterBattle.Dispatch();
        BattleDataHolder.ResetActionTarget();
        Singleton<AudioUtil>.Instance.PlaySE(201);
        // The walk in progress is saved and stopped; ExitBattle resumes it.
        saveRequest = Manager<PlayerManager>.Instance.walkSystem.SaveAndStopCurRequest();
        ScreenTransitionPanel screenTransitionPanel = UIManager.GetUIPanel<ScreenTransitionPanel>();
        SingletonExt<EventCenter>.Instance.ScreenEffect.Dispatch(SCREEN_EFFECT_TYPE.BATTLE_ENTER_FRONT);
        // Waits until the transition panel is fully displayed before the main UI is hidden.
        yield return new WaitWhile(() => screenTransitionPanel.eUIState != EUIState.Displayed);

        MonoSingleton<MapManager>.instance.clickFlagTransform.gameObject.SetActive(false);
        UIGroupLoader.HideGroup("Main");
        yield return screenTransitionPanel.DoTransition<CrossBlocks>(TransitionDirection.Out, null);


        EntityFactory.HideGamePool();
        // Blur is switched off while the screen is captured and back on afterwards, so the capture
        // is taken without it.
        var gaussBlur = MonoSingleton<CameraManager>.instance.MainCamera.gameObject.GetComponent<GaussBlur>();
        if (gaussBlur != null)
        {
            gaussBlur.enabled = false;
        }
        yield return ScreenTransitionPanel.DrawCaptureTextureEffectless();
        if (gaussBlur != null)
        {
            gaussBlur.enabled = true;
        }

        MonoSingleton<MapManager>.instance.LoadBattleMapByIndex(battleMapField);

        PlayBattleBGM(battleMapField);

        yield return screenTransitionPanel.DoTransition<CrossBlocks>(TransitionDirection.In, null);

        EntityContainer.Clear();

        SingletonExt<EventCenter>.Instance.ScreenEffect.Dispatch(SCREEN_EFFECT_TYPE.BATTLE_ENTER_BACK);

        EntityFactory.ShowBattlePool();
        UIGroupLoader.ShowGroup("Battle");
        // Waits for the first NextRound pass to refresh roles and clear EncountFlag, so roles and
        // flags exist before the banner and the first account.
        yield return new WaitUntil(() => !EncountFlag);
        
        // The banner depends on which surprise flag BPFlag carries.
        if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PLAYER_SURPRISAL))
        {
            UIManager.GetUIPanel<MapNamePanel>().Open("偷袭");
        }
        else if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.ENEMY_SURPRISAL))
        {
            UIManager.GetUIPanel<MapNamePanel>().Open("被偷袭");
        }

        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
        {
            role.WorldUI.SetNameEnabled(false);
            role.WorldUI.SetSliderEnabled(false);
        }
        nextAutoFightRole = false;
        roundPassedTime = 0;
        // Selects the first account; the return value is not used here.
        ChangeNextBattleRole();

        yield return RefreshNextRoundStatus();


        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ROUND, m_BattleSvTurnIndex + 1);

        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
        {
            RefreshEntityInfo(role);
        }

        // The round monitor starts only once the first round's UI is ready.
        StartBattleMonitor();


        // Participants wait for the first account to finish both steps; nextAutoFightRole is then
        // set so later accounts act without a countdown, except in P_vs_P.
        if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH
            && BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE)
        {
            yield return new WaitUntil(() => Manager<BattleManager>.Instance.FightProcessFlag == FightProcessFlag.AllEnd);
            //玩家人型设置自动战斗人物指令 不然指令有时候没设置上
            nextAutoFightRole = BattleDataHolder.battleModeFlag == BATTLE_TYPE.P_vs_P ? false : true;
        }

        // breakFlag is read after the pop, so it is true while the last account chooses and the
        // loop ends without another ChangeNextBattleRole. Example: with two accounts, the first is
        // taken above, this loop takes the second with breakFlag true and exits after it; with one
        // account the loop never runs.
        while (ChangeNextBattleRole())
        {
            bool breakFlag = BattleDataHolder.AcountList.Count == 0;
            yield return RefreshNextRoundStatus();
            yield return new WaitUntil(() => Manager<BattleManager>.Instance.FightProcessFlag == FightProcessFlag.AllEnd);
            nextAutoFightRole = BattleDataHolder.battleModeFlag == BATTLE_TYPE.P_vs_P ? false : true;
            if (breakFlag)
            {
                EndSelect();
                break;
            }
        }
    }

    /// <summary>
    /// The track follows the battle type, and types not listed, such as DP_BATTLE, keep -1. Floors
    /// 1457 to 1480 use the same track as P_vs_P whatever the type.
    /// </summary>
    private void PlayBattleBGM(int battleMapID)
    {
        int bgmId = -1;
        switch (BattleDataHolder.battleModeFlag)
        {
            case BATTLE_TYPE.P_vs_E:
            case BATTLE_TYPE.ANCHORAGE_BATTLE:
                bgmId = 13;
                break;
            case BATTLE_TYPE.P_vs_P:
            case BATTLE_TYPE.WATCH:
            case BATTLE_TYPE.PVP_WATCH:
            case BATTLE_TYPE.REPLAY_BATTLE:
                bgmId = 16;
                break;
            case BATTLE_TYPE.BOSS_BATTLE:
                bgmId = 14;
                break;
            case BATTLE_TYPE.LASTBOSS_BATTLE:
                bgmId = 15;
                break;
        }
        if (MonoSingleton<MapManager>.instance.currentFloor >= 1457 && MonoSingleton<MapManager>.instance.currentFloor <= 1480)
        {
            bgmId = 16;
        }
        Singleton<AudioUtil>.Instance.PlayBGM(bgmId, false, true, 0.25f);
    }

    /// <summary>
    /// Prepares every unit for the current account to choose, then opens the matching UI. Per unit
    /// it refreshes status icons, turns units around on a surprise round and sets the time scale
    /// from the animation bitmask; in participating modes a unit whose bit is clear is frozen at 0
    /// until a status packet sets it. After units reach position it either steps a replay, sends
    /// idle commands on an enemy surprise, or shows menus and starts the countdown.
    /// </summary>
    private IEnumerator RefreshNextRoundStatus()
    {
        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
        {
            RefreshDebuff(role);
            // On a player surprise the other side is turned to face away; on an enemy surprise the
            // local side is; otherwise any turned unit faces its initial direction again.
            if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PLAYER_SURPRISAL))
            {
                if (role.Side != BattleDataHolder.battlePlayerUnitSide)
                {
                    role.CurrentDirection = role.InitDirection.Reverse();
                    role.SneakAttack = true;
                }
            }
            else if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.ENEMY_SURPRISAL))
            {
                if (role.Side == BattleDataHolder.battlePlayerUnitSide)
                {
                    role.CurrentDirection = role.InitDirection.Reverse();
                    role.SneakAttack = true;
                }
            }
            else
            {
                if (role.InitDirection != role.CurrentDirection)
                {
                    role.ResetDirection();
                }
                role.SneakAttack = false;
            }
            if (role.IsDead)
            {
                continue;
            }
            // animateBit is captured per unit here, so the value applied when the Return coroutine
            // finishes is the one from this call.
            int animateBit = (m_BattleAnimationFlag >> role.Index) & 0x0001;
            // APPEAR units play their return motion first and only then get position, time scale
            // and returnCompleted; units already in position get them at once.
            if (((BC_FLAG)role.RoleData.Char.Bcflag).HasFlag(BC_FLAG.APPEAR))
            {
                Observable.FromCoroutine(() => role.Return())
                    .Subscribe(_ =>
                    {
                        role.IsInPosition = true;
                        if (animateBit == 0)
                        {
                            if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH || BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH ||
                            BattleDataHolder.battleModeFlag == BATTLE_TYPE.REPLAY_BATTLE)
                            {
                                role.SetTimeScale(1f);
                            }
                            else
                            {
                                role.SetTimeScale(0f);
                            }
                        }
                        else
                        {
                            role.SetTimeScale(1f);
                        }
                        role.returnCompleted = true;
                    }, ex => Debug.LogException(ex))
                    .AddTo(m_ObservableDisposer);
            }
            else
            {
                if (role.IsInPosition)
                {
                    //送られてきたものに数値が含まれていたらそっちを再生する
                    if (animateBit == 0)
                    {
                        if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH || BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH ||
                            BattleDataHolder.battleModeFlag == BATTLE_TYPE.REPLAY_BATTLE)
                        {
                            role.SetTimeScale(1f);
                        }
                        else
                        {
                            role.SetTimeScale(0f);
                        }
                    }
                    else
                    {
                        role.SetTimeScale(1f);
                    }
                    role.returnCompleted = true;
                    if (!role.SneakAttack)
                    {
                        role.CurrentDirection = role.InitDirection;
                    }
                }
            }

        }

        // Blocks until every living unit reports IsInPosition; there is no timeout.
        yield return WaitIntoPositionActionEnd();

        // Playback marks both steps done and sends an idle command itself, so the round advances
        // without input.
        if (Manager<BattleRelpayManager>.Instance.rePlayBattle)
        {
            Manager<BattleManager>.Instance.FightProcessFlag = FightProcessFlag.None;
            Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
            Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
            SendPlayerIdleCommand();
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.REPLAY_UI, null);
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ROUND, m_BattleSvTurnIndex + 1);
            yield break;
        }

        // Menus and the countdown are only set up while no command is playing.
        if (!Manager<BattleManager>.Instance.CmdRunningFlag)
        {
            Manager<BattleManager>.Instance.FightProcessFlag = FightProcessFlag.None;

            // 敌方偷袭的时候我方自动发送Idle指令
            if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH
            && BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE
            && BattleDataHolder.BPFlag.HasFlag(BP_FLAG.ENEMY_SURPRISAL))
            {
                // Both steps are filled in: idle for the player, then the default pet command when
                // the account has a pet or a second idle when not, so AllEnd is reached without
                // input.
                SendPlayerIdleCommand();
                Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
                if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET))
                {
                    CheckAndSendDefaultPetCommand();
                }
                else
                {
                    SendPlayerIdleCommand();
                }
                Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
            }
            else
            {
                RefreshOtherBattleUI(BattleDataHolder.BPFlag, BattleDataHolder.battleModeFlag);
                if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH &&
                            BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE)
                {
                    // Each account with nextAutoFightRole false recomputes the remaining time; a
                    // ticker already running is reused rather than replaced.
                    if (!nextAutoFightRole)
                    {
                        BattleRole playerRole;
                        if (BattleRoleContainer.BattleRoleDic.TryGetValue(BattleDataHolder.battlePlayerIndex, out playerRole))
                        {
                            m_RoundTime = playerRole.RoleData.Char.CommondTime;
                        }

                        // 接收到服务器的指令发送要求 说明本回合开始了
                        m_RoundCountdownTime = 0;
                        // Remaining time is the unit's CommondTime minus seconds already used this
                        // round, floored at 0. Example: 30 and 12 give 18; 30 and 35 give 0, and
                        // the next tick calls RoundTimeUp.
                        if (m_RoundTime - roundPassedTime > 0)
                        {
                            m_RoundCountdownTime = m_RoundTime - roundPassedTime;
                        }

                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.COUNTDOWN, m_RoundCountdownTime);
                        if (m_RoundCountdownAction == null)
                        {
                            m_RoundCountdownAction = Observable.Interval(TimeSpan.FromSeconds(1))
                            .Subscribe(
                                time =>
                                {
                                    // Once the count is at zero, every later tick calls
                                    // RoundTimeUp again until the ticker is disposed when the
                                    // round's last step ends or playback starts.
                                    if (m_RoundCountdownTime == 0)
                                    {
                                        RoundTimeUp();
                                        return;
                                    }
                                    roundPassedTime++;
                                    m_RoundCountdownTime--;
                                    Manager<BattleManager>.Instance.RoundRemainTime = m_RoundCountdownTime;
                                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.COUNTDOWN, m_RoundCountdownTime);
                                    if (m_RoundCountdownTime == 0)
                                    {
                                        RoundTimeUp();
                                    }
                                }
                            );
                        }
                    }
                    // P_vs_P asks OnEvent to switch auto fight off at the start of each choice, so
                    // auto never picks actions in that mode.
                    if (Manager<BattleManager>.Instance.IsAutoBattle && BattleDataHolder.battleModeFlag == BATTLE_TYPE.P_vs_P)
                    {
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_OPERATION, false);
                    }

                    if (Manager<BattleManager>.Instance.IsAutoBattle)
                    {
                        AutoFight();
                    }
                    else
                    {
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ROUND, m_BattleSvTurnIndex + 1);

                        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
                        {
                            role.WorldUI.showBattleMore();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called when playback begins: closes the selector, stops the countdown and zeroes the round
    /// monitor so its timeout counts from here.
    /// </summary>
    void EndRound()
    {
        m_UnitSelector.EndSelect();
        m_RoundCountdownAction?.Dispose();
        m_RoundCountdownAction = null;
        m_SingleRoundMonitorTime = 0;
    }

    // 玩家单位行动结束 刷新回合状态
    void EndPlayerAction()
    {
        // Advances the current account after its player step. Manually: with the pet menu
        // unavailable and a pet present, the default pet command finishes the account; with no pet
        // the player gets a second action and the second call ends the pet step; with a pet menu
        // the pet UI opens. In auto mode the player step is marked done and, if no account is
        // left, the round is handed to playback.
        if (!Manager<BattleManager>.Instance.IsAutoBattle)
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PLAYER_UI, false);
            if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET_MENU_NON))
            {
                if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET))
                {
                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
                    CheckAndSendDefaultPetCommand();
                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
                }
                else
                {
                    if (Manager<BattleManager>.Instance.FightProcessFlag.HasFlag(FightProcessFlag.PlayerActionEnd))
                    {
                        EndPetAction();
                    }
                    else
                    {
                        Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;

                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PLAYER_UI, true);
                        BattleRoleContainer.BattleRoleDic[BattleDataHolder.battlePlayerIndex].WorldUI.SelectRole(true);
                    }
                }
            }
            else
            {
                var petUnit = GetPetUnit();
                petUnit?.WorldUI.SelectRole(true);
                Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PET_UI, true);
            }
        }
        else
        {
            Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
            if (BattleDataHolder.AcountList.Count == 0)
            {
                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.BATTLE_RUN, true);
                m_RoundCountdownAction?.Dispose();
                m_RoundCountdownAction = null;
            }
        }

    }

    /// <summary>
    /// Marks the pet step done; when no account is left, BATTLE_RUN is raised and the countdown
    /// stops.
    /// </summary>
    void EndPetAction()
    {
        Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
        if (BattleDataHolder.AcountList.Count == 0)
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.BATTLE_RUN, true);
            m_RoundCountdownAction?.Dispose();
            m_RoundCountdownAction = null;
        }

    }


    /// <summary>
    /// Returns the role at the current account's pet index, or null when no role sits there.
    /// </summary>
    BattleRole GetPetUnit()
    {
        int index = Manager<BattleManager>.Instance.GetBattlePetIndex();
        BattleRole unit = null;
        BattleRoleContainer.BattleRoleDic.TryGetValue(index, out unit);
        return unit;
    }

    /// <summary>
    /// Outside P_vs_P a timeout turns auto fight on and lets it choose. In P_vs_P each unfinished
    /// step is filled with idle, or the default pet command when the account has a pet, then the
    /// round is handed to playback if no account is left.
    /// </summary>
    private void RoundTimeUp()
    {
        if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.P_vs_P)
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_OPERATION, true);
        }
        else
        {
            if (!Manager<BattleManager>.Instance.FightProcessFlag.HasFlag(FightProcessFlag.PlayerActionEnd))
            {
                SendPlayerIdleCommand();
                Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
            }

            if (!Manager<BattleManager>.Instance.FightProcessFlag.HasFlag(FightProcessFlag.PetActionEnd))
            {
                if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET))
                {
                    CheckAndSendDefaultPetCommand();
                }
                else
                {
                    SendPlayerIdleCommand();
                }
                Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
            }

            EndSelect();
            if (BattleDataHolder.AcountList.Count == 0)
            {
                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.BATTLE_RUN, true);
                m_RoundCountdownAction?.Dispose();
                m_RoundCountdownAction = null;
            }
        }

    }

    /// <summary>
    /// N is the idle command; it also fills a pet step when the account has no pet.
    /// </summary>
    void SendPlayerIdleCommand()
    {
        Manager<BattleManager>.Instance.SendBattleCommond("N");
    }

    /// <summary>
    /// W|FF|FF is the pet command with both fields FF; it is sent only when the account's pet unit
    /// exists.
    /// </summary>
    void CheckAndSendDefaultPetCommand()
    {
        if (GetPetUnit() == null)
        {
            return;
        }
        Manager<BattleManager>.Instance.SendBattleCommond("W|FF|FF");
    }

    /// <summary>
    /// One pass per round. It waits for dying units, then for a status packet or a forced quit,
    /// refreshes units, and either runs the exit sequence or starts ProcessCommand alongside the
    /// choosing loop. On the encounter pass it stops there and leaves the first account to
    /// EnterBattle; later passes reset the round timer and loop over accounts until each has
    /// finished.
    /// </summary>
    private IEnumerator NextRound()
    {
        if (!EncountFlag)
        {
            yield return WaitDeadActionEnd();
            BattleDataHolder.ResetActionTarget();
            //巻き戻し回数を伝える
            if (BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH &&
                            BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE)
            {
                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ROUND, m_BattleSvTurnIndex + 1);
            }
        }

        // forceQuitBattle also ends the wait, so a quit request is noticed even when no status
        // arrives.
        yield return new WaitUntil(() => BattleStatusQueue.Count > 0 || BattleDataHolder.forceQuitBattle);

        if (BattleDataHolder.forceQuitBattle)
        {
            ForceExitBattle();
            yield break;
        }

        BattleDataHolder.skillUsed = false;

        RefreshData();

        if (m_BattleExitFlag)
        {
            // The exit waits for death and disappear animations first, each capped at a 3-second
            // total.
            Observable.FromCoroutine(ExitBattleAfterDeadAction)
                .DoOnError((ex) =>
                {
                    // 强退战斗时会出现NextRound exception 造成 我方队伍一直哭喊不止无法关闭
                    // 强行标记战斗结束 让其不再播放
                    BattleDataHolder.IsInBattle = false;
                })
                .Subscribe()
                .AddTo(m_ObservableDisposer);
            yield break;
        }

        // FightProcessFlag is cleared before ProcessCommand starts, so it cannot see a stale
        // AllEnd from the last round.
        Manager<BattleManager>.Instance.FightProcessFlag = FightProcessFlag.None;
        Observable.FromCoroutine(ProcessCommand)
            .Subscribe()
            .AddTo(m_ObservableDisposer);
        if (EncountFlag)
        {
            EncountFlag = false;
            yield break;
        }

        // Each new round starts its countdown from the full CommondTime.
        roundPassedTime = 0;
        // Watchers have no accounts to choose for, so one pass refreshes units and waits for the
        // watch or replay path to mark AllEnd.
        if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH || BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH ||
            BattleDataHolder.battleModeFlag == BATTLE_TYPE.REPLAY_BATTLE)
        {
            ChangeNextBattleRole();
            yield return RefreshNextRoundStatus();
            yield return new WaitUntil(() => Manager<BattleManager>.Instance.FightProcessFlag == FightProcessFlag.AllEnd);
        }
        else
        {
            // False for the first account so its countdown starts; the loop then works like the
            // one at the end of EnterBattle.
            nextAutoFightRole = false;
            while (ChangeNextBattleRole())
            {
                bool breakFlag = BattleDataHolder.AcountList.Count == 0;
                yield return RefreshNextRoundStatus();
                yield return new WaitUntil(() => Manager<BattleManager>.Instance.FightProcessFlag == FightProcessFlag.AllEnd);

                // P1人型默认打开辅助指令
                nextAutoFightRole = BattleDataHolder.battleModeFlag == BATTLE_TYPE.P_vs_P ? false : true;

                if (breakFlag)
                {
                    EndSelect();
                    break;
                }

            }
        }
    }

    // 刷新他人战斗状况的UI显示
    private void RefreshOtherBattleUI(BP_FLAG uiFlag, BATTLE_TYPE battleMode)
    {
        // The first part picks which menu appears: the watch or replay UI, or for participants an
        // automatic idle when PLAYER_MENU_NON is set, plus an automatic pet step when PET_MENU_NON
        // is set too. The second part shows the auto indicator and the extras of each mode.
        if (battleMode == BATTLE_TYPE.WATCH || battleMode == BATTLE_TYPE.PVP_WATCH)
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.WATCH_UI, null);
        }
        else if (battleMode == BATTLE_TYPE.REPLAY_BATTLE)
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.REPLAY_UI, null);
        }
        else
        {
            if (uiFlag.HasFlag(BP_FLAG.PLAYER_MENU_NON))
            {
                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PLAYER_UI, false);
                SendPlayerIdleCommand();
                Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
                if (uiFlag.HasFlag(BP_FLAG.PET_MENU_NON))
                {
                    if (uiFlag.HasFlag(BP_FLAG.PET))
                    {
                        CheckAndSendDefaultPetCommand();
                    }
                    else
                    {
                        SendPlayerIdleCommand();
                    }
                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
                }
                else
                {
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PET_UI, true);
                }
            }
            else
            {
                if (!Manager<BattleManager>.Instance.IsAutoBattle)
                {
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PLAYER_UI, true);
                }
            }
        }

        switch (battleMode)
        {
            // 和怪物战斗
            case BATTLE_TYPE.P_vs_E:
                {
                    if (Manager<BattleManager>.Instance.IsAutoBattle)
                    {
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_AUTO_UI, true);
                    }
                    else
                    {
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_AUTO_UI, false);
                    }
                    // Each living level-one enemy speaks one random line, and the speech
                    // subscription disposes itself when the line ends. If any spoke and
                    // LevelOnePetStop is on, auto fight is switched off once for the battle.
                    if (!level0HasStoped)
                    {
                        bool hasStoped = false;
                        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
                        {
                            if (role.IsDead)
                                continue;
                            if (role.RoleData.LevelOneFlag)
                            {
                                IDisposable disposableSpeek = null;
                                disposableSpeek = Observable.FromCoroutine(() => role.Speek(0, 0, 0, levelOneMonsterSpeeks[UnityEngine.Random.Range(0, 6)]))
                                .Subscribe((_) => { disposableSpeek?.Dispose(); });
                                hasStoped = true;
                            }
                        }
                        if (hasStoped && Manager<BattleManager>.Instance.LevelOnePetStop)
                        {
                            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_OPERATION, false);
                            level0HasStoped = true;
                        }
                    }
                }
                break;
            // 和玩家战斗
            case BATTLE_TYPE.P_vs_P:
            case BATTLE_TYPE.ANCHORAGE_BATTLE:
            case BATTLE_TYPE.BOSS_BATTLE:
            case BATTLE_TYPE.LASTBOSS_BATTLE:
            // These modes only toggle the auto indicator.
            case BATTLE_TYPE.DP_BATTLE:
                {
                    if (Manager<BattleManager>.Instance.IsAutoBattle)
                    {
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_AUTO_UI, true);
                    }
                    else
                    {
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_AUTO_UI, false);
                    }
                }
                break;
            // 围观 有自己的一套UI
            case BATTLE_TYPE.WATCH:
            case BATTLE_TYPE.PVP_WATCH:
                {
                    // Watchers never choose, so both steps are marked done at once.
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ROUND, m_BattleSvTurnIndex + 1);
                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.WATCH_UI, null);
                }
                break;
            // 回放战斗
            case BATTLE_TYPE.REPLAY_BATTLE:
                {
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ROUND, m_BattleSvTurnIndex + 1);
                    //開始する
                    if (ReplayBattleFlag && m_RoundCountdownAction == null)
                    {
                        // Replay rounds start after a 3-second countdown, created only when
                        // ReplayBattleFlag is set and no countdown runs. Reaching zero marks both
                        // steps done so NextRound can move on; later ticks return at once.
                        m_RoundCountdownTime = 3;
                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.COUNTDOWN, m_RoundCountdownTime);
                        m_RoundCountdownAction = Observable.Interval(TimeSpan.FromSeconds(1))
                        .Subscribe(
                            time =>
                            {
                                if (m_RoundCountdownTime == 0)
                                {
                                    return;
                                }
                                m_RoundCountdownTime--;
                                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.COUNTDOWN, m_RoundCountdownTime);
                                if (m_RoundCountdownTime == 0)
                                {
                                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
                                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
                                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.REPLAY_UI, null);
                                }
                            }
                        );
                    }
                }
                break;
        }

    }

    /// <summary> 执行指令流程 </summary>
    private IEnumerator ProcessCommand()
    {
        // Three waits in order: for earlier playback to end, for every account to finish (account
        // list empty and AllEnd), and for a command string from OnCommandActionCallback. This
        // order keeps a command from starting while anyone is still choosing.
        yield return new WaitWhile(() => Manager<BattleManager>.Instance.CmdRunningFlag);

        // 等待NextRound流程完毕以后 所有流程包括与战斗无关的选择目标都已行动完毕
        yield return new WaitUntil(() => BattleDataHolder.AcountList.Count == 0 && Manager<BattleManager>.Instance.FightProcessFlag == FightProcessFlag.AllEnd);
        // 等玩家单位移事件队列有指令
        yield return new WaitWhile(() => BattleCmdQueue.Count == 0);

        m_UnitSelector.EndSelect();
        if (BattleDataHolder.LastUnit != null)
        {
            BattleDataHolder.LastUnit.SelectRole(false);
            BattleDataHolder.LastUnit = null;
        }

        // CmdRunningFlag stays true until CommandRunner_OnCompleted, which also starts the next
        // NextRound.
        Manager<BattleManager>.Instance.CmdRunningFlag = true;
        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.BATTLE_RUN, true);
        string commandString = BattleCmdQueue.Dequeue();
        m_CommandRunner.ParseCommand(commandString, BattleRoleContainer.BattleRoleDic);
        // Every role is reset to normal speed and idle before playback, undoing freezes set in
        // RefreshNextRoundStatus.
        foreach (BattleRole role in BattleRoleContainer.BattleRoleDic.Values)
        {
            role.SetTimeScale(1f);
            role.SetGlobalTimeScale(1f);
            if (!role.IsDead)
            {
                role.PlayIdle();
            }
        }
        m_CommandRunner.Run();
        // Playback waits while the global time scale is 0.
        yield return new WaitUntil(() => BattleRoleContainer.GlobalTimeScale != 0);
        yield return m_CommandRunner.RunProcess();
    }

    /// <summary>
    /// Public way to leave a battle; the exit coroutine is tied to the game manager, so destroying
    /// m_ObservableDisposer inside ExitBattle does not stop it.
    /// </summary>
    public void ForceExitBattle()
    {
        Observable.FromCoroutine(ExitBattle)
                .Subscribe()
                .AddTo(MGameManagerHotfix);
    }

    /// <summary>
    /// Reverses EnterBattle: stops playback and roles, tears down timers and the disposer object,
    /// runs the exit transition, restores map, player, walk and music, then shows rewards and
    /// clears the shared battle state. ShowBattleReslut runs before battleModeFlag is reset because
    /// it reads that mode.
    /// </summary>
    private IEnumerator ExitBattle()
    {
        m_CommandRunner.Stop();
        BattleRoleContainer.Clear();
        BattleRoleContainer.SetAllRoleTimeScale(1f);

        // InjuryStopAutoBattle reads battleModeFlag, so it runs while the battle mode is still
        // set.
        InjuryStopAutoBattle();
        Manager<BattleManager>.Instance.CheckMapPos();
        ReplayBattleFlag = false;

        UnityEngine.Object.Destroy(m_ObservableDisposer);
        m_ObservableDisposer = null;
        m_SingleRoundMonitorAction?.Dispose();

        SingletonExt<EventCenter>.Instance.ScreenEffect.Dispatch(SCREEN_EFFECT_TYPE.BATTLE_OUT_FRONT);

        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.OUT_BATTEL, null);
        ScreenTransitionPanel screenTransitionPanel = UIManager.GetUIPanel<ScreenTransitionPanel>();
        yield return new WaitWhile(() => screenTransitionPanel.eUIState != EUIState.Displayed);
        UIGroupLoader.HideGroup("Battle");

        yield return screenTransitionPanel.DoTransition<CrossBlocks>(TransitionDirection.Out, null);

        Manager<ActivityManager>.Instance.OpenWorldBOSSPanel();

        //回合结束时终止命令执行。
        Manager<BattleManager>.Instance.CmdRunningFlag = false;

        BattleDataHolder.BPFlag = 0;
        StopBattleLoop();
        AudioManager.StopBGM(true, 0.25f);
        m_UnitSelector?.Clear();
        EntityFactory.HideBattlePool();
        EntityFactory.ShowGamePool();
        if (Manager<PlayerManager>.Instance.playerEntity != null)
        {
            Manager<PlayerManager>.Instance.playerEntity.characterEffectManager.HideAllEffect();
        }

        MonoSingleton<MapManager>.instance.ClearBattleMap();

        FrameDrawer.Clear();

        // IsOutBattle is true only during the return transition.
        BattleDataHolder.IsOutBattle = true;
        yield return screenTransitionPanel.DoTransition<CrossBlocks>(TransitionDirection.In, null);
        SingletonExt<EventCenter>.Instance.ScreenEffect.Dispatch(SCREEN_EFFECT_TYPE.BATTLE_OUT_BACK);
        BattleDataHolder.IsOutBattle = false;

        Manager<PlayerManager>.Instance.playerEntity.gameObject.SetActive(true);
        // The walk stopped on entry resumes only if its request is still valid.
        if (saveRequest.isValid)
        {
            Manager<PlayerManager>.Instance.walkSystem.MoveTo(saveRequest);
        }

        UIGroupLoader.ShowGroup("Main");
        Singleton<AudioUtil>.Instance.PlayBGM(MonoSingleton<MapManager>.instance.currentMapBGMID, false, true, 0.25f);

        MonoSingleton<MapManager>.instance.SetBattleAttrVisible(false);
        MonoSingleton<MapManager>.instance.clickFlagTransform.gameObject.SetActive(true);

        Manager<BattleManager>.Instance.SendEnvirOnment(BattleDataHolder.BattleIndex);
        BattleDataHolder.battlePlayerIndex = -1;
        BattleDataHolder.IsInBattle = false;
        SingletonExt<EventCenter>.Instance.ExitBattle.Dispatch();
        ShowBattleReslut();
        BattleDataHolder.battleModeFlag = BATTLE_TYPE.NONE;
        BattleDataHolder.BattleIndex = -1;
        BattleDataHolder.forceQuitBattle = false;
        Manager<BattleRelpayManager>.Instance.rePlayBattle = false;
        Manager<BattleManager>.Instance.PlayerActionMagics.Clear();
        Manager<BattleRelpayManager>.Instance.CleanReplayData();
    }

    /// <summary>
    /// Normal rewards: each tip is shown and added to chat on the system channel, then the list is
    /// cleared and one of two sounds plays, chosen by m_AudioFlag. PvP rewards: a DP message is
    /// shown only in P_vs_P, its verb chosen by whether m_Dp is positive.
    /// </summary>
    void ShowBattleReslut()
    {
        if (m_BattleResultType == 0)
        {
            for (int i = 0; i < m_BattleTools.Count; i++)
            {
                Manager<NotifyManager>.Instance.Tip(m_BattleTools[i]);
                ChatMessageInfo info = new ChatMessageInfo();
                info.messagetype = 1;
                info.tooltip = m_BattleTools[i];
                info.talk = new Proto_SC_TalkEx();
                info.talk.Channel = PROTO_CHANNEL_TYPE.PROTO_CHANNEL_TYPE_SYSTEM;
                Manager<ChatManager>.Instance.AddMessage(info);
            }
            m_BattleTools.Clear();
            if (m_AudioFlag)
            {
                Singleton<AudioUtil>.Instance.PlaySE(437);
            }
            else
            {
                Singleton<AudioUtil>.Instance.PlaySE(56);
            }
        }
        else
        {
            // 增加DP
            if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.P_vs_P)
            {
                Manager<NotifyManager>.Instance.Tip((m_Dp > 0 ? "增加" : "扣除") + m_Dp.ToString() + "DP,当前DP" + m_NowDp.ToString(), false);
            }
        }
    }
    /// <summary>
    /// Waits for each living unit not yet in position, one after another, so the total wait is as
    /// long as the slowest unit.
    /// </summary>
    private IEnumerator WaitIntoPositionActionEnd()
    {
        float exitTime = Time.time;
        foreach (BattleRole unit in BattleRoleContainer.BattleRoleDic.Values)
        {
            if (unit.IsInPosition || unit.IsDead)
            {
                continue;
            }
            yield return new WaitUntil(() => unit.IsInPosition);
        }
    }

    // 退场动作完毕后强制刷新敌方已死亡角色的状态
    private IEnumerator WaitDeadActionEnd()
    {
        // A single 3-second budget from the start covers all units, not 3 seconds each. Example:
        // if the first unit takes 2 seconds, the next gets about 1. Once the budget is spent,
        // every unit's NeedWaitDeadAction is cleared so later waits do not stall.
        float exitTime = Time.time;
        if (BattleRoleContainer.BattleRoleDic.Count > 0)
        {
            foreach (BattleRole unit in BattleRoleContainer.BattleRoleDic.Values)
            {
                if (unit.NeedWaitDeadAction)
                {
                    yield return new WaitUntil(() => !unit.NeedWaitDeadAction || (Time.time - exitTime) > 3f);
                }
            }
        }
        if (Time.time - exitTime > 3f && BattleRoleContainer.BattleRoleDic.Count > 0)
        {
            foreach (BattleRole unit in BattleRoleContainer.BattleRoleDic.Values)
            {
                unit.NeedWaitDeadAction = false;
            }
        }
    }

    // 消失也加等待
    private IEnumerator WaitDisappearActionEnd()
    {
        // Same 3-second total budget for units still disappearing; an emptied role dictionary also
        // ends the wait.
        if (BattleRoleContainer.BattleRoleDic.Count > 0)
        {
            float exitTime = Time.time;
            foreach (BattleRole unit in BattleRoleContainer.BattleRoleDic.Values)
            {
                if (unit.DisparingFlag == BattleRole.EnumDisappear.Disappear)
                {
                    yield return new WaitUntil(() => BattleRoleContainer.BattleRoleDic.Count == 0 || unit.DisparingFlag != BattleRole.EnumDisappear.Disappear || (Time.time - exitTime) > 3f);
                }
            }
        }
    }

    /// <summary>
    /// Exit order: death animations, then disappear animations, then ExitBattle.
    /// </summary>
    private IEnumerator ExitBattleAfterDeadAction()
    {
        yield return WaitDeadActionEnd();
        yield return WaitDisappearActionEnd();
        yield return ExitBattle();
    }

    /// <summary>
    /// Disposes both timers; only the countdown field is set to null, which lets
    /// RefreshNextRoundStatus create a new countdown later.
    /// </summary>
    private void StopBattleLoop()
    {
        m_RoundCountdownAction?.Dispose();
        m_SingleRoundMonitorAction?.Dispose();
        m_RoundCountdownAction = null;
    }

    /// <summary>
    /// m_ObservableDisposer is null before EnterBattle creates it and after ExitBattle or OnDestroy
    /// destroy it, so this reports true outside a running battle.
    /// </summary>
    public bool IsBattleExit()
    {
        return (m_ObservableDisposer == null);
    }

    /// <summary>
    /// Stops playback without leaving the battle: roles go back to place at normal speed and the
    /// replay stop request is cleared.
    /// </summary>
    public void StopBattleCommand()
    {
        BattleRoleContainer.SetAllRoleTimeScale(1f);
        m_CommandRunner.Stop();
        BattleRoleContainer.AllRoleReturn();
        MonoSingleton<MapManager>.instance.backShining = false;
        Manager<BattleRelpayManager>.Instance.stopCommand = false;
    }

    public void CleanBattleStatusQueue()
    {
        BattleStatusQueue.Clear();
    }

    /// <summary>
    /// Number of CheckAutoClean calls between asset unloads, 10 by default.
    /// </summary>
    public static int autoCleanCount
    {
        get;
        private set;
    } = 10;

    /// <summary>
    /// Called once per EnterBattle. Every autoCleanCount calls it unloads unused assets and
    /// restarts the count; with 10, the 10th, 20th and later entries unload.
    /// </summary>
    public static void CheckAutoClean()
    {
        s_CleanCheckCounter++;
        if (s_CleanCheckCounter >= autoCleanCount)
        {
            Resources.UnloadUnusedAssets();
            s_CleanCheckCounter = 0;
        }
    }

    /// <summary>
    /// Set by CancelAutoFight and cleared by AutoFight; DoAutoFight reads it under the lock, so a
    /// cancel that lands before the timer fires stops the auto actions.
    /// </summary>
    private bool cancelAutoFight = false;
    /// <summary>
    /// Schedules auto actions for the current account. Non-participating modes reject auto and
    /// switch it off. With nextAutoFightRole set the actions run at once; otherwise a countdown
    /// starting at 3 is shown and DoAutoFight runs on the tick that reaches 0, about 3 seconds
    /// later after showing 2, 1 and 0.
    /// </summary>
    private void AutoFight()
    {
        if (BattleDataHolder.battleModeFlag == BATTLE_TYPE.NONE
            || BattleDataHolder.battleModeFlag == BATTLE_TYPE.WATCH
            || BattleDataHolder.battleModeFlag == BATTLE_TYPE.REPLAY_BATTLE
            || BattleDataHolder.battleModeFlag == BATTLE_TYPE.PVP_WATCH)
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_OPERATION, false);
            return;
        }
        cancelAutoFight = false;
        // Any earlier countdown is dropped so only one timer can fire.
        autoFightTimer?.Dispose();

        // 设置自动选择时的状态
        if (nextAutoFightRole)
        {
            DoAutoFight();
            return;
        }
        autoFightWaitSeconds = 3;
        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_COUNTDOWN_UI, autoFightWaitSeconds);
        autoFightTimer = Observable.Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ =>
                {
                    Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_COUNTDOWN_UI, --autoFightWaitSeconds);
                    if (autoFightWaitSeconds <= 0)
                    {
                        DoAutoFight();
                    }
                });
    }
    /// <summary>
    /// Guards cancelAutoFight and autoFightTimer so DoAutoFight and CancelAutoFight cannot
    /// interleave.
    /// </summary>
    private object lockAutoFight = new object();
    /// <summary>
    /// Fills whichever steps are still open: Config[0] drives the player step; the pet step uses
    /// the pet's auto config, the default pet command, or Config[1] when the pet menu is
    /// unavailable and there is no pet. Steps are marked done even when the unit was dead and
    /// nothing was sent, and the timer is disposed in every case.
    /// </summary>
    private void DoAutoFight()
    {
        lock (lockAutoFight)
        {
            if (!cancelAutoFight)
            {
                if (!Manager<BattleManager>.Instance.FightProcessFlag.HasFlag(FightProcessFlag.PlayerActionEnd))
                {
                    if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PLAYER_MENU_NON))
                    {
                        SendPlayerIdleCommand();
                    }
                    else
                    {
                        AutoFight_PlayerAction();
                    }
                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PlayerActionEnd;
                }

                if (!Manager<BattleManager>.Instance.FightProcessFlag.HasFlag(FightProcessFlag.PetActionEnd))
                {
                    if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET_MENU_NON))
                    {
                        if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.PET))
                        {
                            CheckAndSendDefaultPetCommand();
                        }
                        else
                        {
                            AutoFight_PlayerAction2();
                        }
                    }
                    else
                    {
                        AutoFight_PetAction();
                    }
                    Manager<BattleManager>.Instance.FightProcessFlag |= FightProcessFlag.PetActionEnd;
                }
            }
            autoFightTimer?.Dispose();
            autoFightTimer = null;
        }

    }

    /// <summary>
    /// Clears the countdown display, stops the timer and blocks any DoAutoFight that has not yet
    /// taken the lock.
    /// </summary>
    private void CancelAutoFight()
    {
        lock (lockAutoFight)
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_COUNTDOWN_UI, 0);
            autoFightTimer?.Dispose();
            autoFightTimer = null;
            cancelAutoFight = true;
        }

    }

    private IDisposable autoFightTimer;
    /// <summary>
    /// Seconds left on the auto countdown; AutoFight sets it back to 3 each time.
    /// </summary>
    private int autoFightWaitSeconds = 3;

    // 设置玩家自动战斗指令
    private void AutoFight_PlayerAction()
    {
        // Sends the first configured action of the current account's player unit, or nothing when
        // that unit is missing or dead. Types 0 and 1 attack an auto-selected target, 2 guards, 3
        // casts the configured skill with its fallbacks; other types send nothing.
        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PLAYER_UI, false);

        // 确保角色存在 看得到 在世界上
        BattleRole role;
        if (!BattleRoleContainer.BattleRoleDic.TryGetValue(Manager<BattleManager>.Instance.PlayerIndex, out role))
        {
            return;
        }
        if (role.IsDead)
        {
            return;
        }

        Proto_BattleConfig config = Manager<BattleManager>.Instance.PlayerAutoConfigs[BattleDataHolder.CurrentAccount].Config[0];
        switch (config.Type)
        {
            case 0: // 默认攻击
            case 1:
                defaultPlayerAttack();
                break;
            case 2: // 防御
                Guard();
                break;
            case 3: // 技能
                SendPlayerCommand(config.Skillindex, config.Techindex);
                break;
            default:
                break;
        }
    }

    // 设置玩家自动战斗指令
    private void AutoFight_PlayerAction2()
    {
        // Same as AutoFight_PlayerAction but reads Config[1], the second action DoAutoFight gives
        // an account without a pet.
        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_PLAYER_UI, false);

        // 确保角色存在 看得到 在世界上
        BattleRole role;
        if (!BattleRoleContainer.BattleRoleDic.TryGetValue(Manager<BattleManager>.Instance.PlayerIndex, out role))
        {
            return;
        }
        if (role.IsDead)
        {
            return;
        }

        Proto_BattleConfig config = Manager<BattleManager>.Instance.PlayerAutoConfigs[BattleDataHolder.CurrentAccount].Config[1];

        switch (config.Type)
        {
            case 0: // 默认攻击
            case 1:
                defaultPlayerAttack();
                break;
            case 2: // 防御
                Guard();
                break;
            case 3: // 技能
                SendPlayerCommand(config.Skillindex, config.Techindex);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Attacks the given target, or lets the selector auto-pick among pets and enemies when
    /// targetIndex is -1; unlike the manual attack mask, friends are not included. Attack sends the
    /// command and ends the player step.
    /// </summary>
    private void defaultPlayerAttack(int targetIndex = -1)
    {
        // 发送攻击指令前 记得把设置的default目标也考虑一下

        B_TARGET bTarget = B_TARGET.WHO | B_TARGET.IN_PET | B_TARGET.IN_ENEMY | B_TARGET.SORO;
        if (BattleDataHolder.BPFlag.HasFlag(BP_FLAG.WEAPON_DIRECT))
        {
            bTarget |= B_TARGET.CHECK_WEAPON;
        }
        int index;
        if (targetIndex == -1)
        {
            index = m_UnitSelector.AutoSelect(bTarget, BattleDataHolder.battlePlayerIndex);
        }
        else
        {
            index = targetIndex;
        }
        Attack(index);
    }

    /// <summary>
    /// Tries to send the skill. A forgotten skill, a null tech, a tech costing more Fp than
    /// m_PlayerMp, or no target found all fall back to a normal attack and return false; true means
    /// an S command went out, and the player step is not ended here. Skill ids 61 to 66 auto-target
    /// with LowHP, others Random. Example: skill 3, tech 1, target 12 sends S|3|1|C.
    /// </summary>
    private bool SendPlayerCommand(int skillindex, int techIndex, int targetindex = -1)
    {
        MagicData magic = PlayerDataHolder.GetMagicDatasFromUid(BattleDataHolder.CurrentAccount)[skillindex];

        if (magic != null && magic.forgetInBatlle)
        {
            defaultPlayerAttack();
            return false;
        }

        if (magic != null && magic.techs[techIndex]?.Fp <= m_PlayerMp)
        {
            AutoSelectMode selectMode = AutoSelectMode.Random;
            if (magic.skillId >= 61 && magic.skillId <= 66)
            {
                selectMode = AutoSelectMode.LowHP;
            }
            int index;
            if (targetindex == -1)
            {
                index = m_UnitSelector.AutoSelect((B_TARGET)magic.techs[techIndex].Target, BattleDataHolder.battlePlayerIndex, selectMode);
            }
            else
            {
                index = targetindex;
            }

            if (index == -1)
            {
                defaultPlayerAttack();
                return false;
            }

            Manager<BattleManager>.Instance.SendBattleCommond("S|" + skillindex.ToString("X") + '|' + techIndex.ToString("X") + '|' + index.ToString("X"));
            return true;
        }
        else
        {
            defaultPlayerAttack();
            return false;
        }


    }

    /// <summary>
    /// The target index is sent in hex, e.g. 12 as H|C.
    /// </summary>
    private void Attack(int index)
    {
        Manager<BattleManager>.Instance.SendBattleCommond("H|" + index.ToString("X"));
        EndPlayerAction();
    }

    /// <summary>
    /// Escape, guard and position change send one-letter commands and end the player step at once.
    /// </summary>
    private void Escape()
    {
        m_UnitSelector.EndSelect();
        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.ESCAPE_UI, null);
        Manager<BattleManager>.Instance.SendBattleCommond("E");
        EndPlayerAction();
    }

    private void Guard()
    {
        m_UnitSelector.EndSelect();
        Manager<BattleManager>.Instance.SendBattleCommond("G");
        EndPlayerAction();
    }

    private void ChangePosition()
    {
        BattleDataHolder.skillUsed = true;
        Manager<BattleManager>.Instance.SendBattleCommond("P");
        EndPlayerAction();
    }

    // 玩家指令没有选择默认目标
    private void PlayerActionWithOutSelect(int actionTimes, BattleRole targetRole)
    {
        // Acts for the current account against a tapped role. actionTimes selects Battleconfig[0]
        // or [1] from the server's char entry. Attack and guard types both attack the tapped role;
        // a skill type is checked against its tech's target flags and sent only if the role is a
        // valid target, otherwise a normal attack is used. Several paths return with nothing sent.
        BattleRole role;
        if (!BattleRoleContainer.BattleRoleDic.TryGetValue(Manager<BattleManager>.Instance.PlayerIndex, out role))
        {
            return;
        }
        if (role.IsDead)
        {
            return;
        }

        int playerIndex = BattleRoleContainer.AccountIndexDic[BattleDataHolder.CurrentAccount];

        if (Manager<BattleManager>.Instance.BattleChars.Count > 0)
        {
            for (int i = 0; i < Manager<BattleManager>.Instance.BattleChars.Count; i++)
            {
                Proto_BattleChar battleChar = Manager<BattleManager>.Instance.BattleChars[i];
                if (battleChar.Index == playerIndex)
                {
                    if (battleChar.Battleconfig.Count > 0)
                    {
                        Proto_BattleConfig config = battleChar.Battleconfig[actionTimes];
                        switch (config.Type)
                        {
                            case 0: // 默认攻击
                            case 1:
                            case 2: // 防御
                                defaultPlayerAttack(targetRole.Index);
                                return;
                            case 3: // 技能
                                break;
                            default:
                                return;
                        }
                        Proto_TechData tech = PlayerDataHolder.GetMagicDatasFromUid(BattleDataHolder.CurrentAccount)[config.Skillindex].techs[config.Techindex];
                        if (tech == null || !tech.Use)
                        {
                            defaultPlayerAttack(targetRole.Index);
                            return;
                        }
                        var techTarget = (B_TARGET)tech.Target;
                        // Later flags override earlier ones, so ALL wins over SIDE, SIDE over
                        // CIRCUMFERENCE and CIRCUMFERENCE over SORO.
                        var selectType = SelectTargetType.None;
                        // A tech without the WHO flag sends nothing on this path.
                        if (!techTarget.HasFlag(B_TARGET.WHO))
                        {
                            selectType = SelectTargetType.None;
                            return;
                        }

                        if (techTarget.HasFlag(B_TARGET.SORO))
                        {
                            selectType = SelectTargetType.SingleTarget;
                        }
                        if (techTarget.HasFlag(B_TARGET.CIRCUMFERENCE))
                        {
                            selectType = SelectTargetType.SingleRow;
                        }
                        if (techTarget.HasFlag(B_TARGET.SIDE))
                        {
                            selectType = SelectTargetType.SingleForce;
                        }
                        if(techTarget.HasFlag(B_TARGET.ALL))
                        {
                            selectType = SelectTargetType.WholeUnits;
                        }
                        //騎獣置換してたら武器直の対象には対応しない
                        bool equipRideFlag = true;
                        // Slots 2 and 3 of the item list are read as weapon and shield; an
                        // equipped item of type 4, 5 or 6 in either slot turns the weapon check
                        // off.
                        List<ItemData> itemDatas = PlayerDataHolder.GetItemDatasFromUid(BattleDataHolder.CurrentAccount);
                        ItemData weaponItem = itemDatas[2];
                        ItemData shieldItem = itemDatas[3];
                        if (weaponItem != null && weaponItem.useFlag == 1)
                        {
                            if (weaponItem.data.Type == 4 || weaponItem.data.Type == 5 || weaponItem.data.Type == 6)
                            {
                                equipRideFlag = false;
                            }
                        }
                        if (shieldItem != null && shieldItem.useFlag == 1)
                        {
                            if (shieldItem.data.Type == 4 || shieldItem.data.Type == 5 || shieldItem.data.Type == 6)
                            {
                                equipRideFlag = false;
                            }
                        }
                        // With the check on, a skill aimed at the other side returns without
                        // sending when CheckFront finds both partner slots alive.
                        if (techTarget.HasFlag(B_TARGET.CHECK_WEAPON) && equipRideFlag)
                        {
                            if (targetRole.Side != role.Side)
                            {
                                if (CheckFront(role.Index, targetRole.Index))
                                {
                                    return;
                                }
                            }
                        }
                        bool isCanAtkTarget = false;
                        // IN_PET allows the unit paired with the caster five slots away: an index
                        // whose last digit is below 5 pairs with index + 5, others with index - 5,
                        // so 3 pairs with 8 and 13 with 18. The account now choosing must own the
                        // caster or that partner slot.
                        if (techTarget.HasFlag(B_TARGET.IN_PET))
                        {
                            if (role.Index % 10 < 5)
                            {
                                if (targetRole.Index == role.Index + 5)
                                {
                                    if (BattleDataHolder.battlePlayerIndex == role.Index ||
                                    BattleDataHolder.battlePlayerIndex == role.Index + 5)
                                    {
                                        isCanAtkTarget = true;
                                    }
                                }
                            }
                            else
                            {
                                if (targetRole.Index == role.Index - 5)
                                {
                                    if (BattleDataHolder.battlePlayerIndex == role.Index ||
                                    BattleDataHolder.battlePlayerIndex == role.Index - 5)
                                    {
                                        isCanAtkTarget = true;
                                    }
                                }
                            }
                        }
                        if (techTarget.HasFlag(B_TARGET.IN_ME) && role.Index == targetRole.Index)
                        {
                            isCanAtkTarget = true;
                        }

                        // IN_FRIEND allows same-side units outside the caster's column (index mod
                        // 5); caster 2 thus excludes 7 and 12.
                        if (techTarget.HasFlag(B_TARGET.IN_FRIEND))
                        {
                            if (targetRole.Side == role.Side)
                            {
                                if (role.Index % 5 != targetRole.Index % 5)
                                {
                                    isCanAtkTarget = true;
                                }
                            }
                        }

                        if (techTarget.HasFlag(B_TARGET.IN_ENEMY))
                        {
                            if (targetRole.Side != role.Side)
                            {
                                isCanAtkTarget = true;
                            }
                        }

                        // Dead targets are rejected unless the tech has IN_DEAD; this test
                        // overrides every allowance above.
                        if (!techTarget.HasFlag(B_TARGET.IN_DEAD) && targetRole.IsDead)
                        {
                            isCanAtkTarget = false;
                        }

                        // CaculateSelectedIndex turns the tapped role into the index for the area
                        // type. When SendPlayerCommand falls back to an attack, that attack has
                        // already ended the step, so the method returns.
                        if (isCanAtkTarget)
                        {
                            int index = m_UnitSelector.CaculateSelectedIndex(selectType, targetRole);
                            if (!SendPlayerCommand(config.Skillindex, config.Techindex, index))
                            {
                                return;
                            }

                            Manager<BattleManager>.Instance.PlayerActionMagics[BattleDataHolder.CurrentAccount] = true;
                            EndPlayerAction();
                        }
                        else
                        {
                            defaultPlayerAttack(targetRole.Index);
                        }

                    }
                    else
                    {
                        defaultPlayerAttack(targetRole.Index);
                    }
                    break;
                }
            }
        }

        else
        {
            defaultPlayerAttack(targetRole.Index);
        }
    }

    /// <summary>
    /// True only when both indices end in a digit below 5 and the units five slots above each are
    /// present and alive. Example: caster 2 and target 12 check slots 7 and 17; both alive gives
    /// true, one dead or absent gives false. Any other index pair gives false.
    /// </summary>
    bool CheckFront(int roleIndex, int targetIndex)
    {
        BattleRole role;
        int livingFrontCount = 0;
        if (roleIndex % 10 < 5 && targetIndex % 10 < 5)
        {
            //自分
            int index = roleIndex + 5;
            if (BattleRoleContainer.BattleRoleDic.TryGetValue(index, out role))
            {
                if (!role.IsDead)
                {
                    livingFrontCount++;
                }
            }
            //相手
            index = targetIndex + 5;
            if (BattleRoleContainer.BattleRoleDic.TryGetValue(index, out role))
            {
                if (!role.IsDead)
                {
                    livingFrontCount++;
                }
            }
        }

        return livingFrontCount == 2;
    }

    /// <summary>
    /// Sends the pet's auto action only when the pet unit exists and is alive; otherwise nothing is
    /// sent.
    /// </summary>
    private void AutoFight_PetAction()
    {
        BattleRole role = GetPetUnit();
        if (role == null)
        {
            return;
        }
        if (role.IsDead)
        {
            return;
        }
        SendPetCommand();

    }
    // index默认为-1
    private void SendPetCommand(int index = -1)
    {
        // Builds the pet command from the account's auto config for its battle pet. Types 0 to 3
        // use the configured skill slot, set to 0 when outside 0 to 9, which writes back into the
        // config. If the pet lacks Fp, the entry with SkillId 73 is used but sent as slot 0. When
        // nothing could be sent, W|FF|FF goes out, but only if the pet unit exists.
        BattleRole role = GetPetUnit();
        bool commandSended = false;
        if (role != null)
        {
            short petCatchIndex = PlayerDataHolder.GetPlayerFromUid(BattleDataHolder.CurrentAccount).battlePetID;
            if (petCatchIndex > -1)
            {
                Proto_BattleConfig config = Manager<BattleManager>.Instance.GetAutoConfig(BattleDataHolder.CurrentAccount, 1, petCatchIndex);
                if (config != null)
                {
                    int type = config.Type;
                    // 绝技或者攻击
                    if (type >= 0 && type <= 3)
                    {
                        PetData petInfo = PlayerDataHolder.GetPetDatasFromUid(BattleDataHolder.CurrentAccount)[petCatchIndex];
                        if (petInfo != null && petInfo.useFlag == 1)
                        {
                            if (config.Techindex < 0 || config.Techindex >= 10)
                            {
                                config.Techindex = 0;
                            }
                            var data = petInfo.data.PetSkills[config.Techindex];
                            bool fpEnough = data.Fp <= petInfo.data.Mp;
                            int techIndex = config.Techindex;
                            if (!fpEnough)
                            {
                                for (int i = 0; i < petInfo.data.PetSkills.Count; i++)
                                {
                                    if (petInfo.data.PetSkills[i].SkillId == 73)
                                    {
                                        // 如果绝技条件不符 使用攻击指令进行替换
                                        data = petInfo.data.PetSkills[i];
                                        techIndex = 0;
                                        Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.AUTO_CHANGE_ATTACK, data);
                                        break;
                                    }
                                }
                            }

                            // The target is auto-selected from the pet's own index unless the
                            // caller passed one.
                            if (data != null && data.Use)
                            {
                                int targetIndex;
                                if (index == -1)
                                {
                                    targetIndex = m_UnitSelector.AutoSelect((B_TARGET)data.Target, role.Index);
                                }
                                else
                                {
                                    targetIndex = index;
                                }
                                Manager<BattleManager>.Instance.SendBattleCommond("W|" + techIndex.ToString("X") + '|' + targetIndex.ToString("X"));
                                commandSended = true;
                            }

                        }
                    }
                }
            }
            if (!commandSended)
            {
                Manager<BattleManager>.Instance.SendBattleCommond("W|FF|FF");
            }
        }
    }

    /// <summary>
    /// Like SendPetCommand but for a tapped target and driven by the server's Battleconfig[0] for
    /// the pet unit. With no char entry or no config the SkillId 73 entry is used as slot 0; a
    /// missing or unusable tech sends W|FF|FF.
    /// </summary>
    private void PetActionWithOutSelect(int targetIndex)
    {
        int battlePetIndex = Manager<BattleManager>.Instance.GetBattlePetIndex();

        Proto_BattleChar battleChar = null;
        if (Manager<BattleManager>.Instance.BattleChars.Count > 0)
        {
            for (int i = 0; i < Manager<BattleManager>.Instance.BattleChars.Count; i++)
            {
                Proto_BattleChar tmpBattleChar = Manager<BattleManager>.Instance.BattleChars[i];
                if (tmpBattleChar.Index == battlePetIndex)
                {
                    battleChar = tmpBattleChar;
                    break;
                }
            }
        }
        Proto_TechData tech = null;
        int petSkillIndex = -1;
        short petCatchIndex = PlayerDataHolder.GetPlayerFromUid(BattleDataHolder.CurrentAccount).battlePetID;
        PetData petInfo = PlayerDataHolder.GetPetDatasFromUid(BattleDataHolder.CurrentAccount)[petCatchIndex];
        if (battleChar != null)
        {
            if (battleChar.Battleconfig.Count > 0)
            {
                Proto_BattleConfig config = battleChar.Battleconfig[0];
                int type = config.Type;
                // 绝技或者攻击
                if (type >= 0 && type <= 3)
                {
                    if (petInfo != null && petInfo.useFlag == 1)
                    {
                        if (config.Techindex < 0 || config.Techindex >= 10)
                        {
                            config.Techindex = 0;
                        }
                        tech = petInfo.data.PetSkills[config.Techindex];
                        bool fpEnough = tech.Fp <= petInfo.data.Mp;
                        petSkillIndex = config.Techindex;
                        if (!fpEnough)
                        {
                            for (int i = 0; i < petInfo.data.PetSkills.Count; i++)
                            {
                                if (petInfo.data.PetSkills[i].SkillId == 73)
                                {
                                    // 如果绝技条件不符 使用攻击指令进行替换
                                    tech = petInfo.data.PetSkills[i];
                                    petSkillIndex = 0;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < petInfo.data.PetSkills.Count; i++)
                {
                    if (petInfo.data.PetSkills[i].SkillId == 73)
                    {
                        // 如果绝技条件不符 使用攻击指令进行替换
                        tech = petInfo.data.PetSkills[i];
                        petSkillIndex = 0;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < petInfo.data.PetSkills.Count; i++)
            {
                if (petInfo.data.PetSkills[i].SkillId == 73)
                {
                    // 如果绝技条件不符 使用攻击指令进行替换
                    tech = petInfo.data.PetSkills[i];
                    petSkillIndex = 0;
                    break;
                }
            }
        }

        if (tech != null && tech.Use)
        {
            Manager<BattleManager>.Instance.SendBattleCommond("W|" + petSkillIndex.ToString("X") + '|' + targetIndex.ToString("X"));
        }
        else
        {
            Manager<BattleManager>.Instance.SendBattleCommond("W|FF|FF");
        }
    }

    /// <summary>
    /// Sends a stop-auto request for the first player found injured with the battle-injury flag,
    /// outside the excluded area (encounterStatus nonzero) and in a participating mode; at most one
    /// request per exit.
    /// </summary>
    private void InjuryStopAutoBattle()
    {
        foreach (KeyValuePair<string, PlayerData> kvp in PlayerDataHolder.GetAllPlayers())
        {
            if (kvp.Value.Injury != 0 && kvp.Value.etcFlag.HasFlag(PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLE_INJURY)
                && kvp.Value.encounterStatus != 0 // 非会场区域内
                && BattleDataHolder.battleModeFlag != BATTLE_TYPE.WATCH
                && BattleDataHolder.battleModeFlag != BATTLE_TYPE.PVP_WATCH
                && BattleDataHolder.battleModeFlag != BATTLE_TYPE.REPLAY_BATTLE)
            {
                Manager<RoleManager>.Instance.SendAutoBattle("停止挂机", kvp.Value.Uid);
                return;
            }
        }
    }

    /// <summary>
    /// Index -1 sends W|FF|FF and ends the pet step without a selection; otherwise the selector
    /// picks a target and the pet step ends whether or not one was chosen.
    /// </summary>
    private void OnPetSkillButtonClick(Proto_TechData data)
    {
        if (data.Index == -1)
        {
            Manager<BattleManager>.Instance.SendBattleCommond("W|FF|FF");
            EndPetAction();
            return;
        }
        var target = (B_TARGET)data.Target;
        int petIndex = Manager<BattleManager>.Instance.GetBattlePetIndex();
        if (target.HasFlag(B_TARGET.WHO))
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_SKILL_PET, data);
        }
        m_UnitSelector.BeginSelect(target, petIndex,
        (int index) =>
        {
            if (index != -1)
            {
                Manager<BattleManager>.Instance.SendBattleCommond("W|" + data.Index.ToString("X") + '|' + index.ToString("X"));
            }
            EndPetAction();
        }
        );
    }

    /// <summary>
    /// When switched on, closes any open selection and clears the pet skill shown.
    /// </summary>
    private void OnPetSkillCtrlButtonClick(bool isOn)
    {
        if (isOn)
        {
            m_UnitSelector.EndSelect();
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_SKILL_PET, null);
        }
    }

    /// <summary>
    /// Same flow as the PLAYER_TECH_OPERATION event, but only while in battle and without marking
    /// the account in PlayerActionMagics.
    /// </summary>
    private void OnTechButtonClick(MagicData magic, Proto_TechData tech)
    {
        if (BattleDataHolder.IsInBattle)
        {
            var target = (B_TARGET)tech.Target;
            if (target.HasFlag(B_TARGET.WHO))
            {
                Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_SKILL_PLAYER, tech);
            }
            m_UnitSelector.BeginSelect(target, BattleDataHolder.battlePlayerIndex,
            (int index) =>
            {
                if (index != -1)
                {
                    BattleDataHolder.skillUsed = true;
                    Manager<BattleManager>.Instance.SendBattleCommond("S|" + magic.index.ToString("X") + '|' + tech.Index.ToString("X") + '|' + index.ToString("X"));
                }
                EndPlayerAction();
            }
            );
        }
    }

    private void OnUsingItem(ItemData itemData)
    {
        var target = (B_TARGET)itemData.data.Target;
        if (target.HasFlag(B_TARGET.WHO))
        {
            Manager<BattleManager>.Instance.OnEvent.Dispatch(BATTLE_TYPE_EVENT.SHOW_SKILL_ITEM, itemData);
        }
        m_UnitSelector.BeginSelect(target, BattleDataHolder.battlePlayerIndex,
        (int unitIndex) =>
        {
            string command = "";
            BattleDataHolder.skillUsed = true;
            if (itemData.data.Type < 23)
            {
                if (itemData.data.Index < 8)
                {
                    command = "Q|FF"; //捨て
                }
                else
                {
                    command = "Q|" + itemData.data.Index.ToString("X"); //装備外し
                }
            }
            else
            {
                command = "I|" + itemData.data.Index.ToString("X") + '|' + unitIndex.ToString("X"); //アイテム
            }
            Manager<BattleManager>.Instance.PlayerActionMagics[BattleDataHolder.CurrentAccount] = true;
            Manager<BattleManager>.Instance.SendBattleCommond(command);
            EndPlayerAction();
        }
        );
    }

    /// <summary>
    /// The pet index is written in decimal by string.Format, unlike the hex fields of other
    /// commands; OnPetBack sends FF in place of an index.
    /// </summary>
    private void OnPetOut(int index)
    {
        BattleDataHolder.skillUsed = true;
        Manager<BattleManager>.Instance.SendBattleCommond(string.Format("M|{0}", index));
        EndPlayerAction();
    }

    private void OnPetBack()
    {
        BattleDataHolder.skillUsed = true;
        Manager<BattleManager>.Instance.SendBattleCommond("M|FF");
        EndPlayerAction();
    }
}
