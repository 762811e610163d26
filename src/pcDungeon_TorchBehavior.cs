/*
 * Runs a torch that is lit by a hot coal entering its trigger. While lit and with _EmitRocks set,
 * it launches coals at random intervals from a pool of children under _HotCoalHolder. Lighting
 * fades the light in, starts the fire and its sound, and adds one activation to the linked puzzle
 * gate. Spawning switches the torch's own collider off for a moment so its new coal does not
 * trigger it.
 */
using PC;
using System;
using System.Collections;
using UnityEngine;

public class pcDungeon_TorchBehavior : MonoBehaviour
{
    public ParticleSystem _FireParticle;
    bool _Lit = false;
    public bool _StartLit = false;
    public Light _Light;
    float _MaxLightIntesity;

    public Transform _LaunchSpot;
    public Transform _SpawnSpot;

    float _SpawnClock = 0f;

    Collider _myCollider;

    // Sound
    public CAudioClipList _TorchSound;

    // Spawn Related
    public Transform _HotCoalHolder;
    pcDungeon_HotCoalBehavior[] _HotCoals;
    pcDungeon_HotCoalBehavior _CurrentCoal;

    // Puzzle Gate Related
    public pcDungeon_PuzzleGate _myPuzzleGate;

    //  Whether or not this torch automatically spawns coals.
    public bool _EmitRocks = true;

    float _SpawnTimeMin = 5f;
    float _SpawnTimeMax = 15f;
    float _SpawnTime = 10f;

    void Start()
    {
        _myCollider = GetComponent<Collider>();
        _SpawnTime = UnityEngine.Random.Range( _SpawnTimeMin, _SpawnTimeMax );

        // The intensity is captured before an unlit torch sets it to zero, so FadeLightIn has a
        // value to fade up to.
        _MaxLightIntesity = _Light.intensity;

        if( _StartLit)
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

        // Every pooled coal starts hidden and marked inactive, and SpawnHotCoal reuses these
        // instead of creating new ones.
        _HotCoals = _HotCoalHolder.GetComponentsInChildren<pcDungeon_HotCoalBehavior>();

        for( int i = 0; i < _HotCoals.Length; i++ )
        {
            _HotCoals[i].IsActive = false;
            _HotCoals[i].gameObject.SetActive( false );
        }
    }

    void Update()
    {
        if( !_Lit || !_EmitRocks ) { return; }

        _SpawnClock += Time.deltaTime;

        if( _SpawnClock > _SpawnTime )
        {
            _SpawnTime = UnityEngine.Random.Range( _SpawnTimeMin, _SpawnTimeMax );
            _SpawnClock = 0f;

            StartCoroutine( SpawnCoalRoutine() );
        }
    }
    
    void OnTriggerEnter( Collider other )
    {
        pcDungeon_HotCoalBehavior coal = other.GetComponent<pcDungeon_HotCoalBehavior>();

        if( coal != null )
        {
            // An already lit torch still removes the coal but does not call LightFire again, so
            // through this path each torch counts only once toward the gate.
            if( !_Lit ) { LightFire(); }

            coal.ShrinkAndGoAway();
        }
    }

    public void LightFire()
    {
        if( _FireParticle != null )
        {
            // The spawn clock stays at zero while the torch is unlit, so the first coal comes 1.5
            // s after lighting. Each later wait is redrawn between 5 and 15 s.
            _SpawnTime = 1.5f;

            _Lit = true;
            _Light.enabled = true;

            StartCoroutine( FadeLightIn() );

            _FireParticle.Play();
            _TorchSound.Play();

            if( _myPuzzleGate != null ) { _myPuzzleGate.ActivateGate(); }
        }
    }

    IEnumerator FadeLightIn()
    {
        float clock = 0f;

        // The clock advances by one per second, so the light reaches full intensity in about one
        // second.
        while (clock < 1f)
        {
            clock += Time.deltaTime;
            _Light.intensity = Mathf.Lerp( 0f, _MaxLightIntesity, clock );

            yield return null;
        }
    }

    void SpawnHotCoal()
    {
        FindNextCoalToSpawn();

        if( _CurrentCoal == null ) { return; }

        _CurrentCoal.gameObject.SetActive( true );

        // This is the horizontal offset to _LaunchSpot, not normalized, plus 3 units up. A launch
        // spot 2 units ahead gives an impulse of length about 3.6, so a farther spot throws
        // harder.
        Vector3 launchDir = _LaunchSpot.position - transform.position;
        launchDir.y = 0f;
        launchDir += Vector3.up * 3f;

        _CurrentCoal.transform.position = _SpawnSpot.position;
        _CurrentCoal.transform.rotation = Quaternion.identity;

        Rigidbody myRb = _CurrentCoal.GetComponent<Rigidbody>();

        myRb.velocity = Vector3.zero;
        myRb.angularVelocity = Vector3.zero;

        myRb.AddTorque( Vector3.right * 10f, ForceMode.Impulse );
        myRb.AddForce( launchDir, ForceMode.Impulse );
    }

    void FindNextCoalToSpawn()
    {
        // Picks the first coal whose IsActive is false. If every coal is active, it sets null and
        // SpawnHotCoal skips the spawn.
        for (int i = 0; i < _HotCoals.Length; i++ )
        {
            if( !_HotCoals[i].IsActive )
            {
                _CurrentCoal = _HotCoals[i];
                return;
            }
        }

        _CurrentCoal = null;
    }

    IEnumerator SpawnCoalRoutine()
    {
        //  Disable collider and wait two ticks so they don't count the coal as a collision.
        _myCollider.enabled = false;
        yield return null;

        SpawnHotCoal();

        yield return new WaitForSeconds( 1f );

        _myCollider.enabled = true;
    }
}
