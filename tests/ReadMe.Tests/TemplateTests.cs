/*
 * Tests how book templates are found in the Books folder, and the console and chat commands that
 * list them and apply them to books in the inventory. World writes its own Journal.yaml and a
 * broken.yml, and the plugin writes the guide and example_book files at start. Console replies
 * carry a [Console] prefix and chat replies a [message] prefix; the two forms use different usage
 * text.
 */
using ReadMe.Registration;
using ReadMe.Utils;
using Xunit;

namespace ReadMe.Tests;

public class TemplateTests
{
    public TemplateTests() => World.Reset();

    [Fact]
    public void TemplatesAreTheYamlFilesOfTheBooksFolderAndTheShippedOnesAreWritten()
    {
        // Keys are the file names without extension, from both .yml and .yaml files. An ordinal
        // sort puts the uppercase "Journal" first, and broken.yml is left out because it fails to
        // parse.
        Assert.Equal(["Journal", "example_book", "guide"], YamlBookLoader.GetBookTemplates().Keys.Order(StringComparer.Ordinal));
        Assert.True(File.Exists(Path.Combine(World.Books, "guide.yml")) && File.Exists(Path.Combine(World.Books, "example_book.yml")));
        // A template that fails to parse is skipped with a log line instead of stopping the start.
        Assert.Contains("Skipped book template broken.yml", World.StartOutput);
    }

    [Fact]
    public void ConsoleCommandsListAndApplyTemplates()
    {
        // With only one argument, the command prints its usage.
        Assert.Contains("[Console] Usage: book_template <book_name> <template_name>", World.Run("book_template Untitled"));
        Assert.Contains("[Console] No books found in your inventory", World.Run("list_books"));
        World.Run("spawn rm_booki_occult_3");
        Assert.Contains("[Console] No book named 'Nope' found in your inventory", World.Run("book_template Nope Journal"));

        // The quoted name counts as one argument, and lowercase "untitled book" still matches the
        // book's "Untitled Book", so name matching ignores case.
        string output = World.Run("book_template \"untitled book\" Journal", "list_books", "list_templates", "use 0");
        Assert.Contains("[message] - New title: My Journal", output);
        Assert.Contains("[Console] Books in inventory (1):\n[Console] - My Journal", output);
        Assert.Contains("[Console] Available templates (3):", output);
        // The template's title and body font sizes (30 and 12) carry over, and the book stays
        // editable.
        Assert.Contains("[reader] My Journal (read-only: False, title size 30, body size 12", output);
        Assert.Contains("[reader] page 1: Day one\n[reader] page 2: Day two", output);
        // The template's MaxPages of 4 replaces the 20 pages the occult_3 book starts with.
        Assert.Equal(4, World.Book(0).GetMaxPages());
        // A newly spawned book keeps its default name, so the template changed only the one item.
        Assert.Contains("1: Occult Book 3 x1", World.Run("spawn rm_booki_occult_3", "items"));
    }

    [Fact]
    public void ChatCommandsTakeQuotedNamesAndAliases()
    {
        World.Run("spawn rm_booki_occult_3");
        World.Book(0).SetBookName("Two Words");
        // An unclosed quote is rejected as an invalid name.
        Assert.Contains("[message] Invalid book or template name", World.Run("/book_template \"Two Words guide"));
        // The aliases without an underscore run the same commands as the underscored names.
        string output = World.Run("/booktemplate \"Two Words\" guide", "/listbooks", "/list_templates");
        Assert.Contains("[message] - Old title: Two Words\n[message] - New title: Guide", output);
        Assert.Contains("[message] Books in inventory (1):\n[message] - Guide", output);
        Assert.Contains("[message] Available templates (3):", output);
        // Applying the guide template makes the book read-only.
        Assert.False(World.Book(0).CanEdit());
        Assert.Contains("[message] Usage: /book_template <book_name> <template_name>", World.Run("/book_template x"));
    }

    [Fact]
    public void WithAdminOnlyTemplatesApplyOnlyForAnAdminInDebugMode()
    {
        Config.BookAdminOnly.Value = true;
        World.Run("spawn rm_booki_occult_3");
        // A non-admin gets the current title back ("- Title") and the template is not applied.
        Assert.Contains("[message] - Title: Untitled Book", World.Run("book_template \"Untitled Book\" Journal"));
        ZNet.instance.m_adminList.Add("42");
        // Being on the admin list alone is still not enough.
        Assert.Contains("[message] - Title: Untitled Book", World.Run("book_template \"Untitled Book\" Journal"));
        // Debug mode is switched on, the template is applied, and debug mode is switched off
        // again.
        string output = World.Run("debugmode", "book_template \"Untitled Book\" Journal", "debugmode");
        ZNet.instance.m_adminList.Clear();
        Assert.Contains("[message] - New title: My Journal", output);
    }
}
