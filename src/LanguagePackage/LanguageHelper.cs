using System.Resources;

namespace Velririx.EDS.ExcelAddIn.LanguagePackage
{
    /// <summary>
    /// The add-in's messages, kept in Messages.resx beside this file.
    /// </summary>
    public static class LanguageHelper
    {
        private static readonly ResourceManager Messages = new ResourceManager("Jalnovik.EDS.ExcelAddIn.LanguagePackage.Messages", typeof(LanguageHelper).Assembly);

        public static string GetString(string key)
        {
            return Messages.GetString(key);
        }
    }
}
