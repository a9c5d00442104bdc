/*
 * Tags of the tweens a view plays by GetTweenWithTag (TweenBase.tag).
 */
public static class TweenTag
{
    public const int Appear = 1;
    public const int Disappear = 2;
}
