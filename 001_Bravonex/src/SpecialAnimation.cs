/*
 * Gives animations a SetSkip hook; the concrete SpecialAnimation ignores the call.
 */
using LanmeTia.Json;
using UnityEngine;

public class SpecialAnimation : SpecialAnimationBase
{
    public override void SetSkip( bool isSkip)
    {
    }
}

public abstract class SpecialAnimationBase : MonoBehaviour
{
    public abstract void SetSkip(bool isSkip);
}
