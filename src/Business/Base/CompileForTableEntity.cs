/*
 * Builds pieces of VB code for part-table ranges. A table becomes its own Sub, called from an
 * owner function, holding an If chain with one branch per condition row. A drawing list becomes an
 * If chain on the BOM item's PN that calls a new Sub per distinct PN and falls to a no-match
 * result. CompileForTableEntitySeem returns a CompileForTableEntityResult that keeps each branch
 * with its condition, so GenPNAssginment can later write PN results into those branches. It also
 * records the table's type, which CompileForLeftMostEntityOfPartInfo writes onto the BOM item
 * together with the part's own fields.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    public enum EnumBomTableComputeResult
    {
        DRAWING_NOT_MATCH
    }

    /// <summary>
    /// Carries the part that a table's result is taken from.
    /// </summary>
    public class TableEntityReturnValueParser<T> where T : EntityBase
    {
        /// <summary>
        /// Range name of the table whose result this parser carries; only the constructor sets it.
        /// </summary>
        public string RangeName { get; private set; }

        /// <summary>
        /// CompileForTableEntitySeem.Compile sets IsContinueCompile from whether this is non-null.
        /// </summary>
        public T AssistantInfo { get; set; }

        public TableEntityReturnValueParser(string rangeName)
        {
            RangeName = rangeName;
        }
    }

    public class CompileForTableEntityResult
    {
        /// <summary>
        /// Each If branch paired with the condition row it was built from, in the order added;
        /// GenPNAssginment reads them back.
        /// </summary>
        private readonly List<KeyValuePair<VBIf, ConditionResult>> _branches = new List<KeyValuePair<VBIf, ConditionResult>>();

        public string Id { get; set; }

        public bool IsContinueCompile { get; set; }

        public bool IsNoConditionTable { get; set; }

        public VBFunction PartInfoFunction { get; set; }

        /// <summary>
        /// Table range name -> the table's type.
        /// </summary>
        public Dictionary<string, string> TableTypeDictionary { get; set; } = new Dictionary<string, string>();

        public void AddBranch(VBIf branch, ConditionResult condition)
        {
            _branches.Add(new KeyValuePair<VBIf, ConditionResult>(branch, condition));
        }

        /// <summary>
        /// Assigns each branch's PN result to the BOM item.
        /// </summary>
        public void GenPNAssginment()
        {
            foreach (KeyValuePair<VBIf, ConditionResult> branch in _branches)
            {
                // Only the first result whose key is exactly "PN" counts; a branch whose row has
                // no PN gets no statement.
                CustomKeyValuePair pn = branch.Value.Results.FirstOrDefault(p => p.Key == "PN");
                if (pn != null)
                    branch.Key.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(new VBBomItem().Name + ".PN", VBCodeGenMisc.StringLiteral(pn.Value))));
            }
        }
    }

    /// <summary>
    /// Gives a table its own Sub, called from OwnerFunct, that branches on the table's conditions.
    /// </summary>
    public class CompileForTableEntitySeem<T> where T : TableEntityBase
    {
        private readonly string _rangeName;

        public VBClass ClassObject { get; set; }

        public List<VBVariable> VariableList { get; set; }

        public VBFunction OwnerFunct { get; set; }

        public TableEntityReturnValueParser<PartInfoBase> ResultValueParser { get; set; }

        public CompileForTableEntitySeem(string rangeName)
        {
            _rangeName = rangeName;
        }

        public CompileForTableEntityResult Compile(T table)
        {
            // The Sub is named from the range name and row span: range "Tbl" at rows 5 to 9 gives
            // "SelectTblr5to9".
            VBFunction fun = new VBFunction(string.Format("Select{0}r{1}to{2}", _rangeName, table.RowRange.X, table.RowRange.Y)) { IsSub = true };
            fun.Annotation = new VBStatementAnnotation(string.Format("RangeName : {0}, RowRange: X={1} Y={2}", _rangeName, table.RowRange.X, table.RowRange.Y));
            ClassObject.AddFucntion(fun);
            // The owner function gets the call at once, so tables are called in the order Compile
            // is run on them.
            OwnerFunct.AddStatement(fun.GenCallStatement());
            CompileForTableEntityResult result = new CompileForTableEntityResult()
            {
                PartInfoFunction = fun,
                IsNoConditionTable = table.Condition == null,
                IsContinueCompile = ResultValueParser.AssistantInfo != null
            };
            // A null or empty table type is left out, so TableTypeDictionary holds only ranges
            // that have one.
            if (!string.IsNullOrEmpty(table.TableType))
                result.TableTypeDictionary[_rangeName] = table.TableType;
            if (table.Condition != null)
            {
                // Starts null and takes each AddBranch result, so all condition rows join one
                // chain, which is added to the Sub once after the loop.
                VBIf vbIf = null;
                foreach (ConditionResult condition in table.Condition)
                {
                    VBIf branch = new VBIf() { LogicExpression = new VBLogicTextFactor(condition.Condition) };
                    result.AddBranch(branch, condition);
                    vbIf = VBIf.AddBranch(vbIf, branch);
                }
                fun.AddStatement(vbIf);
            }
            return result;
        }
    }

    /// <summary>
    /// Puts the part's own fields and its table's type onto the BOM item.
    /// </summary>
    public class CompileForLeftMostEntityOfPartInfo<T> where T : EntityBase
    {
        private readonly string _rangeName;

        public VBVariable BomVariable { get; set; }

        public VBFunction OwnerFunction { get; set; }

        public Dictionary<string, string> TableTypeDictionary { get; set; }

        public CompileForLeftMostEntityOfPartInfo(string rangeName)
        {
            _rangeName = rangeName;
        }

        /// <summary>
        /// BomVariable must be a VBBomItem, since the cast after the loop throws otherwise, and
        /// TableTypeDictionary must be set. Each entry becomes one TableType assignment before the
        /// range values, e.g. TableType("Tbl") = "A".
        /// </summary>
        public void Compile(T partInfo)
        {
            foreach (KeyValuePair<string, string> tableType in TableTypeDictionary)
            {
                OwnerFunction.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(
                    BomVariable.Name + ".TableType(" + VBCodeGenMisc.StringLiteral(tableType.Key) + ")", VBCodeGenMisc.StringLiteral(tableType.Value))));
            }
            ((VBBomItem)BomVariable).GenSetRangeValueCode(OwnerFunction, _rangeName, partInfo.Data);
        }
    }

    /// <summary>
    /// The value of one field of an entity's data, or null.
    /// </summary>
    public class EntityFieldKey
    {
        public string FieldName { get; private set; }

        public EntityFieldKey(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FetchValue(EntityBase entity)
        {
            string value;
            // A missing field gives null, which CompileForDrawingEntitySeem treats as no branch
            // key.
            return entity.Data.TryGetValue(FieldName, out value) ? value : null;
        }
    }

    /// <summary>
    /// Branches on the BOM item's PN: each drawing PN gets a new Sub, and no match gives the no-match result.
    /// </summary>
    public class CompileForDrawingEntitySeem<T> where T : EntityBase
    {
        private readonly string _rangeName;
        /// <summary>
        /// Written into the Else by its enum name, e.g. "ComputeResult =
        /// EnumBomTableComputeResult.DRAWING_NOT_MATCH".
        /// </summary>
        private readonly EnumBomTableComputeResult _noMatchResult;

        public string FunPrefix { get; set; }

        /// <summary>
        /// By default the branch key is the drawing's PN field.
        /// </summary>
        public EntityFieldKey IfElseKey { get; set; } = new EntityFieldKey("PN");

        public CompileForDrawingEntitySeem(string rangeName, EnumBomTableComputeResult noMatchResult)
        {
            _rangeName = rangeName;
            _noMatchResult = noMatchResult;
        }

        /// <summary>
        /// The new Sub of each branch key; the caller adds them to the class.
        /// </summary>
        public Dictionary<string, VBFunction> Compile(List<T> drawings, VBCompoundStatement body)
        {
            Dictionary<string, VBFunction> result = new Dictionary<string, VBFunction>();
            VBIf vbIf = null;
            foreach (T drawing in drawings)
            {
                string key = IfElseKey.FetchValue(drawing);
                // Drawings without the key are skipped, and a repeated PN keeps only the first
                // drawing's Sub, so each key maps to one Sub and one branch.
                if (key == null || result.ContainsKey(key))
                    continue;
                // Named from FunPrefix and the drawing's row span: prefix "Dwg" at rows 3 to 4
                // gives "Dwgr3to4".
                VBFunction fun = new VBFunction(string.Format("{0}r{1}to{2}", FunPrefix, drawing.RowRange.X, drawing.RowRange.Y)) { IsSub = true };
                fun.Annotation = new VBStatementAnnotation(string.Format("RangeName : {0}, RowRange: X={1} Y={2}", _rangeName, drawing.RowRange.X, drawing.RowRange.Y));
                result.Add(key, fun);
                VBIf branch = new VBIf() { LogicExpression = new VBLogicTextFactor(new VBBomItem().Name + ".PN = " + VBCodeGenMisc.StringLiteral(key)) };
                branch.AddStatement(fun.GenCallStatement());
                vbIf = VBIf.AddBranch(vbIf, branch);
            }
            // With no keyed drawing, no Else is made, nothing is added to body, and the dictionary
            // comes back empty.
            if (vbIf != null)
            {
                vbIf.Else = new VBCompoundStatement();
                vbIf.Else.AddStatement(new VBStatementConst("ComputeResult = EnumBomTableComputeResult." + _noMatchResult));
                body.AddStatement(vbIf);
            }
            return result;
        }
    }
}
