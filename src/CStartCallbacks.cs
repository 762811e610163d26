// Takes UnityEvents and calls them on the first frame, useful for using gameobjects with a delay I.E. doors with required animations

using UnityEngine;
using UnityEngine.Events;

public class CStartCallbacks : MonoBehaviour
{
    public enum EDelayType
    {
        Time,
        Frames
    }

    public UnityEvent _CallBacks;
    public EDelayType _Type = EDelayType.Time;
    public float _TimeDelay;
    public int _FrameDelay;

    void Start()
    {
        // Logs an error naming the object's hierarchy path every time Start runs.
        Debug.LogError("CStartCallbacks is used but it can BREAK, remove it from: " + K.Unity.GetHierarchicalName(gameObject) + "\nUnityEvents are stupid and unreliable so don't use them >:(");

        // With a zero delay the callbacks run here, and disabling the component keeps Update from
        // running them again.
        if ((_Type == EDelayType.Time && _TimeDelay == 0f) || (_Type == EDelayType.Frames && _FrameDelay == 0))
        {
            DoTheThang();
        }
    }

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
            // A frame delay of 2 fires on the second Update; a time delay counts down by each
            // frame's deltaTime.
            _FrameDelay -= 1;
            if (_FrameDelay <= 0)
            {
                DoTheThang();
            }
        }
    }

    /////////////////////
    //Internal Functions/
    /////////////////////
    protected void DoTheThang()
    {
        _CallBacks.Invoke();
        // Disabling stops Update, so the events are not invoked again on the next frame.
        enabled = false;
    }
}
