using UnityEngine;

/// <summary>Plays a numbered animation (blank art: it keeps which one and whether it plays).</summary>
public partial class SimpleAnimator : MonoBehaviour
{
    public uint curAnimId { get; private set; }
    public bool IsPlaying { get; private set; }
    public bool Loop { get; private set; }

    public void SetAnim(uint animId)
    {
        curAnimId = animId;
        IsPlaying = false;
    }

    public void PlayFirstAnim(bool loop)
    {
        Loop = loop;
        IsPlaying = true;
    }

    public void Reset()
    {
        curAnimId = 0;
        IsPlaying = false;
    }
}
