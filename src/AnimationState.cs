/*
 * Serialized settings for one legacy animation phase (curve, duration, speed, start delay,
 * triggerOnce and enter/exit events), plus a runtime flag set once the phase has run.
 */
using UnityEngine;
using UnityEngine.Events;

using Alvitec.Toolset;



[System.Serializable, System.Obsolete("Use the new Alvitec.AnimationSystem")]
public sealed class AnimationState : ISerializationCallbackReceiver
{
    [CurveProperty]
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

    public float time = 1;
    public float speed = 1;
    public float delay = 0;

    public bool triggerOnce = false;

    public UnityEvent enterEvents;
    public UnityEvent exitEvents;


    bool triggered = false;
    YieldInstruction delayYield;


    public void OnBeforeSerialize()
    {
    }


    /// <summary>
    /// The delay wait is built only after deserialization, so delay changes made at runtime are not
    /// picked up; delayYield stays null when delay is 0.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if (delay > 0)
            delayYield = new WaitForSeconds(delay);
    }


    public bool HasDelay()
    {
        return delay > 0 ? true : false;
    }


    public YieldInstruction GetDelayYield()
    {
        return delayYield;
    }


    public void SetTriggered()
    {
        triggered = true;
    }


    public bool IsTriggered()
    {
        return triggered;
    }
}
