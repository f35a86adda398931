// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI: events, the event
// system, Text, Button and InputField, and the text editing that InputField and TMP_InputField share.
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private Action<T0> listeners;
        public void AddListener(Action<T0> call) => listeners += call;
        public void Invoke(T0 arg) => listeners?.Invoke(arg);
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class EventSystem : MonoBehaviour { }
    public class StandaloneInputModule : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour { }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new();
    }

    /// <summary>
    /// Editing shared by the stand-in input fields: the host activates a field and types; typing is
    /// refused while the field is read-only. Ending the edit restores the text it had before when
    /// the edit was canceled and the field's m_WasCanceled is still set, then raises onEndEdit.
    /// </summary>
    public abstract class TextEntry : Selectable
    {
        private string original = "";
        public string text { get; set; } = "";
        public bool readOnly { get; set; }
        private bool isFocused;
        public UnityEvent<string> onEndEdit { get; } = new();
        protected abstract ref bool WasCanceled { get; }

        public bool Type(string typed)
        {
            if (readOnly) return false;
            if (!isFocused)
            {
                isFocused = true;
                original = text;
                WasCanceled = false;
            }
            text = typed;
            return true;
        }

        /// <summary>Enter: ends the edit.</summary>
        public abstract void Submit();

        /// <summary>Escape while editing.</summary>
        public abstract void Cancel();

        /// <summary>Another object takes the selection.</summary>
        public virtual void OnDeselect(BaseEventData eventData) => Submit();

        protected void EndEdit()
        {
            if (!isFocused) return;
            isFocused = false;
            if (WasCanceled) text = original;
            onEndEdit.Invoke(text);
        }
    }

    public class InputField : TextEntry
    {
        private bool m_WasCanceled;
        protected override ref bool WasCanceled => ref m_WasCanceled;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeactivateInputField() => EndEdit();

        public override void Submit() => DeactivateInputField();

        public override void Cancel()
        {
            m_WasCanceled = true;
            DeactivateInputField();
        }
    }
}
