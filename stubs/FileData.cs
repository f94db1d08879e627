// Stand-in for the EPD file library (Velririx.EDS.EPD.File.Data) together with the workbook open in Excel: the file
// record and the text of the sheets' cells, loaded from a folder holding file.json and one <SheetName>.tsv per sheet
// (line n is row n, cells separated by tabs).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Velririx.EDS.EPD.File.Data
{
    public class FileData
    {
        private readonly Dictionary<string, List<string[]>> _sheets = new Dictionary<string, List<string[]>>();

        public static FileData Instance { get; set; } = new FileData();

        /// <summary>
        /// Range Name -> its configuration.
        /// </summary>
        public Dictionary<string, EpdRangeInfoDto> RangeConfigInfoCollections { get; set; } = new Dictionary<string, EpdRangeInfoDto>();

        public string PCNo { get; set; }

        public string FileType { get; set; }

        public bool IsBlock { get; set; }

        /// <summary>
        /// Names of the database's part properties.
        /// </summary>
        public List<string> DbPropertyList { get; set; } = new List<string>();

        /// <summary>
        /// Loads the workbook folder and makes it the open file.
        /// </summary>
        public static FileData Load(string folder)
        {
            FileData data = JsonSerializer.Deserialize<FileData>(System.IO.File.ReadAllText(Path.Combine(folder, "file.json")));
            foreach (string file in Directory.GetFiles(folder, "*.tsv"))
            {
                data.LoadSheet(Path.GetFileNameWithoutExtension(file), System.IO.File.ReadAllText(file));
            }
            Instance = data;
            return data;
        }

        public void LoadSheet(string sheetName, string text)
        {
            _sheets[sheetName] = text.Split('\n').Select(p => p.TrimEnd('\r').Split('\t')).ToList();
        }

        /// <summary>
        /// The text of a cell, 1-based; "" when the cell is empty or outside the sheet.
        /// </summary>
        public string GetCellText(string sheetName, int row, int column)
        {
            List<string[]> rows;
            if (!_sheets.TryGetValue(sheetName, out rows) || row > rows.Count || column > rows[row - 1].Length)
                return "";
            return rows[row - 1][column - 1];
        }
    }
}
