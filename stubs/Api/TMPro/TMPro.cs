// Stand-in for TextMeshPro: text labels, font assets and the TMP input field.
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro;

public class TMP_FontAsset : UnityEngine.Object { }

public class TMP_Text : MonoBehaviour
{
    public string text { get; set; } = "";
    public bool richText { get; set; }
    public TMP_FontAsset font { get; set; }
    public float fontSize { get; set; } = 36;
}

public class TextMeshProUGUI : TMP_Text { }

public class TMP_InputField : TextEntry
{
    private bool m_WasCanceled;
    protected override ref bool WasCanceled => ref m_WasCanceled;
    public TMP_Text textComponent { get; } = new TextMeshProUGUI();
    public UnityEvent<string> onDeselect { get; } = new();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DeactivateInputField(bool clearSelection = false) => EndEdit();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnCancel(BaseEventData eventData)
    {
        m_WasCanceled = true;
        DeactivateInputField();
    }

    public override void Submit() => DeactivateInputField();
    public override void Cancel() => OnCancel(null);

    public override void OnDeselect(BaseEventData eventData)
    {
        DeactivateInputField();
        onDeselect.Invoke(text);
    }
}
