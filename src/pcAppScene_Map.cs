/*
 * Drives the map panel when it is enabled. It picks the demo or main marker group and removes
 * inactive leftovers from it. It then decides row by row which level markers are unlocked and
 * visible, closes any open level window, optionally checks the all-levels achievement, and moves
 * controller focus to a marker. Rows are the direct children of the chosen group, processed in
 * order, and each row's result gates the next. The level window turns marker input off through
 * ShowLevelSelectWindow and back on through OnLevelSelectWindowClosing.
 */
using PC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class pcAppScene_Map : pcAppScene_PanelLogicBase
{
    public CanvasGroup _MapMarkersCanvasGroup_Main;
    public CanvasGroup _MapMarkersCanvasGroup_Demo;
    private CanvasGroup _MapMarkersCanvasGroup;

    public pcAppScene_Map_LevelSelectWindow _LevelSelectWindow;

    public List<pcAppScene_Map_Marker> _MapMarkers = new List<pcAppScene_Map_Marker>();

    [Header("Achievements")]
    public bool _CheckAllBeatenAchievement;
    public pcAchivementDefinitionObject _AllBeatenAchievement;

    protected override void OnEnable()
    {
        base.OnEnable();

        // cleanup
        _MapMarkersCanvasGroup_Main.gameObject.SetActive(false);
        if (_MapMarkersCanvasGroup_Demo)
            _MapMarkersCanvasGroup_Demo.gameObject.SetActive(false);

        // Both groups were hidden first so that only the one chosen here ends up active; the demo
        // group is optional and is touched only when assigned.
        if (pcEngineObject.IsDemoBuild)
        {
            _MapMarkersCanvasGroup = _MapMarkersCanvasGroup_Demo;
        }
        else
        {
            _MapMarkersCanvasGroup = _MapMarkersCanvasGroup_Main;
        }
        _MapMarkersCanvasGroup.gameObject.SetActive(true);
        // cleanup
        for (var i = _MapMarkersCanvasGroup.transform.childCount - 1; i >= 0; --i)
        {
            // Inactive children are detached and destroyed. Detaching first removes them from
            // childCount before ComputeMarkerUnlocks walks the rows in the same frame.
            var child = _MapMarkersCanvasGroup.transform.GetChild(i);

            if (!child.gameObject.activeSelf)
            {
                child.transform.SetParent(null);
                Destroy(child.gameObject);
            }
        }

        ComputeMarkerUnlocks();

        if (_LevelSelectWindow.IsShowing)
        {
            _LevelSelectWindow.Hide();
        }

        if (_CheckAllBeatenAchievement)
        {
            CheckAllBeatenAchievement();
        }

        // Find first selectable marker
        var components = gameObject.GetComponentsInChildren<pcAppScene_Map_Marker>();
        // GetComponentsInChildren without the include-inactive flag returns only active markers,
        // so hidden ones are never focused; if none is unlocked and unbeaten, focus falls back to
        // the first one found.
        for (int i = 0; i < components.Length; ++i)
        {
            var comp = components[i];

            if (comp.gameObject.activeSelf && comp._IsUnlocked && !comp._IsBeaten)
            {
                EventSystem.current.SetSelectedGameObject(comp.gameObject);
                return;
            }
        }
        // All beaten
        EventSystem.current.SetSelectedGameObject(components[0].gameObject);
    }

    public void ShowLevelSelectWindow(pcAppScene_Map_Marker inMarker)
    {
        _MapMarkersCanvasGroup.interactable = false;
        _LevelSelectWindow.Show(inMarker);
    }

    public void OnLevelSelectWindowClosing()
    {
        _MapMarkersCanvasGroup.interactable = true;
    }

    public void ComputeMarkerUnlocks()
    {
        bool newGamePlus = pcEngineObject.IsNewGamePlus || pcDebugSettings_CU.EditorNewGamePlus;

        _MapMarkers.Clear();

        // The first row is treated as following a beaten, unlocked row, so all of its markers are
        // unlocked and visible.
        bool previousRowBeaten = true;
        bool previousRowUnlocked = true;
        
        // Now up the chain as far as we can go
        for (int r = 0; r < _MapMarkersCanvasGroup.transform.childCount; ++r)
        {
            var rowObj = _MapMarkersCanvasGroup.transform.GetChild(r);
            var rowMarkers = rowObj.GetComponentsInChildren<pcAppScene_Map_Marker>(true);

            if (rowMarkers.Length > 0)
            {
                bool thisRowAllBeaten = true;
                bool thisRowAllUnlocked = true;

                for (int i = 0; i < rowMarkers.Length; ++i)
                {
                    _MapMarkers.Add(rowMarkers[i]);

                    var markerComp = rowMarkers[i];
                    markerComp.Init();

                    markerComp.gameObject.SetActive(true);

                    // A marker unlocks when it is beaten, when every marker in the previous
                    // non-empty row is beaten, or in New Game Plus; this loop only ever sets the
                    // flag to true.
                    if (markerComp._IsBeaten || previousRowBeaten || newGamePlus)
                    {
                        markerComp._IsUnlocked = true;
                    }

                    markerComp.RefreshMarker();

                    thisRowAllBeaten &= markerComp._IsBeaten;
                    thisRowAllUnlocked &= markerComp._IsUnlocked;

                    // Example: row 0 is fully beaten and row 1 is half beaten. Row 1 is fully
                    // unlocked, so row 2 shows but stays locked. Row 2 is not fully unlocked, so
                    // the unbeaten markers in row 3 are hidden.
                    if (!previousRowUnlocked && !markerComp._IsBeaten && !newGamePlus)
                    {
                        markerComp.gameObject.SetActive(false);
                    }
                }

                // Rows with no markers are skipped and leave these carried flags unchanged.
                previousRowBeaten = thisRowAllBeaten;
                previousRowUnlocked = thisRowAllUnlocked;
            }
        }
    }

    private void CheckAllBeatenAchievement()
    {
        Debug.Log("AppScene Checking for Beating All Levels on " + gameObject.name + 
            " Map Panel, achievement: " + (_AllBeatenAchievement ? _AllBeatenAchievement.name : "null"));
        
        if (_AllBeatenAchievement && !_AllBeatenAchievement.IsUnlocked())
        {
            // beatenAll becomes true at the first marker not fully beaten in New Game Plus; the
            // achievement unlocks only if the loop finds no such marker.
            bool beatenAll = false;

            for (int i = 0; i < _MapMarkers.Count; ++i)
            {
                Debug.Log("> Achievement: Checking level " + _MapMarkers[i]._LevelDefinition._LevelID);

                if (!_MapMarkers[i]._IsBeatenFullyNGPlus)
                {
                    Debug.Log(">>> NOT beaten in NG+");
                    beatenAll = true;
                    break;
                }
            }

            if (!beatenAll)
            {
                _AllBeatenAchievement.Unlock();
            }
        }
    }
}
