/*
 * Treats each direct child as one floor and shows only the floor the player is on, or with
 * _IsAdditive that floor and all below it. Start records, per floor, the renderers, lights, audio
 * sources and canvases that are enabled and active at that moment. It then shows floor 0 and
 * registers for the level-ending event. Update derives the floor index from the player's height
 * and re-toggles only when it changes. When the level ends, the component disables itself, so
 * Update stops, and every floor is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class pcTenement_FloorVisibilityManager : MonoBehaviour, ILevelEndingEvent
{
    public int CurrentFloor { get; private set; }

    private GameObject _PlayerGO;

    private void Start()
    {
        _PlayerGO = GameObject.FindGameObjectWithTag("Player");

        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform childTransform = transform.GetChild(i);
            CFloorInfo floorInfo = new CFloorInfo();
            _Floors.Add(floorInfo);

            // Only components enabled and active now are recorded, so anything switched off at
            // start is never switched on later.
            foreach (Renderer renderer in childTransform.GetComponentsInChildren<Renderer>())
            {
                if (renderer && renderer.enabled && renderer.gameObject.activeInHierarchy)
                {
                    floorInfo._Renderers.Add(renderer);
                }
            }

            foreach (Light light in childTransform.GetComponentsInChildren<Light>())
            {
                if (light && light.enabled && light.gameObject.activeInHierarchy)
                {
                    floorInfo._Lights.Add(light);
                }
            }

            foreach (AudioSource source in childTransform.GetComponentsInChildren<AudioSource>())
            {
                if (source && source.enabled && source.gameObject.activeInHierarchy)
                {
                    floorInfo._AudioSources.Add(source);
                }
            }

            foreach (Canvas canvas in childTransform.GetComponentsInChildren<Canvas>())
            {
                if (canvas && canvas.enabled && canvas.gameObject.activeInHierarchy)
                {
                    floorInfo._Canvases.Add(canvas);
                }
            }
        }

        // This matches CurrentFloor's initial 0, so the first Update re-toggles only if the player
        // starts on another floor.
        ToggleFloorVisible(0);
        pcEventSystem.Register<ILevelEndingEvent>(this);
    }

    private void OnDestroy()
    {
        pcEventSystem.Unregister<ILevelEndingEvent>(this);
    }

    [Serializable]
    public class CFloorInfo
    {
        public List<Renderer> _Renderers = new List<Renderer>();
        public List<Light> _Lights = new List<Light>();
        public List<AudioSource> _AudioSources = new List<AudioSource>();
        public List<Canvas> _Canvases = new List<Canvas>();

        /// <summary>
        /// Renderers are toggled by their enabled flag. Lights, audio sources and canvases are
        /// toggled through their GameObject, which also switches that GameObject's children.
        /// </summary>
        public void ToggleVisible(bool inIsIt)
        {
            for (int i = 0; i < _Renderers.Count; ++i)
            {
                if (_Renderers[i])
                {
                    _Renderers[i].enabled = inIsIt;
                }
            }

            for (int i = 0; i < _Lights.Count; ++i)
            {
                if (_Lights[i])
                {
                    _Lights[i].gameObject.SetActive(inIsIt);
                }
            }

            for (int i = 0; i < _AudioSources.Count; ++i)
            {
                if (_AudioSources[i])
                {
                    _AudioSources[i].gameObject.SetActive(inIsIt);
                }
            }

            for (int i = 0; i < _Canvases.Count; ++i)
            {
                if (_Canvases[i])
                {
                    _Canvases[i].gameObject.SetActive(inIsIt);
                }
            }
        }
    }

    private void ToggleFloorVisible(int inFloor)
    {
        for (int i = 0; i < _Floors.Count; ++i)
        {
            bool teoInIsIt = false;
            if (_IsAdditive)
            {
                // Additive mode shows floors 0 through inFloor. A negative index shows no floor,
                // and an index past the last floor shows all floors in additive mode but none in
                // exclusive mode.
                teoInIsIt = i <= inFloor;
            }
            else
            {
                teoInIsIt = i == inFloor;
            }

            _Floors[i].ToggleVisible(teoInIsIt);
        }
    }

    private void Update()
    {
        // Example: y 9, offset 0 and height 4 give 2.25, floored to floor 2; y -1 gives floor -1.
        int floor = Mathf.FloorToInt((_PlayerGO.transform.position.y + _FloorSwitchOffset) / _FloorHeight);
        if (floor != CurrentFloor)
        {
            CurrentFloor = floor;
            ToggleFloorVisible(CurrentFloor);
        }
    }

    public void OnLevelEnding()
    {
        enabled = false;
        for (int i = 0; i < _Floors.Count; ++i)
        {
            _Floors[i].ToggleVisible(true);
        }
    }

    public float _FloorHeight = 4; // In world units
    public float _FloorSwitchOffset = 0; // In world units

    public bool _IsAdditive = false;

    private List<CFloorInfo> _Floors = new List<CFloorInfo>();
}
