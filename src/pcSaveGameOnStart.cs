using UnityEngine;

public class pcSaveGameOnStart : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		if (pcSaveGameManager.Instance)
		{
			pcSaveGameManager.Instance.SaveGame();
		}
	}
}
