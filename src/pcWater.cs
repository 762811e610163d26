/*
 * Water volume. Objects that enter by collision or trigger are doused, soaked and sent
 * MsgTouchedWater, with a large or small splash. Non-kinematic, non-player rigidbodies entering
 * the trigger join a float list according to _FloatMode and pcWaterFloatable. FixedUpdate pushes
 * them upward until they rise at the maximum speed and damps their horizontal and angular motion;
 * trigger exit removes them. Start creates two splash pools and the splash sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcWater : MonoBehaviour
{
    public bool _IsFlatXZ = true;
    public bool _DouseFire = true;
    public bool _SoakWettables = true;

    [Header("Effect on Floatables")]
    public EFloatMode _FloatMode = EFloatMode.AllRigidBodies;
    [System.Serializable]
    public enum EFloatMode { None, AllRigidBodies, OnlyFloatables }
    /// <summary>
    /// Applied only while upward speed is below _FloatUpMaxSpeed, so bodies settle rising at about
    /// that speed.
    /// </summary>
    public float _FloatUpAcceleration = 15f;
    public float _FloatUpMaxSpeed = 1f;
    /// <summary>
    /// Mass-independent braking proportional to velocity, e.g. horizontal speed 2 with 0.3 gives
    /// −0.6 m/s².
    /// </summary>
    public float _FloatXZDampening = 0.3f;
    protected List<Rigidbody> _Floatables = new List<Rigidbody>();

    [Header("Effect on Player")]
    public bool _KnockPlayer = true;
    public float _KnockPlayerFactor = 0.5f;
    public float _KnockPlayerMinVerticalSpeed = 3f;

    [Header("Juice")]
    public bool _PlayCollisionJuice = true;
    PC.CGameObjectStaticPool _SplashPool;
    PC.CGameObjectStaticPool _SplashSmallPool;
    PC.CAudioClipList _SplashSFX = new PC.CAudioClipList();
    public float _SplashSFXVolume = 1f;
    /// <summary>
    /// Entered as a speed and squared in Start, e.g. 2 becomes 4, then compared against
    /// sqrMagnitude.
    /// </summary>
    public float _CollisionJuiceMinSpeed = 2f;  // squared
    void Start()
    {
        // Eight splashes per pool; when all are out, a spawned one is reused.
        _SplashPool = PC.CGameObjectStaticPool.AddPoolToGameObject(gameObject, pcPrefabLibrary.Instance._WaterSplashVFX, 8, true, true, PC.CGameObjectStaticPool.EFullBehvior.ReUseSpawned);
        _SplashSmallPool = PC.CGameObjectStaticPool.AddPoolToGameObject(gameObject, pcPrefabLibrary.Instance._WaterSplashSmallVFX, 8, true, true, PC.CGameObjectStaticPool.EFullBehvior.ReUseSpawned);

        if (_SplashSFX == null)
            _SplashSFX = new PC.CAudioClipList();
        _SplashSFX._Clips = pcPrefabLibrary.Instance._WaterSplashSFX;
        _SplashSFX._Volume = _SplashSFXVolume;
        _CollisionJuiceMinSpeed *= _CollisionJuiceMinSpeed;
    }

    public void FixedUpdate()
    {
        for (int i = 0; i < _Floatables.Count; ++i)
        {
            var rb = _Floatables[i];
            if (!rb)
            {
                // Decrementing i keeps the next element from being skipped after RemoveAt.
                _Floatables.RemoveAt(i--);
                continue;
            }
            if (!rb.useGravity)
            {
                _Floatables.Remove(rb);
            }

            if (!rb.gameObject.activeInHierarchy)
                continue;

            // dampening
            Vector3 velXZ = rb.velocity;
            velXZ.y = 0f;
            if (rb.velocity.y < _FloatUpMaxSpeed)
            {
                rb.AddForce(Vector3.up * _FloatUpAcceleration, ForceMode.Acceleration);
            }
            rb.AddForce(velXZ * -_FloatXZDampening, ForceMode.Acceleration);
            rb.AddTorque(rb.angularVelocity * -_FloatXZDampening, ForceMode.Acceleration);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Trigger colliders on the other object are ignored; the first contact's normal is passed
        // on.
        if (!isActiveAndEnabled || collision.collider.isTrigger)
            return;

        HandleCollisionEnter(collision.collider, collision.contacts[0].normal);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!isActiveAndEnabled || other.isTrigger)
            return;

        HandleCollisionEnter(other, Vector3.up);        

        if (_FloatMode == EFloatMode.None)
            return;

        // Kinematic bodies and the player never float. A pcWaterFloatable with _FloatOnWater off
        // opts out even in AllRigidBodies mode.
        if (other.attachedRigidbody && !other.attachedRigidbody.isKinematic && !other.gameObject.CompareTag("Player"))
        {
            var floatable = other.attachedRigidbody.gameObject.GetComponent<pcWaterFloatable>();
            if (floatable && !floatable._FloatOnWater)
                return;
            if (_FloatMode == EFloatMode.AllRigidBodies || floatable != null)
            {
                // Each entering collider adds an entry without a duplicate check, and each exit
                // removes one occurrence.
                _Floatables.Add(other.attachedRigidbody);
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody && _Floatables.Contains(other.attachedRigidbody))
        {
            _Floatables.Remove(other.attachedRigidbody);
        }
    }

    private void HandleCollisionEnter(Collider other, Vector3 inNormal)
    {
        // Nothing happens in the first 2 seconds after level load, so objects placed in water at
        // start are not soaked or splashed.
        if (Time.timeSinceLevelLoad < 2f)
            return;

        var isPlayer = other.CompareTag("Player");

        if (_DouseFire)
        {
            // Only components on the collider's own GameObject are found.
            var flammable = other.gameObject.GetComponent<pcFlammable>();
            if (flammable && flammable.IsInflamed)
            {
                flammable.Extinguish();
            }
        }
        if (_SoakWettables)
        {
            var wettable = other.gameObject.GetComponent<pcWettable>();
            if (wettable && !wettable.IsSoaked)
            {
                wettable.Soak();
            }
        }

        other.gameObject.SendMessage("MsgTouchedWater", this, SendMessageOptions.DontRequireReceiver);

        // Compares squared speeds: with min 2 (stored as 4), a body at speed 2.5 gives 6.25 and
        // gets the large splash.
        bool fastClimber = other.attachedRigidbody && other.attachedRigidbody.velocity.sqrMagnitude >= _CollisionJuiceMinSpeed;
        if (_PlayCollisionJuice && !pcCutscene.IsCutscenePlaying)
        {
            GameObject splashGO;
            if (isPlayer || fastClimber)
            {
                // Sound plays only with the large splash.
                _SplashSFX.Play3D(other.gameObject.transform.position);
                splashGO = _SplashPool.SpawnInactive();
                splashGO.transform.position = other.gameObject.transform.position;
            }
            else
            {
                splashGO = _SplashSmallPool.SpawnInactive();
                splashGO.transform.position = other.gameObject.transform.position + Vector3.up * 0.1f;
            }

            // SpawnInactive's result is checked before activating the particles.
            if (splashGO)
            {
                splashGO.SetActive(true);
                splashGO.GetComponent<ParticleSystem>().Play();
            }
        }
    }
}
