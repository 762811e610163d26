using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This class has no behaviour yet.
/// </summary>
public class pcSettingsMenuController : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
