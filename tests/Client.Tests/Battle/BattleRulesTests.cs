/*
 * Checks the battle rules one case at a time through the fixture. Each test sets server data such
 * as auto configs, skills or pets, enters a battle, and then dispatches input events or clicks
 * units. Sent then compares the command strings the server got, in order. Target units appear in
 * hex in these strings, so enemy 10 is A and 11 is B. The last theory skips the running battle and
 * feeds raw action strings to a SkillCommand subclass, whose summary shows what each layout
 * parsed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;
using E = BATTLE_TYPE_EVENT;
using T = B_TARGET;

/// <summary>The rules the battle's jobs rest on: the command strings, the skill layouts, the time-outs, auto skills and the exit.</summary>
public class BattleRulesTests : BattleFixture
{
    /// <summary>
    /// Only the type, bag index and target are set, which is all the item operation needs here.
    /// </summary>
    private static ItemData Item(uint type, int index, T target) => new ItemData { data = new Proto_ItemData { Type = type, Index = index, Target = (int)target } };

    [Fact]
    public void EachInputSendsItsCommandString()
    {
        Enter();
        // The tech and the first item wait for the unit click after them, which supplies their A
        // and 0.
        Do(E.PLAYER_TECH_OPERATION, Tech(21, 2));
        ClickUnit(10);
        Do(E.PLAYER_GUARD_OPERATION);
        Do(E.PLAYER_ESCAPE_OPERATION);
        Do(E.PLAYER_POS_OPERATION);
        Do(E.PLAYER_ITEM_OPERATION, Item(30, 9, T.WHO | T.IN_ME));
        ClickUnit(0);
        Do(E.PLAYER_ITEM_OPERATION, Item(5, 3, T.IN_ME));
        Do(E.PLAYER_ITEM_OPERATION, Item(5, 10, T.IN_ME));
        Do(E.PLAYER_PET_OUT_OPERATION, 12);
        Do(E.PLAYER_PET_BACK_OPERATION);
        Do(E.PLAYER_PET_TECH_OPERATION, new Proto_TechData { Index = -1 });
        // Same order as the inputs; the final W|FF|FF is the pet's empty tech that ends the
        // round's input.
        Sent("S|0|2|A", "G", "E", "P", "I|9|0", "Q|FF", "Q|A", "M|12", "M|FF", "W|FF|FF");
        Assert.True(Battle.PlayerActionMagics["u1"]);
        Assert.Single(Args(E.ESCAPE_UI));
        Assert.Equal(FightProcessFlag.AllEnd, Battle.FightProcessFlag);
    }

    [Fact]
    public void ThePetStepIsForThePetSentInTheBattleStatus()
    {
        // Slot 0's pet (without the fallback attack) rests and slot 2's fights.
        SendPets(new Proto_PetInfo { Index = 0 }, Pet(2, PetDepartureBattleStatus.Battle));
        Enter();
        Do(E.PLAYER_GUARD_OPERATION);
        ClickUnit(10);
        // Slot 0's pet has no techs, so W|0|A, tech 0 at enemy A, can only be slot 2's fallback
        // attack.
        Sent("G", "W|0|A");
        SendPets(Pet(2, PetDepartureBattleStatus.Rest));
        Assert.Equal(-1, PlayerDataHolder.GetPlayerFromUid("u1").battlePetID);
    }

    [Fact]
    public void AClickWithoutASelectionUsesTheUnitsConfiguredSkillWithNothingInTheBag()
    {
        Proto_BattleChar me = Unit(0);
        // Type 3 with slot 0 and tech 2 points at the fixture's skill 21 tech 2, so the plain
        // click sends that skill.
        me.Battleconfig.Add(new Proto_BattleConfig { Type = 3, Skillindex = 0, Techindex = 2 });
        Enter(units: new[] { me, Unit(5), Unit(10) });
        ClickUnit(10);
        Sent("S|0|2|A");
    }

    [Fact]
    public void AManualSkillIsFoundPastTheEmptySkillSlots()
    {
        // Slot numbers go out in hex too, so slot 14 is the E in S|E|0|A.
        PlayerDataHolder.GetMagicDatasFromUid("u1")[14] = new MagicData { index = 14, skillId = 7, techs = new[] { Tech(7, 0) } };
        Enter();
        Do(E.PLAYER_TECH_OPERATION, Tech(7, 0));
        ClickUnit(10);
        Sent("S|E|0|A");
    }

    [Theory]
    [InlineData(BATTLE_TYPE.P_vs_E, "G", "W|1|A")]
    [InlineData(BATTLE_TYPE.P_vs_P, "N", "W|FF|FF")]
    public void ARoundTimeOutAutoFightsAgainstMonstersAndSendsIdleInPvp(BATTLE_TYPE type, string player, string pet)
    {
        // Unit 0's round time of 1 instead of 30 lets the round time out at once.
        AutoConfig(2);
        Enter(type, units: new[] { Unit(0, time: 1), Unit(5), Unit(10) });
        // Against monsters the time-out sends the auto actions and turns auto on; in PvP it sends
        // N and no pet tech, and auto stays off.
        Sent(player, pet);
        Assert.Equal(type == BATTLE_TYPE.P_vs_E, Battle.IsAutoBattle);
        Assert.Equal(FightProcessFlag.AllEnd, Battle.FightProcessFlag);
    }

    [Fact]
    public void AnAutoAttackPicksTheEnemyAndNotTheOwnPet()
    {
        AutoConfig(0);
        Enter();
        // A draw that takes the pet when all valid units are picked from.
        Random.InitState(1);
        // With seed 1, the expected H|A and W|1|A show that both the player and the pet pick enemy
        // A rather than pet 5.
        Do(E.AUTO_OPERATION, true);
        Sent("H|A", "W|1|A");
    }

    [Theory]
    [InlineData(0, 2, 0, "S|0|2|A")]
    [InlineData(4, 0, 0, "H|A")]
    [InlineData(0, 2, 99, "H|A")]
    public void AnAutoSkillFallsBackToAnAttackWithoutTheSkillOrTheMp(int slot, int tech, int fp, string sent)
    {
        // Cases: tech 2 at no cost sends the skill; slot 4, which nothing here fills, and fp 99,
        // above the unit's 50 MP, both fall back to H|A.
        PlayerDataHolder.GetMagicDatasFromUid("u1")[0].techs[2].Fp = fp;
        AutoConfig(3, slot, tech);
        Enter(units: new[] { Unit(0), Unit(10) });
        Do(E.AUTO_OPERATION, true);
        Sent(sent);
    }

    [Fact]
    public void ALevelOneEnemyStopsAutoOnceWhenThatOptionIsOn()
    {
        Battle.LevelOnePetStop = Battle.IsAutoBattle = true;
        AutoConfig(2);
        Enter(units: new[] { Unit(0), Unit(5), Unit(11, level: 1) });
        Assert.False(Battle.IsAutoBattle);
        Assert.Equal(new object[] { false }, Args(E.AUTO_OPERATION));
        Assert.NotNull(Role(11).Speech);
        // Turning auto back on sends guard and the pet's tech 1 at B; round 2 with the same
        // level-1 enemy leaves auto on.
        Do(E.AUTO_OPERATION, true);
        Sent("G", "W|1|B");
        Action("");
        Round(2, BP_FLAG.PET, new[] { Unit(0), Unit(5), Unit(11, level: 1) });
        Sent("G", "W|1|B");
        Assert.True(Battle.IsAutoBattle);
    }

    [Fact]
    public void APvpExitShowsThePointChange()
    {
        Enter(BATTLE_TYPE.P_vs_P);
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_PVP_REWARD_FUNC, new Proto_SC_BattlePvpReward { Dp = 5, NowDp = 100 });
        Exit();
        Assert.Equal("增加5DP,当前DP100", LastTip);
        Assert.Empty(Manager<NotifyManager>.Instance.ToolTips);
    }

    [Fact]
    public void AForcedExitDuringPlaybackStopsItAndCleansUp()
    {
        Enter();
        EndInput();
        PushAction("BJ|150001|0|0|0|A|1|14|FF");
        Assert.True(Engine.RunUntil(() => Battle.CmdRunningFlag));
        Do(E.FORCE_EXIT);
        Assert.True(Engine.RunUntil(() => !BattleDataHolder.IsInBattle));
        // Thirty more frames let any pending playback step run, so the checks below see the runner
        // stopped for good.
        Engine.RunFrames(30);
        Assert.Equal(RunningStatus.Stop, BattleCommandRunner.runningStatus);
        Assert.False(Battle.CmdRunningFlag);
        Assert.Empty(BattleRoleContainer.BattleRoleDic);
        Assert.True(Processer.IsBattleExit());
        Assert.False(MonoSingleton<MapManager>.instance.backShining);
        Assert.Empty(Battle.PlayerActionMagics);
        // The two allowed BATTLE_RUN events come from the end of input and the start of playback;
        // none may follow the exit.
        Assert.Empty(Args(E.BATTLE_RUN).Skip(2));
        Assert.Null(Panel<ScreenTransitionPanel>());
        m_Client.Received<Proto_CS_Environment>(LSSPROTO.LSSPROTO_BATTLE_ENVIRONMENT_FUNC);
    }

    [Fact]
    public void AReconnectRestartsTheRoundAndLeavesNoDisposerBehind()
    {
        Enter();
        BattleDataHolder.ReConnectFlag = true;
        // Resending round 1 with the flag set restarts the battle, which shows as a second
        // SWITCH_BATTLE.
        Round(1, BP_FLAG.PET, Units());
        Assert.True(Engine.RunUntil(() => Args(E.SWITCH_BATTLE).Length == 2));
        Assert.False(BattleDataHolder.ReConnectFlag);
        Exit();
        Assert.Null(GameObject.Find("ObservableDisposer"));
    }

    /// <summary>Reads a skill command and tells what it read: skill.level, attacker, defender, num, the hits
    /// (attacker>defender/flag/num), the summons, the units named, where it stopped, and whether it flashes.</summary>
    private sealed class Skill : SkillCommand
    {
        /// <summary>
        /// The role map passed in is empty, so the result rests only on the parsed entries, the
        /// summons and actionRoleSet.
        /// </summary>
        public string Read(string action)
        {
            int i = 0;
            Parse(action.Split('|'), ref i, new Dictionary<int, BattleRole>());
            CommandEntry t = topEntry;
            return $"{t.SkillId}.{t.SkillLevel} {t.attackerIndex} {t.defenderindex} {t.num}|"
                + string.Join(",", t.EntryList.Select(e => $"{e.attackerIndex}>{e.defenderindex}/{(int)e.CommandFlag}/{e.num}{(e.IsGuardBreak ? "!" : "")}"))
                + "|" + string.Join(",", t.SummonList?.Select(s => s.index + s.name) ?? new string[0])
                + "|" + string.Join(",", actionRoleSet.OrderBy(r => r)) + $"|{i}|{CheckShineBack()}";
        }
    }

    /// <summary>
    /// Skill codes are hex with the level in the last four digits, so 150001 is skill 21 level 1
    /// and 3EF0001 is skill 1007 level 1. Amounts such as 14 are hex as well and read as 20. In the
    /// second case, unit 1 hits 10 for 20 with flag 1 and hits 11 for 2 with flag 5; only that case
    /// flashes.
    /// </summary>
    [Theory]
    [InlineData("BJ|C0001|5|1|2|1E", "12.1 2 0 30|||2|5|False")]
    [InlineData("BJ|150001|0|0|1|A|1|14|64|0|0|B|5|2|3|FF", "21.1 1 0 0|1>10/1/20,1>11/5/2||1,10,11|14|True")]
    [InlineData("BJ|150003|0|0|1|A|1|14|FF", "21.3 1 0 0|1>10/1/20||1,10|7|False")]
    [InlineData("BJ|200001|0|0|1|A|2|B|0|FF", "32.1 1 0 0|1>10/2/-1,1>11/0/-1||1,10,11|8|False")]
    [InlineData("BJ|320001|0|0|4|FF", "50.1 4 0 0|||4|4|False")]
    [InlineData("BJ|480001|0|0|1|A|1|14|B|2|5|6|2|C|1|3|FF", "72.1 1 0 0|1>10/1/20,1>11/2/5,2>12/1/3||1,2,10,11,12|15|False")]
    [InlineData("BJ|480001|0|0|1|A|2|14|FF", "72.1 1 0 0|1>10/2/20||1,10|7|False")]
    [InlineData("BJ|5D0001|0|0|1|F|%E5%B0%8F|3E8|1|64|64|A|A|0|FF", "93.1 1 0 0||15小|1,15|13|False")]
    [InlineData("BJ|620001|0|0|0|1|A|2|FF", "98.1 1 0 0|1>10/2/-1||1,10|7|False")]
    [InlineData("BJ|620001|0|0|8|1|A|B|FF", "98.1 1 0 0|1>10/0/-1,1>11/0/-1||1,10,11|7|False")]
    [InlineData("BJ|3EF0001|0|2|A|7", "1007.1 2 10 7|||2,10|5|False")]
    [InlineData("BJ|10001|0|s1|2|A|1|14|FF", "1.1 2 0 0|2>10/1/20||2,10|7|False")]
    [InlineData("BJ|10001|0|0|2|A|1|14|3|B|9|5|FF", "1.1 2 0 0|2>10/1/20,3>11/9/5||2,3,10,11|11|False")]
    [InlineData("BJ|10001|0|s0|1|A|3|14|6|FF", "1.1 1 0 0|1>10/3/20||1,6,10|8|False")]
    [InlineData("BJ|510001|0|s0|1|A|1|14|5|B|9|2|FF", "81.1 1 0 0|1>10/1/20,1>11/9/2||1,10,11|11|False")]
    [InlineData("BJ|5E0001|0|s0|1|A|1|14|1|FF", "94.1 1 0 0|1>10/1/20||1,10|8|False")]
    [InlineData("BJ|50001|0|s0|1|A|1|14|FF", "5.1 1 0 0|1>10/1/20!||1,10|7|False")]
    public void EachSkillReadsItsOwnLayout(string action, string read)
    {
        Assert.Equal(read, new Skill().Read(action));
    }
}
