// Stand-in for Rewired (components): the uGUI input module, the rotate effect, and the Control Mapper namespace.
using UnityEngine;

namespace Rewired.Integration.UnityUI
{
	/// <summary>Rewired's uGUI input module. Nothing is clicked here; it keeps whether mouse input is allowed.</summary>
	public class RewiredStandaloneInputModule : MonoBehaviour
	{
		[SerializeField] bool m_allowMouseInput = true;
		public bool allowMouseInput { get => m_allowMouseInput; set => m_allowMouseInput = value; }
	}
}

namespace Rewired.ComponentControls.Effects
{
	/// <summary>Rotates its transform around an axis at a speed in degrees a second, each Update while enabled.</summary>
	public class RotateAroundAxis : MonoBehaviour
	{
		public Vector3 axis = Vector3.up;
		public float speed = 90f;
		public Space relativeTo = Space.Self;

		void Update() => transform.Rotate(axis, speed * Time.deltaTime, relativeTo);
	}
}

namespace Rewired.UI.ControlMapper
{
	/// <summary>Rewired's remapping screen. src/ only imports its namespace; the class gives the namespace a member.</summary>
	public class ControlMapper : MonoBehaviour { }
}
