/*
 * Compiles the rows of a CalculationODS range into generated VB code. Compile builds a public Sub
 * named CalculationODS whose body calls one child Sub per row, then hands the class to the base
 * compile. A row either carries conditions, in which case a condition compiler drives a
 * CompileResultForCalculationODS that reads the sheet number and output list from the matched
 * condition results, or carries them directly and has its Sub body generated at once. Each
 * generated body runs the calculation through a delegate and copies named entries of the returned
 * dictionary into internal variables.
 */
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Commons;
using System;
using Velririx.EDS.ExcelAddIn.LanguagePackage;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    public class CompileForCalculationODS :CopmileClassBase
    {
        //此类为较核Calculation ODS Range类做语法分析
        //该类生成的类入口函数为 CalculationODS
        public List<CaluclationODSEntity> listCalculationODS { get; set; }
        /// <summary>
        /// Variables that output parameter names are matched against, case-insensitively; the same
        /// list is handed to every result object, and when it is null no output assignments are
        /// generated.
        /// </summary>
        public List<VBVariable> InternalVariable { get; set; }

        //自动产生的变量列表
        public List<VBVariable> VariableList { get; set; }
        //产生的类
        public VBClass OwnerClass { get; set; }
        //产生的函数
        public VBFunction CreateFormulaFunc { get; set; }

        public CompileForCalculationODS(List<CaluclationODSEntity> list)
        {
            listCalculationODS = list;
        }

        public override bool Compile(VBClass VbClassEntity)
        {
            OwnerClass = VbClassEntity;

            // FunctionList is inherited and may still be null on a fresh instance, so it is
            // created before anything can use it.
            if (FunctionList == null)
                FunctionList = new List<VBFunction>();

            VBFunction entryFuncTemp = new VBFunction("CalculationODS");
            #region 入口函数
            entryFuncTemp.IsPublic = true;
            entryFuncTemp.IsSub = true;
            // Calls are added in list order, so rows run in the generated code in the same order
            // as in listCalculationODS.
            foreach (CaluclationODSEntity entity in listCalculationODS)
            {
                VBFunction temp = GenChildFun(entity);
                // Rows for which GenChildFun returns null produce no function and no call.
                if (temp != null)
                    entryFuncTemp.AddStatement(temp.GenCallStatement(new string[0]));
            }

            CreateFormulaFunc = entryFuncTemp;
            VbClassEntity.AddFucntion(entryFuncTemp);
            #endregion

            // The entry function is already added to the class here, before the base compile runs.
            return base.Compile(VbClassEntity);
        }        

        private VBFunction GenChildFun(CaluclationODSEntity entity)
        {
            // The child name encodes the row span, e.g. RowRange X=5, Y=7 gives
            // SelRunCalculationODSr5to7; this is also the prefix for functions made by the
            // condition compiler.
            string name = string.Format("{0}r{1}to{2}", "SelRunCalculationODS", entity.RowRange.X, entity.RowRange.Y);
            List<ConditionResult> conditionResult = entity.Condition;
            string calculationODSNo = entity.CaluclationODSNo;
            string calculationODSOutputParaList = entity.CaluclationODSOutputParaList;
            // A row is skipped only when it has no conditions and lacks either value; with
            // conditions, empty fields are allowed because the values come from each condition's
            // results later.
            if ((conditionResult == null) && (string.IsNullOrEmpty(calculationODSNo) || string.IsNullOrEmpty(calculationODSOutputParaList)))
            {
                return null;
            }

            CompileResultForCalculationODS result = null;
            if (conditionResult != null)
            {
                // This constructor marks the result as condition-driven, so GenResultCode reads
                // the sheet number and output list from Data instead of from constructor
                // arguments.
                result = new CompileResultForCalculationODS(InternalVariable);
                ComplieConditionResultList compileresult = new ComplieConditionResultList()
                {
                    ClassObject = OwnerClass,
                    DataList = conditionResult,
                    VariableList = VariableList,
                    FunctionNamePrefix = name,
                    ResultDealer = result
                };
                compileresult.Compile();
            }
            else
            {
                result = new CompileResultForCalculationODS(InternalVariable, name, calculationODSNo, calculationODSOutputParaList);
                // The direct path generates the body immediately into the new Sub; the isFormula3D
                // flag is not read by this GenResultCode.
                result.GenResultCode(result.CreatedFunction.Body, true);
                OwnerClass.AddFucntion(result.CreatedFunction);
            }

            // The row annotation records the range name and row span on the child function in both
            // branches.
            result.CreatedFunction.Annotation = GenAnnotation(entity);

            return result.CreatedFunction;
        }

        public VBStatementAnnotation GenAnnotation(CaluclationODSEntity entity)
        {
            return new VBStatementAnnotation(string.Format("RangeName : {0}, RowRange: X={1} Y={2}", "CalculationODS", entity.RowRange.X, entity.RowRange.Y));
        }
    }

    public class CompileResultForCalculationODS : CompileResult
    {
        /// <summary>
        /// True when values must be pulled from condition results at code generation time rather
        /// than taken from the constructor.
        /// </summary>
        private bool IsConditionInit = false;
        private List<VBVariable> InternalVariable { get; set; }
        public string CalculationODSNo { get; set; }
        public string CalculationODSOutputParaList { get; set; }

        public CompileResultForCalculationODS(List<VBVariable> internalVariable)
        {
            IsConditionInit = true;
            InternalVariable = internalVariable;
        }

        public CompileResultForCalculationODS(List<VBVariable> internalVariable, 
            string funName, 
            string calculationODSNo, 
            string calculationODSOutputParaList)
        {
            IsConditionInit = false;
            InternalVariable = internalVariable;
            CreateFunction(funName);
            CalculationODSNo = calculationODSNo;
            CalculationODSOutputParaList = calculationODSOutputParaList;
        }

        public override VBFunction CreateFunction(string name)
        {
            _createdFunction = new VBFunction(name);
            _createdFunction.IsSub = true;

            return _createdFunction;
        }

        /// <summary>
        /// Copies CaluclationODSNo and CaluclationODSOutputParaList from the current condition's
        /// results; the first entry per key wins, and a missing key leaves the property unchanged.
        /// </summary>
        private void GetCompileInfoFromCondition()
        {
            if (Data == null || Data.Results == null)
                return;

            List<CustomKeyValuePair> propertyList = Data.Results;
            CustomKeyValuePair calculationODSNoPara = (from p in propertyList where p.Key == "CaluclationODSNo" select p).FirstOrDefault();
            CustomKeyValuePair calculationODSOutputParaListPara = (from p in propertyList where p.Key == "CaluclationODSOutputParaList" select p).FirstOrDefault();
            if (calculationODSNoPara != null)
            {
                CalculationODSNo = calculationODSNoPara.Value;
            }
            if (calculationODSOutputParaListPara != null)
            {
                CalculationODSOutputParaList = calculationODSOutputParaListPara.Value;
            }
        }

        public override void GenResultCode(VBCompoundStatement stmts, bool isFormula3D)
        {
            if (IsConditionInit)
            {
                GetCompileInfoFromCondition();
            }

            // Both values are required; an empty one at this point throws a localized exception
            // rather than emitting a call with no sheet or no outputs.
            if (string.IsNullOrEmpty(CalculationODSNo) || string.IsNullOrEmpty(CalculationODSOutputParaList))
                throw new Exception(LanguageHelper.GetString("CompileResultForCalculationODSDataEmpty"));

            //Call the runCalculationODS function.
            VBDictionaryVariable dic = new VBDictionaryVariable("dic", new ClassType("Dictionary(Of String, Object)"));
            VBFunction funRunCalculationODS = VBFunctionLibrary.GetDelegateRanCalculationODS();
            VBDictionaryVariable vbDicInputPara = VBFunctionLibrary.GetInputParamDic();
            // The generated line is Dim dic = call(sheet number literal, input parameter
            // dictionary).
            VBStatementConst stmt = funRunCalculationODS.GenCallStatement(new string[] { VBCodeGenMisc.StringLiteral(CalculationODSNo), vbDicInputPara.Name });
            VBLocalVariablaDeclare dim = new VBLocalVariablaDeclare();
            dim.Data = dic;
            dim.InitialValue = stmt.ConstStmt;
            stmts.AddStatement(dim);

            //Set the out parameters
            VBCompoundStatement outParaAssigned = GenOutparasAssignedStatement(CalculationODSOutputParaList, dic);
            // Output assignments are appended after the dic declaration because they read from it.
            if (outParaAssigned.Statements.Count > 0)
            {
                stmts.Statements.AddRange(outParaAssigned.Statements);
            }
        }

        /// <summary>
        /// Builds, for each listed output name, code that flags whether dic holds that name and
        /// assigns the converted value only when it does.
        /// </summary>
        private VBCompoundStatement GenOutparasAssignedStatement(string outParas, VBDictionaryVariable dic)
        {
            VBCompoundStatement cs = new VBCompoundStatement();

            // The list is comma separated and each name trimmed, so "A, B" yields A and B.
            List<string> outParaList = outParas.Split(',').Select(p =>
            {
                return p.Trim();
            }).ToList();
            foreach (string para in outParaList)
            {
                VBVariable paraVariable = GetParaVariable(para);
                if (paraVariable == null)
                    continue;
                // Variables without an assign flag property get no code at all for this output.
                if (paraVariable.AssignFlagProperty == null)
                    continue;

                // The flag is set from dic.ContainsKey on the output name, so a missing key marks
                // the variable as unassigned.
                VBStatementConst assignFlag = new VBStatementConst(
                    paraVariable.AssignFlagProperty.VariableObj.AssignNotInTable(dic.ContainsKey(VBCodeGenMisc.StringLiteral(para))));  // YourTest.Text.AssignNotInTable(dic.ContainsKey("YourTest.Text"))
                VBIf valueAssigned = new VBIf();
                valueAssigned.LogicExpression = new VBLogicTextFactor(paraVariable.AssignFlagProperty.VariableObj.Name);
                // The dictionary value is converted to the variable's type before assignment.
                string rValue = VBFunctionLibrary.InputStringToValue(dic[VBCodeGenMisc.StringLiteral(para)], paraVariable.Type);
                valueAssigned.AddStatement(new VBStatementConst(VBCodeGenMisc.Assigment(para, rValue)));

                // Recalculable variables are always overwritten; others are only written when the
                // generated IsNotInputParameter check on the variable name succeeds.
                if (paraVariable.AllowReCalculate)
                {
                    cs.AddStatement(assignFlag);
                    cs.AddStatement(valueAssigned);
                }
                else
                {
                    VBIf ifCS = new VBIf();
                    ifCS.LogicExpression = new VBLogicTextFactor(string.Format("IsNotInputParameter({0})", VBCodeGenMisc.StringLiteral(paraVariable.Name)));
                    ifCS.AddStatement(assignFlag);
                    ifCS.AddStatement(valueAssigned);
                    cs.AddStatement(ifCS);
                }
            }

            return cs;
        }

        private VBVariable GetParaVariable(string para)
        {
            if (InternalVariable == null)
                return null;
            // Matching ignores case, so output name abc finds variable ABC; a name with no match
            // throws a localized error that includes the name.
            VBVariable var = InternalVariable.FirstOrDefault(p => p.Name.ToUpper() == para.ToUpper());
            if (var == null)
                throw new Exception(string.Format(LanguageHelper.GetString("SCSCalculationODSRangeUseNotDefinedParameter"), para));

            return var;

        }

        public override void GenAllConditionFalseCode(VBCompoundStatement stmts)
        {
        }
    }
}
