using UnityEngine;

public class pcDebugSettings_CU : MonoBehaviour
{
    public bool _EditorUnlockAllLevels = false;
    public bool _EditorUnlockAllTools = false;
    public bool _EditorMaxToolLevels = false;
    public bool _EditorViewAllDecors = false;
    public bool _EditorUnlockAllDecors = false;
    public int _EditorStartCash = 0;
    public bool _EditorNewGamePlus = false;
    public int _EditorEarnedStars = 0;
    public bool _EditorSpawnPet = false;

    void Awake()
    {
        if(Instance != null && Instance != this)
        {
            enabled = false;
            return;
        }
    }


#if UNITY_EDITOR
    public static int EditorEarnedStars
    {
        get
        {
            return Instance._EditorEarnedStars;
        }
    }

    public static bool EditorNewGamePlus
    {
        get
        {
            return Instance._EditorNewGamePlus;
        }
    }

    public static bool EditorUnlockAllTools
    {
        get
        {
            return Instance._EditorUnlockAllTools;
        }
    }

    public static bool EditorMaxToolLevels
    {
        get
        {
            return Instance._EditorMaxToolLevels;
        }
    }

    public static bool EditorUnlockAllLevels
    {
        get
        {
            return Instance._EditorUnlockAllLevels;
        }
    }

    public static bool EditorViewAllDecors
    {
        get
        {
            return Instance._EditorViewAllDecors;
        }
    }

    public static bool EditorUnlockAllDecors
    {
        get
        {
            return Instance._EditorUnlockAllDecors;
        }
    }

    public static bool EditorSpawnPet
    {
        get
        {
            return Instance._EditorSpawnPet;
        }
    }

#else
    public static int EditorEarnedStars
    {
        get
        {
            return 0;
        }
    }

    public static bool EditorNewGamePlus
    {
        get
        {
            return false;
        }
    }

    public static bool EditorUnlockAllTools
    {
        get
        {
            return false;
        }
    }

    public static bool EditorMaxToolLevels
    {
        get
        {
            return false;
        }
    }

    public static bool EditorUnlockAllLevels
    {
        get
        {
            return false;
        }
    }

    public static bool EditorViewAllDecors
    {
        get
        {
            return false;
        }
    }

    public static bool EditorUnlockAllDecors
    {
        get
        {
            return false;
        }
    }

    public static bool EditorSpawnPet
    {
        get
        {
            return false;
        }
    }
#endif



    protected static pcDebugSettings_CU sInstance = null;
    public static pcDebugSettings_CU Instance
    {
        get
        {
            if(sInstance == null)
            {
                sInstance = GameObject.FindObjectOfType<pcDebugSettings_CU>();

                if(sInstance == null)
                {
                    sInstance = new GameObject("pcDebugSettings_CU").AddComponent<pcDebugSettings_CU>();
                }
            }

            return sInstance;
        }
    }

    public void OnDestroy()
    {
        if(sInstance == this)
        {
            sInstance = null;
        }
    }
}
