// Stand-in for the Unity engine (UnityEngine Input, KeyCode, UnityEngine.InputSystem PlayerInput): not the real engine; only what the game's scripts call. Keys come from the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        /// <summary>Host API: the held keys become the current state at the start of the next frame.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) { Input.held.Add(key); } else { Input.held.Remove(key); }
        }

        internal static void BeginFrame()
        {
            before.Clear();
            before.UnionWith(now);
            now.Clear();
            now.UnionWith(held);
        }

        internal static void Clear()
        {
            held.Clear();
            now.Clear();
            before.Clear();
        }

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => before.Contains(key) && !now.Contains(key);

        /// <summary>-1, 0 or 1 from the arrow keys and WASD.</summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        static float Axis(KeyCode arrow, KeyCode letter) => GetKey(arrow) || GetKey(letter) ? 1 : 0;

        internal static Vector2 Move => new Vector2(GetAxisRaw("Horizontal"), GetAxisRaw("Vertical"));
    }
}

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; } = new InputActionAsset();
    }

    public class InputActionAsset
    {
        readonly InputAction move = new InputAction();

        /// <summary>Only "Move" exists.</summary>
        public InputAction this[string actionNameOrId] => actionNameOrId == "Move" ? move
            : throw new KeyNotFoundException("Cannot find action '" + actionNameOrId + "'");
    }

    public class InputAction
    {
        /// <summary>A Vector2 is the arrows/WASD vector from the same key state.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            return typeof(TValue) == typeof(Vector2) ? (TValue)(object)Input.Move : default;
        }
    }
}
