// Disable gameObjects after a delay when starting on the first frame (useful for MovingPlatform origin/destination GameObjects)

using UnityEngine;

public class CDeactivateGameObjectsOnAwake : MonoBehaviour
{
    public enum EDelayType
    {
        Time,
        Frames
    }

    public GameObject[] _GameObjects;

    public EDelayType _Type = EDelayType.Time;
    /// <summary>
    /// Counted down in place by Update; a time delay of 0 or less fires on the first Update.
    /// </summary>
    public float _TimeDelay;
    /// <summary>
    /// With Frames, a value of 1 or less fires on the first Update and 3 fires on the third.
    /// </summary>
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
        for (int i = 0; i < _GameObjects.Length; ++i)
        {
            if (_GameObjects[i] != null)
            {
                _GameObjects[i].SetActive(false);
            }
        }

        // Disabling this component stops Update, so the objects are switched off only once.
        enabled = false;
    }
}
