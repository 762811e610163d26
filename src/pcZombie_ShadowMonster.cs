/*
 * Adds health-threshold flinching and death effects to a zombie. When health falls to or below a
 * moving threshold, the zombie flinches with effects and the threshold drops another interval
 * below current health. A looping damage sound restarts whenever it is not already playing. On
 * death, this component frees detachable rigidbodies, plays effects and can hide the object.
 */
using PC;
using UnityEngine;

public class pcZombie_ShadowMonster : pcLevelMonoBehavior
{
	private pcZombie _myZombie;

	private pcDamagable _myDamagable;

	public float _FlinchEveryDamageInterval = 20f;

	private float _NextFlinchDamageTreshold = 100f;

	public CAudioSourceChild _ReceivingDamage;

	[Header("Juice")]
	public ParticleSystem _myFlinchVFX;

	public CAudioClipList _myFlinchSFX;

	[Header("Death")]
	public ParticleSystem _myDieVFX;

	public CAudioClipList _myDieSFX;

	public GameObject _OnDieDisableGO;

	public bool _DisappearOnDeath;

	[Header("Extra stuff (for Alex)")]
	public Rigidbody[] _OnDeadDetachObjects;

	private void Awake()
	{
		_myZombie = base.GetComponent<pcZombie>();
		_myDamagable = base.GetComponent<pcDamagable>();
		// For example, health 100 with interval 20 gives a first threshold of 80. A hit down to 75
		// causes a flinch and moves the threshold to 55.
		_NextFlinchDamageTreshold = _myDamagable._Health - _FlinchEveryDamageInterval;
		_ReceivingDamage.Create(gameObject, "ReceivingDamageSFX");
	}

	public void MsgDamagableGotDamage(GameObject inAttacker = null)
	{
		if (_myDamagable._Health <= _NextFlinchDamageTreshold)
		{
			_NextFlinchDamageTreshold = _myDamagable._Health - _FlinchEveryDamageInterval;
			_myZombie.MakeFlinch();
			if (_myFlinchVFX)
			{
				_myFlinchVFX.Play();
			}
			if (_myFlinchSFX != null)
			{
				_myFlinchSFX.Play3D(transform.position);
			}
		}
		if (!_ReceivingDamage.AudioSourceController.IsPlay)
		{
			_ReceivingDamage.Play();
		}
	}

	public void MsgDamagableDied(GameObject inAttacker = null)
	{
		if (_OnDeadDetachObjects != null)
		{
			for (int i = 0; i < _OnDeadDetachObjects.Length; i++)
			{
				Rigidbody rigidbody = _OnDeadDetachObjects[i];
				if (rigidbody)
				{
					rigidbody.transform.SetParent(null);
					rigidbody.isKinematic = false;
				}
			}
		}
		if (_myDieSFX != null)
		{
			_myDieSFX.Play3D(transform.position);
		}
		if (_myDieVFX)
		{
			_myDieVFX.Play();
		}
		if (_OnDieDisableGO)
		{
			_OnDieDisableGO.gameObject.SetActive(false);
		}
		if (_DisappearOnDeath)
		{
			if (_myDieVFX)
			{
				// The death effect is unparented first so it keeps playing after this object is
				// deactivated.
				_myDieVFX.transform.SetParent(null);
			}
			gameObject.SetActive(false);
		}
	}
}
