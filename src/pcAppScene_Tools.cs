/*
 * Tools panel logic. Awake collects the tool boxes under this object. Every enable and every
 * IToolUpgraded event refreshes them all. Registration lasts from OnEnable to OnDisable, so only
 * an enabled panel reacts to upgrades.
 */
using System.Runtime.InteropServices.ComTypes;
using PC;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class pcAppScene_Tools : pcAppScene_PanelLogicBase, pcAppScene_Tools.IToolUpgraded
{
    private pcAppScene_Tool_Box[] _ToolBoxes;

    protected override void Awake()
    {
        base.Awake();

        // The boxes are found once. Boxes that are inactive at Awake, or added later, are never
        // refreshed.
        _ToolBoxes = gameObject.GetComponentsInChildren<pcAppScene_Tool_Box>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        pcEventSystem.Register<IToolUpgraded>(this);

        RefreshAllTools();
    }

    protected override void OnDisable()
    {
        pcEventSystem.Unregister<IToolUpgraded>(this);

        base.OnDisable();
    }

    public interface IToolUpgraded : UnityEngine.EventSystems.IEventSystemHandler
    {
        void OnToolUpgraded();
    }

    public void OnToolUpgraded()
    {
        RefreshAllTools();
        
        var currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        // A refresh can hide the button that was just pressed, for example when a stat reaches max
        // level. In that case, selection moves to the panel's activation button.
        if (currentSelectedGameObject.activeSelf == false || currentSelectedGameObject.activeInHierarchy == false)
        {
            EventSystem.current.SetSelectedGameObject(_myPanel._ActivationButton.gameObject);
        }
    }
    

    private void RefreshAllTools()
    {
        for (int i = 0; i < _ToolBoxes.Length; i++)
        {
            _ToolBoxes[i].RefreshValues();
        }
    }
}
