/*
 * Component holding serialized settings for one activity: its id and whether it marks the end of
 * the full game.
 */
using UnityEngine;

public class CPlayStationActivityObject : MonoBehaviour
{
    [Tooltip("Used for end of game - credits")]
    [SerializeField] private bool _endFullGame = false;
    [SerializeField] private string _activityId;

    private void OnEnable()
    {

    }

    private void OnDisable()
    {

    }

    private void StartActivity()
    {

    }

    private void EndActivity()
    {

    }
}
