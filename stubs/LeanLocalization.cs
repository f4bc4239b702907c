// Stand-in for the Lean Localization asset: plain; the phrases per language come from Localization.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Lean.Localization
{
    public class LeanLocalization
    {
        private static readonly Dictionary<string, Dictionary<string, string>> phrases =
            JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.json")));

        public static string CurrentLanguage { get; set; } = "English";

        public static string GetTranslationText(string name)
        {
            if (phrases.TryGetValue(CurrentLanguage, out Dictionary<string, string> language)
                && language.TryGetValue(name, out string text))
            {
                return text;
            }
            // Unknown languages or phrase names return the name itself here; Lean Localization
            // returns null by default.
            return name;
        }
    }
}
