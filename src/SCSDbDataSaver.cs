/*
 * Connects the SCS workbook to the shared editor flow by installing an SCS reference collector and
 * compile manager. The manager reads the sheet into an SCSEntity in ReadData. GetExpand and
 * CompileCode then use that entity, so both depend on ReadData having run first.
 */
using System;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    public class SCSDbDataSaver : EditorInterface
    {
        public SCSDbDataSaver()
        {
            this.CollectRefInfo = new SCSCollectRefInfo(this);
            this.CompileManager = new SCSCompileManager(this);
        }

    }
    public class SCSCompileManager : CompilerMangaerBase
    {
        private SCSEntity _excelData;
        public SCSCompileManager(EditorInterface data)
            : base(data)
        {
        }

        protected override string CompileCode()
        {
            // Passes the manager's settings and the read sheet data to a new CompileForSCS and
            // returns its generated class source.
            return new CompileForSCS()
            {
                CANo = CompileData.PCNo,
                FileType = CurrentFileType,
                RangeConfigList = this.CompileData.RangeConfigInfo,
                DbPropertyList = this.CompileData.GetDbPropertyList(),
                IsBlock = IsBlock,
                ExcelData = _excelData,
            }.Compile();
        }

        protected override void GetExpand()
        {
            // Expand is 1 when the title's Expand is empty or equals "Y" after trimming and
            // upper-casing (so " y " counts), and 0 for any other text.
            if (string.IsNullOrEmpty(_excelData.TitleId.Expand))
            {
                Expand = 1;
            }
            else
            {
                if (_excelData.TitleId.Expand.ToUpper().Trim() == "Y")
                {
                    Expand = 1;
                }
                else
                {
                    Expand = 0;
                }
            }
        }

        protected override void ReadData()
        {
            SCSEntity para = new SCSEntity();
            para.ReadSheetInfo();
            this._excelData = para;
        }
    }
    public class SCSCollectRefInfo : CollectRefInfo
    {
        public SCSCollectRefInfo(SCSDbDataSaver scsDbDataSaver)
            : base(scsDbDataSaver)
        {
        }
    }
}
