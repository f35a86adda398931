/*
 * Drives one book window that lasts for the whole game session. Init builds it from an asset
 * bundle and wires up its fields and buttons, and it must run before Show. Show binds a Core book
 * and opens it at pages 1 and 2, and Hide writes the fields back to the book and closes the
 * window. Each slot may hold a legacy Unity component or its TextMeshPro counterpart, so most
 * steps handle both kinds and skip whichever is null. Text goes into the fields through FillInputs
 * and back out through SaveLeft, SaveRight and SaveName. The nested Harmony patches make the
 * game's inventory, text-input and store checks work alongside the open window, and they save text
 * when an edit is cancelled.
 */
using System;
using HarmonyLib;
using ReadMe.Core;
using ReadMe.Registration;
using ReadMe.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JetBrains.Annotations;


namespace ReadMe.Patches;

public static class ReadMeUI
{
    /// <summary>
    /// Kept across scene loads. IsVisible reads its active state, so that state also serves as the
    /// window-open flag.
    /// </summary>
    private static GameObject UI = null!;
    /// <summary>
    /// For each slot, Init fills either the legacy field or the TMP field, never both, and the
    /// other stays null.
    /// </summary>
    private static Text? PageLeftText = null!;
    private static Text? PageRightText = null!;
    private static TextMeshProUGUI? PageLeftTMPText = null!;
    private static TextMeshProUGUI? PageRightTMPText = null!;
    private static InputField? PageLeftInput = null!;
    private static InputField? PageRightInput = null!;
    private static InputField? BookNameInput = null!;
    private static TMP_InputField? PageLeftTMPInput = null!;
    private static TMP_InputField? PageRightTMPInput = null!;
    private static TMP_InputField? BookNameTMPInput = null!;


    /// <summary>
    /// True only while FillInputs writes field text, so any save listener that fires then returns
    /// without touching the book.
    /// </summary>
    private static bool SkipSaveEvent;
    private static Button? PageLeftButton = null;
    private static Button? PageRightButton = null;
    private static Core.Core? CurrentBook = null;

    public static bool IsVisible
    {
        get { return UI != null && UI.activeSelf; }
    }

    /// <summary>
    /// Left page of the open spread; the right page is CurrentPage + 1. It stays odd because it
    /// starts at 1 and only moves by 2.
    /// </summary>
    private static int CurrentPage = 1;
    
    public static void Init()
    {
        // The child paths below are fixed names inside the BookUI prefab, and every later method
        // works on the objects found here.
        AssetBundle bundle = ReadMePlugin.GetAssetBundle("rm_bundle");
        UI = UnityEngine.Object.Instantiate(bundle?.LoadAsset<GameObject>("BookUI"));
        UnityEngine.Object.DontDestroyOnLoad(UI);
        UI?.SetActive(false);
        
        var pageLeftText = UI?.transform.Find("Canvas/MainTab/PageLeftText");
        var pageRightText = UI?.transform.Find("Canvas/MainTab/PageRightText");
        PageLeftText = pageLeftText?.GetComponent<Text>();
        PageRightText = pageRightText?.GetComponent<Text>();
        // Prefers the legacy Text component and looks for a TextMeshPro one only when that is
        // missing.
        if (PageLeftText == null)
        {
            PageLeftTMPText = pageLeftText?.GetComponent<TextMeshProUGUI>();
        }
        if (PageRightText == null)
        {
            PageRightTMPText = pageRightText?.GetComponent<TextMeshProUGUI>();
        }
        if (PageLeftTMPText != null) PageLeftTMPText.richText = true;
        if (PageRightTMPText != null) PageRightTMPText.richText = true;

        var pageLeftInput = UI?.transform.Find("Canvas/MainTab/TextLeft");
        var pageRightInput = UI?.transform.Find("Canvas/MainTab/TextRight");
        var bookNameInput = UI?.transform.Find("Canvas/MainTab/BookName");
        PageLeftInput = pageLeftInput?.GetComponent<InputField>();
        PageRightInput = pageRightInput?.GetComponent<InputField>();
        BookNameInput = bookNameInput?.GetComponent<InputField>();
        if (PageLeftInput == null)
        {
            PageLeftTMPInput = pageLeftInput?.GetComponent<TMP_InputField>();
        }
        if (PageRightInput == null)
        {
            PageRightTMPInput = pageRightInput?.GetComponent<TMP_InputField>();
        }
        if (BookNameInput == null)
        {
            BookNameTMPInput = bookNameInput?.GetComponent<TMP_InputField>();
        }

        PageLeftButton = UI?.transform.Find("Canvas/MainTab/PageLeft").GetComponent<Button>();
        PageRightButton = UI?.transform.Find("Canvas/MainTab/PageRight").GetComponent<Button>();
        
        if (PageLeftInput != null)
        {
            PageLeftInput.onEndEdit.AddListener(_ => SaveLeft());
        }
        if (PageRightInput != null)
        {
            PageRightInput.onEndEdit.AddListener(_ => SaveRight());
        }
        if (BookNameInput != null)
        {
            BookNameInput.onEndEdit.AddListener(_ => SaveName());
        }
        
        // Add save listeners for TMP_InputField as well
        if (PageLeftTMPInput != null)
        {
            // TMP fields also save on deselect, so clicking away from a field without ending the
            // edit still writes its text.
            PageLeftTMPInput.onEndEdit.AddListener(_ => SaveLeft());
            PageLeftTMPInput.onDeselect.AddListener(_ => SaveLeft());
        }
        if (PageRightTMPInput != null)
        {
            PageRightTMPInput.onEndEdit.AddListener(_ => SaveRight());
            PageRightTMPInput.onDeselect.AddListener(_ => SaveRight());
        }
        if (BookNameTMPInput != null)
        {
            BookNameTMPInput.onEndEdit.AddListener(_ => SaveName());
            BookNameTMPInput.onDeselect.AddListener(_ => SaveName());
        }

        // Each button steps a whole spread, two pages at a time.
        PageLeftButton?.onClick.AddListener(() => ChangePage(-2));
        PageRightButton?.onClick.AddListener(() => ChangePage(2));
    }

