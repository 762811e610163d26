/*
 * Defines explosion types as assets, plus a scene-wide system that plays them. At Start the system
 * instantiates _PrecacheCount inactive particle objects per listed definition. SpawnExplosion,
 * reached through the lazily found Instance, fills a shared CExplosionInstance and applies area
 * effects. It then activates the first idle particle object of that type and plays its sound.
 * Update deactivates particle objects that have stopped so they can be reused, and area effects
 * message, push, wake and ignite each distinct object hit once.
 */
using System.Collections.Generic;
using UnityEngine;
using PC;
using K;

[CreateAssetMenu(fileName = "pcExplosion_", menuName = "PC/Explosion Definition", order = 1)]
public class pcExplosionScriptableObject : ScriptableObject
{
	public GameObject _ParticleSystemPrefab;	// Prefab that the system will spawn to cause the explosion
	public CAudioClipList _SFX;
	public bool _SpreadPanic = true;
	public bool _DealDamage = true;
	public float _DamageMin = 0.0f;
	public float _DamageMax = 100.0f;
	public bool _CanDamagePlayer = true;
	public float _ParticleScale = 1.0f;
	public float _PushForceMul = 1.0f;			// Roughly (1/25 roughly how units/meters) to 1N conversion but not exactly

	[Header("Fire")]
	public bool _Inflame = true;
}

public class pcExplosionSystem : MonoBehaviour
{
	[System.Serializable]
	public class CPrecachedExplosion
	{
		public ParticleSystem 					_ParticleSystem;
	}

	[System.Serializable]
	public class CExplosionInstance
	{
		public pcExplosionScriptableObject													_Definition; // NOT NULL
		public float 																		_Radius = 1.0f;
		public float 																		_Force = 1.0f;
		public Vector3 																		_Pos;

		public float																		_DamageMin;
		public float																		_DamageMax = 100.0f;
		public GameObject 																	_SourceGO;
		public float 																		_DistanceMul = 1.0f;
		public bool																			_CanDamagePlayer = true;
	};
	
	public int 																				_PrecacheCount = 3;	
	/// <summary>
	/// One pool per definition; an entry is free while its GameObject is inactive.
	/// </summary>
	protected Dictionary<pcExplosionScriptableObject, List<CPrecachedExplosion>>		_PrecachedExplosions = new Dictionary<pcExplosionScriptableObject, List<CPrecachedExplosion>>();
	protected List<ParticleSystem>														_ActiveParticleSystems = new List<ParticleSystem>();

	[Header("Explosion Types")]
	public pcExplosionScriptableObject[]												_ExplosionDefinitions;

	[Header("Explosion Settings")]

	[Tooltip("What factor of explosion force should be applied as lift")]
	public float 																		_LiftFactor = 0.2f;		
	public bool																			_SpreadPanic = true;
	public float 																		_PanicRadiusMul = 2.0f;

	[Header("Debug")]
	public bool																			_DebugLog = false;

	void Start()
	{
		if ( _DebugLog )
		{
			Debug.Log("pcExplosionSystem Starting with " + _ExplosionDefinitions.Length.ToString() + " definitions.");
		}

		for ( int i = 0; i < _ExplosionDefinitions.Length; ++i)
		{
			pcExplosionScriptableObject			ped = _ExplosionDefinitions[i];

			if ( _DebugLog )
			{
				Debug.Log("> Precaching " + ped.name + ", count " + _PrecacheCount.ToString());
			}

			for (int j = 0; j < _PrecacheCount; ++j)
			{
				CPrecachedExplosion				rpc = new CPrecachedExplosion();
				// Each copy is parented to the system and left inactive with playOnAwake off, so
				// it plays only when SpawnExplosion activates it.
				GameObject 						go = GameObject.Instantiate(ped._ParticleSystemPrefab.gameObject, this.transform);
				go.SetActive(false);
				rpc._ParticleSystem = go.GetComponent<ParticleSystem>();

				var							main = rpc._ParticleSystem.main;
				main.playOnAwake = false;

				if ( !_PrecachedExplosions.ContainsKey(ped))
				{
					_PrecachedExplosions.Add(ped, new List<CPrecachedExplosion>());
				}
				_PrecachedExplosions[ped].Add(rpc);
			}
		}
	}

