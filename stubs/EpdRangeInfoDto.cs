// Stand-in for the platform service's contract (Jalnovik.EGI.PlatformService.Contract.Dto): the configuration of
// one named workbook range, as the add-in receives it.
namespace Jalnovik.EGI.PlatformService.Contract.Dto
{
    public class EpdRangeInfoDto
    {
        public RangeFullInfo RangeFullInfo { get; set; }
    }

    public class RangeFullInfo
    {
        /// <summary>
        /// Unique name of the range.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The kind of range ("Title", "Input", "PropFormula"...); several ranges may share one.
        /// </summary>
        public string FindName { get; set; }

        public string SheetName { get; set; }

        /// <summary>
        /// Rows and columns are 1-based and inclusive; the first row holds the field names.
        /// </summary>
        public int StartRow { get; set; }
        public int EndRow { get; set; }
        public int StartColumn { get; set; }
        public int EndColumn { get; set; }

        /// <summary>
        /// FindName of the range this one is attached to.
        /// </summary>
        public string AssociateRange { get; set; }

        /// <summary>
        /// 0 marks an attach range.
        /// </summary>
        public int IsFix { get; set; }

        public bool IsSetting { get; set; }

        /// <summary>
        /// Full name of the reader class of the range; empty for the plain reader.
        /// </summary>
        public string ReaderType { get; set; }
    }
}
