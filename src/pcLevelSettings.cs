/*
 * Per-scene settings component reached through a static instance that is found on first use. The
 * level ID it reports comes from the active scene's name, not from _LevelDefinition.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class pcLevelSettings : MonoBehaviour
{
    public string LevelID
    {
        get
        {
            return SceneManager.GetActiveScene().name;
        }
    }

    public pcLevelDefinition _LevelDefinition = null;

    [HeaderAttribute("Audio")]
    public float _CustomMaxSFXDistance = -1;

    protected static pcLevelSettings sInstance = null;
    public void OnDestroy()
    {
        // Only the registered instance clears the static, so destroying some other copy leaves it
        // intact.
        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    public static pcLevelSettings Instance
    {
        get
        {
            if (sInstance == null)
                sInstance = FindObjectOfType<pcLevelSettings>();
            return sInstance;
        }
    }

}
