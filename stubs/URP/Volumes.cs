// Stand-in for com.unity.render-pipelines.core (UnityEngine.Rendering): volumes, volume profiles, components and parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	/// <summary>
	/// Nothing is post-processed: a volume keeps its weight and profile. Reading profile gives the volume its own copy
	/// of sharedProfile the first time (components included), as Unity does; changing that copy leaves the asset alone.
	/// </summary>
	public class Volume : MonoBehaviour
	{
		public bool isGlobal = true;
		[Range(0f, 1f)] public float weight = 1f;
		public VolumeProfile sharedProfile;
		[NonSerialized] VolumeProfile _Profile;

		public VolumeProfile profile
		{
			get
			{
				if (_Profile == null)
				{
					_Profile = ScriptableObject.CreateInstance<VolumeProfile>();
					if (sharedProfile != null)
					{
						_Profile.name = sharedProfile.name + " (Instance)";
						foreach (VolumeComponent c in sharedProfile.components) _Profile.components.Add(Instantiate(c));
					}
				}
				return _Profile;
			}
			set => _Profile = value;
		}
	}

	public sealed class VolumeProfile : ScriptableObject
	{
		public List<VolumeComponent> components = new List<VolumeComponent>();

		public bool TryGet<T>(out T outComponent) where T : VolumeComponent
		{
			foreach (VolumeComponent c in components)
				if (c is T t) { outComponent = t; return true; }
			outComponent = null;
			return false;
		}
	}

	public class VolumeComponent : ScriptableObject { }

	[Serializable]
	public abstract class VolumeParameter
	{
		[SerializeField] protected bool m_OverrideState;
		public virtual bool overrideState { get => m_OverrideState; set => m_OverrideState = value; }
	}

	[Serializable]
	public class VolumeParameter<T> : VolumeParameter
	{
		[SerializeField] protected T m_Value;
		public VolumeParameter(T inValue, bool inOverrideState = false) { m_Value = inValue; m_OverrideState = inOverrideState; }
		public virtual T value { get => m_Value; set => m_Value = value; }
	}

	/// <summary>A float kept at or above min.</summary>
	[Serializable]
	public class MinFloatParameter : VolumeParameter<float>
	{
		public float min;
		public MinFloatParameter(float inValue, float inMin, bool inOverrideState = false) : base(inValue, inOverrideState) { min = inMin; }
		public override float value { get => m_Value; set => m_Value = Mathf.Max(value, min); }
	}

	/// <summary>A float kept between min and max.</summary>
	[Serializable]
	public class ClampedFloatParameter : VolumeParameter<float>
	{
		public float min, max;
		public ClampedFloatParameter(float inValue, float inMin, float inMax, bool inOverrideState = false) : base(inValue, inOverrideState) { min = inMin; max = inMax; }
		public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
	}
}
