/*
 * Holds the tool components under the player and switches between them with Rewired next/previous
 * buttons. RefreshTools rebuilds two lists from active children: every tool, and the unlocked
 * subset used for index switching. ChangeTool hides the old tool and draws the new one, and Update
 * drives the active tool each frame unless level logic is paused, in which case any use in
 * progress is stopped at once.
 */
using System.Collections.Generic;
using PC;
using Rewired;
using UnityEngine;

public class pcPlayer_ToolManager : MonoBehaviour
{
    private List<pcPlayer_Tool_Base> _Tools = new List<pcPlayer_Tool_Base>();
    public List<pcPlayer_Tool_Base> UnlockedToolList { get { return _Tools; } }
    //all tools this gameobject has - regardless of funlocked
    private List<pcPlayer_Tool_Base> _AllTools = new List<pcPlayer_Tool_Base>();
    public List<pcPlayer_Tool_Base> AllToolList { get { return _AllTools; } } 
    
    public pcPlayer_Tool_Base ActiveTool { get; private set; }
    public int ActiveToolIndex { get; private set; }

    public float _ToolSwitchCoolDown = 0.25f;
    private float _LastToolSwitchTime;

    private Player _RewiredPlayer;

    [Header("Juice")] 
    public CAudioClipList _NextToolSFX;
    public CAudioClipList _PrevToolSFX;

    public int _FirstActiveToolIndex = 0;

    void Awake()
    {
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
        // Lists are filled in Awake and the first tool drawn in Start, so every tool has run its
        // own Awake before OnToolDraw.
        RefreshTools();

        // Indexes the unlocked list; if out of range, ChangeTool(int) ignores it and no tool is
        // active.
        ActiveToolIndex = _FirstActiveToolIndex;
    }

    void Start()
    {
        ChangeTool(ActiveToolIndex);
    }

    public void RefreshTools()
    {
        _AllTools.Clear();
        _Tools.Clear();
        
        pcPlayer_Tool_Base[] sTools = gameObject.GetComponentsInChildren<pcPlayer_Tool_Base>();
        for (int sI = 0; sI < sTools.Length; sI++)
        {
            // Tools on inactive objects are left out of both lists.
            if (sTools[sI].gameObject.activeSelf == false) continue;
            _AllTools.Add(sTools[sI]);
            
            if (sTools[sI].IsUnlocked())
            {
                _Tools.Add(sTools[sI]);
            }
        }
    }

    public void ChangeTool(int inIndex)
    {
        if (inIndex < 0 || inIndex >= _Tools.Count) return;

        ChangeTool(_Tools[inIndex]);
    }
    
    public void ChangeTool(pcPlayer_Tool_Base inTool)
    {
        // Reselecting the current tool does nothing, so hide/draw do not run twice; passing null
        // just hides the current one.
        if (ActiveTool == inTool) return;

        if (ActiveTool)
        {
            ActiveTool.OnToolHide();
        }

        ActiveTool = inTool;
        
        if (ActiveTool)
        {
            ActiveTool.OnToolDraw();
        }
    }

    /// <summary>
    /// Searches children by type, so it can select a tool absent from the unlocked list.
    /// </summary>
    public void ChangeTool<T>() where T : pcPlayer_Tool_Base
    {
        T sf = GetComponentInChildren<T>();
        if (sf)
        {
            ChangeTool(sf);
        }
        else
        {
            Debug.LogError("ToolManager: Couldn't find tool of type: " + typeof(T));
        }
    }

    void Update()
    {
        //pause all input!
        if (pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate() == false)
        {
            if (ActiveTool && ActiveTool.IsBeingUsed)
            {
                ActiveTool.StopToolUseImmediate();
            }
            
            return;
        }
        
        if (ActiveTool != null)
        {
            ActiveTool.OnToolUpdate();
        }

        // switching tools?
        if (Time.time - _LastToolSwitchTime > _ToolSwitchCoolDown)
        {
            if (_RewiredPlayer.GetButtonUp("Next Tool"))
            {
                _LastToolSwitchTime = Time.time;
                ActiveToolIndex++;

                if (ActiveToolIndex >= _Tools.Count)
                {
                    ActiveToolIndex = 0;
                }

                ChangeTool(ActiveToolIndex);
                
                _NextToolSFX.Play();
            } 
            else if (_RewiredPlayer.GetButtonUp("Prev Tool"))
            {
                _LastToolSwitchTime = Time.time;
                ActiveToolIndex--;

                if (ActiveToolIndex < 0)
                {
                    ActiveToolIndex = _Tools.Count - 1;
                }

                ChangeTool(ActiveToolIndex);

                _PrevToolSFX.Play();
            }
        }
    }
}
