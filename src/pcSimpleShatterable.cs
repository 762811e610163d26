/*
 * Breakable object that swaps itself for pre-placed rigidbody fragments. Awake hides the fragments
 * and starts a 0.3 s grace period. After that, non-Trash collisions can break it through a
 * collision-count limit or a hard enough impulse, and ReduceHealth breaks it when health runs out.
 * Shatter runs once: it plays audio, applies the penalty, detaches and launches the pieces, plays
 * collision FX, notifies listeners, spawns trash and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class pcSimpleShatterable : pcShatterable_Base
{
    private bool _Shattered;
    private int _Collisions;

	/// <summary>
	/// Strong hits absorbed before breaking; each qualifying hit that does not break the object
	/// lowers it by one.
	/// </summary>
	public int _NumberOfHitsRequired;

	public float _ShatterThreshold = 5f;
	public float _Health = 1f;
	/// <summary>
	/// Zero or less turns off the collision-count limit.
	/// </summary>
	public int _MaxCollisions = -1;
	public float _VelocityMultiplier = 1f;
	public GameObject _ShatterObjectRoot;

	private Rigidbody[] _ShatterPieces;

	private pcCollisionFXObject _CollisionFX;

	public PC.CAudioClipList _OptionalExtraAudio;

	private float _MinimumTimeBeforeBreakable = 0.3f;
    private bool _Breakable = false;
	
	public bool _IncurPenalty = true;
    public bool _IgnoreCollisionWithTrash = true;

    [Header("Panic")]
    public bool _SpreadPanic = true;
    public float _PanicRadius = 5f;

    public bool HasShattered { get { return _Shattered; } }

    private pcTrashContainer _TrashContainer;
    private Rigidbody _MyRigidbody;

    private void Awake()
    {
		_TrashContainer = GetComponent<pcTrashContainer>();
        _MyRigidbody = GetComponent<Rigidbody>();

        // GetComponentsInChildren also includes a Rigidbody on the root itself; all of these stay
        // hidden until Shatter.
        _ShatterPieces = _ShatterObjectRoot.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < _ShatterPieces.Length; i++)
        {
            _ShatterPieces[i].gameObject.SetActive(false);
        }

        _CollisionFX = GetComponent<pcCollisionFXObject>();

		StartCoroutine(StartDelayBreak());
	}

	/// <summary>
	/// Collisions are ignored until 0.3 s of frame time has passed since Awake.
	/// </summary>
	private IEnumerator StartDelayBreak()
	{
		float lifetimeClock = 0;
		while (lifetimeClock < _MinimumTimeBeforeBreakable)
		{
			lifetimeClock += Time.deltaTime;
			yield return null;
		}
		_Breakable = true;
	}

    private void OnCollisionEnter(Collision collision)
    {
		if (!_Breakable)
			return;

		if (_IgnoreCollisionWithTrash)
		{
			// The tag is read from the rigidbody's object when there is one, since the hit
			// collider may sit on a child.
			var colGO = collision.rigidbody ? collision.rigidbody.gameObject : collision.gameObject;
			if (colGO.CompareTag("Trash"))
			{
				return;
			}
		}

		{
			// Every collision counts, soft ones included. With a limit of 3, the first three raise
			// the count to 3 and the fourth shatters.
			if (_MaxCollisions > 0 && _Collisions >= _MaxCollisions)
			{
				Shatter(collision);
			}
			else
			{
				_Collisions++;
			}
		}

		if (collision.impulse.magnitude > _ShatterThreshold)
        {
            if (!_Shattered)
			{
				// With threshold 5 and 2 hits required, only an impulse above 15 breaks at once;
				// an impulse of 8 lowers the count to 1, after which above 10 breaks, and at 0
				// anything above 5 breaks.
				if (_NumberOfHitsRequired == 0 || collision.impulse.magnitude > _ShatterThreshold * _NumberOfHitsRequired + _ShatterThreshold)
				{
					Shatter(collision);
				}
				else
				{
					_NumberOfHitsRequired--;
				}
			}
        }       
    }

    public void ReduceHealth(float amount)
    {
        _Health -= amount;
        if (_Health <= 0f)
        {
            // A null collision means no collision FX is played.
            Shatter(null);
        }
    }

    private void Shatter(Collision inCol)
    {
        if (_Shattered)
        {
            return;
        }

        _Shattered = true;

        if (_OptionalExtraAudio != null)
        {
            _OptionalExtraAudio.Play3D(transform.position);
        }

        if (_IncurPenalty)
        {
            pcLevelPenaltySystem.Instance.IncurPenalty();
        }

        for (int i = 0; i < _ShatterPieces.Length; i++)
        {
            // Fragments are unparented first; otherwise deactivating this object at the end would
            // hide them too.
            _ShatterPieces[i].transform.parent = null;
            _ShatterPieces[i].transform.position += Vector3.up * 0.1f;
            _ShatterPieces[i].gameObject.SetActive(true);

            // VelocityChange ignores mass: each piece gets 2 to 4 upward and −3 to 3 along its own
            // right axis, both scaled by _VelocityMultiplier.
            _ShatterPieces[i].AddForce(Vector3.up * UnityEngine.Random.Range(2f, 4f) * _VelocityMultiplier + _ShatterPieces[i].transform.right * UnityEngine.Random.Range(-3f, 3f) * _VelocityMultiplier, ForceMode.VelocityChange);
            _ShatterPieces[i].AddTorque(_ShatterPieces[i].transform.right * UnityEngine.Random.Range(-360, 360) + _ShatterPieces[i].transform.forward * UnityEngine.Random.Range(-360, 360));
        }

        if (_CollisionFX != null && inCol != null)
        {
            pcCollisionFXManager.Instance.PlayCollisionFX(_CollisionFX, inCol);
        }

		SendMessage("MsgShattering", SendMessageOptions.DontRequireReceiver);

		if (_TrashContainer != null)
		{
			_TrashContainer.SpawnTrash();
		}

        pcEventSystem.Execute<IShatterableShattering>(delegate(IShatterableShattering a, BaseEventData b)
        {
            a.OnShatterableShattering(this);
        });

        // Deactivating comes last, after the messages, trash and event have run.
        gameObject.SetActive(false);
    }
}
