// Plain stand-in for the Unity engine: the keyboard as a set of held keys that the host fills.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public enum KeyCode
    {
        LeftShift,
        RightShift
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return HeldKeys.Contains(key);
        }
    }
}
