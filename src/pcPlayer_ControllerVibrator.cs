/*
 * Drives controller rumble from one vibration definition at a time, sampling its curves over
 * unscaled time each frame and writing motor strengths to the Rewired player. Settings come from
 * config keys for enabled state and strength, reread whenever the event system reports one of
 * those keys changed. Rumble is stopped when control is inactive, on pause, at level end (if
 * enabled) and on destroy. PlayVribration replaces any vibration in progress and restarts its
 * clock.
 */
using Rewired;
using System;
using UnityEngine;

public class pcPlayer_ControllerVibrator : MonoBehaviour, UnityEngine.EventSystems.IEventSystemHandler, IConfigSettingChanged
    , ILevelEndingEvent
{
    public bool _IsEnabled = true;
    public float _GlobalMul = 1.0f;
    /// <summary>
    /// Strength used when the config has no "GAME.VibrationsAmount" value.
    /// </summary>
    public float _DefaultConfigMul = 0.5f;

    protected pcVibrationsDefinition _CurrentVibration;
    /// <summary>
    /// -1 marks that no vibration is running.
    /// </summary>
    protected float _VibrationStartTime = -1;

    protected float _VibrationsMultiplier = 1;

    private pcVibrationsLibrary _VibLib;
    /// <summary>
    /// Decides whether the second motor is driven; stays 1 if no vibrating joystick is found.
    /// </summary>
    protected int _MotorCount = 1;

    [Header("Debug Log")]
    public bool _DebugLog = false;

    protected bool _ClearedVibsForPause = false;

    public bool _ClearOnLevelEnd = true;

    // Start is called before the first frame update
    private pcPlayer _myPlayer;
    void Start()
    {
        _myPlayer = GetComponent<pcPlayer>();
        _VibLib = pcVibrationsLibrary.Instance;

        pcEventSystem.Register<IConfigSettingChanged>(this);
        pcEventSystem.Register<ILevelEndingEvent>(this);

        // Get all the connected controllers
        if (_myPlayer.RewiredPlayer.controllers != null)
        {
            // Every vibrating joystick overwrites the count, so the last one in the list sets it.
            for (int i = 0; i < _myPlayer.RewiredPlayer.controllers.joystickCount; i++)
            {
                var joystick = _myPlayer.RewiredPlayer.controllers.Joysticks[i]; // get the Joystick
                if (!joystick.supportsVibration) continue;  // skip it

                _MotorCount = joystick.vibrationMotorCount;
                Debug.Log("pcPlayerCrow_ControllerVibrator started with controller " + joystick.id + ", motor count: " + joystick.vibrationMotorCount);
            }
        }

        UpdateSettingsFromConfig();
    }
    private void OnDestroy()
    {
        ClearAllVibrations();

        pcEventSystem.Unregister<IConfigSettingChanged>(this);
        pcEventSystem.Unregister<ILevelEndingEvent>(this);
    }

    // Update is called once per frame
    void Update()
    {
        // Disabled or zero-strength vibration skips all work, including the motor writes below.
        if (_VibrationsMultiplier <= 0 || !_IsEnabled)
            return;

        float leftMotorVal = 0;
        float rightMotorVal = 0;

        if (!pcEngineObject.Instance.ControllerActive)
        {
            ClearAllVibrations();
            return;
        }

        // While time is stopped the motors are cleared once, and the flag prevents calling
        // StopVibration every paused frame.
        if (Time.timeScale <= 0)
        {
            if (!_ClearedVibsForPause)
            {
                _ClearedVibsForPause = true;
                ClearAllVibrations();
            }
            return;
        }
        else
            _ClearedVibsForPause = false;

        if (_CurrentVibration != null)
        {
            // Normalised progress. Example: duration 0.5, started at 10.0, now 10.25 gives 0.5,
            // the curve's midpoint. Unscaled time keeps advancing during pause, so paused time
            // still counts toward the duration.
            float tVal = (Time.unscaledTime - _VibrationStartTime) / _CurrentVibration._Duration;
            if (tVal >= 1)
            {
                _CurrentVibration = null;
                _VibrationStartTime = -1;
            }
            else
            {
                // Curve value times the definition's and the config multipliers, clamped to 0..1
                // before the global multiplier is applied.
                var firstMotorVal = Mathf.Clamp01(_CurrentVibration._FirstCurve.Evaluate(tVal) * _CurrentVibration._FirstMultiplier * _VibrationsMultiplier);
                leftMotorVal += firstMotorVal;

                if (_MotorCount > 1)
                {
                    float secondMotorVal = 0;
                    // The definition can mirror the first motor onto the second instead of using
                    // its own curve.
                    if(_CurrentVibration._SecondUseFirstValues)
                    {
                        secondMotorVal = firstMotorVal;
                    }
                    else
                    {
                        secondMotorVal = Mathf.Clamp01(_CurrentVibration._SecondCurve.Evaluate(tVal) * _CurrentVibration._SecondMultiplier * _VibrationsMultiplier);
                    }

                    rightMotorVal += secondMotorVal;
                }

            }
        }

        // Runs every active frame, so once the vibration ends both motors are written as zero.
        _myPlayer.RewiredPlayer.SetVibration(0, leftMotorVal * _GlobalMul);

        if (_MotorCount > 1)
        {
            _myPlayer.RewiredPlayer.SetVibration(1, rightMotorVal * _GlobalMul);
        }
    }
    /// <summary>
    /// A new call always replaces the current vibration and restarts its timer; a definition marked
    /// disabled cancels whatever was playing.
    /// </summary>
    public void PlayVribration(pcVibrationsDefinition inV)
    {
        if (inV == null)
            return;

        if (!_IsEnabled)
            return;

        if (_DebugLog)
        {
            Debug.Log("Playing Vibration: " + inV.name);
        }
        _CurrentVibration = inV;

        if (!_CurrentVibration._Enabled)
        {
            _CurrentVibration = null;
            return;
        }

        _VibrationStartTime = Time.unscaledTime;
    }

    public bool IsPlayingVibration => _CurrentVibration != null;

    public void ClearAllVibrations()
    {
        _CurrentVibration = null;
        _VibrationStartTime = -1;

        _myPlayer.RewiredPlayer.StopVibration();
    }

    public void OnConfigSettingChanged( string inSetting )
    {
        // Case-insensitive match on the two vibration keys; other settings are ignored.
        if (inSetting.ToLower() != "GAME.VibrationsEnabled".ToLower() && inSetting.ToLower() != "GAME.VibrationsAmount".ToLower())
            return;

        UpdateSettingsFromConfig();

        if (!_IsEnabled || _VibrationsMultiplier <= 0)
            ClearAllVibrations();
    }

    private void UpdateSettingsFromConfig()
    {
        _IsEnabled = pcConfig.Instance.GetBool("GAME.VibrationsEnabled", _IsEnabled);

        _VibrationsMultiplier = pcConfig.Instance.GetFloat("GAME.VibrationsAmount", _DefaultConfigMul);

        // Strengths of 0.1 or below are treated as off, which also makes Update skip entirely.
        if (_VibrationsMultiplier <= 0.1f ) _VibrationsMultiplier = 0;

    }

    public void OnLevelEnding()
    {
        if( _ClearOnLevelEnd )
            ClearAllVibrations();
    }
}
