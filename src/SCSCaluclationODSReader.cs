/*
 * Reads CaluclationODSEntity rows from a configured range; every reading step is inherited from
 * DataReaderBaseForCondition, which receives the range info.
 */
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    public class SCSCaluclationODSReader : DataReaderBaseForCondition<CaluclationODSEntity>
    {
        public SCSCaluclationODSReader(EpdRangeInfoDto configRangeInfo) : base(configRangeInfo) { }
    }
}
