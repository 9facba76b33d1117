// Stand-in for UnityEngine's Input and Screen (engine not available here): state set by the host or a test.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Mouse0 = 323, Mouse1 = 324 }

	public static class Input
	{
		static readonly HashSet<int> buttonsUp = new HashSet<int>();
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition;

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

		// Host side: a press moves the pointer there; a release lasts as "up" until the end of the next frame.
		public static void PressMouse(int button, Vector3 position)
		{
			mousePosition = position;
		}

		public static void ReleaseMouse(int button, Vector3 position)
		{
			mousePosition = position;
			buttonsUp.Add(button);
		}

		public static void PressKey(KeyCode key)
		{
			keysHeld.Add(key);
			keysDown.Add(key);
		}

		internal static void EndFrame()
		{
			buttonsUp.Clear();
			keysDown.Clear();
		}

		internal static void ResetState()
		{
			EndFrame();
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
