using UnityEngine;


/// <summary>
/// 
/// When this particular character speaks, make them bounce
/// 
/// </summary>
public class pcCutscene_MakeCharacterBounce : MonoBehaviour {

	public GameObject					_BounceTarget;

	protected pcCutscene_CutoutCharacterController		_CCC;



	void Start() 
	{
		// Adds the controller to the target when it is absent, so Bounce always has something to
		// drive.
		_CCC = K.Unity.GetOrAddComponent<pcCutscene_CutoutCharacterController>(_BounceTarget);			
	}

	public void Bounce()
	{
		if (_CCC)
		{
			_CCC.SayBounce();
		}
	}
	
}
