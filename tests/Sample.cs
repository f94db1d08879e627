using System;
using System.IO;
using Jalnovik.EDS.ExcelAddIn.Business.SCS;
using Velririx.EDS.EPD.File.Data;
using Xunit;

// The tests share the open file, FileData.Instance.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// example/sample, the workbook that the example runs on.
    /// </summary>
    public static class Sample
    {
        public static readonly string Folder = FindFolder();

        public static FileData Load()
        {
            return FileData.Load(Folder);
        }

        public static SCSEntity Read()
        {
            Load();
            SCSEntity entity = new SCSEntity();
            entity.ReadSheetInfo();
            return entity;
        }

        /// <summary>
        /// Loads the sample with one text of a sheet replaced.
        /// </summary>
        public static FileData LoadWith(string sheetName, string oldText, string newText)
        {
            FileData data = Load();
            string text = File.ReadAllText(Path.Combine(Folder, sheetName + ".tsv"));
            Assert.Contains(oldText, text);
            data.LoadSheet(sheetName, text.Replace(oldText, newText));
            return data;
        }

        private static string FindFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "example", "sample")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "example", "sample");
        }
    }
}
