// Stand-in for UnityEngine (animation module): Animator with a parameter table and named states, AnimationCurve, Keyframe.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	#region Animator
	/// <summary>
	/// No controller or clips exist: parameters are a real table by name hash, Play/CrossFade set the current state of a
	/// layer at once (no blending), and every state lasts 1 s, so normalizedTime grows by deltaTime each frame.
	/// </summary>
	public class Animator : Behaviour
	{
		const float kStateLength = 1f;
		static readonly Dictionary<int, string> sStateNames = new Dictionary<int, string>();
		static readonly uint[] sCrcTable = BuildCrcTable();

		readonly Dictionary<int, float> _Floats = new Dictionary<int, float>();
		readonly Dictionary<int, bool> _Bools = new Dictionary<int, bool>();
		readonly HashSet<int> _Triggers = new HashSet<int>();
		readonly List<AnimatorStateInfo> _Layers = new List<AnimatorStateInfo>();

		/// <summary>CRC-32 of the UTF-8 name.</summary>
		internal static int StringToHash(string inName)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(inName)) crc = sCrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)~crc;
		}

		static uint[] BuildCrcTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				table[i] = c;
			}
			return table;
		}

		static int NameHash(string inName)
		{
			int h = StringToHash(inName);
			sStateNames[h] = inName;
			return h;
		}

		#region Parameters
		public void SetFloat(string inName, float inValue) => _Floats[StringToHash(inName)] = inValue;
		public float GetFloat(string inName) => _Floats.TryGetValue(StringToHash(inName), out float v) ? v : 0f;
		public void SetBool(string inName, bool inValue) => _Bools[StringToHash(inName)] = inValue;
		public bool GetBool(string inName) => _Bools.TryGetValue(StringToHash(inName), out bool v) && v;
		public void SetTrigger(string inName)
		{
			int h = StringToHash(inName);
			_Triggers.Add(h);
			_Bools[h] = true;
		}
		public void ResetTrigger(string inName) => _Bools[StringToHash(inName)] = false;
		#endregion

		#region States
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int inLayer) => Layer(inLayer);

		public void CrossFade(string inStateName, float inNormalizedTransitionDuration, int inLayer = -1, float inNormalizedTimeOffset = float.NegativeInfinity)
			=> Enter(NameHash(inStateName), inLayer, inNormalizedTimeOffset);
		public void CrossFadeInFixedTime(string inStateName, float inFixedTransitionDuration, int inLayer = -1, float inFixedTimeOffset = 0f)
			=> Enter(NameHash(inStateName), inLayer, inFixedTimeOffset / kStateLength);
		public void CrossFadeInFixedTime(int inStateHash, float inFixedTransitionDuration, int inLayer = -1, float inFixedTimeOffset = 0f)
			=> Enter(inStateHash, inLayer, inFixedTimeOffset / kStateLength);

		AnimatorStateInfo Layer(int inLayer)
		{
			while (_Layers.Count <= inLayer) _Layers.Add(default);
			return _Layers[inLayer];
		}

		/// <summary>Enters a state; an offset of -Infinity keeps the time of a state that is already current. Set triggers are consumed by a change of state.</summary>
		void Enter(int inHash, int inLayer, float inNormalizedOffset)
		{
			int layer = inLayer < 0 ? 0 : inLayer;
			AnimatorStateInfo current = Layer(layer);
			bool same = current.m_ShortNameHash == inHash;
			float time = float.IsNegativeInfinity(inNormalizedOffset) ? (same ? current.m_NormalizedTime : 0f) : inNormalizedOffset;
			string path = sStateNames.TryGetValue(inHash, out string name) ? (layer == 0 ? "Base Layer" : "Layer " + layer) + "." + name : null;
			_Layers[layer] = new AnimatorStateInfo { m_ShortNameHash = inHash, m_FullPathHash = path != null ? StringToHash(path) : 0, m_NormalizedTime = time };
			if (same) return;
			foreach (int t in _Triggers) _Bools[t] = false;
		}
		#endregion

		void Update()
		{
			for (int i = 0; i < _Layers.Count; i++)
			{
				AnimatorStateInfo s = _Layers[i];
				s.m_NormalizedTime += Time.deltaTime / kStateLength;
				_Layers[i] = s;
			}
		}

		/// <summary>As with keepAnimatorStateOnDisable off: a disabled animator forgets its states and parameters.</summary>
		void OnDisable()
		{
			_Layers.Clear();
			_Floats.Clear();
			_Bools.Clear();
			_Triggers.Clear();
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_ShortNameHash, m_FullPathHash;
		internal float m_NormalizedTime;
		public int shortNameHash => m_ShortNameHash;
		public float normalizedTime => m_NormalizedTime;
		/// <summary>True for the state's name or its full path ("Base Layer.Name").</summary>
		public bool IsName(string inName)
		{
			int h = Animator.StringToHash(inName);
			return h == m_ShortNameHash || h == m_FullPathHash && m_FullPathHash != 0;
		}
	}
	#endregion

	#region AnimationCurve
	public struct Keyframe
	{
		[SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;
		public Keyframe(float inTime, float inValue) : this(inTime, inValue, 0f, 0f) { }
		public Keyframe(float inTime, float inValue, float inInTangent, float inOutTangent)
		{
			m_Time = inTime; m_Value = inValue; m_InTangent = inInTangent; m_OutTangent = inOutTangent;
		}
		internal float time { get => m_Time; set => m_Time = value; }
		internal float value { get => m_Value; set => m_Value = value; }
		internal float inTangent { get => m_InTangent; set => m_InTangent = value; }
		internal float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
	}

	/// <summary>Keys kept sorted by time; Evaluate is cubic Hermite between keys and clamps outside them.</summary>
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] inKeys) { keys = inKeys; }

		internal Keyframe[] keys
		{
			get => (Keyframe[])m_Curve.Clone();
			set
			{
				m_Curve = (Keyframe[])value.Clone();
				Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
			}
		}


		public float Evaluate(float inTime)
		{
			int n = m_Curve.Length;
			if (n == 0) return 0f;
			if (inTime <= m_Curve[0].time) return m_Curve[0].value;
			if (inTime >= m_Curve[n - 1].time) return m_Curve[n - 1].value;
			int i = 0;
			while (inTime >= m_Curve[i + 1].time) i++;
			Keyframe k0 = m_Curve[i], k1 = m_Curve[i + 1];
			float dt = k1.time - k0.time;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (inTime - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
		}

		public static AnimationCurve Linear(float inTimeStart, float inValueStart, float inTimeEnd, float inValueEnd)
		{
			float tangent = (inValueEnd - inValueStart) / (inTimeEnd - inTimeStart);
			return new AnimationCurve(new Keyframe(inTimeStart, inValueStart, 0f, tangent), new Keyframe(inTimeEnd, inValueEnd, tangent, 0f));
		}
		public static AnimationCurve Constant(float inTimeStart, float inTimeEnd, float inValue)
			=> new AnimationCurve(new Keyframe(inTimeStart, inValue), new Keyframe(inTimeEnd, inValue));
	}
	#endregion
}

namespace UnityEngine.Animations
{
	// src only imports this namespace (constraints are not used); the anchor makes the namespace exist without adding a name to lookups.
	internal static class NamespaceAnchor { }
}
