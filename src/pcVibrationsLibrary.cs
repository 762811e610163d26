/*
 * Scene singleton exposing, through Instance, vibration definitions and tuning values: swoop
 * magnitude and fade, and wall-hit magnitude, speed and fade time.
 */
using UnityEngine;

public class pcVibrationsLibrary : MonoBehaviour 
{
    [Header("Custom Vibrations")]
    public pcVibrationsDefinition _TestVibrations;
    public pcVibrationsDefinition _LevelEndedVibrations;
    public pcVibrationsDefinition _PlayerHitByBroomVibraiton;

    [Header("Persistent Swoop vibration")]
    public float _Swoop_Magnitude = 0.1f;
    public float _Swoop_FadeTime = 0.1f;

    [Header("wall bounce vibrations")]
    public float _PlayerHitWall_MagnitudeMax = 1.0f;
    public float _PlayerHitWall_SpeedMax = 5.0f;
    public float _PlayerHitWall_FadeTime = 0.5f;

    protected static pcVibrationsLibrary sInstance;

    public static pcVibrationsLibrary Instance
    {
        get
        {
            // Null until Awake runs and after the instance is destroyed, since there is no lazy
            // lookup.
            return sInstance;
        }
    }

    private void Awake()
    {
        // A later copy destroys its object immediately, so the first library's settings stay in
        // use.
        if (sInstance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            sInstance = this;
        }
        Debug.Log("pcVibrationsLibrary Created");
    }

    private void OnDestroy()
    {
        Debug.Log("pcVibrationsLibrary Destroying");

        if (sInstance == this)
        {
            sInstance = null;
        }
    }
}