    private static void SaveLeft()
    {
        if (CurrentBook == null || SkipSaveEvent) return;
        // Reads whichever variant exists; if neither exists, an empty string is written to the
        // page.
        string leftText = PageLeftInput != null ? PageLeftInput.text : (PageLeftTMPInput != null ? PageLeftTMPInput.text : "");
        CurrentBook.SetTextForPage(CurrentPage, leftText);
    }

    private static void SaveRight()
    {
        if (CurrentBook == null || SkipSaveEvent) return;
        string rightText = PageRightInput != null ? PageRightInput.text : (PageRightTMPInput != null ? PageRightTMPInput.text : "");
        CurrentBook.SetTextForPage(CurrentPage + 1, rightText);
    }

    private static void SaveName()
    {
        if (CurrentBook == null || SkipSaveEvent) return;
        string bookName = BookNameInput != null ? BookNameInput.text : (BookNameTMPInput != null ? BookNameTMPInput.text : "Untitled Book");
        CurrentBook.SetBookName(bookName);
    }

    /// <summary>
    /// Moves only when the new left page stays within 1 to GetMaxPages(). With 20 pages, back from
    /// 1 gives -1 and is ignored; forward goes 3, 5 ... 19, and 21 is refused. With 5 pages the
    /// last spread starts at 5, and its right page 6 is past MaxPages, so SetTextForPage drops
    /// anything typed there.
    /// </summary>
    private static void ChangePage(int delta)
    {
        if (CurrentBook == null) return;
        if(CurrentPage + delta <= 0) return;
        if(CurrentPage + delta > CurrentBook.GetMaxPages()) return;
        CurrentPage += delta;
        FillInputs();
    }
    
