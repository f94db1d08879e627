/*
 * Reads part drawing info for the range described by the given configuration, and carries owner
 * entities and input and internal parameter lists as settable properties; the constructor only
 * forwards the configuration to the base reader.
 */
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    public class SCSPartDrawingReader : DataReaderBase<DrawingInfoBase>
    {
        public List<EntityBase> OwnerEntity { get; set; }

        public List<InputParameterEntity> InputParameterList { get; set; }
        public List<InternalParameterEntity> InternalParameterList { get; set; }

        public SCSPartDrawingReader(EpdRangeInfoDto configRangeInfo)
            : base(configRangeInfo)
        {

        }
    }
}
