/*
 * Parses separator-delimited key–value text into a dictionary.
 */
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class SerializationHelper
    {
        /// <summary>
        /// "A>B,C>V:D" with "," and ">" gives A: B and C: V:D.
        /// </summary>
        public static Dictionary<string, string> ParseParaTo(string text, string pairSeparator, string keyValueSeparator)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string pair in text.Split(pairSeparator))
            {
                // With a count of 2, only the first key separator splits, so "C>V>D" gives key C
                // and value V>D.
                string[] keyValue = pair.Split(keyValueSeparator, 2);
                // Parts with no separator, empty text among them, are skipped; keys and values are
                // trimmed, and a repeated key keeps its last value.
                if (keyValue.Length == 2)
                    result[keyValue[0].Trim()] = keyValue[1].Trim();
            }
            return result;
        }
    }
}
