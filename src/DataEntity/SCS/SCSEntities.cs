/*
 * Entity types for the SCS ranges' rows, each extending EntityBase with the fields of one range
 * kind; four of them add no fields.
 */
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.DataEntity.SCS
{
    public class InputParameterEntity : EntityBase
    {
    }

    public class InternalParameterEntity : EntityBase
    {
    }

    public class LimitationEntity : EntityBase
    {
    }

    public class XYTableEntity : EntityBase
    {
    }

    public class FormulaEntity : EntityBase
    {
        public string PropertyName { get; set; }

        public string FormulaDetailLinkupValue { get; set; }

        public bool IsPropFormula { get; set; }
    }

    public class PropTitleRangeEntity : EntityBase
    {
        public string PropId { get; set; }

        public string PropInternalPara { get; set; }
    }

    public class CaluclationODSEntity : EntityBase
    {
        /// <summary>
        /// A condition branch can supply this value under the key "CaluclationODSNo" in its
        /// Results.
        /// </summary>
        public string CaluclationODSNo { get; set; }

        /// <summary>
        /// A comma-separated list of output parameter names, such as "W, X".
        /// </summary>
        public string CaluclationODSOutputParaList { get; set; }
    }
}
