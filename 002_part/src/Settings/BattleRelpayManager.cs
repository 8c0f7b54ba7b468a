/// <summary>The battle record; RepareBattle asks the server to repair the character's broken battle.</summary>
public partial class BattleRelpayManager : Manager<BattleRelpayManager>
{
    public void RepareBattle()
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_REPAIR_BATTLE_FUNC, new Proto_CS_RepairBattle());
    }
}
