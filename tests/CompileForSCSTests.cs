/*
 * Runs the whole SCS compile from the sample workbook through SCSDbDataSaver's CompileManager and
 * checks pieces of the rendered VB class. The checked pieces cover fields and their assign flags,
 * overrides taken from the file, and input reading. They also cover XY tables and formulas, the
 * Sub that checks limitations, saves parameters and calls the tables, BOM item filling per table
 * and drawing, and the CAD dictionary functions. Further cases vary the main title's Expand cell,
 * remove the CAD title range, and turn the file into a block. Each test loads the sample before
 * building a saver, and changes made to the returned FileData show up in the output.
 */
using System;
using Jalnovik.EDS.ExcelAddIn.Business.SCS;
using Velririx.EDS.EPD.File.Data;
using Xunit;

namespace Tests
{
    public class CompileForSCSTests
    {
        private static string Lines(params string[] lines)
        {
            // Joins with Environment.NewLine, the break that AppendLine writes, so multi-line
            // expectations match the rendered code.
            return string.Join(Environment.NewLine, lines);
        }

        private static string Compile(SCSDbDataSaver saver)
        {
            return saver.CompileManager.Compile();
        }

        [Fact]
        public void SCSDbDataSaver_CompilesTheSample()
        {
            Sample.Load();
            SCSDbDataSaver saver = new SCSDbDataSaver();
            string code = Compile(saver);

            // The sample's title yields an Expand of 1.
            Assert.Equal(1, saver.CompileManager.Expand);
            // Inherits comes right after the class line, then the blank line that VBClass writes
            // before the fields.
            Assert.Contains(Lines("Namespace SCS", "    Public Class BRK100", "        Inherits SCSRunItem", "", "        Public Width As Double"), code);
            // A parameter with an assign flag gets its Boolean _Assigned field right after its own
            // field.
            Assert.Contains(Lines("        Public Thickness As Double", "        Public Thickness_Assigned As Boolean"), code);
            Assert.Contains(Lines("            Return False", "        End Function"), code);
            // The file type returned by the override comes from the loaded file.
            Assert.Contains(Lines("        Public Overrides Function GetFileType() As String", "            Return \"SCS\""), code);
            // Each input is read only when its name is in InputParamDic and is cast to the field's
            // type.
            Assert.Contains(Lines("            If InputParamDic.ContainsKey(\"Color\") Then", "                Color = CType(InputParamDic(\"Color\"), String)"), code);
            // XY table rows become an If/ElseIf chain over their bounds.
            Assert.Contains(Lines("            If Width >= 0 AndAlso Width < 300 Then", "                Thickness = 2", "            ElseIf Width >= 300 AndAlso Width < 100000 Then"), code);
            // Formula lines come out as VB assignments, followed here by a property formula
            // writing into PartPropAssignDic.
            Assert.Contains(Lines("            Weight = Width * Height * Thickness * 0.00785", "            HoleCount = CInt(Width / 100) + 1", "            PartPropAssignDic(1) = Width"), code);
            // Internal parameters are computed in this order: XY tables, then formulas, then
            // calculation sheets.
            Assert.Contains(Lines("        Public Overrides Sub ComputeInternalParameter()", "            ComputeXYTable()", "            ComputeFormula()", "            CalculationODS()"), code);
            // Limitations, then every parameter saved, then the tables: the "//" and DELETEID tables give none, the
            // group one for each sub table.
            Assert.Contains(Lines("            If Not (Height <= 2000) Then", "                Throw New Exception(\"Height is at most 2000\")", "            End If",
                "            SaveParameter(\"Width\", Width)"), code);
            // Table Subs are called in row order, and each name carries the block's first and last
            // row.
            Assert.Contains(Lines("            SaveParameter(\"Finish\", Finish)", "            SelectTabler2to2()", "            SelectTabler3to4()",
                "            SelectTabler6to6()", "            SelectTabler7to7()", "        End Sub"), code);
            // Inside a table's Sub, parameter mappings become TempParams, then the table type is
            // set, then part info fields are written through SetRangeValue.
            Assert.Contains(Lines("            BomItem.TempParams(\"Length\") = Width", "            BomItem.TempParams(\"Mat\") = Material", "            BomItem.TableType(\"Table\") = \"PLATE\"",
                "            BomItem.SetRangeValue(\"PartInfo\", \"PartNumber\", \"PL_100\")"), code);
            // Drawing numbers are added before the part number is computed, and an attached part
            // setting range is written under its own range name.
            Assert.Contains(Lines("            BomItem.AddDrawingNumber(\"PL_100\")", "            BomItem.PartNumber = BomItem.ComputePartNumber()",
                "            BomItem.SetRangeValue(\"PartInfo_PartSetting\", \"Supplier\", \"ACME\")"), code);
            // Without conditions the first drawing goes straight into the table's Sub.
            Assert.Contains(Lines("            BomItem.SetRangeValue(\"Drawing\", \"DrawingNo\", \"D-100\")", "            BomItem.SetRangeValue(\"Drawing\", \"Sheet\", \"A3\")",
                "            BomItem.SetRangeValue(\"DrawingRevision\", \"Revision\", \"B\")"), code);
            // With conditions: PN per branch, joined part numbers, a Sub per drawing branch.
            Assert.Contains(Lines("        Private Sub SelectTabler3to4()", "            If Width <= 300 Then", "                BomItem.PN = \"_S\"",
                "            ElseIf Width > 300 Then", "                BomItem.PN = \"_L\"", "            End If", "            BomItem.TempParams(\"Dia\") = Width / 10"), code);
            Assert.Contains(Lines("            BomItem.AddDrawingNumber(\"HLS\")", "            BomItem.AddDrawingNumber(\"HLL\")"), code);
            // The drawing Sub is chosen by the PN the branch set, and an unmatched PN sets
            // DRAWING_NOT_MATCH.
            Assert.Contains(Lines("            If BomItem.PN = \"_S\" Then", "                SetDrawingPartInfor3to3()", "            ElseIf BomItem.PN = \"_L\" Then",
                "                SetDrawingPartInfor4to4()", "            Else", "                ComputeResult = EnumBomTableComputeResult.DRAWING_NOT_MATCH"), code);
            Assert.Contains(Lines("        Private Sub SetDrawingPartInfor4to4()", "            BomItem.SetRangeValue(\"Drawing\", \"DrawingNo\", \"D-201\")"), code);
            Assert.Contains(Lines("            BomItem.SetRangeValue(\"DrawingRevision\", \"Revision\", \"D\")", "            BomItem.SetRangeValue(\"DrawingRevision\", \"Format\", \"A4\")", "        End Sub"), code);
            Assert.DoesNotContain("D-300", code);
            Assert.DoesNotContain("D-500", code);
            // The parameter dictionary function writes each saved parameter and then returns the
            // dictionary.
            Assert.Contains(Lines("            dic(\"Finish\") = Finish", "            Return dic"), code);
            Assert.DoesNotContain("Price", code);
            // One set of CAD functions per CAD type; a type without an entry gets an empty one.
            Assert.Contains(Lines("        Public Function GetCADDimensionsList_INV() As Dictionary(Of String, String)",
                "            Dim dic As Dictionary(Of String, String) = New Dictionary(Of String, String)", "            dic(\"CadType\") = \"INV\"", "            dic(\"Name\") = \"d0\""), code);
            Assert.Contains(Lines("        Public Function GetCADFeatureDataList_INV() As Dictionary(Of String, String)",
                "            Dim dic As Dictionary(Of String, String) = New Dictionary(Of String, String)", "            Return dic"), code);
        }

