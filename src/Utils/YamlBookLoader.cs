/*
 * Copies the book resources embedded in the assembly into the config books folder, then parses
 * each YAML file there into a Template held in one static dictionary. Initialize can run again,
 * since it clears the dictionary and reads the folder afresh. GetBookTemplates hands out that same
 * dictionary, so callers see the next reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using ReadMe.Core;
using YamlDotNet.Serialization;

namespace ReadMe.Utils;

/// <summary>
/// Loads the book templates: every .yml or .yaml file in the books folder, keyed by its file name
/// without extension. The templates that ship with the plug-in are written there when missing.
/// </summary>
public static class YamlBookLoader
{
    private const string ShippedPrefix = "ReadMe.assets.Books.";
    private static readonly Dictionary<string, Template> BookTemplates = new();

    private static string BooksPath => Path.Combine(Paths.ConfigPath, "ReadMe", "Books");

    public static void Initialize()
    {
        Directory.CreateDirectory(BooksPath);
        Assembly assembly = typeof(YamlBookLoader).Assembly;
        foreach (string resource in assembly.GetManifestResourceNames().Where(n => n.StartsWith(ShippedPrefix)))
        {
            string file = Path.Combine(BooksPath, resource.Substring(ShippedPrefix.Length));
            // Files that already exist are left alone, so a user's edits survive restarts, and
            // deleting a file brings back the shipped copy.
            if (File.Exists(file)) continue;
            using Stream source = assembly.GetManifestResourceStream(resource)!;
            using FileStream target = File.Create(file);
            source.CopyTo(target);
        }

        BookTemplates.Clear();
        IDeserializer deserializer = new DeserializerBuilder().Build();
        // The key drops the extension, so x.yml sorts after x.yaml and replaces it. The check is
        // case-sensitive, so a file ending in .YML is skipped.
        foreach (string file in Directory.GetFiles(BooksPath).Where(f => f.EndsWith(".yml") || f.EndsWith(".yaml")).OrderBy(f => f))
        {
            try
            {
                Template? template = deserializer.Deserialize<Template>(File.ReadAllText(file));
                if (template != null) BookTemplates[Path.GetFileNameWithoutExtension(file)] = template;
            }
            catch (Exception ex)
            {
                // A malformed file is only logged, so one bad book does not stop the others from
                // loading.
                ReadMePlugin.ReadMeLogger.LogWarning($"Skipped book template {Path.GetFileName(file)}: {ex.Message}");
            }
        }
    }

    public static Dictionary<string, Template> GetBookTemplates()
    {
        return BookTemplates;
    }
}
