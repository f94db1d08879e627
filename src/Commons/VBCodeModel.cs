/*
 * Builds a tree of VB.NET code pieces and renders it to source text. Statements write their own
 * lines into a shared StringBuilder at a nesting level of four spaces per level, and compound
 * statements and If chains recurse into their children one level deeper. VBFunction wraps a body
 * in a Sub or Function header and footer, and VBClass assembles Imports, namespace, class header,
 * public fields, a generated IsBlock override and then the added functions. The variable helpers
 * and static libraries only return expression text, such as assignments, dictionary lookups, CType
 * casts and string literals. Callers wrap that text in a VBStatementConst and add it to a
 * function.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnovik.EDS.ExcelAddIn.Commons
{
    #region 语句
    public abstract class VBStatement
    {
        /// <summary>
        /// Appends this statement's lines to code, where level is the nesting depth used for
        /// indentation.
        /// </summary>
        public abstract void GenCode(StringBuilder code, int level);

        protected static void AppendLine(StringBuilder code, int level, string text)
        {
            // Level 2 gives 8 spaces, the indent that class members get, and level 3 gives the 12
            // spaces of a member's body.
            code.Append(' ', level * 4).AppendLine(text);
        }
    }

    public class VBStatementConst : VBStatement
    {
        public string ConstStmt { get; set; }

        public VBStatementConst(string constStmt)
        {
            ConstStmt = constStmt;
        }

        /// <summary>
        /// Emits the text as one line unchanged, so any VB statement string a caller has built can
        /// be added this way.
        /// </summary>
        public override void GenCode(StringBuilder code, int level)
        {
            AppendLine(code, level, ConstStmt);
        }
    }

    public class VBStatementAnnotation : VBStatementConst
    {
        /// <summary>
        /// The VB comment mark is prefixed, so "RangeName : X" renders as "' RangeName : X".
        /// </summary>
        public VBStatementAnnotation(string text) : base("' " + text) { }
    }

    public class VBCompoundStatement : VBStatement
    {
        public List<VBStatement> Statements { get; set; } = new List<VBStatement>();

        public void AddStatement(VBStatement statement)
        {
            Statements.Add(statement);
        }

        public override void GenCode(StringBuilder code, int level)
        {
            // Children render at the compound's own level, so callers that need indentation pass
            // level + 1, as VBIf and VBFunction do. An empty list writes nothing.
            Statements.ForEach(p => p.GenCode(code, level));
        }
    }

    /// <summary>
    /// If LogicExpression Then, its own statements, then each ElseIf and the Else when it holds statements.
    /// </summary>
    public class VBIf : VBCompoundStatement
    {
        public VBLogicTextFactor LogicExpression { get; set; }

        public List<VBIf> ElseIfList { get; set; } = new List<VBIf>();

        public VBCompoundStatement Else { get; set; }

        /// <summary>
        /// The If of a chain: branch itself when there is none yet, else first with branch as its next ElseIf.
        /// </summary>
        public static VBIf AddBranch(VBIf first, VBIf branch)
        {
            // A null first starts the chain, so callers can fold branches starting from null:
            // AddBranch(AddBranch(null, a), b) returns a, with b as its one ElseIf.
            if (first == null)
                return branch;
            first.ElseIfList.Add(branch);
            return first;
        }

        public override void GenCode(StringBuilder code, int level)
        {
            AppendLine(code, level, "If " + LogicExpression + " Then");
            // The If's own statements go one level deeper than the If line.
            base.GenCode(code, level + 1);
            foreach (VBIf elseIf in ElseIfList)
            {
                AppendLine(code, level, "ElseIf " + elseIf.LogicExpression + " Then");
                // Only each ElseIf's condition and statements are written; its own ElseIfList and
                // Else are not rendered here.
                elseIf.Statements.ForEach(p => p.GenCode(code, level + 1));
            }
            // An Else with zero statements writes no Else keyword at all.
            if (Else != null && Else.Statements.Count > 0)
            {
                AppendLine(code, level, "Else");
                Else.GenCode(code, level + 1);
            }
            AppendLine(code, level, "End If");
        }
    }

    public class VBLogicTextFactor
    {
        public string Text { get; set; }

        public VBLogicTextFactor(string text)
        {
            Text = text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Dim Name As Type = InitialValue
    /// </summary>
    public class VBLocalVariablaDeclare : VBStatement
    {
        public VBVariable Data { get; set; }

        public string InitialValue { get; set; }

        public override void GenCode(StringBuilder code, int level)
        {
            // An empty or null InitialValue drops the " = ..." part; for example, dic of type
            // Dictionary(Of String, Object) with RunCalculationODS(...) gives "Dim dic As
            // Dictionary(Of String, Object) = RunCalculationODS(...)".
            AppendLine(code, level, "Dim " + Data.Name + " As " + Data.Type.Name + (string.IsNullOrEmpty(InitialValue) ? "" : " = " + InitialValue));
        }
    }
    #endregion

    #region 变量
    /// <summary>
    /// Holds only the VB type name, used verbatim in declarations and CType casts.
    /// </summary>
    public class ClassType
    {
        public string Name { get; set; }

        public ClassType(string name)
        {
            Name = name;
        }
    }

    public class VBVariable
    {
        public string Name { get; set; }

        public ClassType Type { get; set; }

        public bool AllowReCalculate { get; set; }

        /// <summary>
        /// The Boolean property that records whether the variable was assigned; null when it has none.
        /// </summary>
        public VBProperty AssignFlagProperty { get; set; }

        public VBVariable(string name, ClassType type)
        {
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Returns the text "Name = value" and does not add a statement; the caller must wrap it.
        /// </summary>
        public string AssignNotInTable(string value)
        {
            return VBCodeGenMisc.Assigment(Name, value);
        }
    }

    /// <summary>
    /// Generated code refers to the flag through VariableObj.Name, such as Weight_Assigned.
    /// </summary>
    public class VBProperty
    {
        public VBVariable VariableObj { get; set; }
    }

    public class VBDictionaryVariable : VBVariable
    {
        public VBDictionaryVariable(string name, ClassType type) : base(name, type) { }

        /// <summary>
        /// The key is inserted as-is, so it must already be VB text: a quoted "\"Weight\"" on dic
        /// gives dic.ContainsKey("Weight").
        /// </summary>
        public string ContainsKey(string key)
        {
            return Name + ".ContainsKey(" + key + ")";
        }

        public string this[string key]
        {
            // VB indexes dictionaries with parentheses, so key "\"Weight\"" gives dic("Weight").
            get { return Name + "(" + key + ")"; }
        }
    }

    /// <summary>
    /// The BOM item that a table's code fills.
    /// </summary>
    public class VBBomItem : VBVariable
    {
        /// <summary>
        /// The name and type are fixed, so generated code always refers to a member called BomItem.
        /// </summary>
        public VBBomItem() : base("BomItem", new ClassType("BomItem")) { }

        public void GenComputePartNumberCodeSnap(VBFunction fun)
        {
            // Appends "BomItem.PartNumber = BomItem.ComputePartNumber()" to the end of the
            // function's body.
            fun.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(Name + ".PartNumber", Name + ".ComputePartNumber()")));
        }

        /// <summary>
        /// Sets each field of a range's row on the item, under the range's name.
        /// </summary>
        public void GenSetRangeValueCode(VBFunction fun, string rangeName, Dictionary<string, string> data)
        {
            // Adds one statement per entry in the dictionary's enumeration order, with all three
            // arguments quoted, so values are passed as text: ("Drawing", DrawingNo → D-100) gives
            // BomItem.SetRangeValue("Drawing", "DrawingNo", "D-100").
            foreach (KeyValuePair<string, string> field in data)
            {
                fun.AddStatement(new VBStatementConst(string.Format("{0}.SetRangeValue({1}, {2}, {3})", Name,
                    VBCodeGenMisc.StringLiteral(rangeName), VBCodeGenMisc.StringLiteral(field.Key), VBCodeGenMisc.StringLiteral(field.Value))));
            }
        }
    }
    #endregion

    #region 函数与类
    public class VBFunction
    {
        public string Name { get; set; }

        public bool IsPublic { get; set; }

        public bool IsSub { get; set; }

        public bool IsOverride { get; set; }

        /// <summary>
        /// The return type of a Function; not used for a Sub.
        /// </summary>
        public string ReturnType { get; set; }

        /// <summary>
        /// Created up front, so AddStatement works with no further setup.
        /// </summary>
        public VBCompoundStatement Body { get; set; } = new VBCompoundStatement();

        /// <summary>
        /// Rendered as a comment line directly above the header, at the header's level.
        /// </summary>
        public VBStatementAnnotation Annotation { get; set; }

        public VBFunction(string name)
        {
            Name = name;
        }

        public void AddStatement(VBStatement statement)
        {
            Body.AddStatement(statement);
        }

        public VBStatementConst GenCallStatement(params string[] parameters)
        {
            // Parameters are inserted verbatim and joined by ", ", and no parameters gives
            // "Name()". The statement is returned, not added anywhere.
            return new VBStatementConst(Name + "(" + string.Join(", ", parameters) + ")");
        }

        public void GenCode(StringBuilder code, int level)
        {
            Annotation?.GenCode(code, level);
            string kind = IsSub ? "Sub" : "Function";
            // For example, public, override, a Function and a Boolean return type give "Public
            // Overrides Function IsBlock() As Boolean". Headers always have empty parentheses, and
            // a Sub ignores ReturnType.
            code.Append(' ', level * 4).Append(IsPublic ? "Public " : "Private ").Append(IsOverride ? "Overrides " : "")
                .Append(kind).Append(' ').Append(Name).Append("()").AppendLine(IsSub ? "" : " As " + ReturnType);
            Body.GenCode(code, level + 1);
            // A blank line follows each End Sub or End Function to separate members.
            code.Append(' ', level * 4).AppendLine("End " + kind).AppendLine();
        }
    }

    public class VBClass
    {
        /// <summary>
        /// Kept in the order added, with no removal of duplicates.
        /// </summary>
        private readonly List<string> _usings = new List<string>();

        public string Name { get; set; }

        public string Namespace { get; set; }

        public bool IsPublic { get; set; }

        /// <summary>
        /// Decides whether the generated IsBlock returns True or False.
        /// </summary>
        public bool IsBlock { get; set; }

        public string BaseClass { get; set; }

        public List<VBVariable> Variables { get; set; } = new List<VBVariable>();

        public List<VBFunction> Functions { get; set; } = new List<VBFunction>();

        public void AddUsing(string name)
        {
            _usings.Add(name);
        }

        public void AddVariable(VBVariable variable)
        {
            Variables.Add(variable);
        }

        public void AddFucntion(VBFunction function)
        {
            Functions.Add(function);
        }

        public string GenCode()
        {
            StringBuilder code = new StringBuilder();
            _usings.ForEach(p => code.AppendLine("Imports " + p));
            code.AppendLine().AppendLine("Namespace " + Namespace);
            code.AppendLine("    " + (IsPublic ? "Public " : "") + "Class " + Name);
            if (!string.IsNullOrEmpty(BaseClass))
                code.AppendLine("        Inherits " + BaseClass);
            code.AppendLine();
            // Each variable becomes a public field, in list order, declared with its type name.
            Variables.ForEach(p => code.AppendLine("        Public " + p.Name + " As " + p.Type.Name));
            code.AppendLine();
            // IsBlock is generated fresh on every call and always comes first, followed by the
            // added functions in their order.
            VBFunction isBlock = new VBFunction("IsBlock") { IsPublic = true, IsOverride = true, ReturnType = "Boolean" };
            isBlock.AddStatement(new VBStatementConst("Return " + (IsBlock ? "True" : "False")));
            foreach (VBFunction function in new[] { isBlock }.Concat(Functions))
            {
                function.GenCode(code, 2);
            }
            code.AppendLine("    End Class").AppendLine("End Namespace");
            return code.ToString();
        }
    }

    public static class VBFunctionLibrary
    {
        /// <summary>
        /// The run item's delegate that runs a calculation sheet and returns its outputs by name.
        /// </summary>
        public static VBFunction GetDelegateRanCalculationODS()
        {
            // Only the name is set; the function is used for its GenCallStatement, which gives
            // text such as RunCalculationODS("ODS-10", InputParamDic).
            return new VBFunction("RunCalculationODS");
        }

        public static VBDictionaryVariable GetInputParamDic()
        {
            // Generated code reads inputs from this dictionary by name, for example
            // InputParamDic.ContainsKey("Color").
            return new VBDictionaryVariable("InputParamDic", new ClassType("Dictionary(Of String, Object)"));
        }

        public static string InputStringToValue(string text, ClassType type)
        {
            // The text is not quoted, so ("dic(\"Weight\")", Double) gives CType(dic("Weight"),
            // Double).
            return "CType(" + text + ", " + type.Name + ")";
        }
    }

    public static class VBCodeGenMisc
    {
        public static string StringLiteral(string text)
        {
            // VB escapes a quote by doubling it, so He said "hi" becomes "He said ""hi""". Null is
            // treated as empty and gives "".
            return "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";
        }

        public static string Assigment(string left, string right)
        {
            return left + " = " + right;
        }
    }
    #endregion
}
