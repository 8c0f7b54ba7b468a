// Stand-in for the DOTween plug-in's SpriteRenderer shortcut: a colour tween on the frame loop.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions43
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => DOTween.Make(target, () => target.color, c => target.color = c, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
    }
}
