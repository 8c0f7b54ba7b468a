using Hotfix.Core;

/// <summary>The game-wide events: entering the game, the beat that ticks once a frame, the screen's battle transitions, entering and leaving a battle.</summary>
public class EventCenter
{
    public readonly MEvent<ENRER_GAME_TYPE> EnrerGame = new MEvent<ENRER_GAME_TYPE>();
    public readonly MEvent UpdateBeat = new MEvent();
    public readonly MEvent<SCREEN_EFFECT_TYPE> ScreenEffect = new MEvent<SCREEN_EFFECT_TYPE>();
    public readonly MEvent EnterBattle = new MEvent();
    public readonly MEvent ExitBattle = new MEvent();
}

/// <summary>Reports the resource download's states to whoever shows them.</summary>
public class HotfixUpdateManager : Manager<HotfixUpdateManager>
{
    public readonly MEvent<HotfixUpdateState> StateChangeEvent = new MEvent<HotfixUpdateState>();

    public void ChangeState(EInnerUpdateState state, float progress, string msg)
    {
        StateChangeEvent.Dispatch(new HotfixUpdateState { State = state, CurProgress = progress, CurMsg = msg });
    }
}
