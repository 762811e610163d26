/*
 * Lets a key release hide and show all screen-space canvases at once. Start records the canvases
 * present at that time, including inactive ones, unless the GAME.AllowCanvasToggle config value is
 * false, which disables the component. Each toggle flips IsOn and applies it to those records,
 * remembering which canvases were enabled before hiding. Canvases created after Start are not
 * tracked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class CGlobalCanvasToggler : MonoBehaviour
{
    public KeyCode _ToggleKey = KeyCode.F3;
    public bool _ExcludeWorldSpace = true;

    public bool IsOn { get; private set; } = true;

    private List<CInfo> _Canvases = new List<CInfo>();

    private void Start()
    {
        // early out if we disabled this in config
        if(!pcConfig.Instance.GetBool("GAME.AllowCanvasToggle", true))
        {
            enabled = false;
            return;
        }

        // Passing true includes canvases on inactive GameObjects.
        foreach(var c in FindObjectsOfType<Canvas>(true))
        {
            if (_ExcludeWorldSpace && c.renderMode == RenderMode.WorldSpace)
            {
                continue;
            }
            else
            {
                _Canvases.Add(new CInfo(c, c.enabled));
            }
        }
    }

    private void Update()
    {
        // don't do anything when disabled
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (Input.GetKeyUp(_ToggleKey))
        {
            IsOn = !IsOn;

            // Turning back on restores only canvases that were enabled when turned off; others stay off.
            for(int i = 0; i < _Canvases.Count; ++i)
            {
                // A destroyed canvas compares equal to null under Unity's object rules and is
                // skipped.
                if (_Canvases[i]._Canvas == null)
                {
                    continue;
                }
                if (!IsOn)
                {
                    // The snapshot is taken only when turning off, so any change made to a canvas
                    // while hidden is overwritten on restore.
                    _Canvases[i]._WasOn = _Canvases[i]._Canvas.enabled;
                }
                _Canvases[i]._Canvas.enabled = IsOn && _Canvases[i]._WasOn;
            }
        }
    }

    #region internal classes
    [Serializable]
    private class CInfo
    {
        public Canvas _Canvas;
        public bool _WasOn = true;

        public CInfo(Canvas inC, bool inOn)
        {
            _Canvas = inC;
            _WasOn = inOn;
        }
    }
    #endregion
}
