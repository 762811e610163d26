/*
 * Tracks bonuses earned during a level. Each IncurBonus call raises the count, broadcasts
 * IBonusIncurred through pcEventSystem and optionally schedules a sound after a delay. A lazily
 * found singleton gives other code access to the scene's instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcLevelBonusSystem : MonoBehaviour
{
    public interface IBonusIncurred : IEventSystemHandler
    {
        void OnBonusIncurred();
    }

    [Header("Juice")]
    public bool _PlayBonusSFX = true;

    public float _BonusSFXDelay = 1;

    public int _BonusCount = 0;
    public PC.CAudioClipList _BonusSFX;

    public bool AvailabelThisLevel
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Also reachable from the Inspector context menu. Outside play mode it returns early, so the
    /// count only changes at runtime.
    /// </summary>
    [ContextMenu("Incur Bonus")]
    public void IncurBonus()
    {
        if (Application.isPlaying == false)
            return;

        _BonusCount++;

        // Events
        pcEventSystem.Execute<IBonusIncurred>((s, e) => s.OnBonusIncurred());

        if (_PlayBonusSFX)
        {
            // Invoke calls PlayBonusSFX by name after _BonusSFXDelay seconds, so that method's
            // name must match this string.
            Invoke("PlayBonusSFX", _BonusSFXDelay);
        }

    }

    void PlayBonusSFX()
    {
        _BonusSFX.Play();
    }

    #region Singleton
    static pcLevelBonusSystem sInstance;

    public static pcLevelBonusSystem Instance
    {
        get
        {
            // The scene is searched on first access. If no instance exists, null is returned and
            // the search repeats on the next access.
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<pcLevelBonusSystem>();
            }

            return sInstance;
        }
    }
    #endregion
}
