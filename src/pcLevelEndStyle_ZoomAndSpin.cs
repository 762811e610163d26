/*
 * Drives the camera for the ZoomAndSpin end style and needs pcLevelEndSequence on the same
 * GameObject. Start parks that component's virtual camera at priority 0 and zoomed out.
 * TriggerEndSequence raises its priority, calls TriggerSparkleWave after 1s, then spends _SpinTime
 * easing the FOV inward and optionally spinning the camera anchor, and finally calls
 * TriggerWiggleWave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pcLevelEndStyle_ZoomAndSpin : MonoBehaviour
{
    pcLevelEndSequence _LevelEndSequence;

    public float _FovZoomIn = 30f;
    public float _FovZoomOut = 50f;
    /// <summary>
    /// Degrees added to the anchor's starting Y angle; 720 is two full turns.
    /// </summary>
    public float _Rotation = 720f;
    public float _SpinTime = 5f;
    private bool _EnableSpin = true;
    float _YRotation;
    float _StartingRotation;

    public AnimationCurve _EaseCurve;

    // Start is called before the first frame update
    void Start()
    {
        _LevelEndSequence = GetComponent<pcLevelEndSequence>();
        _LevelEndSequence._VirtualCamera.Priority = 0;
        _LevelEndSequence._VirtualCamera.m_Lens.FieldOfView = _FovZoomOut;

        _StartingRotation = _LevelEndSequence._CameraAnchor.localRotation.eulerAngles.y;
    }

    public void TriggerEndSequence()
    {
        // Read at trigger time with a default of true; when off, the zoom still runs and only the
        // rotation is skipped.
        _EnableSpin = pcConfig.Instance.GetBool("GAME.EndLevelSpinEnabled", true);
        StartCoroutine(ZoomAndSpinSequence());
    }

    IEnumerator ZoomAndSpinSequence()
    {
        // 1000 is far above the 0 set in Start, so this camera takes over.
        _LevelEndSequence._VirtualCamera.Priority = 1000;

        yield return new WaitForSeconds(1f);

        _LevelEndSequence.TriggerSparkleWave();

        yield return new WaitForSeconds(2f);

        // Spin continually during this whole sequence
        float clock = 0;
        float time = _SpinTime;
        while (clock < 1)
        {
            clock += Time.deltaTime / time;
            if(_EnableSpin)
            {
                // Example: a starting angle of 90 with _Rotation 720 eases from 90 to 810 as the
                // curve goes from 0 to 1.
                _YRotation = Mathf.Lerp(_StartingRotation, _Rotation + _StartingRotation, _EaseCurve.Evaluate(clock));
                _LevelEndSequence._CameraAnchor.localRotation = Quaternion.Euler(0f, _YRotation, 0f);
            }
            _LevelEndSequence._VirtualCamera.m_Lens.FieldOfView = Mathf.Lerp(_FovZoomOut, _FovZoomIn, _EaseCurve.Evaluate(clock));
            yield return null;
        }

        // Reached about 3s plus _SpinTime after the trigger.
        _LevelEndSequence.TriggerWiggleWave();
    }
}
