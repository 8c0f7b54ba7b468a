using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using UnityEngine;
using Xunit;
using static ClientHarness;
using E = BATTLE_TYPE_EVENT;
using T = B_TARGET;

/// <summary>A logged-in client (u1 main, u2) with its player on the map, recording the battle's events.</summary>
public abstract class BattleFixture : SettingsFixture
{
    protected readonly List<(E Type, object Arg)> m_Events = new List<(E, object)>();
    private int m_Seen;
    private readonly int m_Lines = Debug.Lines.Count;

    protected static BattleProcesser Processer => MonoSingleton<GameManagerHotfix>.instance.battleProcesser;
    protected static BattleManager Battle => Manager<BattleManager>.Instance;
    protected static BattleRole Role(int index) => BattleRoleContainer.BattleRoleDic[index];
    protected const T Enemy = T.WHO | T.IN_ENEMY | T.SORO;

    protected BattleFixture()
    {
        // u1 has skill 21 (tech 2 aimed at an enemy) in slot 0, and in pet slot 0 the server's fighting pet
        // with the fallback attack 73 (tech 0) and tech 1 (costs 5 MP).
        PlayerDataHolder.GetMagicDatasFromUid("u1")[0] = new MagicData { index = 0, skillId = 21, techs = new[] { null, null, Tech(21, 2) } };
        Assert.True(Engine.RunUntil(() => PlayerDataHolder.GetPlayerFromUid("u1") != null));
        SendPets(Pet(0, PetDepartureBattleStatus.Battle));
        MonoSingleton<MapManager>.instance.currentMapData.InitMazeMapData(20, 20);
        Manager<PlayerManager>.Instance.CreatePlayerEntity(new Vector2Int(3, 4));
        Battle.OnEvent.Add((type, arg) => m_Events.Add((type, arg)));
    }

    protected static Proto_PetInfo Pet(int index, PetDepartureBattleStatus status) =>
        new Proto_PetInfo { Index = index, DepartureBattleStatus = (int)status, Mp = 10, PetSkills = { Tech(73, 0), Tech(9, 1, 5) } };

    protected void SendPets(params Proto_PetInfo[] pets) =>
        m_Client.Send(LSSPROTO.LSSPROTO_PET_LIST_FUNC, new Proto_SC_PetList { KUid = "u1", Pets = { pets } });

    /// <summary>Player u1 at 0 with pet 5 against enemy 10 (and what is added).</summary>
    protected static Proto_BattleChar[] Units(params Proto_BattleChar[] more) =>
        new[] { Unit(0), Unit(5), Unit(10, level: 5) }.Concat(more).ToArray();

    protected static Proto_BattleChar Unit(int index, int level = 20, int time = 30) =>
        new Proto_BattleChar { Index = index, Hp = 100, MaxHp = 100, Mp = 50, MaxMp = 50, Level = level, CommondTime = time };

    protected static Proto_TechData Tech(int skill, int index, int fp = 0, T target = Enemy) =>
        new Proto_TechData { SkillId = skill, Index = index, Fp = fp, Target = (int)target, Use = true };

    /// <summary>The server's auto actions for u1: the player's two, and pet slot 0's.</summary>
    protected void AutoConfig(int player, int skill = 0, int tech = 0)
    {
        var config = new Proto_BattleConfig { Type = player, Skillindex = skill, Techindex = tech };
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_AUTO_CONFIG_FUNC, new Proto_SC_AutoConfig { Players = { new Proto_AutoConfig { Uid = "u1",
            Config = { config, config }, PetConfig = { new Proto_BattleConfig { Techindex = 1 } } } } });
    }

    protected void Create(BATTLE_TYPE type = BATTLE_TYPE.P_vs_E) =>
        m_Client.Send(LSSPROTO.LSSPROTO_CREATE_BATTLE_FUNC, new Proto_SC_CreateBattle { Result = (int)type, Index = 0, Field = 7, Battleindex = 3 });

    /// <summary>The server's round: u1's menu flags, the units and the status that lets all animate.</summary>
    protected void Round(int round, BP_FLAG flags, Proto_BattleChar[] units)
    {
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_COMMAND_PLAYER_FUNC, new Proto_SC_BattlePlayer { Player = { new Proto_BattlePlayer { Round = round, Index = 0, BpFlg = (int)flags, Uid = "u1" } } });
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_COMMAND_CHAR_FUNC, new Proto_SC_BattleChar { Chars = { units } });
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_COMMAND_STATUS_FUNC, new Proto_SC_BattleStatus { Status = new Proto_BattleStatus { Status = 0, Turn = round } });
    }

    /// <summary>Enters a battle and runs frames until the first round's input has begun.</summary>
    protected void Enter(BATTLE_TYPE type = BATTLE_TYPE.P_vs_E, BP_FLAG flags = BP_FLAG.PET, Proto_BattleChar[] units = null)
    {
        Create(type);
        Round(1, flags, units ?? Units());
        Assert.True(Engine.RunUntil(() => m_Events.Any(e => e.Type == E.ROUND)), "no round");
    }

    protected void Action(string str) => m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_COMMAND_ACTION_FUNC, new Proto_SC_BattleAction { Str = str });

    /// <summary>The server sends the action without frames running.</summary>
    protected void PushAction(string str) => m_Client.Server.Send((int)LSSPROTO.LSSPROTO_BATTLE_COMMAND_ACTION_FUNC, new Proto_SC_BattleAction { Str = str }.ToByteArray());

    /// <summary>Guard and no pet action: the input of the round is done.</summary>
    protected void EndInput()
    {
        Do(E.PLAYER_GUARD_OPERATION);
        Do(E.PLAYER_PET_TECH_OPERATION, new Proto_TechData { Index = -1 });
        Sent("G", "W|FF|FF");
    }

    protected void Exit()
    {
        m_Client.Send(LSSPROTO.LSSPROTO_BATTLE_COMMAND_EXIT_FUNC, new Proto_SC_BattleAction());
        Assert.True(Engine.RunUntil(() => !BattleDataHolder.IsInBattle));
    }

    protected static void Do(E type, object arg = null) => Battle.OnEvent.Dispatch(type, arg);

    protected static void ClickUnit(int index) => Host.PointerClick("BattleRole" + index);

    /// <summary>Asserts the battle commands the server got since the last call.</summary>
    protected void Sent(params string[] commands)
    {
        List<string> all = null;
        Engine.RunUntil(() => (all = m_Client.Server.Received.Where(f => f.Code == (int)LSSPROTO.LSSPROTO_BATTLE_COMMAND_FUNC)
            .Select(f => NetManager.ReadMsg<Proto_CS_BattleCommand>(f.Body).Command).ToList()).Count >= m_Seen + commands.Length, 60);
        Assert.Equal(commands, all.Skip(m_Seen));
        m_Seen = all.Count;
    }

    protected object[] Args(E type) => m_Events.Where(e => e.Type == type).Select(e => e.Arg).ToArray();

    public override void Dispose()
    {
        string[] exceptions = Debug.Lines.Skip(m_Lines).Where(l => l.StartsWith("exception")).ToArray();
        base.Dispose();
        BattleRoleContainer.Clear();
        BattleRoleContainer.AccountIndexDic.Clear();
        BattleDataHolder.IsInBattle = BattleDataHolder.forceQuitBattle = false;
        UIGroupLoader.ShownGroups.Clear();
        UIGroupLoader.ShownGroups.Add("Main");
        Assert.Empty(exceptions);
    }
}
