using System.Collections.Generic;
using Hotfix.Core;
using UnityEngine;

/// <summary>
/// The battle's shared state and its traffic: the events between the battle and its panels, the input
/// sent for the acting account, and each account's auto-battle actions (attack until the server sends them).
/// </summary>
public partial class BattleManager
{
    public readonly MEvent<BATTLE_TYPE_EVENT, object> OnEvent = new MEvent<BATTLE_TYPE_EVENT, object>();
    /// <summary>Per account: whether it chose a tech or an item this round.</summary>
    public readonly Dictionary<string, bool> PlayerActionMagics = new Dictionary<string, bool>();
    /// <summary>Per account: Config[0] and [1] are the player's two auto actions, PetConfig[i] that of pet slot i.</summary>
    public readonly Dictionary<string, Proto_AutoConfig> PlayerAutoConfigs = new Dictionary<string, Proto_AutoConfig>();

    public FightProcessFlag FightProcessFlag { get; set; }
    public bool IsAutoBattle { get; set; }
    public bool CmdRunningFlag { get; set; }
    public IList<Proto_BattleChar> BattleChars { get; set; } = new List<Proto_BattleChar>();
    /// <summary>The role index of the acting player.</summary>
    public int PlayerIndex { get; set; }
    public float BattleTimeScale { get; set; } = 1f;
    public int RoundRemainTime { get; set; }

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_BATTLE_AUTO_CONFIG_FUNC, OnAutoConfig);
        PlayerDataHolder.OnPlayerDataChanged += AddAutoConfig;
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_BATTLE_AUTO_CONFIG_FUNC);
        PlayerDataHolder.OnPlayerDataChanged -= AddAutoConfig;
    }

    private void AddAutoConfig(string uid)
    {
        if (!PlayerAutoConfigs.ContainsKey(uid))
            PlayerAutoConfigs[uid] = new Proto_AutoConfig { Uid = uid, Config = { new Proto_BattleConfig(), new Proto_BattleConfig() } };
    }

    private void OnAutoConfig(byte[] data)
    {
        foreach (Proto_AutoConfig config in NetManager.ReadMsg<Proto_SC_AutoConfig>(data).Players)
            PlayerAutoConfigs[config.Uid] = config;
    }

    /// <summary>The auto action of kind 1 (a pet, by slot) or else of the player (by number); null if none.</summary>
    public Proto_BattleConfig GetAutoConfig(string uid, int kind, short index)
    {
        if (!PlayerAutoConfigs.TryGetValue(uid, out Proto_AutoConfig config))
            return null;
        IList<Proto_BattleConfig> list = kind == 1 ? config.PetConfig : config.Config;
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public void BattleLog(string text)
    {
        Debug.Log("battle: " + text);
    }

    /// <summary>Sends the acting account's input; during a replay the record answers instead of the server.</summary>
    public void SendBattleCommond(string command)
    {
        BattleRelpayManager replay = Manager<BattleRelpayManager>.Instance;
        if (replay.rePlayBattle)
        {
            replay.NextReplayRound();
            return;
        }
        var msg = new Proto_CS_BattleCommand { Uid = BattleDataHolder.CurrentAccount ?? "", Command = command, Round = replay.nowRound };
        replay.battleCommondList.Add(msg);
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_BATTLE_COMMAND_FUNC, msg);
    }

    /// <summary>Tells the server the client is back on the map after that battle.</summary>
    public void SendEnvirOnment(int battleIndex)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_BATTLE_ENVIRONMENT_FUNC, new Proto_CS_Environment { BattleIndex = battleIndex });
    }

    public bool IsPlayerSide(EntrySide side)
    {
        return side == BattleDataHolder.battlePlayerUnitSide;
    }

    /// <summary>A pet stands five places from its owner within the owner's ten: 2 pairs with 7, 13 with 18.</summary>
    public int GetBattlePetIndex()
    {
        return PlayerIndex % 10 < 5 ? PlayerIndex + 5 : PlayerIndex - 5;
    }

    /// <summary>Puts the player back on the cell the server last placed it on.</summary>
    public void CheckMapPos()
    {
        CharacterEntity player = Manager<PlayerManager>.Instance.playerEntity;
        if (player != null && player.location != PlayerDataHolder.location)
            player.SetLocation(PlayerDataHolder.location);
    }
}
