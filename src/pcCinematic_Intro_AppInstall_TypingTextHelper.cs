/*
 * Plays the typing sound per shown character, at most once per _Cooldown seconds.
 */
using UnityEngine;
using PC;

public class pcCinematic_Intro_AppInstall_TypingTextHelper : MonoBehaviour
{
    public float _Cooldown = 0.1f;
    public CAudioClipList _TypingSFX;

    private float _LastPlayTime;

    public void OnCharacterShow()
    {
        // With a 0.1 s cooldown, characters shown 0.05 s apart produce only one sound.
        if(Time.time - _LastPlayTime > _Cooldown)
        {
            _LastPlayTime = Time.time;
            _TypingSFX.Play();
        }
    }
}
