/*
 * Plays named sprite lists on a SpriteRenderer and/or UI Image found on this object or a child.
 * Start lowercases the IDs, picks the default animation or else the first, shows frame 0 and
 * schedules DoUpdate at _AnimationFPS; Change swaps the animation and reschedules. DoUpdate
 * advances and wraps the frame, and UpdateCurrentFrame pushes the sprite to both targets. Play and
 * Stop only gate advancing, while the timer keeps running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CSpriteAnimator : MonoBehaviour
{
    [System.Serializable]
    public class CAnimationInfo
    {
        public string _ID;
        public List<Sprite> _Sprites = new List<Sprite>();
    }

    public List<CAnimationInfo> _Animations = new List<CAnimationInfo>();

    public SpriteRenderer _mySpriteRenderer;
    public Image _myUIImage;

    public int _AnimationFPS = 12;
    public string _DefaultAnimation;

    protected bool _IsPlaying = true;
    protected string _CurrentAnimation;
    protected CAnimationInfo _CurrentAnimationInfo;

    protected int _CurrentFrame;
    /// <summary>
    /// Holds the frame index last shown by DoUpdate, which reassigns the sprite only when the new
    /// index differs.
    /// </summary>
    protected int _LastFrame = -1; //Previous frame

    public bool IsPlaying { get { return _IsPlaying; } }
    public string CurrentAnimation { get { return _CurrentAnimation; } }
    public int CurrentFrame { get { return _CurrentFrame; } }

    public void Play()
    {
        _IsPlaying = true;
    }

    public void Stop()
    {
        _IsPlaying = false;
    }

    public void Change(string inID)
    {
        // Compared ignoring case, so asking for the running animation in any casing does nothing
        // and keeps its frame.
        if (string.Equals(inID, _CurrentAnimation, System.StringComparison.OrdinalIgnoreCase))
        {
            return; //Already
        }

        _CurrentAnimation = inID;
        _CurrentAnimationInfo = GetAnimation(_CurrentAnimation);

        _CurrentFrame = 0;
        UpdateCurrentFrame();

        CancelInvoke("DoUpdate");
        // Cancelling first keeps a single repeating timer; at 12 FPS the interval is 1/12, about
        // 0.083 s.
        InvokeRepeating("DoUpdate", 0, 1f / _AnimationFPS);
    }

    // Start is called before the first frame update
    public void Start()
    {
        if (_mySpriteRenderer == null)
        {
            _mySpriteRenderer = K.Unity.GetThisOrChildComponentRecursive<SpriteRenderer>(gameObject);
        }
        if (_myUIImage == null)
        {
            _myUIImage = K.Unity.GetThisOrChildComponentRecursive<Image>(gameObject);
        }

        //Make all animation IDs lowercase for faster efficiency
        foreach (CAnimationInfo anim in _Animations)
        {
            // GetAnimation still compares ignoring case, so callers need not match this casing.
            anim._ID = anim._ID.ToLower();
        }

        _CurrentAnimation = _DefaultAnimation;
        // A missing default ID falls back to the first entry; with no entries
        // _CurrentAnimationInfo stays null and DoUpdate does nothing.
        if (GetAnimation(_CurrentAnimation) == null && _Animations.Count > 0)
        {
            _CurrentAnimation = _Animations[0]._ID; //Default animation not found, use first one
        }
        _CurrentAnimationInfo = GetAnimation(_CurrentAnimation);

        UpdateCurrentFrame();

        InvokeRepeating("DoUpdate", 0, 1f / _AnimationFPS);
    }

    protected CAnimationInfo GetAnimation(string inID)
    {
        for (int i = 0; i < _Animations.Count; ++i)
        {
            if (string.Equals(inID, _Animations[i]._ID, System.StringComparison.OrdinalIgnoreCase))
            {
                return _Animations[i];
            }
        }

        return null;
    }

    void DoUpdate()
    {
        if (_CurrentAnimationInfo == null || !isActiveAndEnabled || !_IsPlaying)
        {
            return;
        }

        _CurrentFrame += 1;
        // With 4 sprites, frame 3 steps to 4 and wraps to 0; an empty list keeps it at 0 and
        // UpdateCurrentFrame's range check skips it.
        if (_CurrentFrame >= _CurrentAnimationInfo._Sprites.Count)
        {
            _CurrentFrame = 0;
        }

        if (_CurrentFrame != _LastFrame)
        {
            _LastFrame = _CurrentFrame;
            UpdateCurrentFrame();
        }
    }

    protected void UpdateCurrentFrame()
    {
        if (_CurrentAnimationInfo != null && _CurrentFrame >= 0 && _CurrentFrame < _CurrentAnimationInfo._Sprites.Count)
        {
            if (_mySpriteRenderer)
            {
                _mySpriteRenderer.sprite = _CurrentAnimationInfo._Sprites[_CurrentFrame];
            }
            if (_myUIImage)
            {
                _myUIImage.sprite = _CurrentAnimationInfo._Sprites[_CurrentFrame];
            }
        }
    }
}
