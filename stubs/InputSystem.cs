// Stand-in for Unity's Input System package (UnityEngine.InputSystem): actions that the host plays as the
// touch screen would, through Press, SetValue (the drag) and Release.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext { }
        public event Action<CallbackContext> started, canceled;
        private bool enabled;
        private object value;

        public void Enable() => enabled = true;
        public T ReadValue<T>() where T : struct => value is T v ? v : default;

        public void Press() { if (enabled) started?.Invoke(default); }
        public void SetValue(object value) { if (enabled) this.value = value; }
        public void Release() { if (enabled) { value = null; canceled?.Invoke(default); } }
    }
}
