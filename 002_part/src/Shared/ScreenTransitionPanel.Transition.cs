using System;
using System.Collections;
using SK.UI.Transition;
using UnityEngine;

/// <summary>
/// The cover over the screen while it changes between the map and the battle: a FRONT screen effect opens
/// it, a BACK one closes it; it is Displayed once faded in. DoTransition plays a transition over it.
/// </summary>
public partial class ScreenTransitionPanel : PlainPanel
{
    private const float FadeTime = 0.2f;
    private float m_Shown;

    public ScreenTransitionPanel() : base(EUILayer.Error)
    {
    }

    public TransitionDirection Direction { get; private set; }

    public static void OnScreenEffect(SCREEN_EFFECT_TYPE type)
    {
        ScreenTransitionPanel panel = UIManager.GetUIPanel<ScreenTransitionPanel>();
        if (type == SCREEN_EFFECT_TYPE.BATTLE_ENTER_BACK || type == SCREEN_EFFECT_TYPE.BATTLE_OUT_BACK)
            panel.Close();
        else if (panel.gameObject == null)
            panel.Open();
    }

    protected override void OnShow()
    {
        m_Shown = 0;
        NeedUpdate = true;
    }

    protected override void Update()
    {
        m_Shown += Time.deltaTime;
        if (m_Shown < FadeTime)
            return;
        eUIState = EUIState.Displayed;
        NeedUpdate = false;
    }

    public IEnumerator DoTransition<T>(TransitionDirection direction, Action onComplete) where T : Transition, new()
    {
        Direction = direction;
        yield return new WaitForSeconds(new T().Duration);
        onComplete?.Invoke();
    }

    /// <summary>Captures the screen as drawn at the end of the frame.</summary>
    public static IEnumerator DrawCaptureTextureEffectless()
    {
        yield return new WaitForEndOfFrame();
        captureTextureWhite = new Texture2D(Screen.width, Screen.height);
    }
}

namespace SK.UI.Transition
{
    public enum TransitionDirection
    {
        In,
        Out
    }

    public abstract class Transition
    {
        public virtual float Duration => 0.3f;
    }

    /// <summary>Blocks that cross the screen.</summary>
    public class CrossBlocks : Transition
    {
    }
}
