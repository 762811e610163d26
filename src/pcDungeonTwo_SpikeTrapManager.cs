/*
 * Drives two groups of spike traps in turn: one second after Start, group 1 rises, two seconds
 * later group 2 rises, and the cycle repeats for as long as the object lives. Each group stays up
 * for _StabTime plus _RestTime, 1.2 seconds, before dropping, so the two groups are never up
 * together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pcDungeonTwo_SpikeTrapManager : MonoBehaviour
{
    public float _SpikeClock = 0f;
    float _SpikeTime = 4f;
    float _StabTime = 0.4f;
    float _RestTime = 0.8f;
    public Transform _SpikeGroup1;
    pcDungeon_SpikeTrap[] _SpikeGroup1Spikes;
    public Transform _SpikeGroup2;
    pcDungeon_SpikeTrap[] _SpikeGroup2Spikes;

    private void Start()
	{
        _SpikeGroup1Spikes = _SpikeGroup1.GetComponentsInChildren<pcDungeon_SpikeTrap>();
        _SpikeGroup2Spikes = _SpikeGroup2.GetComponentsInChildren<pcDungeon_SpikeTrap>();
        // Invoke finds the method by its string name, so StartSpikes must keep this exact name.
        Invoke("StartSpikes", 1f);
	}

    void StartSpikes()
	{
        StartCoroutine(StabSequence());
	}

    IEnumerator StabSequence()
	{
        bool _Active = true;
        while(_Active)
		{
            StartCoroutine(Stab(_SpikeGroup1Spikes));
            yield return new WaitForSeconds(2f);
            StartCoroutine(Stab(_SpikeGroup2Spikes));
            yield return new WaitForSeconds(2f);
        }
	}

    IEnumerator Stab(pcDungeon_SpikeTrap[] trapGroup)
	{
        for (int i = 0; i < trapGroup.Length; i++)
        {
            trapGroup[i].SpikeUp();
        }
        yield return new WaitForSeconds(_StabTime + _RestTime);
        for (int i = 0; i < trapGroup.Length; i++)
        {
            trapGroup[i].SpikeDown();
        }
    }
}
