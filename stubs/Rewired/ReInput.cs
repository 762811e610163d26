// Stand-in for Rewired (input system): ReInput, players with actions, controllers, connection events.
// No device is read here: the host and the tests set action values and connect joysticks through the
// small stand-in API (Player.SetButton/SetAxis, ReInput.ConnectJoystick/DisconnectJoystick).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	#region ReInput
	public static class ReInput
	{
		static readonly List<Joystick> sJoysticks = new List<Joystick>();
		static int sNextJoystickId;

		/// <summary>The input manager is there from the start; InitializedEvent never needs to fire again.</summary>
		public static bool isReady => true;
		public static event Action InitializedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();

		public sealed class PlayerHelper
		{
			internal readonly Dictionary<int, Player> _Players = new Dictionary<int, Player>();
			public Player GetPlayer(int inPlayerId)
			{
				if (!_Players.TryGetValue(inPlayerId, out Player p)) _Players[inPlayerId] = p = new Player();
				return p;
			}
		}

		public sealed class ControllerHelper
		{
			internal Keyboard Keyboard { get; } = new Keyboard();
			public Mouse Mouse { get; } = new Mouse();
		}

		#region Stand-in API
		/// <summary>Plugs in a joystick: it is given to player 0, as Rewired's auto-assignment does, and ControllerConnectedEvent fires.</summary>
		public static Joystick ConnectJoystick(string inHardwareName, int inVibrationMotorCount = 2)
		{
			Joystick j = new Joystick(sNextJoystickId++, inHardwareName, inVibrationMotorCount);
			sJoysticks.Add(j);
			players.GetPlayer(0)._Joysticks.Add(j);
			ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(j.hardwareName, j.id, j.type));
			return j;
		}

		/// <summary>Unplugs a joystick: it leaves its player (and stops being the last active controller) and ControllerDisconnectedEvent fires.</summary>
		public static void DisconnectJoystick(Joystick inJoystick)
		{
			if (!sJoysticks.Remove(inJoystick)) return;
			foreach (Player p in players._Players.Values) p.Forget(inJoystick);
			ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(inJoystick.hardwareName, inJoystick.id, inJoystick.type));
		}

		/// <summary>Forgets players, joysticks, action values and event handlers, for a fresh engine.</summary>
		internal static void ResetState()
		{
			sJoysticks.Clear();
			sNextJoystickId = 0;
			players._Players.Clear();
			InitializedEvent = null;
			ControllerConnectedEvent = null;
			ControllerDisconnectedEvent = null;
		}
		#endregion
	}

	public class ControllerStatusChangedEventArgs : EventArgs
	{
		public string name { get; }
		public int controllerId { get; }
		public ControllerType controllerType { get; }
		internal ControllerStatusChangedEventArgs(string inName, int inControllerId, ControllerType inControllerType)
		{
			name = inName;
			controllerId = inControllerId;
			controllerType = inControllerType;
		}
	}
	#endregion

	#region Player
	public class Player
	{
		sealed class Action { public float Value; public int DownFrame = -1, UpFrame = -1; }
		readonly Dictionary<string, Action> _Actions = new Dictionary<string, Action>();
		internal readonly List<Joystick> _Joysticks = new List<Joystick>();
		Controller _LastActive;

		public ControllerHelper controllers { get; }

		internal Player() { controllers = new ControllerHelper(this); }

		public sealed class ControllerHelper
		{
			readonly Player _Player;
			internal ControllerHelper(Player inPlayer) { _Player = inPlayer; }
			public int joystickCount => _Player._Joysticks.Count;
			public IList<Joystick> Joysticks => _Player._Joysticks.AsReadOnly();
			/// <summary>The controller that gave the last input, or null before any input.</summary>
			public Controller GetLastActiveController() => _Player._LastActive;
		}

		#region Actions
		public bool GetButton(string inAction) => _Actions.TryGetValue(inAction, out Action a) && a.Value != 0f;
		public bool GetButtonDown(string inAction) => _Actions.TryGetValue(inAction, out Action a) && a.DownFrame == Time.frameCount;
		public bool GetButtonUp(string inAction) => _Actions.TryGetValue(inAction, out Action a) && a.UpFrame == Time.frameCount;
		public float GetAxis(string inAction) => _Actions.TryGetValue(inAction, out Action a) ? a.Value : 0f;
		public bool GetAnyButton() { foreach (Action a in _Actions.Values) if (a.Value != 0f) return true; return false; }
		public bool GetAnyButtonUp() { foreach (Action a in _Actions.Values) if (a.UpFrame == Time.frameCount) return true; return false; }
		#endregion

		#region Vibration
		/// <summary>Sets the motor's level on every joystick of this player that has that motor.</summary>
		public void SetVibration(int inMotorIndex, float inMotorLevel)
		{
			foreach (Joystick j in _Joysticks)
				if (inMotorIndex < j.vibrationMotorCount) j.SetVibration(inMotorIndex, inMotorLevel);
		}
		public void StopVibration() { foreach (Joystick j in _Joysticks) j.StopVibration(); }
		#endregion

		#region Stand-in API
		/// <summary>Presses or releases a button action, as the given controller (the keyboard when null); seen from the next frame.</summary>
		public void SetButton(string inAction, bool inDown, Controller inFrom = null) => SetAxis(inAction, inDown ? 1f : 0f, inFrom);

		/// <summary>Sets an axis action's value, as the given controller (the keyboard when null). A button reads pressed while its value is not 0.</summary>
		public void SetAxis(string inAction, float inValue, Controller inFrom = null)
		{
			if (!_Actions.TryGetValue(inAction, out Action a)) _Actions[inAction] = a = new Action();
			bool was = a.Value != 0f, now = inValue != 0f;
			a.Value = inValue;
			if (now && !was) a.DownFrame = Time.frameCount + 1;
			if (was && !now) a.UpFrame = Time.frameCount + 1;
			if (now) _LastActive = inFrom ?? ReInput.controllers.Keyboard;
		}

		internal void Forget(Joystick inJoystick)
		{
			_Joysticks.Remove(inJoystick);
			if (_LastActive == inJoystick) _LastActive = null;
		}
		#endregion
	}
	#endregion

	#region Controllers
	public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

	public abstract class Controller
	{
		public int id { get; }
		public string hardwareName { get; }
		public ControllerType type { get; }
		internal Controller(int inId, string inHardwareName, ControllerType inType)
		{
			id = inId;
			hardwareName = inHardwareName;
			type = inType;
		}
	}

	sealed class Keyboard : Controller
	{
		internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }
	}

	public sealed class Mouse : Controller
	{
		internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { }
		/// <summary>The pointer in screen pixels, read from Unity's Input.mousePosition (which the host sets).</summary>
		public Vector2 screenPosition => Input.mousePosition;
	}

	public sealed class Joystick : Controller
	{
		readonly float[] _Motors;
		internal Joystick(int inId, string inHardwareName, int inMotorCount) : base(inId, inHardwareName, ControllerType.Joystick)
		{
			_Motors = new float[inMotorCount];
		}
		public bool supportsVibration => _Motors.Length > 0;
		public int vibrationMotorCount => _Motors.Length;
		/// <summary>Stand-in API: the level a motor was last set to (0 to 1).</summary>
		public float GetVibration(int inMotorIndex) => _Motors[inMotorIndex];
		internal void SetVibration(int inMotorIndex, float inMotorLevel) => _Motors[inMotorIndex] = Mathf.Clamp01(inMotorLevel);
		internal void StopVibration() => Array.Clear(_Motors, 0, _Motors.Length);
	}
	#endregion
}
