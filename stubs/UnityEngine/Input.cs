// Stand-in for UnityEngine's Input and Screen (engine not available here): state set by the host or a test.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Mouse0 = 323, Mouse1 = 324 }

	public static class Input
	{
		static readonly HashSet<int> buttonsHeld = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition;

		public static bool GetMouseButton(int button)
		{
			return buttonsHeld.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return buttonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return buttonsUp.Contains(button);
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		public static bool anyKey
		{
			get { return keysHeld.Count > 0 || buttonsHeld.Count > 0; }
		}

		// Host side: a press or release lasts as "down"/"up" until the end of the next frame.
		public static void PressMouse(int button, Vector3 position)
		{
			mousePosition = position;
			buttonsHeld.Add(button);
			buttonsDown.Add(button);
		}

		public static void ReleaseMouse(int button, Vector3 position)
		{
			mousePosition = position;
			buttonsHeld.Remove(button);
			buttonsUp.Add(button);
		}

		public static void PressKey(KeyCode key)
		{
			keysHeld.Add(key);
			keysDown.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			keysHeld.Remove(key);
			keysUp.Add(key);
		}

		internal static void EndFrame()
		{
			buttonsDown.Clear();
			buttonsUp.Clear();
			keysDown.Clear();
			keysUp.Clear();
		}

		internal static void ResetState()
		{
			EndFrame();
			buttonsHeld.Clear();
			keysHeld.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 132f;
	}
}
