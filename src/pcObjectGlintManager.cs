using UnityEngine;

public class pcObjectGlintManager : MonoBehaviour
{
    /// <summary>
    /// Player distance beyond this skips all glint work; doubled at glint level above 1.
    /// </summary>
    public float _UpdateMaxDistance = 30.0f;  // The max distance we will update a glint effect - probably larger then any individual effect

    // Singleton Instance Variable //////////////////////

    protected static pcObjectGlintManager sInstance = null;

    /// <summary>
    /// 0 disables glow and particles, 1 is normal, above 1 doubles ranges, pulse speed and particle
    /// size.
    /// </summary>
    private int _ObjectGlintLevel = 1;
    public int ObjectGlintLevel {  get {  return _ObjectGlintLevel; } }

    private void Awake()
    {
        _ObjectGlintLevel = pcConfig.Instance.GetInt("GamePlay.ObjectGlintLevel", 1);       
    }
    public void Update()
    {
        // Re-read every frame so an options change takes effect without reload.
        _ObjectGlintLevel = pcConfig.Instance.GetInt("GamePlay.ObjectGlintLevel", 1);
    }

    // Instance accessor method, which searches the scene for the instance if needed.
    public static pcObjectGlintManager Instance
    {
        get
        {
            // Check if there is no already existing instance.  Do this by checking if any current instance is null (uninitialized).
            if (sInstance == null)
            {
                // No currently initialized instance - search for one in the Scene
                sInstance = FindAnyObjectByType<pcObjectGlintManager>();
            }

            // Return instance, which may be null if none was found in the scene.
            return sInstance;
        }
    }

    // When this object is destroyed, make sure we unset the singleton's instance reference.

    public void OnDestroy()
    {
        // Only the current singleton clears the reference, so a destroyed duplicate leaves it
        // intact.
        if (sInstance == this)
            sInstance = null;
    }
}
