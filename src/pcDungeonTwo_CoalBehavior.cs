/*
 * A pooled hot-coal rock that pulses its emission colour and, after a fixed lifetime, shrinks to
 * nothing and deactivates itself so its owner can reuse it. IsActive and IsInUse are the flags a
 * spawner checks to find a free coal: OnEnable and InitializeRock reset the rock and mark it
 * active, InitializeRock also claims it, and the end of the shrink clears both. ShrinkAndGoAway
 * starts that exit early.
 */
using UnityEngine;

public class pcDungeonTwo_CoalBehavior : MonoBehaviour
{
    [ColorUsage(true, true)]
    public Color _MinEmissive;
    [ColorUsage(true, true)]
    public Color _MaxEmissive;
    float _FadeTime = 1f;
    float _Clock;
    public AnimationCurve _EaseCurve;
    public MeshRenderer _MeshRenderer;

    /// <summary>
    /// Seconds after enabling before the shrink starts on its own.
    /// </summary>
    float _Lifetime = 6f;
    float _LifetimeClock = 0f;
    bool _Shrinking = false;
    float _ShrinkClock = 0f;
    Rigidbody _myRigidbody;
    int _DefaultLayer;

    bool _Active = false;
    bool _InUse = false;
    public bool IsInUse
    {
        get { return _InUse; }
        set { _InUse = value; }
    }
    public pcDungeon_TorchBehavior _myTorch;



    public bool IsActive
    {
        get { return _Active; }
        set { _Active = value; }
    }

    private void Awake()
    {
        _myRigidbody = GetComponent<Rigidbody>();
        _DefaultLayer = gameObject.layer;
    }

    void OnDisable()
	{
        _Active = false;
	}

    void Update()
    {
        FadeColor();
        TrackLifetime();
    }

    void TrackLifetime()
    {
        _LifetimeClock += Time.deltaTime;
        if(_LifetimeClock > _Lifetime)
        {
            ShrinkAndGoAway();
        }
        if(_Shrinking)
        {
            UpdateShrink();
        }
    }

    private void OnEnable()
    {
        _myRigidbody.useGravity = true;
        _LifetimeClock = 0f;
        _ShrinkClock = 0f;
        _Shrinking = false;
        gameObject.layer = _DefaultLayer;
        transform.localScale = Vector3.one;
        _Active = true;
    }

    public void InitializeRock()
	{
        _myRigidbody.useGravity = true;
        _LifetimeClock = 0f;
        _ShrinkClock = 0f;
        _Shrinking = false;
        gameObject.layer = _DefaultLayer;
        transform.localScale = Vector3.one;
        _Active = true;
        _InUse = true;
    }

    void FadeColor()
    {
        // PingPong bounces the clock between 0 and 1, so with _FadeTime 1 a full dark-bright-dark
        // cycle lasts two seconds; it uses Time.time, so every coal pulses in step.
        _Clock = Mathf.PingPong(Time.time * _FadeTime, 1f);
        Color eased = Color.Lerp(_MinEmissive, _MaxEmissive, _EaseCurve.Evaluate(_Clock));
        // Reading .material gives this renderer its own material instance, so the colour change
        // doesn't reach other objects sharing the asset.
        _MeshRenderer.material.SetColor("_EmissionColor", eased);
    }

    public void ShrinkAndGoAway()
    {
        if(_Shrinking)
        {
            return;
        }
        _Shrinking = true;
        // Moves to layer 14 while shrinking; OnEnable or InitializeRock restores the original
        // layer.
        gameObject.layer = 14;
    }

    void UpdateShrink()
	{
        // Doubling the time step makes the shrink last half a second.
        _ShrinkClock += Time.deltaTime * 2f;
        Vector3 lerpedscale = Vector3.Lerp(Vector3.one, Vector3.zero, _ShrinkClock);
        transform.localScale = lerpedscale;
        if(_ShrinkClock >= 1f)
		{
            _myRigidbody.velocity = Vector3.zero;
            _myRigidbody.angularVelocity = Vector3.zero;
            _Active = false;
            _InUse = false;
            gameObject.SetActive(false);
		}
	}
}
