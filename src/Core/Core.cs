/*
 * Keeps one book's state (page cap, title, magic and locked flags, page texts by number) in a
 * private BookData object and mirrors it into the inherited Value string as JSON. Every method
 * that changes Data finishes by calling Save, so Value stays in step with Data. Load does the
 * reverse: it rebuilds Data from Value, first falls back to a loosely read dictionary, and last to
 * an empty book. The getters return defaults while Data is null.
 */
using System;
using System.Collections.Generic;
using fastJSON;

namespace ReadMe.Core;

public class Core : ItemDataManager.ItemData
{
    /// <summary>
    /// Plain public fields, so fastJSON can write and restore them. Pages maps page number to text
    /// and may have gaps.
    /// </summary>
    private class BookData
    {
        public int MaxPages;
        public string? BookName;
        public bool IsMagic;
        public bool CannotEdit;
        public Dictionary<int, string> Pages = new();
    }
    
    /// <summary>
    /// Null until Init, InitFromTemplate, Load, SetBookName or LoadFromOther with a source that has
    /// data assigns it.
    /// </summary>
    private BookData Data = null!;

    /// <summary>The template this book was last filled from; the reader takes its fonts.</summary>
    public Template? Template { get; private set; }

    /// <summary>
    /// Builds new data with its own copy of the source's page dictionary, so later edits to either
    /// book don't reach the other. The copy is always marked CannotEdit, and nothing happens when
    /// the source has no data.
    /// </summary>
    public void LoadFromOther(Core other)
    {
        if (other.Data == null) return;
        this.Data = new BookData
        {
            MaxPages = other.Data?.MaxPages ?? 0,
            BookName = other.Data?.BookName ?? "Unknown Book",
            IsMagic = other.Data?.IsMagic ?? false,
            CannotEdit = true,
            Pages = other.Data?.Pages != null ? new Dictionary<int, string>(other.Data.Pages) : new Dictionary<int, string>()
        };
        this.Save();
    }
    public string GetBookName()
    {
        return Data?.BookName ?? "Unknown Book";
    }

    public string GetTextForPage(int page)
    {
        // Missing, null and whitespace-only pages all read as "", so a page holding only spaces
        // shows blank.
        if (Data?.Pages == null || !Data.Pages.TryGetValue(page, out var text) || string.IsNullOrWhiteSpace(text))
        {
            return "";
        }

        return Data.Pages[page];
    }
    public int GetMaxPages()
    {
        return Data?.MaxPages ?? 0;
    }

    public bool IsMagic()
    {
        return Data?.IsMagic ?? false;
    }

    public bool CanEdit()
    {
        // True when Data is null or CannotEdit is false; only loaded data marked read-only returns
        // false.
        return Data is not { CannotEdit: true };
    }
    
    public void SetTextForPage(int page, string text){
        // Accepts pages 0 through MaxPages inclusive. With MaxPages 20, page 20 is stored and page
        // 21 is dropped without a save.
        if (Data == null || page < 0 || page > Data.MaxPages)return;
        if (Data.Pages == null)
        {
            Data.Pages = new Dictionary<int, string>();
        }
        Data.Pages[page] = text;
        Save();
    }
    
    public void SetBookName(string name)
    {
        // Unlike SetTextForPage, this creates empty data when none exists, giving MaxPages 0, so
        // afterwards only page 0 is accepted.
        if (Data == null) Data = new BookData();
        Data.BookName = name;
        Save();
    }

    public void Init(int maxPages, bool isMagic = false)
    {
        Data = new BookData
        {
            MaxPages = maxPages,
            BookName = "Untitled Book",
            IsMagic = isMagic
        };
        Save();
    }


    public override void Save()
    {
        if (Data == null) return;
        Value = fastJSON.JSON.ToJSON(Data);
    }
    
    public override void Load()
    {
        try
        {
            // An empty Value gives a blank BookData rather than null, so the setters still work.
            if (string.IsNullOrEmpty(Value))
            {
                Data = new BookData();
                return;
            }
            
            var parameters = new JSONParameters
            {
                UseOptimizedDatasetSchema = true,
                SerializeNullValues = false,
                EnableAnonymousTypes = true
            };

            try
            {
                Data = fastJSON.JSON.ToObject<BookData>(Value, parameters);
            }
            catch (Exception)
            {
                // Used when the JSON won't map onto BookData. Each known key is read by hand, with
                // MaxPages defaulting to 20 and the title to "Recovered Book". IsMagic isn't read
                // here and stays false.
                var dict = fastJSON.JSON.Parse(Value) as Dictionary<string, object>;
                if (dict != null)
                {
                    Data = new BookData
                    {
                        MaxPages = dict.ContainsKey("MaxPages") ? Convert.ToInt32(dict["MaxPages"]) : 20,
                        BookName = dict.ContainsKey("BookName") ? dict["BookName"].ToString() : "Recovered Book",
                        CannotEdit = dict.ContainsKey("CannotEdit") && Convert.ToBoolean(dict["CannotEdit"]),
                        Pages = new Dictionary<int, string>()
                    };

                    if (dict.ContainsKey("Pages"))
                    {
                        var pagesDict = dict["Pages"] as Dictionary<string, object>;
                        if (pagesDict != null)
                        {
                            foreach (var page in pagesDict)
                            {
                                // JSON object keys are strings, so page numbers are parsed back
                                // and any non-numeric key is skipped.
                                if (int.TryParse(page.Key, out int pageIndex))
                                {
                                    Data.Pages[pageIndex] = page.Value?.ToString() ?? "";
                                }
                            }
                        }
                    }
                }
                else
                {
                    Data = new BookData();
                }
            }
        }
        catch (Exception ex)
        {
            // Failures thrown from the fallback above also land here, so the result is an empty
            // book rather than an exception.
            ReadMePlugin.ReadMeLogger.LogDebug($"Failed to load book data: {ex.Message}");
            Data = new BookData();
        }
    }

    public void InitFromTemplate(Template template)
    {
        Data = new BookData
        {
            MaxPages = template.MaxPages,
            BookName = template.Title,
            CannotEdit = template.ReadOnly,
            Pages = new Dictionary<int, string>(template.Pages)
        };
        // Data holds its own copy of the template's pages, so editing the book leaves the template
        // unchanged.
        Template = template;
        Save();
    }
}
