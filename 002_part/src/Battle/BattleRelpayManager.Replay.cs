using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using UnityEngine;

/// <summary>
/// The record of the live battle (its packets by round and the input sent), its upload, and the replay of
/// a record the server sends: the stored packets go to the battle's own callbacks, one round each time the
/// battle asks for input.
/// </summary>
public partial class BattleRelpayManager
{
    public bool rePlayBattle;
    public int nowRound;
    public readonly Dictionary<int, byte[]> roundCharInfo = new Dictionary<int, byte[]>();
    public readonly Dictionary<int, byte[]> roundActionInfo = new Dictionary<int, byte[]>();
    public readonly Dictionary<int, byte[]> roundBattlePlayerInfo = new Dictionary<int, byte[]>();
    public readonly List<Proto_CS_BattleCommand> battleCommondList = new List<Proto_CS_BattleCommand>();
    public int isBattleEnd;
    public byte[] createBattleInfo;
    public BATTLE_TYPE realBattleType;
    public bool stopCommand;
    private readonly Queue<int> m_ReplayRounds = new Queue<int>();

    private static BattleProcesser Processer => MonoSingleton<GameManagerHotfix>.instance.battleProcesser;

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_REPLAY_FUNC, OnReplay);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_REPLAY_FUNC);
    }

    private IEnumerable<int> Rounds()
    {
        return roundBattlePlayerInfo.Keys.Union(roundCharInfo.Keys).Union(roundActionInfo.Keys).OrderBy(r => r);
    }

    private static ByteString Bytes(Dictionary<int, byte[]> packets, int round)
    {
        return packets.TryGetValue(round, out byte[] data) ? ByteString.CopyFrom(data) : ByteString.Empty;
    }

    public void SendBattleData()
    {
        var record = new Proto_BattleRecord { Create = ByteString.CopyFrom(createBattleInfo ?? new byte[0]), End = isBattleEnd, Commands = { battleCommondList } };
        foreach (int round in Rounds())
            record.Rounds.Add(new Proto_BattleRound { Round = round, Player = Bytes(roundBattlePlayerInfo, round), Char = Bytes(roundCharInfo, round), Action = Bytes(roundActionInfo, round) });
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_BATTLE_UPLOAD, record);
    }

    private void OnReplay(byte[] data)
    {
        var record = NetManager.ReadMsg<Proto_BattleRecord>(data);
        CleanReplayData();
        foreach (Proto_BattleRound round in record.Rounds)
        {
            if (!round.Player.IsEmpty) roundBattlePlayerInfo[round.Round] = round.Player.ToByteArray();
            if (!round.Char.IsEmpty) roundCharInfo[round.Round] = round.Char.ToByteArray();
            if (!round.Action.IsEmpty) roundActionInfo[round.Round] = round.Action.ToByteArray();
        }
        battleCommondList.AddRange(record.Commands);
        isBattleEnd = record.End;
        createBattleInfo = record.Create.ToByteArray();
        foreach (int round in Rounds()) m_ReplayRounds.Enqueue(round);
        rePlayBattle = true;
        Processer.OnCreateBattleCallback(createBattleInfo);
        FeedRound();
    }

    /// <summary>Hands over the next round's player and status packets; past the last round the battle ends.</summary>
    private void FeedRound()
    {
        if (m_ReplayRounds.Count == 0)
        {
            BattleDataHolder.forceQuitBattle = true;
            return;
        }
        nowRound = m_ReplayRounds.Dequeue();
        if (roundBattlePlayerInfo.TryGetValue(nowRound, out byte[] player)) Processer.OnCommandPlayerCallback(player);
        if (roundCharInfo.TryGetValue(nowRound, out byte[] chars)) Processer.OnCommandCharCallback(chars);
    }

    /// <summary>The replay's answer to a round's input: that round's action, then the next round.</summary>
    public void NextReplayRound()
    {
        if (roundActionInfo.TryGetValue(nowRound, out byte[] action)) Processer.OnCommandActionCallback(action);
        FeedRound();
    }

    /// <summary>Logs the input the current account sent in this round of the record.</summary>
    public void PrintBattleCommont()
    {
        foreach (Proto_CS_BattleCommand command in battleCommondList)
            if (command.Round == nowRound && command.Uid == BattleDataHolder.CurrentAccount)
                Debug.Log("replay: " + command.Uid + " " + command.Command);
    }

    public void CleanReplayData()
    {
        nowRound = 0;
        roundCharInfo.Clear();
        roundActionInfo.Clear();
        roundBattlePlayerInfo.Clear();
        battleCommondList.Clear();
        m_ReplayRounds.Clear();
        isBattleEnd = 0;
        createBattleInfo = null;
    }
}

/// <summary>The watch mode's bullet comments waiting to scroll over the battle.</summary>
public class BattleWatchManager : Manager<BattleWatchManager>
{
    public readonly Queue<string> m_BulletQue = new Queue<string>();
}
