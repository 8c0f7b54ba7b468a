/*
 * Runs whole battles on the client against the fixture's fake server. Each test sends server
 * messages and drives input by events, unit clicks or panel buttons, then runs frames. It then
 * checks what the client sent back, the state left in the data holders and managers, and the
 * events recorded in m_Events. Each test calls Enter, which returns once the first ROUND event has
 * fired, so input is possible from then on.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;
using E = BATTLE_TYPE_EVENT;

/// <summary>The battle's jobs: entering, a round of input, playback, auto battle, timers, exit and replay.</summary>
public class BattleTests : BattleFixture
{
    [Fact]
    public void EnteringShowsTheFieldAndTheUnitsAndStartsTheInput()
    {
        Enter();
        Assert.True(BattleDataHolder.IsInBattle);
        Assert.Equal(BATTLE_TYPE.P_vs_E, BattleDataHolder.battleModeFlag);
        // Units() gives player 0, pet 5 and enemy 10; the player stands on the right and the enemy
        // on the left.
        Assert.Equal(new[] { 0, 5, 10 }, BattleRoleContainer.BattleRoleDic.Keys.OrderBy(i => i));
        Assert.Equal((EntrySide.Right, EntrySide.Left), (Role(0).Side, Role(10).Side));
        Assert.Contains("Battle", UIGroupLoader.ShownGroups);
        Assert.DoesNotContain("Main", UIGroupLoader.ShownGroups);
        // Battle index 3 is the Battleindex that Create sends.
        Assert.Equal((13, 3), (Singleton<AudioUtil>.Instance.CurrentBGM, BattleDataHolder.BattleIndex));
        Assert.Contains(201, Singleton<AudioUtil>.Instance.PlayedSE);
        Assert.False(Manager<PlayerManager>.Instance.playerEntity.gameObject.activeSelf);
        Assert.Null(Panel<ScreenTransitionPanel>());
        Assert.Equal(new object[] { true }, Args(E.SHOW_PLAYER_UI));
        // The first countdown value is the unit's CommondTime, which Unit sets to 30 by default.
        Assert.Equal(30, Args(E.COUNTDOWN)[0]);
        Assert.True(Role(0).WorldUI.Selected);
    }

    [Fact]
    public void ARoundOfInputSendsThePlayersAndThePetsCommand()
    {
        Enter();
        Do(E.PLAYER_ATTACK_OPERATION, new Proto_TechData());
        // A click on the player's own unit during an attack sends nothing; only the click on 10
        // sends H|A and opens the pet's menu.
        ClickUnit(0);
        ClickUnit(10);
        Sent("H|A");
        Assert.Equal(new object[] { true }, Args(E.SHOW_PET_UI));
        // Pet tech 9 has index 1, hence W|1|A; once both commands are sent, BATTLE_RUN fires once
        // with true.
        Do(E.PLAYER_PET_TECH_OPERATION, Tech(9, 1));
        ClickUnit(10);
        Sent("W|1|A");
        Assert.Equal(FightProcessFlag.AllEnd, Battle.FightProcessFlag);
        Assert.Equal(new object[] { true }, Args(E.BATTLE_RUN));
    }

    [Fact]
    public void TheBattlePanelsButtonsSendThePlayersAndThePetsCommands()
    {
        AutoConfig(player: 2);
        // The bag holds only this medicine (the holder keeps earlier tests' items).
        PlayerDataHolder.GetItemDatasFromUid("u1").ForEach(i => i.data = null);
        // The medicine sits at bag index 9 and targets enemies, so it needs the enemy click and
        // sends I|9|A.
        m_Client.Send(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, new Proto_SC_ItemList { KUid = "u1", Items = { new Proto_ItemData { Index = 9, Name = "药", Type = 30, Target = (int)Enemy, UseFlag = true } } });
        Enter();
        Assert.Equal(Args(E.ROUND).Last().ToString(), Text("Txt_Round"));
        Host.Click("Btn_Skill");
        Host.Click("GRoll_List/CellPrefab0");
        ClickUnit(10);
        Host.Click("GRoll_PetSkill/CellPrefab1");
        ClickUnit(10);
        Sent("S|0|2|A", "W|1|A");
        // Without a pet the player acts twice a round.
        string[][] rounds = { new[] { "Btn_Guard", "Btn_Escape" }, new[] { "Btn_Position", "Btn_Item", "GRoll_List/CellPrefab0" }, new[] { "Btn_PetOut", "GRoll_List/CellPrefab0", "Btn_PetBack" } };
        // Rounds 2 to 4 come with PET_MENU_NON, giving the pairs G and E, P and I|9|A, then M|0
        // and M|FF.
        for (int round = 0; round < rounds.Length; round++)
        {
            Action("");
            Round(round + 2, BP_FLAG.PET_MENU_NON, Units());
            Assert.True(Engine.RunUntil(() => Host.Find("Obj_Player").activeSelf));
            foreach (string button in rounds[round]) Host.Click(button);
            if (round == 1)
            {
                Assert.Equal("药", Text("Txt_Choice"));
                ClickUnit(10);
            }
        }
        Sent("G", "E", "P", "I|9|A", "M|0", "M|FF");
        Action("");
        Round(5, BP_FLAG.PET, Units());
        Assert.True(Engine.RunUntil(() => Host.Find("Obj_Player").activeSelf));
        // The toggle sends the configured guard and the pet's tech 1 at once; switching it off
        // clears IsAutoBattle.
        Host.SetToggle("Tog_Auto", true);
        Sent("G", "W|1|A");
        Host.SetToggle("Tog_Auto", false);
        Assert.False(Battle.IsAutoBattle);
        Exit();
        Assert.Null(Panel<BattlePanel>());
    }

    [Fact]
    public void ClickingAUnitWithoutASelectionGivesItTheDefaultActions()
    {
        Enter();
        Do(E.PLAYER_ATTACK_OPERATION, new Proto_TechData());
        // END_SELECT drops the attack selection, so the click falls back to the default H|A, and
        // the next click gives the pet tech 0.
        Do(E.END_SELECT);
        ClickUnit(10);
        Sent("H|A");
        ClickUnit(10);
        Sent("W|0|A");
        Assert.Equal(FightProcessFlag.AllEnd, Battle.FightProcessFlag);
    }

    [Fact]
    public void TheActionPlaysFlashesFollowsTheSpeedAndTheNextRoundStartsAfterIt()
    {
        Enter();
        EndInput();
        // Skill 21 level 1 (a flashing bow tech): player 0 hits enemy 10 for 0x14.
        PushAction("BJ|150001|0|0|0|A|1|14|FF");
        MapManager map = MonoSingleton<MapManager>.instance;
        // The flash turns backShining on and off while the command still runs; 0x14 is 20, so
        // enemy 10's 100 HP drops to 80.
        Assert.True(Engine.RunUntil(() => map.backShining));
        Assert.True(Battle.CmdRunningFlag);
        Assert.True(Engine.RunUntil(() => !map.backShining));
        // The time scale of 4 carries into round 2, as the last check shows.
        Do(E.TIME_SCALE, 4f);
        Assert.True(Engine.RunUntil(() => Role(10).RoleData.Char.Hp == 80, 4));
        Assert.True(Engine.RunUntil(() => !Battle.CmdRunningFlag));
        // Events: true at the end of input, true at the start of playback, false at its end.
        Assert.Equal(new object[] { true, true, false }, Args(E.BATTLE_RUN));
        Round(2, BP_FLAG.PET, Units());
        // Units() resends enemy 10 at 100 HP for round 2, so the damage does not carry over.
        Assert.Equal(new object[] { true, false, true }, Args(E.SHOW_PLAYER_UI));
        Assert.Equal(100, Role(10).RoleData.Char.Hp);
        Assert.Equal(4f, Role(0).GlobalTimeScale);
    }

    [Fact]
    public void AutoBattleSendsTheConfiguredActionsAtOnceThenAfterTheCountdown()
    {
        AutoConfig(player: 2);
        Enter();
        // Round 1 sends guard and pet tech 1 at once; round 2 sends them only after
        // AUTO_COUNTDOWN_UI counts 3, 2, 1, 0.
        Do(E.AUTO_OPERATION, true);
        Sent("G", "W|1|A");
        Action("");
        Round(2, BP_FLAG.PET, Units());
        Sent("G", "W|1|A");
        Assert.Equal(new object[] { 3, 2, 1, 0 }, Args(E.AUTO_COUNTDOWN_UI));
    }

    [Fact]
    public void TheCountdownTicksEachSecondAndAStalledRoundClosesTheConnection()
    {
        Enter(units: Units(Unit(15)));
        int ticks = Args(E.COUNTDOWN).Length;
        // Ninety frames must add exactly three ticks that continue 30, 29, 28 with no gap, and
        // RoundRemainTime equals the last one.
        Engine.RunFrames(90);
        int[] countdown = Args(E.COUNTDOWN).Cast<int>().ToArray();
        Assert.Equal(Enumerable.Range(0, ticks + 3).Select(i => 30 - i), countdown);
        Assert.Equal(countdown.Last(), Battle.RoundRemainTime);
        Engine.RunFrames(180, 1f);
        Assert.Contains("log: net: close, RoundTimeOut", Debug.Lines);
    }

    [Fact]
    public void ExitRestoresTheMapSendsTheEnvironmentAndShowsTheRewards()
    {
        // u1 is injured outside an arena and has the injury stop on.
        Proto_PlayerData u1 = U1;
        u1.EtcFlag |= (int)PROTO_CHAR_FS.PROTO_CHAR_FS_BATTLE_INJURY;
        SendPlayers(u1);
        // Skill 0 has all its techs in use: its level-up tip still comes.
        var magic = new Proto_MagicData { Index = 0, UseFlag = 1, SkillId = 21, Level = 2, Techs = { new Proto_TechData { Index = 0, Use = true }, new Proto_TechData { Index = 1, Use = true } } };
        m_Client.Send(LSSPROTO.LSSPROTO_CHARACTER_INFO_FUNC, new Proto_SC_CharacterInfo { KUid = "u1", Injury = 1, EncounterStatus = 1, Magics = { magic } });
        Enter();
        // Player exp 50 plus 5 extra with Flg 1 adds a level-up tip. Skill 3's 0 exp gives no tip
        // while its 2 does, and skill 0's 9 with Flg 1 adds a skill level-up, so there are seven
        // tips.
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_REWARD_FUNC, new Proto_SC_BattleReward
        {
            Exps = { new Proto_BattleExp { Num = 50, ExAddExp = 5, Flg = 1 }, new Proto_BattleExp { Index = 0, Num = 9 } },
            Items = { new Proto_BattleItem { Grano = 7, Name = "药" } },
            Skills = { new Proto_BattleExp { Index = 3, Num = 0 }, new Proto_BattleExp { Index = 3, Num = 2 }, new Proto_BattleExp { Index = 0, Num = 9, Flg = 1 } }
        });
        Exit();
        Assert.Equal(3, m_Client.Received<Proto_CS_Environment>(LSSPROTO.LSSPROTO_BATTLE_ENVIRONMENT_FUNC).BattleIndex);
        var stop = m_Client.Received<Proto_CS_AutoBattle>(LSSPROTO.LSSPROTO_AUTO_BATTLE_FUNC);
        Assert.Equal(("停止挂机", "u1"), (stop.Text, stop.Uid));
        Assert.Empty(BattleRoleContainer.BattleRoleDic);
        Assert.True(Processer.IsBattleExit());
        // Exit resets the mode to NONE and the index to -1, restores the Main group and the player
        // entity, and stops the BGM.
        Assert.Equal((BATTLE_TYPE.NONE, -1), (BattleDataHolder.battleModeFlag, BattleDataHolder.BattleIndex));
        Assert.Equal(new[] { "Main" }, UIGroupLoader.ShownGroups);
        Assert.True(Manager<PlayerManager>.Instance.playerEntity.gameObject.activeSelf);
        Assert.Equal(-1, Singleton<AudioUtil>.Instance.CurrentBGM);
        // A missing Exp still leaves its two commas, because null plus a comma is a comma, which
        // is why the item and level-up tips start with ,,.
        var tips = Manager<NotifyManager>.Instance.ToolTips.Select(t => t.Type + ":" + (t.Exp?.Type + "," + t.Exp?.Total + "," + t.Exp?.Ex + t.Item?.Name + t.Levelup?.Type + t.Levelup?.Level)).ToArray();
        Assert.Equal(new[] { "PROTO_MESSAGETIP_TYPE_EXP:PROTO_EXP_TYPE_PLAYER,50,5", "PROTO_MESSAGETIP_TYPE_LEVELUP:,,PROTO_EXP_TYPE_PLAYER0", "PROTO_MESSAGETIP_TYPE_EXP:PROTO_EXP_TYPE_PET,9,0",
            "PROTO_MESSAGETIP_TYPE_ITEM:,,药", "PROTO_MESSAGETIP_TYPE_EXP:PROTO_EXP_TYPE_SKILL,2,0", "PROTO_MESSAGETIP_TYPE_EXP:PROTO_EXP_TYPE_SKILL,9,0",
            "PROTO_MESSAGETIP_TYPE_LEVELUP:,,PROTO_EXP_TYPE_SKILL0" }, tips);
        Assert.Equal(7, Manager<ChatManager>.Instance.Messages.Count(m => m.talk.Channel == PROTO_CHANNEL_TYPE.PROTO_CHANNEL_TYPE_SYSTEM));
        Assert.Equal(437, Singleton<AudioUtil>.Instance.PlayedSE.Last());
    }

    [Fact]
    public void ARecordedBattleIsUploadedAndReplaysThroughTheSameCallbacks()
    {
        Enter();
        EndInput();
        Action("BJ|150001|0|0|0|A|1|14|FF");
        // The upload request makes the client send its record: end 1, one round numbered 1, u1's
        // two commands from EndInput, and a non-empty action.
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_END_FUNC, new Proto_SC_BattleAction());
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_UPLOAD, new Proto_SC_BattleAction());
        var record = m_Client.Received<Proto_BattleRecord>(LSSPROTO.LSSPROTO_BATTLE_UPLOAD);
        Assert.Equal((1, 1), (record.End, record.Rounds.Single().Round));
        Assert.Equal(new[] { "u1 G", "u1 W|FF|FF" }, record.Commands.Select(c => c.Uid + " " + c.Command));
        Assert.False(record.Rounds[0].Action.IsEmpty);
        Exit();

        m_Events.Clear();
        // The same record plays back as a replay of the P_vs_E battle without player input, and
        // the Sent call with no arguments checks at once that nothing new went out.
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_REPLAY_FUNC, record);
        Assert.Equal(BATTLE_TYPE.REPLAY_BATTLE, BattleDataHolder.battleModeFlag);
        Assert.Equal(BATTLE_TYPE.P_vs_E, Manager<BattleRelpayManager>.Instance.realBattleType);
        Assert.True(Engine.RunUntil(() => !BattleDataHolder.IsInBattle && Args(E.OUT_BATTEL).Length == 1));
        Assert.Equal(new object[] { true, false }, Args(E.BATTLE_RUN));
        Assert.NotEmpty(Args(E.REPLAY_UI));
        Assert.Empty(Args(E.SHOW_PLAYER_UI));
        Sent();
        Assert.False(Manager<BattleRelpayManager>.Instance.rePlayBattle);
    }

    [Fact]
    public void AWatchedBattleStoresOnlyTheMenuFlagsAndSendsNothing()
    {
        // The watch stores the menu flags but registers no accounts; the round's player info is
        // still kept for round 1.
        Enter(BATTLE_TYPE.WATCH, BP_FLAG.PET | BP_FLAG.WEAPON_DIRECT);
        Assert.Equal(BP_FLAG.PET | BP_FLAG.WEAPON_DIRECT, BattleDataHolder.BPFlag);
        Assert.Empty(BattleDataHolder.AcountList);
        Assert.Empty(BattleRoleContainer.AccountIndexDic);
        Assert.Equal(EntrySide.Right, BattleDataHolder.battlePlayerUnitSide);
        Assert.NotEmpty(Args(E.WATCH_UI));
        Assert.True(Manager<BattleRelpayManager>.Instance.roundBattlePlayerInfo.ContainsKey(1));
        // The action still plays for a spectator, bringing enemy 10 to 80 HP, while nothing is
        // sent to the server.
        Action("BJ|150001|0|0|0|A|1|14|FF");
        Assert.True(Engine.RunUntil(() => Args(E.BATTLE_RUN).Length == 2));
        Assert.Equal(80, Role(10).RoleData.Char.Hp);
        Sent();
    }
}
