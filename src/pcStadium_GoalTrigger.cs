/*
 * Plays goal effects and unlocks an optional achievement when a soccer ball enters the trigger or
 * when invoked from the context menu. With _PlayOnlyOnce, DoEffects disables the component, and
 * the isActiveAndEnabled checks then turn every later entry or call into a no-op.
 */
using UnityEngine;

public class pcStadium_GoalTrigger : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (other.gameObject.GetComponent<pcStadium_SoccerBall>() != null)
        {
            DoEffects();
        }
    }

    [ContextMenu("Trigger Goal")]
    public void DoEffects()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (_GoalVFX)
        {
            _GoalVFX.Play();
        }

        _GoalSFX.Play();

        if (_PlayOnlyOnce)
        {
            enabled = false;
        }

        if (_Achievement)
        {
            _Achievement.Unlock();
        }
    }

    public ParticleSystem _GoalVFX;
    public PC.CAudioClipList _GoalSFX;
    public pcAchivementDefinitionObject _Achievement;
    public bool _PlayOnlyOnce = true;
}
