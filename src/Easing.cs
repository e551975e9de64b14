public static class Easing
{
    /// <summary>
    /// The smooth step curve: 0 at 0, 1 at 1, flat at both ends.
    /// </summary>
    public static float SmoothStep(float _t)
    {
        return _t * _t * (3f - 2f * _t);
    }
}
