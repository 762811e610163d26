/*
 * Enables each listed Behaviour once, after _TimeDelay seconds or _FrameDelay Update calls
 * depending on _Type, then disables itself so Update stops.
 */
using UnityEngine;

public class CEnableComponentsOnAwake : MonoBehaviour
{
    public enum EDelayType
    {
        Time,
        Frames
    }

    public Behaviour[] _Components;

    public EDelayType _Type = EDelayType.Time;
    public float _TimeDelay;
    public int _FrameDelay;

    void Update()
    {
        if (_Type == EDelayType.Time)
        {
            _TimeDelay -= Time.deltaTime;
            if (_TimeDelay <= 0)
            {
                DoTheThang();
            }
        }
        else if (_Type == EDelayType.Frames)
        {
            // A frame delay of 2 enables on the second Update; 0 or 1 enables on the first.
            _FrameDelay -= 1;
            if (_FrameDelay <= 0)
            {
                DoTheThang();
            }
        }
    }

    //Internal

    protected void DoTheThang()
    {
        for (int i = 0; i < _Components.Length; ++i)
        {
            _Components[i].enabled = true;
        }

        enabled = false;
    }
}
