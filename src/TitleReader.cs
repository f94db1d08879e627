/*
 * Reader for a TitleCAEntity over a configured range; all reading behaviour comes from
 * DataReaderBase.
 */
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;


namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    public class TitleReader : DataReaderBase<TitleCAEntity>
    {
        public TitleReader(EpdRangeInfoDto configRangeInfo)
            : base(configRangeInfo)
        {
        }
    }

}