    private static void FillInputs()
    {
        // Clear existing content first
        if (PageLeftInput != null)
            PageLeftInput.text = "";
        if (PageRightInput != null)
            PageRightInput.text = "";
        if (PageLeftTMPInput != null)
            PageLeftTMPInput.text = "";
        if (PageRightTMPInput != null)
            PageRightTMPInput.text = "";
            
        // Now show actual book content
        if (CurrentBook == null) return;
        // The blanking above runs before this flag is raised and before the null check, so with no
        // book bound the fields are left empty.
        SkipSaveEvent = true;
        string leftPageText = CurrentBook.GetTextForPage(CurrentPage);
        string rightPageText = CurrentBook.GetTextForPage(CurrentPage + 1);
        string bookNameText = CurrentBook.GetBookName();
        
        // Fill regular Unity InputFields
        if (PageLeftInput != null)
            PageLeftInput.text = leftPageText;
        if (PageRightInput != null)
            PageRightInput.text = rightPageText;
        if (BookNameInput != null)
            BookNameInput.text = bookNameText;
            
        // Fill TextMeshPro InputFields
        if (PageLeftTMPInput != null)
            PageLeftTMPInput.text = leftPageText;
        if (PageRightTMPInput != null)
            PageRightTMPInput.text = rightPageText;
        if (BookNameTMPInput != null)
            BookNameTMPInput.text = bookNameText;
            
        // Fill page number texts
        if (PageLeftText != null)
            PageLeftText.text = $"{CurrentPage}";
        if (PageRightText != null)
            PageRightText.text = $"{CurrentPage + 1}";
        if (PageLeftTMPText != null)
            PageLeftTMPText.text = $"{CurrentPage}";
        if (PageRightTMPText != null)
            PageRightTMPText.text = $"{CurrentPage + 1}";
            
        SkipSaveEvent = false;

        bool allowEdit;
        // ReadOnly and Editable override the book; any other setting falls back to the book's own
        // CanEdit.
        switch (Config.BookPermissions.Value)
        {
            case Config.BookPermission.ReadOnly:
                allowEdit = false;
                break;
            case Config.BookPermission.Editable:
                allowEdit = true;
                break;
            default:
                allowEdit = CurrentBook.CanEdit();
                break;
        }

        // readOnly is set again on every fill, so a locked book doesn't leave the fields locked
        // for the next book.
        if (PageLeftInput != null)
            PageLeftInput.readOnly = !allowEdit;
        if (PageRightInput != null)
            PageRightInput.readOnly = !allowEdit;
        if (BookNameInput != null)
            BookNameInput.readOnly = !allowEdit;
            
        if (PageLeftTMPInput != null)
            PageLeftTMPInput.readOnly = !allowEdit;
        if (PageRightTMPInput != null)
            PageRightTMPInput.readOnly = !allowEdit;
        if (BookNameTMPInput != null)
            BookNameTMPInput.readOnly = !allowEdit;
    }

    public static void Show(Core.Core book)
    {
        // Unity UI needs an EventSystem to deliver clicks and typing to the fields, so one is
        // created when the scene has none. This step runs even when the window is already open.
        if (UnityEngine.Object.FindAnyObjectByType<EventSystem>() == null)
        {
            var esGo = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
        }

        // A second Show while the window is open is ignored and keeps the current book.
        if (IsVisible) return;
        
        CurrentBook = book;
        CurrentPage = 1;
        // Template is read by property name through reflection, and missing properties fall back
        // to sizes 24 and 18. Without a template none of this runs, so fonts and sizes set for an
        // earlier book stay in place.
        var tmpl = book.GetType().GetProperty("Template")?.GetValue(book, null);
        if (tmpl != null)
        {
            string titleFontName = tmpl.GetType().GetProperty("TitleFont")?.GetValue(tmpl, null) as string ?? "";
            int titleFontSize = tmpl.GetType().GetProperty("TitleFontSize")?.GetValue(tmpl, null) as int? ?? 24;
            string bodyFontName = tmpl.GetType().GetProperty("BodyFont")?.GetValue(tmpl, null) as string ?? "";
            int bodyFontSize = tmpl.GetType().GetProperty("BodyFontSize")?.GetValue(tmpl, null) as int? ?? 18;

            if (BookNameTMPInput != null)
            {
                // Fonts are looked up by name under Resources/Fonts, and a name that loads nothing
                // keeps the current font. The size is applied either way, and only TMP components
                // get fonts.
                if (!string.IsNullOrEmpty(titleFontName))
                {
                    var fa = Resources.Load<TMP_FontAsset>("Fonts/" + titleFontName);
                    if (fa != null) BookNameTMPInput.textComponent.font = fa;
                }
                BookNameTMPInput.textComponent.fontSize = titleFontSize;
            }
            if (PageLeftTMPInput != null)
            {
                if (!string.IsNullOrEmpty(bodyFontName))
                {
                    var fa = Resources.Load<TMP_FontAsset>("Fonts/" + bodyFontName);
                    if (fa != null) PageLeftTMPInput.textComponent.font = fa;
                }
                PageLeftTMPInput.textComponent.fontSize = bodyFontSize;
            }
            if (PageRightTMPInput != null)
            {
                if (!string.IsNullOrEmpty(bodyFontName))
                {
                    var fa = Resources.Load<TMP_FontAsset>("Fonts/" + bodyFontName);
                    if (fa != null) PageRightTMPInput.textComponent.font = fa;
                }
                PageRightTMPInput.textComponent.fontSize = bodyFontSize;
            }

            if (PageLeftTMPText != null)
            {
                if (!string.IsNullOrEmpty(bodyFontName))
                {
                    var fa = Resources.Load<TMP_FontAsset>("Fonts/" + bodyFontName);
                    if (fa != null) PageLeftTMPText.font = fa;
                }
                PageLeftTMPText.fontSize = bodyFontSize;
            }
            if (PageRightTMPText != null)
            {
                if (!string.IsNullOrEmpty(bodyFontName))
                {
                    var fa = Resources.Load<TMP_FontAsset>("Fonts/" + bodyFontName);
                    if (fa != null) PageRightTMPText.font = fa;
                }
                PageRightTMPText.fontSize = bodyFontSize;
            }
        }
        
        // Closes the inventory so both windows aren't open together; the Update patch below keeps
        // it closed.
        if (InventoryGui.IsVisible())
        {
            InventoryGui.instance.Hide();
        }

        // Fields are filled before the window becomes active.
        FillInputs();
        if (UI != null)
        {
            UI.SetActive(true);
            UIFix.DisableValheimUIBlocking();
        }

    }

