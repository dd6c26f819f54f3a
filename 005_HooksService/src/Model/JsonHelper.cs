/*
 * Parses flat JSON objects with one regular expression. Each match is one object, with keys
 * captured in group 1 and values in group 2 in the same order, and GetValueFromMatch pairs them by
 * index.
 */
namespace HooksService.Model
{
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Helper class to parse JSON
    /// </summary>
    public class JsonHelper : IJsonHelper
    {
        /// <summary>
        /// A value is either a bracketed array or text up to the next comma or closing brace. For
        /// example, {"PreviewStatus": true} yields key PreviewStatus with value " true".
        /// </summary>
        private readonly string jsonRegexPattern = @"{[\b|^|\s]*(?:""([^""]+)"":(\[[^\]]+\],?|[^,}]+),?)+[\b|^|\s]*}";

        public MatchCollection GetJsonMatchCollection(string json)
        {
            Regex regex = new Regex(this.jsonRegexPattern);
            return regex.Matches(json);
        }

        public string GetValueFromMatch(Match m, string key)
        {
            IEnumerable<Capture> captures = m.Groups[1].Captures.OfType<Capture>();
            Capture keyCapture = captures.FirstOrDefault(c => c.Value == key);

            // For an unknown key, keyCapture is null, IndexOf returns -1 and the method returns
            // null. A repeated key resolves to its first occurrence.
            int keyIndex = Array.IndexOf(captures.ToArray(), keyCapture);
            // Quotes are removed and whitespace is trimmed, so " true" becomes true and a string
            // value loses its quotes.
            return keyIndex < 0 ? null : m.Groups[2].Captures[keyIndex].Value.Replace("\"", "").Trim();
        }
    }
}
