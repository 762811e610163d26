using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class CDeleteEverythingAndRebootSceneLogic : MonoBehaviour
{
	public	float		_RebootWait = 0.1f;
	public	List< string >	_IgnoreObjectNames = new List< string >();
	
	protected	string		_NextScene;

	private void	Start()
	{
		//	Destroy all objects (including singletons) except for ourselves, our children and the ignored ones.
		//	Then load the boot'n'splash screen after N seconds.
		
		Debug.Log( "CDeleteEverythingAndRebootSceneLogic Starting..." );
		// Without an engine object nothing is destroyed and no reboot is scheduled.
		if( pcEngineObject.Instance )
		{
			// Lets the engine object allow its own destruction, and the boot scene name is read
			// before it is destroyed below.
			pcEngineObject.Instance.IsReadyToBeDestroyed = true;
			_NextScene = pcEngineObject.Instance.BootSceneName;
			Debug.Log( "> Got pcEngineInstance, will transition to " + _NextScene );
			
			GameObject[]	allObjs = FindObjectsOfType< GameObject >();
			foreach( GameObject go in allObjs )
			{
				if( go == null )
					continue;
			
				if( go == gameObject )
					continue;
			
				// Only direct children are skipped; deeper descendants are destroyed.
				if( ( go.transform.parent ) && ( go.transform.parent == transform ) )
					continue;
				
				if( ( _IgnoreObjectNames != null ) && ( _IgnoreObjectNames.Contains( go.name ) ) )
					continue;
				
				// Immediate destruction ensures the objects are gone before the reboot, and
				// destroying a parent also removes its children, hence the null check above.
				DestroyImmediate( go );
				//	Fundamentally this deletes everything that is not us.
			}
			
			Debug.Log( "> All objects destroyed, invoking reboot to " + _NextScene + " in " + _RebootWait.ToString() );
			Invoke( "Reboot", _RebootWait );
		}
	}
	
	void	Reboot()
	{
		Debug.Log( "CDeleteEverythingAndRebootSceneLogic Rebooting to " + _NextScene );
		SceneManager.LoadScene( _NextScene );
	}
}
