/*
 * Debug helper that hides scene objects by category when a D-pad button is released, read each
 * frame from the default Rewired player. The first Left press hides pcTrash and pcLivingCar, and
 * every later Left press hides pcTrashContainer. Right, Up and Down hide pcGrime, pcMoppable and
 * pcSprayable.
 */
using PC.CleaningUp;
using UnityEngine;

public class Test_DpadDisappearObjects : MonoBehaviour {

	bool _HasDestroyedTrash;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("DPad Left"))
		{
			if(!_HasDestroyedTrash){
				_HasDestroyedTrash = true;
				DestroyObjectsOfType<pcTrash>();
				DestroyObjectsOfType<pcLivingCar>();
			}else{
				DestroyObjectsOfType<pcTrashContainer>();
				
			}
		}
		
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("DPad Right"))
		{
			DestroyObjectsOfType<pcGrime>();
		}
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("DPad Up"))
		{
			DestroyObjectsOfType<pcMoppable>();
		}
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("DPad Down"))
		{
			DestroyObjectsOfType<pcSprayable>();
		}
	}
	
	private void DestroyObjectsOfType<T>() where T :  MonoBehaviour{

		T[] _TArray = FindObjectsOfType<T>();
		foreach (T item in _TArray)
		{
			// Objects are deactivated rather than destroyed, so FindObjectsOfType skips them on
			// later presses.
			item.gameObject.SetActive(false);
		}
	}
}
