/*
 * Reads TableEntityBase rows through DataReaderBaseForCondition, changing only where the table
 * type comes from.
 */
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    public class SCSTableReader : DataReaderBaseForCondition<TableEntityBase>
    {
        public SCSTableReader(EpdRangeInfoDto configRangeInfo) : base(configRangeInfo) { }

        #region 扩展set

        public const string _DeleteId = "DELETEID";

        /// <summary>
        /// Takes the type from TempRowEntity, so it follows whichever row that property holds when
        /// called.
        /// </summary>
        protected override string GetTableType()
        {
            return this.TempRowEntity.TableType;
        }
        #endregion
    }
}
