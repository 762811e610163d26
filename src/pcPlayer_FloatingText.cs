/*
 * Shows short texts that fade in, float upward, face the main camera and fade out, each a copy of
 * a hidden TextMeshPro prefab parented to this object. Say creates an instance and queues it with
 * an optional start delay; OnLevelUpdate advances every queued text each level tick and removes
 * those whose display time is over.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcPlayer_FloatingText : pcLevelMonoBehavior
{
    public GameObject _TextPrefab;
    public float _FloatSpeed = 1.0f;
    public float _ShowDuration = 3;
    public float _FadeTime = 0.25f;

    /// <summary>
    /// Seconds between consecutive lines of a multi-line Say.
    /// </summary>
    public float _MultiLineDelay = 3;

    /// <summary>
    /// Per-text state: the label, seconds it has been shown, and seconds left before it starts.
    /// </summary>
    class CTextInstance
    {
        public TMPro.TextMeshPro _Text;
        public float _ShowTimer;
        public float _StartDelay;

        public void SetAlphA(float inA)
        {
            _Text.color = new Color( _Text.color.r, _Text.color.g, _Text.color.b, inA );
        }
    };

    List< CTextInstance > _Texts = new List<CTextInstance>();

    // Start is called before the first frame update
    void Awake()
    {
        // Hides the template so only the spawned copies are visible.
        _TextPrefab.gameObject.SetActive(false);
    }

    public void Say(string inText)
    {
        Say(inText, Color.white);
    }

    public void Say( string[] inText, Color inColor )
    {
        // Example: three lines with a delay of 3 start at 0, 3 and 6 seconds.
        for (int i = 0; i < inText.Length; i++)
            Say(inText[i], inColor, i * _MultiLineDelay);
    }

    public void Say(string inText, Color inColor, float inStartDelay = 0)
    {
        GameObject t = Object.Instantiate(_TextPrefab, transform);
        t.gameObject.SetActive(true);

        CTextInstance newText = new CTextInstance();
        newText._Text = t.GetComponent<TMPro.TextMeshPro>();
        newText._ShowTimer = 0;
        newText._StartDelay = inStartDelay;

        newText._Text.text = inText;
        newText._Text.color = inColor;

        // Starts fully transparent; the update loop fades it in once its delay is over.
        newText.SetAlphA(0);

        _Texts.Add(newText);
    }

    public override void OnLevelUpdate()
    {
        base.OnLevelUpdate();

        // Iterating backwards lets finished texts be removed without skipping the next entry.
        for (int i = _Texts.Count - 1; i >= 0; i--)
        {
            CTextInstance text = _Texts[i];

            // Delayed texts neither move, fade nor age until their delay runs out.
            if (text._StartDelay > 0)
            {
                text._StartDelay -= Time.deltaTime;
                continue;
            }

            // Example with duration 3 and fade 0.25: at 0.1 s alpha is 0.4, from 0.25 s to 2.75 s
            // it is 1, at 2.9 s it is 0.4 again.
            if (text._ShowTimer < _FadeTime)
            {
                text.SetAlphA(Mathf.Clamp01(text._ShowTimer / _FadeTime));
            }
            else if (_ShowDuration - text._ShowTimer < _FadeTime)
            {
                // At or past the full duration the text is deactivated and dropped from the list.
                if(text._ShowTimer >= _ShowDuration)
                {
                    _Texts[i]._Text.gameObject.SetActive(false);
                    _Texts.RemoveAt(i);
                    continue;
                }

                text.SetAlphA(Mathf.Clamp01((_ShowDuration - text._ShowTimer) / _FadeTime));
            }
            else
            {
                text.SetAlphA(1);
            }

            // Moves in local space, so the text rises relative to this object.
            text._Text.transform.localPosition += Vector3.up * _FloatSpeed * Time.deltaTime;

            if (Camera.main)
            {
                text._Text.transform.forward = Camera.main.transform.forward;
            }

            text._ShowTimer += Time.deltaTime;
        }
    }
}