    public static void Hide()
    {
        // Writes the TMP fields straight to the book, then runs the three save helpers, which
        // write again from whichever variant exists unless SkipSaveEvent is set. Nothing is saved
        // when no book is bound, and CurrentBook stays set after hiding.
        if (CurrentBook != null)
        {
            if (PageLeftTMPInput != null)
            {
                CurrentBook.SetTextForPage(CurrentPage, PageLeftTMPInput.text);
            }
            if (PageRightTMPInput != null)
            {
                CurrentBook.SetTextForPage(CurrentPage + 1, PageRightTMPInput.text);
            }
            if (BookNameTMPInput != null)
            {
                CurrentBook.SetBookName(BookNameTMPInput.text);
            }
            SaveLeft();
            SaveRight();
            SaveName();
        }
        
        if (UI != null)
        {
            UI.SetActive(false);
            UIFix.EnableValheimUIBlocking();
        }
    }

    public static bool IsSelectedInputField(GameObject go)
    {
        // Unity's bool conversion is false for both null and destroyed objects.
        if (!(bool)go) return false;
        bool isRegular = false;
        if (PageLeftInput != null) isRegular |= go == PageLeftInput.gameObject;
        if (PageRightInput != null) isRegular |= go == PageRightInput.gameObject;
        if (BookNameInput != null) isRegular |= go == BookNameInput.gameObject;
        
        bool isTMP = false;
        if (PageLeftTMPInput != null) isTMP |= go == PageLeftTMPInput.gameObject;
        if (PageRightTMPInput != null) isTMP |= go == PageRightTMPInput.gameObject;
        if (BookNameTMPInput != null) isTMP |= go == BookNameTMPInput.gameObject;
        
        // True when go is one of the two page fields or the title field, in either legacy or TMP
        // form.
        return isRegular || isTMP;
    }
    
    /// <summary>
    /// While the book is open, the inventory is hidden again on any frame in which it shows.
    /// </summary>
    [HarmonyPatch(typeof(InventoryGui), "Update")]
    private static class InventoryGui_Update_Patch
    {
        [UsedImplicitly]
        private static void Postfix(InventoryGui __instance)
        {
            if (IsVisible && InventoryGui.IsVisible())
            {
                __instance.Hide();
            }
        }
    }
    
