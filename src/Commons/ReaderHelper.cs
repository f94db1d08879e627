/*
 * Writes an object to a file as JSON, using its runtime type rather than the declared object type,
 * and reads a file back into a given type with System.Text.Json.
 */
using System.IO;
using System.Text.Json;

namespace Jalnovik.EDS.ExcelAddIn.Commons
{
    public static class ReaderHelper
    {
        public static void Serialize(string filename, object obj)
        {
            File.WriteAllText(filename, JsonSerializer.Serialize(obj, obj.GetType()));
        }

        public static T Deserialize<T>(string filename)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(filename));
        }
    }
}
