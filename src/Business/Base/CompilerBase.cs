/*
 * Turns the entities read from a file into a VBClass. Each protected step adds members or
 * functions to ClassObject, and a subclass's Compile decides which steps run. Initialize must run
 * first, because it names the class and fills AllVariables and InternalVariables, which the
 * parameter, save and output-property steps read. CompileFormula and CompileXYTable give null for
 * an empty list, and GenComputInternalPara calls only the non-null functions it is given. Fields
 * are read through GetField, where a missing cell reads as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.SCS;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EGI.PlatformService.Contract.Dto;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// The steps that build a run item's class from a read file; each adds to ClassObject what it names.
    /// </summary>
    public abstract class CompilerBase
    {
        #region 属性定义
        /// <summary>
        /// Becomes the generated class's name in Initialize.
        /// </summary>
        public string CANo { get; set; }

        public string FileType { get; set; }

        /// <summary>
        /// GetRangeConfigByFindName searches its values by FindName; the keys are not used there.
        /// </summary>
        public Dictionary<string, EpdRangeInfoDto> RangeConfigList { get; set; }

        /// <summary>
        /// Database property names; GenOutputProertyListFunction keeps only those matching a
        /// declared variable.
        /// </summary>
        public List<string> DbPropertyList { get; set; }

        public bool IsBlock { get; set; }

        public VBClass ClassObject { get; set; }

        /// <summary>
        /// Filled by Initialize with inputs first, then internals, in declaration order;
        /// SaveAllParaList follows this order.
        /// </summary>
        public List<VBVariable> AllVariables { get; set; }

        /// <summary>
        /// The internal subset of AllVariables; GenSetInputParameterFunc leaves these out.
        /// </summary>
        public List<VBVariable> InternalVariables { get; set; }
        #endregion

        public abstract string Compile();

        public EpdRangeInfoDto GetRangeConfigByFindName(string findName)
        {
            // The first range whose FindName matches, or null when none does.
            return RangeConfigList.Values.FirstOrDefault(p => p.RangeFullInfo.FindName == findName);
        }

        #region 编译步骤
        /// <summary>
        /// Names the class and declares a member for each input and internal parameter; an internal one gets an
        /// assign flag.
        /// </summary>
        protected void Initialize(SCSEntity data)
        {
            ClassObject.Name = CANo;
            ClassObject.IsBlock = IsBlock;
            AllVariables = new List<VBVariable>();
            InternalVariables = new List<VBVariable>();
            foreach (InputParameterEntity para in data.InputParameters)
            {
                AllVariables.Add(DeclareVariable(para));
            }
            foreach (InternalParameterEntity para in data.InternalParameters)
            {
                VBVariable variable = DeclareVariable(para);
                // Only "Y" after trimming and upper-casing counts, so " y" is true and a missing
                // field gives false.
                variable.AllowReCalculate = GetField(para, "AllowReCalculate").Trim().ToUpper() == "Y";
                // Each internal parameter gets a Boolean member named after it plus "_Assigned",
                // e.g. Speed_Assigned, which is also declared on the class.
                variable.AssignFlagProperty = new VBProperty() { VariableObj = new VBVariable(variable.Name + "_Assigned", new ClassType("Boolean")) };
                ClassObject.AddVariable(variable.AssignFlagProperty.VariableObj);
                AllVariables.Add(variable);
                InternalVariables.Add(variable);
            }
            // Override Function GetFileType returns FileType as a string literal.
            VBFunction fileType = AddFunction("GetFileType", "String", true);
            fileType.AddStatement(new VBStatementConst("Return " + VBCodeGenMisc.StringLiteral(FileType)));
        }

        protected VBFunction CompileFormula(List<FormulaEntity> list)
        {
            // Null when there are no formulas; GenComputInternalPara skips it.
            if (list.Count == 0)
                return null;
            VBFunction fun = AddFunction("ComputeFormula", null, false);
            foreach (FormulaEntity formula in list)
            {
                // Each formula becomes one assignment of its linked-up value to its property, in
                // list order.
                fun.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(formula.PropertyName, formula.FormulaDetailLinkupValue)));
            }
            return fun;
        }

        /// <summary>
        /// Rows that share a Name form one table: the row whose Min &lt;= XPara &lt; Max gives the parameter its
        /// Value.
        /// </summary>
        protected VBFunction CompileXYTable(List<XYTableEntity> list)
        {
            if (list.Count == 0)
                return null;
            VBFunction fun = AddFunction("ComputeXYTable", null, false);
            // Each Name gets its own If chain in the function, so the tables are independent;
            // within one table, rows chain in list order.
            foreach (IGrouping<string, XYTableEntity> table in list.GroupBy(p => GetField(p, "Name")))
            {
                VBIf vbIf = null;
                foreach (XYTableEntity row in table)
                {
                    string x = GetField(row, "XPara");
                    // The range is half-open: XPara "T", Min 0, Max 10 gives "T >= 0 AndAlso T <
                    // 10", so T = 10 goes to the next row.
                    VBIf branch = new VBIf() { LogicExpression = new VBLogicTextFactor(string.Format("{0} >= {1} AndAlso {0} < {2}", x, GetField(row, "Min"), GetField(row, "Max"))) };
                    branch.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(table.Key, GetField(row, "Value"))));
                    vbIf = VBIf.AddBranch(vbIf, branch);
                }
                fun.AddStatement(vbIf);
            }
            return fun;
        }

        protected void GenSetInputParameterFunc()
        {
            VBFunction fun = AddFunction("SetInputParameter", null, true);
            VBDictionaryVariable dic = VBFunctionLibrary.GetInputParamDic();
            // Only input parameters are set. The assignment sits inside the If, so a name missing
            // from the input dictionary keeps its current value.
            foreach (VBVariable variable in AllVariables.Except(InternalVariables))
            {
                string key = VBCodeGenMisc.StringLiteral(variable.Name);
                VBIf vbIf = new VBIf() { LogicExpression = new VBLogicTextFactor(dic.ContainsKey(key)) };
                vbIf.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(variable.Name, VBFunctionLibrary.InputStringToValue(dic[key], variable.Type))));
                fun.AddStatement(vbIf);
            }
        }

        protected void GenComputInternalPara(VBFunction[] subFunctions)
        {
            VBFunction fun = AddFunction("ComputeInternalParameter", null, true);
            // Null sub-functions from the compile steps are skipped; the rest are called in array
            // order.
            foreach (VBFunction subFunction in subFunctions.Where(p => p != null))
            {
                fun.AddStatement(subFunction.GenCallStatement());
            }
        }

        /// <summary>
        /// SelectSubPart stops with a limitation's Message when its Expression does not hold.
        /// </summary>
        protected void CompileLimitation(List<LimitationEntity> list)
        {
            // SelectSubPart must already be on the class, or First throws
            // InvalidOperationException.
            VBFunction selectSubPart = ClassObject.Functions.First(p => p.Name == "SelectSubPart");
            foreach (LimitationEntity limitation in list)
            {
                // The Expression is negated, so the Throw runs when the limitation fails: "A > 0"
                // becomes "Not (A > 0)".
                VBIf vbIf = new VBIf() { LogicExpression = new VBLogicTextFactor("Not (" + GetField(limitation, "Expression") + ")") };
                vbIf.AddStatement(new VBStatementConst("Throw New Exception(" + VBCodeGenMisc.StringLiteral(GetField(limitation, "Message")) + ")"));
                selectSubPart.AddStatement(vbIf);
            }
        }

        protected void SaveAllParaList(VBFunction fun)
        {
            foreach (VBVariable variable in AllVariables)
            {
                // One SaveParameter("Name", Name) call per variable, in AllVariables order.
                fun.AddStatement(new VBStatementConst(string.Format("SaveParameter({0}, {1})", VBCodeGenMisc.StringLiteral(variable.Name), variable.Name)));
            }
        }

        /// <summary>
        /// The database's part properties that the class holds, with their values.
        /// </summary>
        protected void GenOutputProertyListFunction()
        {
            // Matching ignores case, and names are kept as spelled in DbPropertyList. A name
            // listed twice makes ToDictionary throw ArgumentException.
            List<string> names = DbPropertyList.Where(p => AllVariables.Any(o => o.Name.Equals(p, StringComparison.OrdinalIgnoreCase))).ToList();
            GenDictionaryFunction("GetOutputPropertyList", "Object", names.ToDictionary(p => p, p => p));
        }

        protected void GenCADTitleInfo(CADTitleInfo info)
        {
            GenOutputCADProertyFunction("GetCADTitleInfo", info);
        }

        /// <summary>
        /// A function returning the entry's fields; an empty dictionary for no entry.
        /// </summary>
        protected void GenOutputCADProertyFunction(string name, EntityBase info)
        {
            // Values become string literals, and keys are the field names as read.
            Dictionary<string, string> fields = info == null ? new Dictionary<string, string>() : info.Data;
            GenDictionaryFunction(name, "String", fields.ToDictionary(p => p.Key, p => VBCodeGenMisc.StringLiteral(p.Value)));
        }

        /// <summary>
        /// One set of CAD functions for each CAD type, named after it.
        /// </summary>
        protected void GenCADInfo(IDictionary<CADTitleInfo, IDictionary<string, CADCommandInfo>> cadInfos)
        {
            foreach (KeyValuePair<CADTitleInfo, IDictionary<string, CADCommandInfo>> cadInfo in cadInfos)
            {
                // Names carry the CAD type: CadType "DWG" gives GetCADTitleInfo_DWG, and command
                // key "Cut" gives GetCut_DWG.
                GenOutputCADProertyFunction("GetCADTitleInfo_" + cadInfo.Key.CadType, cadInfo.Key);
                foreach (KeyValuePair<string, CADCommandInfo> command in cadInfo.Value)
                {
                    GenOutputCADProertyFunction("Get" + command.Key + "_" + cadInfo.Key.CadType, command.Value);
                }
            }
        }

        protected void GenDrawingNumber(List<string> numbers, VBFunction fun)
        {
            foreach (string number in numbers)
            {
                // One AddDrawingNumber call per number, in list order, with duplicates kept.
                fun.AddStatement(new VBStatementConst(new VBBomItem().Name + ".AddDrawingNumber(" + VBCodeGenMisc.StringLiteral(number) + ")"));
            }
        }

        /// <summary>
        /// Each attach range's fields onto the BOM item, under the range's name.
        /// </summary>
        protected void CompileBomAssociateRange(Dictionary<string, ConfigableEntity> attachRanges, VBFunction fun)
        {
            foreach (KeyValuePair<string, ConfigableEntity> range in attachRanges)
            {
                // Each range's fields are set on the BOM item under that range's name, one range
                // after another.
                new VBBomItem().GenSetRangeValueCode(fun, range.Key, range.Value.Data);
            }
        }

        protected void CompileDrawingInfo(DrawingInfoBase drawing, string rangeName, VBFunction fun)
        {
            new VBBomItem().GenSetRangeValueCode(fun, rangeName, drawing.Data);
        }
        #endregion

        #region 私有函数
        private VBVariable DeclareVariable(EntityBase para)
        {
            string type = GetField(para, "Type");
            // A missing or empty Type falls back to Object; the variable's name comes from the
            // Name field.
            VBVariable variable = new VBVariable(GetField(para, "Name"), new ClassType(type == "" ? "Object" : type));
            ClassObject.AddVariable(variable);
            return variable;
        }

        /// <summary>
        /// A public Sub, or a Function when returnType is given, added to the class.
        /// </summary>
        private VBFunction AddFunction(string name, string returnType, bool isOverride)
        {
            // Every added function is public; it is a Sub exactly when returnType is null.
            VBFunction fun = new VBFunction(name) { IsPublic = true, IsSub = returnType == null, ReturnType = returnType, IsOverride = isOverride };
            ClassObject.AddFucntion(fun);
            return fun;
        }

        /// <summary>
        /// A function returning a Dictionary(Of String, valueType) of the given keys and value expressions.
        /// </summary>
        private void GenDictionaryFunction(string name, string valueType, Dictionary<string, string> values)
        {
            ClassType type = new ClassType("Dictionary(Of String, " + valueType + ")");
            VBFunction fun = AddFunction(name, type.Name, false);
            VBDictionaryVariable dic = new VBDictionaryVariable("dic", type);
            // A local "dic" is created as New of the same dictionary type, filled with one
            // assignment per key, and returned.
            fun.AddStatement(new VBLocalVariablaDeclare() { Data = dic, InitialValue = "New " + type.Name });
            foreach (KeyValuePair<string, string> value in values)
            {
                fun.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(dic[VBCodeGenMisc.StringLiteral(value.Key)], value.Value)));
            }
            fun.AddStatement(new VBStatementConst("Return dic"));
        }

        private static string GetField(EntityBase entity, string field)
        {
            string value;
            // A missing field gives "", unlike EntityFieldKey.FetchValue, which gives null.
            return entity.Data.TryGetValue(field, out value) ? value : "";
        }
        #endregion
    }
}
