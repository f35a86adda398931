/*
 * Fills book items from named templates and offers commands to do this by hand.
 * CreateBookFromTemplate looks a template up in the YAML loader's dictionary, attaches or reuses
 * the item's Core data, initialises and saves it, and renames the item; the spawn gift code also
 * calls it. The lookup helpers find books in the right hand and the inventory by their Core data.
 * Console commands registered when the Terminal wakes and slash commands intercepted in
 * TryRunCommand parse a book name and a template name, then apply the template with a message
 * summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using JetBrains.Annotations;
using ItemManager;
using ItemDataManager;
using ReadMe.Utils;
using ReadMe.Core;

namespace ReadMe.Patches;

[HarmonyPatch]
public static class Templates
{
    /// <summary>
    /// True only when the local player exists, is admin or host, and has the private m_debugMode
    /// field set, which is read by reflection. A failed admin check is logged and counts as false.
    /// </summary>
    private static bool IsAdminWithDebug()
    {
        Player player = Player.m_localPlayer;
        if (player == null) return false;
        
        bool isAdmin = false;
        try
        {
            if (ZNet.instance != null)
            {
                isAdmin = ZNet.instance.LocalPlayerIsAdminOrHost();
            }
        }
        catch (Exception ex)
        {
            ReadMePlugin.ReadMeLogger.LogWarning("Error checking admin status: " + ex.Message);
        }
        var debugModeField = typeof(Player).GetField("m_debugMode", 
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        bool inDebugMode = debugModeField != null && (bool)debugModeField.GetValue(player);
     
        return isAdmin && inDebugMode;
    }
    
    public static void Initialize()
    {
        YamlBookLoader.Initialize();
    }
    
    private static Dictionary<string, Template> GetBookTemplates()
    {
        return YamlBookLoader.GetBookTemplates();
    }
    
    public static void CreateBookFromTemplate(string templateName, ItemDrop.ItemData itemData)
    {
        // With BookAdminOnly on, anyone who is not an admin in debug mode silently gets no
        // template; this includes the books handed out on spawn.
        if (Registration.Config.BookAdminOnly.Value && !IsAdminWithDebug())
        {
            return;
        }
        
        Template template = null;
        Dictionary<string, Template> templates = GetBookTemplates();
        
        // Only guide is looked up ignoring case, first by exact key and then by scanning every
        // key; other names must match a key exactly.
        if (templateName.Equals("guide", StringComparison.OrdinalIgnoreCase)) {
            if (!templates.TryGetValue("guide", out template)) {
                foreach (string key in templates.Keys) {
                    if (key.Equals("guide", StringComparison.OrdinalIgnoreCase)) {
                        template = templates[key];
                        break;
                    }
                }
            }
        } else {
            templates.TryGetValue(templateName, out template);
        }
        
        if (template == null)
        {
            return;
        }

        // An empty or Untitled Book title is replaced by the template name on the Template object
        // in the returned dictionary itself.
        if (string.IsNullOrEmpty(template.Title) || template.Title == "Untitled Book") {
            template.Title = templateName;
        }
        
        // Existing Core data is reused so a book already written is overwritten in place;
        // otherwise new Core data is added.
        var bookComponent = itemData.Data()?.Get<Core.Core>();
        if (bookComponent == null) {
            bookComponent = itemData.Data()?.Add<Core.Core>();
        }
        
        if (bookComponent == null || template == null) {
            return;
        }
        
        bookComponent.InitFromTemplate(template);
        
        // Whatever name InitFromTemplate leaves is kept; the template title is only a fallback
        // when that name is still empty or Untitled Book.
        string currentName = bookComponent.GetBookName();
        if (string.IsNullOrEmpty(currentName) || currentName == "Untitled Book") {
            bookComponent.SetBookName(template.Title);
        }
        
        // Save runs before the shared data is swapped. MemberwiseClone is a shallow copy, so lists
        // and objects inside the shared data stay shared with other items.
        bookComponent.Save();
        // The item gets its own copy of the shared data, so only this book takes the title.
        itemData.m_shared = (ItemDrop.ItemData.SharedData)AccessTools.Method(typeof(object), "MemberwiseClone").Invoke(itemData.m_shared, null);
        itemData.m_shared.m_name = template.Title;
    }

    /// <summary>
    /// A fresh list of the template keys; changing it does not change the loader's dictionary.
    /// </summary>
    internal static List<string> GetAvailableTemplates()
    {
        return new List<string>(GetBookTemplates().Keys);
    }
    
    private static void ApplyTemplateToBook(string templateName, ItemDrop.ItemData bookItem)
    {
        // Titles are read before and after applying; if CreateBookFromTemplate returned early they
        // match, and only a single Title line follows the Applied line.
        string originalTitle = bookItem.Data()?.Get<Core.Core>()?.GetBookName() ?? "Unknown Book";
        
        CreateBookFromTemplate(templateName, bookItem);
        
        string newTitle = bookItem.Data()?.Get<Core.Core>()?.GetBookName() ?? "Unknown Book";
        Player.m_localPlayer.Message(MessageHud.MessageType.Center, $"Applied template '{templateName}' to book:");
        Player.m_localPlayer.Message(MessageHud.MessageType.Center, $"- Item: {bookItem.m_shared.m_name}");
        if (originalTitle != newTitle) {
            Player.m_localPlayer.Message(MessageHud.MessageType.Center, $"- Old title: {originalTitle}");
            Player.m_localPlayer.Message(MessageHud.MessageType.Center, $"- New title: {newTitle}");
        } else {
            Player.m_localPlayer.Message(MessageHud.MessageType.Center, $"- Title: {newTitle}");
        }
    }
    
    /// <summary>
    /// Shows the template keys as center messages, or a hint about the Books folder when there are
    /// none.
    /// </summary>
    private static void ListAvailableTemplates()
    {
        Player player = Player.m_localPlayer;
        if (player == null) return;
        
        List<string> templates = GetAvailableTemplates();
        if (templates.Count == 0) {
            player.Message(MessageHud.MessageType.Center, "No book templates found. Create YAML files in BepInEx/config/ReadMe/Books/");
            return;
        }
        
        player.Message(MessageHud.MessageType.Center, $"Available templates ({templates.Count}):");
        foreach (string templateName in templates) {
            player.Message(MessageHud.MessageType.Center, $"- {templateName}");
        }
    }
    
    /// <summary>
    /// Lists each book's stored name, falling back to Unknown Book when that name is null.
    /// </summary>
    private static void ListAvailableBooks()
    {
        Player player = Player.m_localPlayer;
        if (player == null) return;
        
        List<ItemDrop.ItemData> books = FindAllBooks();
        if (books.Count == 0) {
            player.Message(MessageHud.MessageType.Center, "No books found in your inventory");
            return;
        }
        
        player.Message(MessageHud.MessageType.Center, $"Books in inventory ({books.Count}):");
        foreach (ItemDrop.ItemData book in books) {
            string bookName = book.Data()?.Get<Core.Core>()?.GetBookName() ?? "Unknown Book";
            player.Message(MessageHud.MessageType.Center, $"- {bookName}");
        }
    }
    
    /// <summary>
    /// The right-hand item is checked first, then the inventory in order. The first book whose
    /// stored name matches ignoring case is returned, or null if none does. An item counts as a
    /// book when it has Core data.
    /// </summary>
    private static ItemDrop.ItemData FindBookByName(string bookName)
    {
        Player player = Player.m_localPlayer;
        if (player == null) return null;
        
        ItemDrop.ItemData rightHandItem = player.GetRightItem();
        if (rightHandItem != null && 
            rightHandItem.Data()?.Get<Core.Core>() != null) {
            string currentBookName = rightHandItem.Data()?.Get<Core.Core>()?.GetBookName();
            if (currentBookName != null && currentBookName.Equals(bookName, StringComparison.OrdinalIgnoreCase)) {
                return rightHandItem;
            }
        }

        List<ItemDrop.ItemData> allItems = player.GetInventory().GetAllItems();
        foreach (ItemDrop.ItemData item in allItems) {
            if (item.Data()?.Get<Core.Core>() != null) {
                string currentBookName = item.Data()?.Get<Core.Core>()?.GetBookName();
                if (currentBookName != null && currentBookName.Equals(bookName, StringComparison.OrdinalIgnoreCase)) {
                    return item;
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// The right-hand book comes first, then every other inventory book; the reference check keeps
    /// a held book that is also in the inventory from being listed twice.
    /// </summary>
    private static List<ItemDrop.ItemData> FindAllBooks()
    {
        List<ItemDrop.ItemData> bookList = new List<ItemDrop.ItemData>();
        Player player = Player.m_localPlayer;
        if (player == null) return bookList;

        ItemDrop.ItemData rightHandItem = player.GetRightItem();
        if (rightHandItem != null && rightHandItem.Data().Get<Core.Core>() != null) {
            bookList.Add(rightHandItem);
        }

        List<ItemDrop.ItemData> allItems = player.GetInventory().GetAllItems();
        foreach (ItemDrop.ItemData item in allItems) {
            if (item.Data().Get<Core.Core>() != null && item != rightHandItem) {
                bookList.Add(item);
            }
        }
        return bookList;
    }
    
    [HarmonyPatch(typeof(Terminal), nameof(Terminal.Awake))]
    private static class Terminal_Awake_BookTemplate_Patch
    {
        [UsedImplicitly]
        private static void Postfix(Terminal __instance)
        {
            // In the console args, index 0 is the command word, so fewer than three entries means
            // a book or template name is missing. The game splits on spaces, so a quoted name is
            // taken whole from the full line.
            new Terminal.ConsoleCommand("book_template", "<book_name> <template_name> - Apply a template to a book", args =>
            {
                // A quoted run becomes one token without its quotes: book_template "My Journal"
                // Template1 gives book_template, My Journal, Template1. An unclosed quote falls to
                // the \S+ branch and keeps the quote character. Tokens after the third are
                // ignored.
                string[] parts = Regex.Matches(args.FullLine, "\"([^\"]*)\"|\\S+").Cast<Match>()
                    .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
                if (parts.Length < 3)
                {
                    args.Context.AddString("Usage: book_template <book_name> <template_name>");
                    args.Context.AddString("Example: book_template \"My Journal\" Template1");
                    args.Context.AddString("Use list_books to see available books");
                    args.Context.AddString("Use list_templates to see available templates");
                    return;
                }
                
                string bookName = parts[1];
                string templateName = parts[2];
                
                // Uses the same lookup and apply steps as the slash path, so matching ignores case
                // and prefers the right-hand book.
                ItemDrop.ItemData book = FindBookByName(bookName);
                if (book == null)
                {
                    args.Context.AddString($"No book named '{bookName}' found in your inventory");
                    return;
                }
                
                ApplyTemplateToBook(templateName, book);
            });
            
            // Both list commands write to the console instead of the center messages used by the
            // slash commands.
            new Terminal.ConsoleCommand("list_templates", "List all available book templates", args =>
            {
                List<string> templates = GetAvailableTemplates();
                if (templates.Count == 0)
                {
                    args.Context.AddString("No book templates found. Create YAML files in BepInEx/config/ReadMe/Books/");
                    return;
                }
                
                args.Context.AddString($"Available templates ({templates.Count}):");
                foreach (string templateName in templates)
                {
                    args.Context.AddString($"- {templateName}");
                }
            });
            
            new Terminal.ConsoleCommand("list_books", "List all books in your inventory", args =>
            {
                List<ItemDrop.ItemData> books = FindAllBooks();
                if (books.Count == 0)
                {
                    args.Context.AddString("No books found in your inventory");
                    return;
                }
                
                args.Context.AddString($"Books in inventory ({books.Count}):");
                foreach (ItemDrop.ItemData book in books)
                {
                    string bookName = book.Data()?.Get<Core.Core>()?.GetBookName() ?? "Unknown Book";
                    args.Context.AddString($"- {bookName}");
                }
            });
        }
    }
    
    [HarmonyPatch(typeof(Terminal), nameof(Terminal.TryRunCommand))]
    private static class Terminal_TryRunCommand_BookTemplate_Patch
    {
        [UsedImplicitly]
        private static bool Prefix(string text, bool silentFail = false, bool skipAllowedCheck = false)
        {
            if (string.IsNullOrEmpty(text))
                return true;
            
            if (text.StartsWith("/book_template", StringComparison.OrdinalIgnoreCase) || 
                text.StartsWith("/booktemplate", StringComparison.OrdinalIgnoreCase))
            {
                HandleBookTemplateCommand(text);
                return false;
            }
            else if (text.StartsWith("/list_templates", StringComparison.OrdinalIgnoreCase) || 
                     text.StartsWith("/listtemplates", StringComparison.OrdinalIgnoreCase))
            {
                ListAvailableTemplates();
                return false;
            }
            else if (text.StartsWith("/list_books", StringComparison.OrdinalIgnoreCase) || 
                     text.StartsWith("/listbooks", StringComparison.OrdinalIgnoreCase))
            {
                ListAvailableBooks();
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Splits on spaces and rebuilds a quoted book name: /book_template "My Old Journal" T1
        /// gives the parts /book_template, "My, Old, Journal", T1. The loop joins these into My Old
        /// Journal, and the template is the next part, T1.
        /// </summary>
        private static void HandleBookTemplateCommand(string command)
        {
            Player player = Player.m_localPlayer;
            if (player == null) return;
            
            string[] parts = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            
            if (parts.Length < 3)
            {
                player.Message(MessageHud.MessageType.Center, "Usage: /book_template <book_name> <template_name>");
                player.Message(MessageHud.MessageType.Center, "Example: /book_template Book1 Template1");
                player.Message(MessageHud.MessageType.Center, "Use /list_books to see available books");
                player.Message(MessageHud.MessageType.Center, "Use /list_templates to see available templates");
                return;
            }
            
            string bookName = "";
            string templateName = "";
            
            // A single quoted word such as "Book" both starts and ends with a quote, so it takes
            // the else branch and keeps its quotes.
            if (parts[1].StartsWith("\"") && !parts[1].EndsWith("\""))
            {
                StringBuilder nameBuilder = new StringBuilder(parts[1].Substring(1));
                int index = 2;
                
                while (index < parts.Length && !parts[index].EndsWith("\""))
                {
                    nameBuilder.Append(" ").Append(parts[index]);
                    index++;
                }
                
                // With no closing quote, or no part after it, bookName or templateName stays empty
                // and the Invalid message is shown.
                if (index < parts.Length)
                {
                    nameBuilder.Append(" ").Append(parts[index].Substring(0, parts[index].Length - 1));
                    bookName = nameBuilder.ToString();
                    
                    if (index + 1 < parts.Length)
                    {
                        templateName = parts[index + 1];
                    }
                }
            }
            else
            {
                // Unquoted names are a single word each; parts beyond the third are ignored.
                bookName = parts[1];
                templateName = parts[2];
            }
            
            if (string.IsNullOrEmpty(bookName) || string.IsNullOrEmpty(templateName))
            {
                player.Message(MessageHud.MessageType.Center, "Invalid book or template name");
                return;
            }

            ItemDrop.ItemData book = FindBookByName(bookName);
            if (book == null)
            {
                player.Message(MessageHud.MessageType.Center, $"No book named '{bookName}' found in your inventory");
                return;
            }
            
            ApplyTemplateToBook(templateName, book);
        }

        /// <summary>
        /// These nested helpers mirror the outer ones of the same name, and they are the ones the
        /// Prefix calls.
        /// </summary>
        private static void ListAvailableTemplates()
        {
            Player player = Player.m_localPlayer;
            if (player == null) return;
            
            List<string> templates = GetAvailableTemplates();
            if (templates.Count == 0)
            {
                player.Message(MessageHud.MessageType.Center, "No book templates found. Create YAML files in BepInEx/config/ReadMe/Books/");
                return;
            }
            
            player.Message(MessageHud.MessageType.Center, $"Available templates ({templates.Count}):");
            foreach (string templateName in templates)
            {
                player.Message(MessageHud.MessageType.Center, $"- {templateName}");
            }
        }
        
        private static void ListAvailableBooks()
        {
            Player player = Player.m_localPlayer;
            if (player == null) return;
            
            List<ItemDrop.ItemData> books = FindAllBooks();
            if (books.Count == 0)
            {
                player.Message(MessageHud.MessageType.Center, "No books found in your inventory");
                return;
            }
            
            player.Message(MessageHud.MessageType.Center, $"Books in inventory ({books.Count}):");
            foreach (ItemDrop.ItemData book in books)
            {
                string bookName = book.Data()?.Get<Core.Core>()?.GetBookName() ?? "Unknown Book";
                player.Message(MessageHud.MessageType.Center, $"- {bookName}");
            }
        }
    }
}
