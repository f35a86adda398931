using UnityEngine;

namespace ReadMe.Utils;

/// <summary>
/// While the reader is open the game's hold on the cursor gives way, so the pages can be clicked
/// and typed into; on close the cursor is given back as it was.
/// </summary>
public static class UIFix
{
    private static bool _released;
    private static CursorLockMode _lockState;
    private static bool _visible;

    public static void DisableValheimUIBlocking()
    {
        if (_released) return;
        _lockState = Cursor.lockState;
        _visible = Cursor.visible;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        _released = true;
    }

    public static void EnableValheimUIBlocking()
    {
        if (!_released) return;
        Cursor.lockState = _lockState;
        Cursor.visible = _visible;
        _released = false;
    }
}