        /// <summary>
        /// Blank input, or Y in either case with spaces around it, gives 1, and N gives 0.
        /// </summary>
        [Theory]
        [InlineData("", 1)]
        [InlineData(" y ", 1)]
        [InlineData("N", 0)]
        public void GetExpand_IsOneForEmptyOrY(string titleExpand, int expand)
        {
            // Replaces the Main sheet with these two rows, where the second row's second cell is
            // the title's Expand.
            Sample.LoadWith("Main", "BRK100\tY", "BRK100\t" + titleExpand);
            SCSDbDataSaver saver = new SCSDbDataSaver();
            Compile(saver);

            // Expand is read after Compile, which is where it gets set.
            Assert.Equal(expand, saver.CompileManager.Expand);
        }

        [Fact]
        public void Compile_WithoutCADTitleRowsTakesTheFirstEntries()
        {
            Sample.Load().RangeConfigInfoCollections.Remove("CADTitleInfo");
            string code = Compile(new SCSDbDataSaver());

            // With no CAD title range, the title dictionary is empty.
            Assert.Contains(Lines("        Public Function GetCADTitleInfo() As Dictionary(Of String, String)",
                "            Dim dic As Dictionary(Of String, String) = New Dictionary(Of String, String)", "            Return dic"), code);
            // Without types from a title range, one unsuffixed function per kind holds the first
            // entry, here of type SW.
            Assert.Contains(Lines("        Public Function GetCADDimensionsList() As Dictionary(Of String, String)",
                "            Dim dic As Dictionary(Of String, String) = New Dictionary(Of String, String)", "            dic(\"CadType\") = \"SW\"", "            dic(\"Name\") = \"D1@Sketch1\""), code);
            Assert.Contains("GetCADPropertyDataList()", code);
            Assert.Contains("GetCADChildStatusDataList()", code);
            Assert.Contains("GetCADFeatureDataList()", code);
            // No type-suffixed CAD function is generated in this case.
            Assert.DoesNotContain("_SW", code);
        }

        [Fact]
        public void Compile_TakesIsBlockAndFileTypeFromTheFile()
        {
            FileData data = Sample.Load();
            // Set before the saver is built, so the compile sees the block flag and the new file
            // type.
            data.IsBlock = true;
            data.FileType = "SCSBlock";
            string code = Compile(new SCSDbDataSaver());

            Assert.Contains(Lines("        Public Overrides Function IsBlock() As Boolean", "            Return True"), code);
            Assert.Contains("            Return \"SCSBlock\"", code);
        }
    }
}
