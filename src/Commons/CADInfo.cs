using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.Commons
{
    /// <summary>
    /// An entity that carries CAD ranges.
    /// </summary>
    public interface ICADEntity
    {
    }

    public class CADTitleInfo : EntityBase
    {
        public string CadType { get; set; }
    }

    public class CADCommandInfo : EntityBase
    {
        public string CadType { get; set; }
    }
}
