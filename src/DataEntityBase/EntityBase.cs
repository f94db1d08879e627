using System.Collections.Generic;
using System.Drawing;

namespace Jalnovik.EDS.ExcelAddIn.DataEntityBase
{
    /// <summary>
    /// One row block of a range.
    /// </summary>
    public class EntityBase
    {
        /// <summary>
        /// Field name -> text of the non-empty cells of the block's first row.
        /// </summary>
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// X is the first row of the block, Y its last.
        /// </summary>
        public Point RowRange { get; set; }

        public int RowIndex { get; set; }

        /// <summary>
        /// Null when no row of the block carries a condition.
        /// </summary>
        public List<ConditionResult> Condition { get; set; }
    }

    public class ConditionResult
    {
        /// <summary>
        /// The condition's VB expression.
        /// </summary>
        public string Condition { get; set; }

        public List<CustomKeyValuePair> Results { get; set; } = new List<CustomKeyValuePair>();
    }

    public class CustomKeyValuePair
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class TitleCAEntity : EntityBase
    {
        public string Expand { get; set; }
    }

    public class ConfigableEntity : EntityBase
    {
    }

    public class TableEntityBase : EntityBase
    {
        public string TableType { get; set; }

        public string Remark { get; set; }

        public List<TableEntityBase> SubEntityList { get; set; }

        public List<PartInfoBase> PartInfoList { get; set; }
    }

    public class PartInfoBase : EntityBase
    {
        public List<DrawingInfoBase> PartDrawingList { get; set; }

        /// <summary>
        /// Attach range name -> its row within the part's rows.
        /// </summary>
        public Dictionary<string, ConfigableEntity> DataConfigableRang { get; set; } = new Dictionary<string, ConfigableEntity>();

        public string ParaTo { get; set; }

        public string PartNumber { get; set; }
    }

    public class DrawingInfoBase : EntityBase
    {
        public Dictionary<string, ConfigableEntity> DataConfigableRang { get; set; } = new Dictionary<string, ConfigableEntity>();
    }
}
