/*
 * A torch that a hot coal can light and that, while lit, throws coals from a pool of child coals
 * toward a launch point. Lighting fades the light in, plays the fire effect and sound, and
 * activates the linked puzzle gate. Any coal touching this trigger lights it if unlit and is sent
 * into its shrink. The torch's own collider is switched off around each throw, which keeps a coal
 * spawned at _SpawnSpot from hitting this trigger straight away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PC;

public class pcDungeonTwo_TorchBehavior : MonoBehaviour
{
    public ParticleSystem _FireParticle;
    public CAudioClipList _TorchSound;
    bool _Lit = false;
    public bool _StartLit = false;
    public Light _Light;
    float _MaxLightIntesity;
    public Transform _LaunchSpot;
    public Transform _SpawnSpot;
    public bool _EmitRocks = true;

    /// <summary>
    /// The delay between throws is drawn again from 5 to 15 seconds after every throw.
    /// </summary>
    float _SpawnTimeMin = 5f;
    float _SpawnTimeMax = 15f;
    float _SpawnTime = 10f;
    float _SpawnClock = 0f;
    Collider _myCollider;

    public Transform _HotCoalHolder;
    pcDungeonTwo_CoalBehavior[] _HotCoals;
    pcDungeonTwo_CoalBehavior _CurrentCoal;

    public pcDungeon_PuzzleGate _myPuzzleGate;

    void Start()
    {
        _myCollider = GetComponent<Collider>();
        _SpawnTime = Random.Range(_SpawnTimeMin, _SpawnTimeMax);
        // The intensity set in the scene is stored as the fade-in target before an unlit torch
        // zeros it.
        _MaxLightIntesity = _Light.intensity;

        if(_StartLit)
		{
            _FireParticle.Play();
            _Lit = true;
            _Light.enabled = true;
        }
        else
		{
            _Light.intensity = 0f;
            _Light.enabled = false;
        }

        // Every coal under the holder starts inactive and hidden; this array is the pool that
        // FindNextCoalToSpawn searches.
        _HotCoals = _HotCoalHolder.GetComponentsInChildren<pcDungeonTwo_CoalBehavior>();
        for(int i = 0; i < _HotCoals.Length; i++)
		{
            _HotCoals[i].IsActive = false;
            _HotCoals[i].gameObject.SetActive(false);
		}
    }

    void Update()
    {
        if (_Lit)
        {
            if (_EmitRocks)
            {
                _SpawnClock += Time.deltaTime;
                if (_SpawnClock > _SpawnTime)
                {
                    _SpawnTime = Random.Range(_SpawnTimeMin, _SpawnTimeMax);
                    _SpawnClock = 0f;
                    StartCoroutine(SpawnCoalRoutine());
            }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        pcDungeonTwo_CoalBehavior coal = other.GetComponent<pcDungeonTwo_CoalBehavior>();
        if (coal != null)
        {
            if (!_Lit)
            {
                LightFire();
            }
            coal.ShrinkAndGoAway();
        }
    }

    public void LightFire()
    {
        // With no fire particle assigned, nothing happens, not even the gate activation.
        if (_FireParticle != null)
        {
            // A short first delay makes a freshly lit torch throw its first coal about 1.5 seconds
            // after lighting.
            _SpawnTime = 1.5f;
            _Lit = true;
            _Light.enabled = true;
            StartCoroutine(FadeLightIn());
            _FireParticle.Play();
            _TorchSound.Play();
            if(_myPuzzleGate != null)
			{
                _myPuzzleGate.ActivateGate();
			}
        }
    }

    IEnumerator FadeLightIn()
    {
        float clock = 0f;
        while(clock < 1)
        {
            clock += Time.deltaTime;
            // Reaches full intensity after about one second of frames.
            _Light.intensity = Mathf.Lerp(0f, _MaxLightIntesity, clock);
            yield return null;
        }
    }

    void SpawnHotCoal()
	{
        FindNextCoalToSpawn();

        if (_CurrentCoal == null)
		{
            return;
		}

        _CurrentCoal.gameObject.SetActive(true);

        // Horizontal direction to the launch spot plus 3 units up; its length as well as its
        // direction sets the launch speed, e.g. a spot 2 units away gives sqrt(4 + 9) ≈ 3.6.
        Vector3 flattendTargetDirection = _LaunchSpot.position - transform.position;
        flattendTargetDirection.y = 0;
        flattendTargetDirection += Vector3.up * 3f;

        _CurrentCoal.transform.position = _SpawnSpot.position;
        _CurrentCoal.transform.rotation = Quaternion.identity;

        Rigidbody rigidbody = _CurrentCoal.GetComponent<Rigidbody>();
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        // VelocityChange applies these values straight to velocity, ignoring mass.
        rigidbody.AddTorque(Vector3.right * 10f, ForceMode.VelocityChange);
        rigidbody.AddForce(flattendTargetDirection, ForceMode.VelocityChange);
	}

    void FindNextCoalToSpawn()
    {
        for(int i = 0; i < _HotCoals.Length; i++)
        {
            // A coal is free only when neither flag is set; InitializeRock claims it before it is
            // enabled. If every coal is busy, _CurrentCoal ends null and no coal is thrown.
            if(!_HotCoals[i].IsActive && !_HotCoals[i].IsInUse)
            {
                _CurrentCoal = _HotCoals[i];
                _HotCoals[i].InitializeRock();
                return;
            }
        }
        _CurrentCoal = null;
    }

    IEnumerator SpawnCoalRoutine()
    {
        _myCollider.enabled = false;
        // Waits one frame with the collider off before spawning.
        yield return null;
        SpawnHotCoal();
        yield return new WaitForSeconds(1f);
        _myCollider.enabled = true;
    }
}
