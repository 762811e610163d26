using UnityEngine;


/// <summary>
/// 
/// Change a Particle System in play/stop mode
/// 
/// </summary>
public class pcCutscene_Callback_ParticleSystem : pcCutscene_Callback_Base {

	[Header("Target")]
	public ParticleSystem	_ParticleSystem;
	public bool				_ShouldPlay = true;


	protected override void Callback()
	{
		// Each fire is a one-way switch to the chosen state, not a toggle.
		if (_ShouldPlay)
		{
			_ParticleSystem.Play();
		}
		else
		{
			_ParticleSystem.Stop();
		}
	}

}
