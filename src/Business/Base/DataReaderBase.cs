using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// Reads a range of the open file: its first row gives the field names, and each later row with a non-empty first
    /// cell starts an entity that takes the rows up to the next one.
    /// </summary>
    public class DataReaderBase<T> where T : EntityBase, new()
    {
        protected EpdRangeInfoDto ConfigRangeInfo { get; private set; }

        /// <summary>
        /// The row being read, as a T.
        /// </summary>
        protected T TempRowEntity { get; set; }

        public DataReaderBase(EpdRangeInfoDto configRangeInfo)
        {
            ConfigRangeInfo = configRangeInfo;
        }

        public List<T> Read()
        {
            RangeFullInfo info = ConfigRangeInfo.RangeFullInfo;
            List<string> fields = Enumerable.Range(info.StartColumn, info.EndColumn - info.StartColumn + 1)
                .Select(c => FileData.Instance.GetCellText(info.SheetName, info.StartRow, c)).ToList();
            List<List<T>> blocks = new List<List<T>>();
            for (int row = info.StartRow + 1; row <= info.EndRow; row++)
            {
                Dictionary<string, string> cells = new Dictionary<string, string>();
                for (int i = 0; i < fields.Count; i++)
                {
                    string text = FileData.Instance.GetCellText(info.SheetName, row, info.StartColumn + i);
                    if (!string.IsNullOrWhiteSpace(fields[i]) && !string.IsNullOrWhiteSpace(text))
                        cells[fields[i]] = text;
                }
                if (cells.ContainsKey(fields[0]))
                    blocks.Add(new List<T>());
                if (blocks.Count > 0)
                    blocks.Last().Add(CreateRowEntity(cells, row));
            }
            return blocks.Select(CreateEntity).ToList();
        }

        /// <summary>
        /// A new entity of the block's first row, spanning all the block's rows.
        /// </summary>
        protected virtual T CreateEntity(List<T> rows)
        {
            T entity = CreateRowEntity(rows[0].Data, rows[0].RowIndex);
            entity.RowRange = new Point(rows[0].RowIndex, rows.Last().RowIndex);
            return entity;
        }

        private T CreateRowEntity(Dictionary<string, string> cells, int row)
        {
            T entity = new T() { Data = new Dictionary<string, string>(cells), RowIndex = row, RowRange = new Point(row, row) };
            foreach (KeyValuePair<string, string> cell in cells)
            {
                PropertyInfo property = typeof(T).GetProperty(cell.Key);
                if (property != null && property.CanWrite && property.PropertyType == typeof(string))
                    property.SetValue(entity, cell.Value);
            }
            return entity;
        }
    }

    /// <summary>
    /// Also gives each row with a Condition cell a ConditionResult, and splits a table whose rows carry more than one
    /// table type into sub tables, one for each run of rows of one type.
    /// </summary>
    public class DataReaderBaseForCondition<T> : DataReaderBase<T> where T : EntityBase, new()
    {
        public DataReaderBaseForCondition(EpdRangeInfoDto configRangeInfo) : base(configRangeInfo) { }

        /// <summary>
        /// The table type of TempRowEntity; none here.
        /// </summary>
        protected virtual string GetTableType()
        {
            return null;
        }

        protected override T CreateEntity(List<T> rows)
        {
            T entity = base.CreateEntity(rows);
            List<ConditionResult> conditions = rows.Where(p => p.Data.ContainsKey("Condition")).Select(p => new ConditionResult()
            {
                Condition = p.Data["Condition"],
                Results = p.Data.Where(o => o.Key != "Condition").Select(o => new CustomKeyValuePair() { Key = o.Key, Value = o.Value }).ToList()
            }).ToList();
            entity.Condition = conditions.Count > 0 ? conditions : null;

            List<List<T>> runs = new List<List<T>>();
            string tableType = null;
            foreach (T row in rows)
            {
                TempRowEntity = row;
                string rowType = GetTableType();
                if (runs.Count == 0 || (!string.IsNullOrWhiteSpace(rowType) && tableType != null && rowType != tableType))
                    runs.Add(new List<T>());
                if (!string.IsNullOrWhiteSpace(rowType))
                    tableType = rowType;
                runs.Last().Add(row);
            }
            TableEntityBase table = entity as TableEntityBase;
            if (runs.Count > 1 && table != null)
            {
                table.SubEntityList = runs.Select(p => CreateEntity(p) as TableEntityBase).ToList();
            }
            return entity;
        }
    }
}
