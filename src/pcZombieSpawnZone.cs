/*
 * Runs a fixed pool of zombies. Start collects every pcZombie under the holder and deactivates
 * them. Each OnLevelUpdate adds frame time to a clock. When the clock passes the current interval,
 * one inactive zombie appears at a random spawn point, walking toward a random exit, and a new
 * interval is drawn from _SpawnFrequencyRange. Once the level starts ending, spawning stops and
 * the active zombies are made idle one time.
 */
using UnityEngine;
using UnityEngine.AI;
using PC;

public class pcZombieSpawnZone : pcLevelMonoBehavior
{
    private float _SpawnFrequency = 5.0f;
    private float _BonusSpawnFrequencyIncreaseForKillingZombie = 2.0f; // every zombie killed, apply a minor spawn delay
    public Vector2 _SpawnFrequencyRange = new Vector2(2.0f, 10.0f);

    public Transform _ZombieHolder;
    public pcZombie[] _Zombies;

    public Transform[] _SpawnPoints;

    private float _DistanceForDespawn = 1.5f;

    public Transform _DespawnPoint;
    private float _Clock = 0.0f;

    private bool _Active = true;

    public Transform _ExitDestinationPointsHolder;
    private Transform[] _ExitDestinationPoints;

    /// <summary>
    /// A one-way latch, so either update loop sends the idle order only once.
    /// </summary>
    private bool _DeactivateAllZombies = false;

    // JUICE
    [Header("Juice")]
    public ParticleSystem _SpawnVFX;
    public ParticleSystem _DespawnVFX;
    public CAudioClipList _SpawnSFX;
    public CAudioClipList _DespawnSFX;


    // Start is called before the first frame update
    void Start()
    {
        // GetComponentsInChildren includes the holder's own transform at index 0.
        _ExitDestinationPoints = _ExitDestinationPointsHolder.GetComponentsInChildren<Transform>();

        // This replaces the field's initial value, so the first spawn comes 15 s after the level
        // starts.
        _SpawnFrequency = 15.0f;
        _Zombies = _ZombieHolder.GetComponentsInChildren<pcZombie>();

        for (int i = 0; i < _Zombies.Length; i++)
        {
            _Zombies[i].gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    public override void OnLevelUpdate()
    {
        base.OnLevelUpdate();

        // The early return also stops the clock, so no zombie spawns after the level starts
        // ending.
        if (pcLevelLogic_CU.InstanceCU.IsLevelEnding)
        {
            Debug.Log("level is ending!!");
            if (!_DeactivateAllZombies)
            {
                DeactivateZombies();
            }
            return;
        }

        // Example: after the first spawn at about 15 s, an interval of say 6.3 is drawn, so the
        // next spawn is about 6.3 s later. Resetting to zero drops any extra time from the frame
        // that crossed the limit.
        _Clock += Time.deltaTime;

        if (_Clock > _SpawnFrequency)
        {
            _Clock = 0.0f;

            // If every zombie is already active, nothing spawns, but the clock still resets and a
            // new interval is drawn.
            SpawnZombie();
            NewSpawnFrequency();
        }
    }

    private void FixedUpdate()
    {
        if (pcLevelLogic_CU.InstanceCU.IsLevelEnding)
        {
            if (!_DeactivateAllZombies)
            {
                DeactivateZombies();
            }
            return;
        }
    }

    private void NewSpawnFrequency()
    {
        // The float overload includes both ends, so intervals fall from 2 to 10 s by default.
        _SpawnFrequency = Random.Range(_SpawnFrequencyRange.x, _SpawnFrequencyRange.y);
    }

    private void SpawnZombie()
    {
        // The first inactive zombie in array order is reused, and only one zombie is spawned per
        // call.
        for (int i = 0; i < _Zombies.Length; i++)
        {
            if (!_Zombies[i].gameObject.activeSelf)
            {
                // The zombie is activated before it is moved, so its enable callbacks run at its
                // old position.
                _Zombies[i].gameObject.SetActive(true);

                // Spawn in the zombie in a random location at the start
                int index = Random.Range(0, _SpawnPoints.Length);
                _Zombies[i].transform.position = _SpawnPoints[index].position;
                _Zombies[i].transform.rotation = _SpawnPoints[index].rotation;

                // random exit point
                Vector3 destination = _ExitDestinationPoints[Random.Range(1, _ExitDestinationPoints.Length)].position;

                // they want people to try to target the zombie
                // so it's rude to make them run and not show where the exit point is
                _Zombies[i].WalkToPoint(destination);

                // juice
                if (_SpawnVFX != null)
                {
                    // The VFX is placed one unit above the chosen spawn point before it plays.
                    _SpawnVFX.transform.position = _SpawnPoints[index].position + Vector3.up;
                }

                _SpawnSFX.Play3D(_Zombies[i].transform.position);

                if (_SpawnVFX != null)
                {
                    _SpawnVFX.Play();
                }

                return;
            }
        }
    }

    private void DeactivateZombies()
    {
        // The latch is set first. Zombies then get MakeIdle and stay active.
        _DeactivateAllZombies = true;

        for (int i = 0; i < _Zombies.Length; i++)
        {
            if (_Zombies[i].gameObject.activeSelf)
            {
                _Zombies[i].MakeIdle();
            }
        }
    }
}
