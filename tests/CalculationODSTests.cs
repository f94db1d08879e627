/*
 * Checks the VB code that CompileForCalculationODS generates for calculation-sheet rows. Each row
 * block becomes a private Sub named after its row range, and that Sub runs the sheet into a
 * dictionary. It then copies each output into an internal parameter, guarded by that parameter's
 * assign flag. A public CalculationODS Sub calls the block Subs in order. Helpers build Double
 * internals with optional _Assigned flags and conditional entities whose branches carry their own
 * output list and optional sheet number. The helpers then render the compiled class to text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Jalnovik.EDS.ExcelAddIn.Business.SCS;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Velririx.EDS.ExcelAddIn.LanguagePackage;
using Xunit;

namespace Tests
{
    public class CalculationODSTests
    {
        /// <summary>
        /// With hasFlag false, AssignFlagProperty stays null; the branch test uses this for an
        /// output that gets left out.
        /// </summary>
        private static VBVariable Internal(string name, bool allowReCalculate, bool hasFlag = true)
        {
            VBVariable variable = new VBVariable(name, new ClassType("Double")) { AllowReCalculate = allowReCalculate };
            if (hasFlag)
                variable.AssignFlagProperty = new VBProperty() { VariableObj = new VBVariable(name + "_Assigned", new ClassType("Boolean")) };
            return variable;
        }

        /// <summary>
        /// Compiles into a fresh class C in namespace SCS and returns the whole rendered source, so
        /// assertions match substrings with their exact indentation.
        /// </summary>
        private static string Compile(List<CaluclationODSEntity> list, params VBVariable[] internals)
        {
            VBClass vbClass = new VBClass() { Name = "C", Namespace = "SCS" };
            new CompileForCalculationODS(list) { InternalVariable = new List<VBVariable>(internals) }.Compile(vbClass);
            return vbClass.GenCode();
        }

        private static CaluclationODSEntity Conditional(params string[][] branches)
        {
            // A non-null Condition list makes the entity conditional, and the row range gives its
            // Sub a name.
            CaluclationODSEntity entity = new CaluclationODSEntity() { RowRange = new Point(5, 6), Condition = new List<ConditionResult>() };
            foreach (string[] branch in branches)
            {
                ConditionResult condition = new ConditionResult() { Condition = branch[0] };
                // Each branch array is condition, output list, then an optional sheet number; when
                // the third item is omitted, the branch has no number of its own.
                condition.Results.Add(new CustomKeyValuePair() { Key = "CaluclationODSOutputParaList", Value = branch[1] });
                if (branch.Length > 2)
                    condition.Results.Add(new CustomKeyValuePair() { Key = "CaluclationODSNo", Value = branch[2] });
                entity.Condition.Add(condition);
            }
            return entity;
        }

        [Fact]
        public void Compile_GivesASubPerBlockOfTheSample()
        {
            string code = Compile(Sample.Read().DocumentTableEntityList, Internal("Weight", true), Internal("Thickness", false), Internal("HoleCount", true));

            // Weight allows recalculation, so its flag is set from dic.ContainsKey and then guards
            // the cast. Thickness does not, so the same steps sit inside If
            // IsNotInputParameter("Thickness").
            Assert.Contains(string.Join(Environment.NewLine,
                "        ' RangeName : CalculationODS, RowRange: X=54 Y=54",
                "        Private Sub SelRunCalculationODSr54to54()",
                "            Dim dic As Dictionary(Of String, Object) = RunCalculationODS(\"ODS-10\", InputParamDic)",
                "            Weight_Assigned = dic.ContainsKey(\"Weight\")",
                "            If Weight_Assigned Then",
                "                Weight = CType(dic(\"Weight\"), Double)",
                "            End If",
                "            If IsNotInputParameter(\"Thickness\") Then",
                "                Thickness_Assigned = dic.ContainsKey(\"Thickness\")"), code);
            // In a conditional block, each branch makes its own RunCalculationODS call with its
            // own sheet number.
            Assert.Contains(string.Join(Environment.NewLine,
                "        Private Sub SelRunCalculationODSr55to56()",
                "            If Width <= 300 Then",
                "                Dim dic As Dictionary(Of String, Object) = RunCalculationODS(\"ODS-20\", InputParamDic)"), code);
            Assert.Contains("            ElseIf Width > 300 Then" + Environment.NewLine +
                "                Dim dic As Dictionary(Of String, Object) = RunCalculationODS(\"ODS-21\", InputParamDic)", code);
            // The public entry Sub calls the block Subs in row order.
            Assert.Contains(string.Join(Environment.NewLine,
                "        Public Sub CalculationODS()",
                "            SelRunCalculationODSr54to54()",
                "            SelRunCalculationODSr55to56()",
                "        End Sub"), code);
        }

        [Fact]
        public void Compile_ConditionBranchesTakeTheirOwnResults()
        {
            // The second branch names no sheet and runs the first one's; all false gives no Else.
            string code = Compile(new List<CaluclationODSEntity>() { Conditional(new[] { "A > 1", "W", "ODS-1" }, new[] { "A <= 1", "W, X" }) },
                Internal("W", true), Internal("X", true, false));

            Assert.Contains("If A > 1 Then" + Environment.NewLine + "                Dim dic As Dictionary(Of String, Object) = RunCalculationODS(\"ODS-1\", InputParamDic)", code);
            // The second branch reuses ODS-1, the number set by the branch before it.
            Assert.Contains("ElseIf A <= 1 Then" + Environment.NewLine + "                Dim dic As Dictionary(Of String, Object) = RunCalculationODS(\"ODS-1\", InputParamDic)", code);
            Assert.DoesNotContain("Else" + Environment.NewLine, code);
            // X has no assign flag and is left out.
            Assert.DoesNotContain("dic(\"X\")", code);
        }

        [Fact]
        public void Compile_ThrowsOnAMissingSheetNumberOrAnUndefinedOutput()
        {
            // The only branch has no sheet number and no earlier branch to borrow one from.
            Exception empty = Assert.Throws<Exception>(() => Compile(new List<CaluclationODSEntity>() { Conditional(new[] { "A > 1", "W" }) }, Internal("W", true)));
            Assert.Equal(LanguageHelper.GetString("CompileResultForCalculationODSDataEmpty"), empty.Message);
            // Makes sure the resource lookup produced real text, so the equality above cannot pass
            // on two empty messages.
            Assert.NotEmpty(empty.Message);

            // With no Condition the entity is plain, and "Nope" is not among the internal
            // parameters.
            CaluclationODSEntity plain = new CaluclationODSEntity() { CaluclationODSNo = "ODS-1", CaluclationODSOutputParaList = "W, Nope" };
            Exception undefined = Assert.Throws<Exception>(() => Compile(new List<CaluclationODSEntity>() { plain }, Internal("W", true)));
            // The message is the resource's format string with the undefined name filled in.
            Assert.Equal(string.Format(LanguageHelper.GetString("SCSCalculationODSRangeUseNotDefinedParameter"), "Nope"), undefined.Message);
            Assert.Contains("Nope", undefined.Message);
        }
    }
}
