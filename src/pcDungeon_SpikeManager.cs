/*
 * Drives four groups of spike traps found under four transforms and raises them in a staggered
 * wave on a fixed cycle. Update counts a clock, and when it reaches four seconds it starts
 * StabSequence. StabSequence calls Stab on each group half a second apart, and Stab raises every
 * trap in that group and then lowers them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pcDungeon_SpikeManager : MonoBehaviour
{
    float _SpikeTime = 4f;
    public float _SpikeClock = 0f;

    float _StabTime = 0.25f;
    float _RestTime = 0.5f;

    //  Group 1
    public Transform _SpikeGroup1;
    pcDungeon_SpikeTrap[] _SpikeGroup1Spikes;

    //  Group 2
    public Transform _SpikeGroup2;
    pcDungeon_SpikeTrap[] _SpikeGroup2Spikes;

    //  Group 3
    public Transform _SpikeGroup3;
    pcDungeon_SpikeTrap[] _SpikeGroup3Spikes;

    //  Group 4
    public Transform _SpikeGroup4;
    pcDungeon_SpikeTrap[] _SpikeGroup4Spikes;

    void Start()
    {
        _SpikeGroup1Spikes = _SpikeGroup1.GetComponentsInChildren<pcDungeon_SpikeTrap>();
        _SpikeGroup2Spikes = _SpikeGroup2.GetComponentsInChildren<pcDungeon_SpikeTrap>();
        _SpikeGroup3Spikes = _SpikeGroup3.GetComponentsInChildren<pcDungeon_SpikeTrap>();
        _SpikeGroup4Spikes = _SpikeGroup4.GetComponentsInChildren<pcDungeon_SpikeTrap>();
    }

    void Update()
    {
        _SpikeClock += Time.deltaTime;

        if( _SpikeClock >= _SpikeTime )
        {
            StartCoroutine( StabSequence() );
            // Resetting to -4 instead of 0 makes the clock travel eight seconds before the next
            // wave, so the first wave comes after 4 s and each later one every 8 s.
            _SpikeClock = -4f;
        }
    }

    IEnumerator StabSequence()
    {
        StartCoroutine( Stab( _SpikeGroup1Spikes ) );
        yield return new WaitForSeconds( 0.5f );
        StartCoroutine( Stab( _SpikeGroup2Spikes ) );
        yield return new WaitForSeconds( 0.5f );
        StartCoroutine( Stab( _SpikeGroup3Spikes ) );
        yield return new WaitForSeconds( 0.5f );
        StartCoroutine( Stab( _SpikeGroup4Spikes ) );
    }

    IEnumerator Stab( pcDungeon_SpikeTrap[] trapGroup )
    {
        for( int i = 0; i < trapGroup.Length; i++ ) { trapGroup[i].SpikeUp(); }

        // Spikes stay up for 0.75 s, so group 4, which is started 1.5 s into the wave, lowers at
        // 2.25 s.
        yield return new WaitForSeconds( _StabTime + _RestTime);

        for (int i = 0; i < trapGroup.Length; i++) { trapGroup[i].SpikeDown(); }

        yield return new WaitForSeconds( 2f );
    }
}
