/*
 * Holds the settings a book is filled from, with each property mapped to a YAML key of the same
 * name. Any key left out keeps its default, such as 20 pages and font sizes 24 and 18.
 */
using System.Collections.Generic;
using YamlDotNet.Serialization;

namespace ReadMe.Core;

public class Template
{
    [YamlMember(Alias = "ReadOnly")]
    public bool ReadOnly { get; set; }
    
    [YamlMember(Alias = "Title")]
    public string Title { get; set; } = "Untitled Book";

    [YamlMember(Alias = "MaxPages")]
    public int MaxPages { get; set; } = 20;

    [YamlMember(Alias = "TitleFont")]
    public string TitleFont { get; set; } = "";

    [YamlMember(Alias = "TitleFontSize")]
    public int TitleFontSize { get; set; } = 24;

    [YamlMember(Alias = "BodyFont")]
    public string BodyFont { get; set; } = "";

    [YamlMember(Alias = "BodyFontSize")]
    public int BodyFontSize { get; set; } = 18;

    [YamlMember(Alias = "Pages")]
    public Dictionary<int, string> Pages { get; set; } = [];
}
