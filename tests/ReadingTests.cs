/*
 * Checks how the sample workbook and a small inline sheet are read into entities: parameters,
 * formulas, document and part tables, CAD info, table blocks with their conditions and sub tables,
 * and block lookup by row range. Every test rebuilds the shared FileData.Instance before reading,
 * either through Sample, which loads the sample folder, or through LoadSheet, which starts from a
 * new FileData holding only one sheet. SCSEntity.ReadSheetInfo reads from whatever FileData holds
 * at that moment, so the load has to come before the read.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.Business.SCS;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;
using Xunit;

namespace Tests
{
    public class ReadingTests
    {
        [Fact]
        public void ReadSheetInfo_FillsTheEntityFromTheSample()
        {
            SCSEntity entity = Sample.Read();

            Assert.Equal("Bracket", entity.Title.Data["Name"]);
            Assert.Equal("Y", entity.TitleId.Expand);
            // Assert.Equal on sequences compares order as well as contents, so the parameters must
            // come out in exactly this order.
            Assert.Equal(new[] { "Width", "Height", "Material", "Color" }, entity.InputParameters.Select(p => p.Data["Name"]));
            // Single throws unless there is exactly one entry, so this also checks that the main
            // branch holds one parameter.
            Assert.Equal("Series", entity.InputParametersMainBranch.Single().Data["Name"]);
            Assert.Equal("Variant", entity.InputParametersBranch.Single().Data["Name"]);
            Assert.Equal("Finish", entity.InternalParameters.Last().Data["Name"]);
            Assert.Equal("BranchArea", entity.InternalParametersBranch.Single().Data["Name"]);
            Assert.Equal(2, entity.LimitationList.Count);
            Assert.Equal(2, entity.XyTableEntities.Count);
            // Both PropFormula ranges merge by row, and the PropTitle formula comes last.
            Assert.Equal(new[] { "Weight", "HoleCount", "PartPropAssignDic(1)", "PartPropAssignDic(2)", "PartPropAssignDic(3)", "PartPropAssignDic(7)" },
                entity.FormulaList.Select(p => p.PropertyName));
            // Only the four PartPropAssignDic formulas are flagged as prop formulas; Weight and
            // HoleCount are not.
            Assert.Equal(new[] { false, false, true, true, true, true }, entity.FormulaList.Select(p => p.IsPropFormula));
            // The last formula's ID is 7, the same number as in its property name.
            Assert.Equal("7", entity.FormulaList.Last().Data["ID"]);

            // A document table with no condition rows has a null Condition, not an empty list.
            Assert.Null(entity.DocumentTableEntityList[0].Condition);
            Assert.Equal("ODS-10", entity.DocumentTableEntityList[0].CaluclationODSNo);
            Assert.Equal(new[] { "Width <= 300", "Width > 300" }, entity.DocumentTableEntityList[1].Condition.Select(p => p.Condition));

            TableEntityBase plate = entity.TableEntityList[0];
            PartInfoBase part = plate.PartInfoList.Single();
            // The Point holds the block's first and last row, so (2, 2) is a block of one row.
            Assert.Equal(new Point(2, 2), plate.RowRange);
            Assert.Equal("PL_100", part.PartNumber);
            Assert.Equal("Length>Width,Mat>V:Material", part.ParaTo);
            // The setting is looked up under the joined name PartInfo_PartSetting, the name that
            // the assertion on the setting range below checks.
            Assert.Equal("ACME", part.DataConfigableRang["PartInfo_PartSetting"].Data["Supplier"]);
            Assert.Equal("B", part.PartDrawingList.Single().DataConfigableRang["DrawingRevision"].Data["Revision"]);
            Assert.Equal(new[] { "D-200", "D-201" }, entity.TableEntityList[1].PartInfoList.Single().PartDrawingList.Select(p => p.Data["DrawingNo"]));

            // The fourth table is a group whose rows split into one sub table per TableType.
            List<TableEntityBase> group = entity.TableEntityList[3].SubEntityList;
            Assert.Equal(new[] { "BOLT", "NUT" }, group.Select(p => p.TableType));
            // The NUT sub table reports Remark "fasteners"; the Remark test below expects it to
            // come from the group.
            Assert.Equal(new[] { "4", "fasteners", "NU_" }, new[] { group[1].Data["ID"], group[1].Data["Remark"], group[1].PartInfoList.Single().PartNumber });
            // A table with no part rows gives a null PartInfoList.
            Assert.Null(entity.TableEntityList[4].PartInfoList);

            Assert.Equal(new[] { "SW", "INV" }, entity.CADTitleInfos.Select(p => p.CadType));
            Assert.Equal("D1@Sketch1", entity.CADDimensionsInfo.Data["Name"]);
            Assert.Equal(2, entity.CADDimensionsInfos.Count);

            // The setting table's name is joined with its owner's once, however often the file is read.
            new SCSEntity().ReadSheetInfo();
            Assert.Equal("PartInfo_PartSetting", FileData.Instance.RangeConfigInfoCollections["PartSetting"].RangeFullInfo.Name);

            // A sub table inherits no Remark from a group that has none.
            Sample.LoadWith("Table", "\tfasteners\t", "\t\t");
            entity = new SCSEntity();
            entity.ReadSheetInfo();
            Assert.False(entity.TableEntityList[3].SubEntityList[1].Data.ContainsKey("Remark"));
        }

        [Fact]
        public void ReadSheetInfo_BranchRangesNotConfigured()
        {
            FileData data = Sample.Load();
            data.RangeConfigInfoCollections.Remove("InputBranch");
            data.RangeConfigInfoCollections.Remove("InternalBranch");
            data.RangeConfigInfoCollections.Remove("XYTable");
            SCSEntity entity = new SCSEntity();
            entity.ReadSheetInfo();

            // When a range is missing, the input branch stays null, but the internal branch and
            // the XY tables come back as empty lists.
            Assert.Null(entity.InputParametersBranch);
            Assert.Empty(entity.InternalParametersBranch);
            Assert.Empty(entity.XyTableEntities);
        }

        /// <summary>
        /// Row 1 is the header. Row 2 has type X but no ID. Rows 3 and 6 carry IDs 1 and 2. Row 4
        /// adds a second condition to block 1 and has no type. Row 5 starts type NUT without an ID.
        /// Row 7 is blank.
        /// </summary>
        private const string Sheet = "ID\tTableType\tCondition\tPN\n\tX\t\t\n1\tBOLT\tA > 1\t_1\n\t\tA <= 1\t_2\n\tNUT\t\t\n2\tPLATE\t\t\n\t\t\t\n";

        private static EpdRangeInfoDto LoadSheet()
        {
            FileData.Instance = new FileData();
            FileData.Instance.LoadSheet("S", Sheet);
            // The range covers the whole sheet: rows 1 to 7 and columns 1 to 4.
            return new EpdRangeInfoDto() { RangeFullInfo = new RangeFullInfo() { Name = "T", FindName = "T", SheetName = "S", StartRow = 1, EndRow = 7, StartColumn = 1, EndColumn = 4 } };
        }

        [Fact]
        public void TableReader_GroupsBlocksConditionsAndTableTypes()
        {
            List<TableEntityBase> tables = new SCSTableReader(LoadSheet()).Read();

            // A row before the first key is no block; a block takes the rows up to the next key, blank ones too.
            Assert.Equal(new[] { new Point(3, 5), new Point(6, 7) }, tables.Select(p => p.RowRange));
            Assert.Equal(new[] { "A > 1", "A <= 1" }, tables[0].Condition.Select(p => p.Condition));
            // Results hold a condition row's other cells keyed by header, so row 4's PN value _2
            // is found under PN.
            Assert.Equal("_2", tables[0].Condition[1].Results.Single(p => p.Key == "PN").Value);
            Assert.DoesNotContain(tables[0].Condition[0].Results, p => p.Key == "Condition");
            Assert.Null(tables[1].Condition);

            // A row without a type stays in its run; a new type starts a sub table.
            List<TableEntityBase> subTables = tables[0].SubEntityList;
            Assert.Equal(new[] { new Point(3, 4), new Point(5, 5) }, subTables.Select(p => p.RowRange));
            Assert.Equal(new[] { "BOLT", "NUT" }, subTables.Select(p => p.TableType));
            // Both condition rows, 3 and 4, fall inside the BOLT sub table; NUT gets none.
            Assert.Equal(2, subTables[0].Condition.Count);
            Assert.Null(subTables[1].Condition);
            Assert.Null(tables[1].SubEntityList);

            // The plain reader knows no conditions.
            Assert.Null(new DataReaderBase<TableEntityBase>(LoadSheet()).Read()[0].Condition);
        }

        [Fact]
        public void GetEntityListFromCache_TakesTheBlocksWithinTheRows()
        {
            EpdRangeInfoDto config = LoadSheet();
            FileEntity file = new FileEntity() { ConfigList = new List<EpdRangeInfoDto>() { config } };

            // Block 1 spans rows 3 to 5 and lies within (3, 5). Asking for (4, 7) leaves it out
            // and keeps block 2, rows 6 to 7. Asking for (3, 4) cuts block 1 short, so nothing is
            // returned.
            Assert.Equal(new[] { "1" }, file.GetEntityListFromCache<ConfigableEntity>(config, new Point(3, 5)).Select(p => p.Data["ID"]));
            Assert.Equal(new[] { "2" }, file.GetEntityListFromCache<ConfigableEntity>(config, new Point(4, 7)).Select(p => p.Data["ID"]));
            Assert.Empty(file.GetEntityListFromCache<ConfigableEntity>(config, new Point(3, 4)));
            // A null config gives an empty list.
            Assert.Empty(file.GetEntityListFromCache<ConfigableEntity>(null));
        }
    }
}
