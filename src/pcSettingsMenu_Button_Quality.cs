using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This class has no behaviour yet.
/// </summary>
public class pcSettingsMenu_Button_Quality : MonoBehaviour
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