    /// <summary>
    /// Runs before TMP's own deactivation, but only for the three book fields while the window is
    /// open. When the private m_WasCanceled flag is set, the current text is saved to the book and
    /// the flag is cleared, so the deactivation that follows doesn't handle the edit as cancelled.
    /// If the field can't be found, the patch does nothing.
    /// </summary>
    [HarmonyPatch(typeof(TMP_InputField), nameof(TMP_InputField.DeactivateInputField))]
    private static class TMP_InputField_DeactivateInputField_Patch
    {
        [UsedImplicitly]
        private static void Prefix(TMP_InputField __instance, ref bool clearSelection)
        {
            if (!ReadMeUI.IsVisible) return;
            if (__instance != ReadMeUI.PageLeftTMPInput && __instance != ReadMeUI.PageRightTMPInput && __instance != ReadMeUI.BookNameTMPInput) return;
            
            var field = typeof(TMP_InputField).GetField("m_WasCanceled", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (field != null)
            {
                bool wasCanceled = (bool)field.GetValue(__instance)!;
                if (wasCanceled)
                {
                    if (ReadMeUI.CurrentBook != null)
                    {
                        if (__instance == ReadMeUI.PageLeftTMPInput)
                            ReadMeUI.CurrentBook.SetTextForPage(ReadMeUI.CurrentPage, __instance.text);
                        else if (__instance == ReadMeUI.PageRightTMPInput)
                            ReadMeUI.CurrentBook.SetTextForPage(ReadMeUI.CurrentPage + 1, __instance.text);
                        else if (__instance == ReadMeUI.BookNameTMPInput)
                            ReadMeUI.CurrentBook.SetBookName(__instance.text);
                    }
                    field.SetValue(__instance, false);
                }
            }
        }
    }

    /// <summary>
    /// Saves the field's text before TMP handles the cancel, for the three book fields while the
    /// window is open.
    /// </summary>
    [HarmonyPatch(typeof(TMP_InputField), "OnCancel")]
    private static class TMP_InputField_OnCancel_Patch
    {
        [UsedImplicitly]
        private static void Prefix(TMP_InputField __instance)
        {
            if (!ReadMeUI.IsVisible) return;
            if (__instance != ReadMeUI.PageLeftTMPInput && __instance != ReadMeUI.PageRightTMPInput && __instance != ReadMeUI.BookNameTMPInput) return;
            
            if (ReadMeUI.CurrentBook != null)
            {
                if (__instance == ReadMeUI.PageLeftTMPInput)
                    ReadMeUI.CurrentBook.SetTextForPage(ReadMeUI.CurrentPage, __instance.text);
                else if (__instance == ReadMeUI.PageRightTMPInput)
                    ReadMeUI.CurrentBook.SetTextForPage(ReadMeUI.CurrentPage + 1, __instance.text);
                else if (__instance == ReadMeUI.BookNameTMPInput)
                    ReadMeUI.CurrentBook.SetBookName(__instance.text);
            }
        }
    }


    /// <summary>
    /// Game code that asks whether a text input is visible also gets true while the book is open.
    /// </summary>
    [HarmonyPatch(typeof(TextInput), "IsVisible")]
    private static class IsVisible_Patch
    {
        [UsedImplicitly]
        private static void Postfix(ref bool __result)
        {
            __result |= IsVisible;
        }
    }
    
    /// <summary>
    /// Likewise, the store check reports visible while the book is open.
    /// </summary>
    [HarmonyPatch(typeof(StoreGui), "IsVisible")]
    private static class IsVisible_Patch2
    {
        [UsedImplicitly]
        private static void Postfix(ref bool __result)
        {
            __result |= IsVisible;
        }
    }

    /// <summary>
    /// After the inventory hides, the book window is set active again if it was open.
    /// </summary>
    [HarmonyPatch(typeof(InventoryGui), "Hide")]
    private static class InventoryGui_Hide_Patch
    {
        [UsedImplicitly]
        private static void Postfix()
        {
            if (IsVisible && UI != null)
            {
                UI.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Clears m_WasCanceled on the two legacy page fields before they deactivate, without checking
    /// whether the window is open. Unlike the TMP patch, it saves nothing and doesn't touch the
    /// title field.
    /// </summary>
    [HarmonyPatch(typeof(InputField), "DeactivateInputField")]
    private static class InputField_DeactivateInputField_Patch
    {
        [UsedImplicitly]
        private static void Prefix(InputField __instance)
        {
            if (__instance != ReadMeUI.PageLeftInput && __instance != ReadMeUI.PageRightInput) return;
            
            var field = HarmonyLib.AccessTools.Field(typeof(InputField), "m_WasCanceled");
            field.SetValue(__instance, false);
        }
    }
}