	void Update()
	{
		// Iterates backwards so that RemoveAt doesn't skip the next entry.
		for (int i = _ActiveParticleSystems.Count-1; i >= 0; --i)
		{
			if ( !_ActiveParticleSystems[i].isPlaying )
			{
				_ActiveParticleSystems[i].gameObject.SetActive(false);
				_ActiveParticleSystems.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Every call reuses this one instance, so message receivers see values for the current
	/// explosion only and should copy anything they keep.
	/// </summary>
	protected static CExplosionInstance		_ExplosionInstance = new CExplosionInstance();

	// Spawn the explosion and do effects
	public static void SpawnExplosion(GameObject inSourceGO, Vector3 inPos, float inRadius = 1.0f, float inForce = 1.0f, pcExplosionScriptableObject inExplosionDefinition = null)
	{
		if ( Instance == null )
		{
			Debug.LogError("pcExplosionSystem: Can't Spawn Explosion - System Instance is NULL");
			return;
		}

		if ( Instance._DebugLog )
		{
			Debug.Log("pcExplosionSystem: Trying to spawn explosion " + (inExplosionDefinition ? inExplosionDefinition.name : "NULL"));
		}

		// Default
		if ( inExplosionDefinition == null )
		{
			// With no definition given, the first listed one is used; it must have been precached
			// at Start.
			inExplosionDefinition = Instance._ExplosionDefinitions[0];
		}

		if ( !Instance._PrecachedExplosions.ContainsKey(inExplosionDefinition))
		{
			Debug.LogError("pcExplosionSystem: Trying to spawn non-precached explosion: " + inExplosionDefinition.name);
			return;
		}

		if ( Instance._DebugLog )
		{
			Debug.Log("pcExplosionSystem: Spawning Explosion at " + inPos.ToString() + " of type " + inExplosionDefinition.name + " from " + (inSourceGO ? K.Unity.GetHierarchicalName(inSourceGO) : "NULL"));
		}

		_ExplosionInstance._Definition = inExplosionDefinition;
		_ExplosionInstance._Radius = inRadius;
		// Example: inForce 2 with _PushForceMul 1.5 stores a force of 3. When _DealDamage is off,
		// both damage bounds become 0.
		_ExplosionInstance._Force = inForce * inExplosionDefinition._PushForceMul;
		_ExplosionInstance._Pos = inPos;
		_ExplosionInstance._SourceGO = inSourceGO;
		_ExplosionInstance._DamageMin = inExplosionDefinition._DealDamage ? inExplosionDefinition._DamageMin : 0.0f;
		_ExplosionInstance._DamageMax = inExplosionDefinition._DealDamage ? inExplosionDefinition._DamageMax : 0.0f;
		_ExplosionInstance._CanDamagePlayer = inExplosionDefinition._CanDamagePlayer;

		// Area effects run before the pool is searched. An explosion whose pool is all busy still
		// pushes and damages, but shows no particles and plays no sound.
		Instance.DoAreaEffects(_ExplosionInstance, inSourceGO);

		List<CPrecachedExplosion>			lpc = Instance._PrecachedExplosions[inExplosionDefinition];
		for (int i = 0; i < lpc.Count; ++i)
		{
			if ( !lpc[i]._ParticleSystem.gameObject.activeSelf )
			{
				ParticleSystem				ps = lpc[i]._ParticleSystem;
				ps.transform.position = inPos;
				// Particle scale follows the radius; for example, radius 3 with _ParticleScale 0.5
				// gives a scale of 1.5.
				ps.transform.localScale = Vector3.one * inRadius * inExplosionDefinition._ParticleScale;
				ps.gameObject.SetActive(true);
				ps.Play(true);
				Instance._ActiveParticleSystems.Add(ps);
				inExplosionDefinition._SFX.Play3D(inPos);
				break;
			}
		}
	}

	/// <summary>
	/// Fixed buffer: OverlapSphereNonAlloc fills at most 128 colliders and ignores the rest.
	/// </summary>
	protected Collider[]														_ColliderArray = new Collider[128];

	public void DoAreaEffects(CExplosionInstance inExplosion, GameObject inSourceGO)
	{
		int							cnt = Physics.OverlapSphereNonAlloc(inExplosion._Pos, inExplosion._Radius, _ColliderArray);
		HashSet<GameObject>			alreadysentmessageto = new HashSet<GameObject>();
		for (int i = 0; i < cnt; ++i)
		{
			Collider			col = _ColliderArray[i];
			if ( col.attachedRigidbody != null )
			{
				if ( col.attachedRigidbody.gameObject == inSourceGO )	// Don't affect self, as it's too glitchy sometimes
					continue;
			}

			Vector3				toselfdelta  = col.transform.position - inExplosion._Pos;

			// Falloff runs from 1 at the center to 0 at the edge; radius 4 at distance 1 gives
			// 0.75. Distance is measured to the collider's transform, which can lie outside the
			// sphere and then clamps to 0.
			float				smth = Mathf.Clamp01(1.0f - toselfdelta.magnitude /  inExplosion._Radius);
			inExplosion._DistanceMul = smth;

			// Colliders on one rigidbody share its GameObject, so the set below sends one message
			// per body. With no rigidbody, the collider's own object is used.
			GameObject				gofordamagecheck = col.attachedRigidbody ? col.attachedRigidbody.gameObject : col.gameObject;
			if ( alreadysentmessageto.Contains(gofordamagecheck))
				continue;	// might have multiple colliders

			alreadysentmessageto.Add(gofordamagecheck);

			// The message carries this collider's falloff in _DistanceMul.
			gofordamagecheck.SendMessage("MsgExplosionHit", inExplosion, SendMessageOptions.DontRequireReceiver);
			if ( Instance._DebugLog )
			{
				Debug.Log("pcExplosionSystem: Messaging object [" + K.Unity.GetHierarchicalName(col.gameObject));
			}

			Rigidbody			rb = col.attachedRigidbody;
			if ( rb != null )
			{
				// special function for things which are kinematic until collision with something else like the player
				if ( rb.isKinematic )
				{
					// Only bodies with CRigidBodyKinematicUntilCollison are released; other
					// kinematic bodies are not pushed.
					CRigidBodyKinematicUntilCollison			rbkofc = rb.GetComponent<CRigidBodyKinematicUntilCollison>();
					if ( rbkofc != null )
					{
						rbkofc.enabled = false;
						rb.isKinematic = false;
					}
				}


				if ( !rb.isKinematic )
				{
					float				finalforcescalar = inExplosion._Force * smth;
					if ( finalforcescalar > 0.0f )
					{
						if ( Instance._DebugLog )
						{
							Debug.Log("pcExplosionSystem: Pushing object [" + K.Unity.GetHierarchicalName(col.gameObject) + " with force: " + finalforcescalar.ToString());
						}

						Vector3			finalforce = toselfdelta;
						finalforce.y = 0.0f;
						finalforce = finalforce.normalized;

						// The torque axis is horizontal and perpendicular to the push, so objects
						// tip away from the blast.
						Vector3			torque = Vector3.Cross(-finalforce, Vector3.up).normalized;

						// Example: force 3 at falloff 0.5 gives an impulse of 1.5 along the flat
						// direction, a torque acceleration of 0.75 and, with _LiftFactor 0.2, an
						// upward impulse of 0.3.
						rb.AddForce(finalforce * finalforcescalar, ForceMode.Impulse);

						rb.AddTorque(torque * (finalforcescalar / 2.0f), ForceMode.Acceleration);

						if ( _LiftFactor > 0.0f)
						{
							rb.AddForce(Vector3.up * finalforcescalar * _LiftFactor, ForceMode.Impulse);
						}
					}
				}
			}

			if ( inExplosion._Definition._Inflame )
			{
				// Flammables are looked up on the message target, which is the rigidbody's object
				// when there is one.
				pcFlammable			rbss = gofordamagecheck.GetComponent<pcFlammable>();
				if ( rbss != null )
				{
					rbss.Inflame(null);
				}
			}
		}
	}

	public static pcExplosionSystem		Instance
	{
		get
		{
			if ( sInstance == null )
			{
				// Found lazily by a scene search and cached. OnDestroy clears the cache so that a
				// later lookup can find a new system.
				sInstance = GameObject.FindObjectOfType<pcExplosionSystem>();
			}
			return sInstance;
		}
	}

	public void OnDestroy()
	{
		if ( sInstance == this )
		{
			sInstance = null;
		}
	}

	protected static pcExplosionSystem		sInstance;
}
