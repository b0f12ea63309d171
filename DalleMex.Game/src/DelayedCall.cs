using DG.Tweening;

/// <summary>
/// Calls back after a delay in game time.
/// </summary>
public static class DelayedCall
{
    public static Tween To(System.Action callback, float delay)
    {
        return DOVirtual.DelayedCall(delay, () => callback());
    }
}
