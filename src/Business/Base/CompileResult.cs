using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// A compile step whose functions are added to the class.
    /// </summary>
    public class CopmileClassBase
    {
        public List<VBFunction> FunctionList { get; set; }

        public virtual bool Compile(VBClass vbClass)
        {
            FunctionList?.ForEach(vbClass.AddFucntion);
            return true;
        }
    }

    /// <summary>
    /// Generates the code of one condition branch; Data is the ConditionResult of the branch being generated.
    /// </summary>
    public abstract class CompileResult
    {
        protected VBFunction _createdFunction;

        public ConditionResult Data { get; set; }

        public VBFunction CreatedFunction
        {
            get { return _createdFunction; }
        }

        public virtual VBFunction CreateFunction(string name)
        {
            _createdFunction = new VBFunction(name) { IsSub = true };
            return _createdFunction;
        }

        public abstract void GenResultCode(VBCompoundStatement stmts, bool isFormula3D);

        public abstract void GenAllConditionFalseCode(VBCompoundStatement stmts);
    }

    /// <summary>
    /// Compiles a list of conditions into a function of If/ElseIf branches, one for each condition, and an Else for
    /// when all are false.
    /// </summary>
    public class ComplieConditionResultList
    {
        public VBClass ClassObject { get; set; }

        public List<ConditionResult> DataList { get; set; }

        public List<VBVariable> VariableList { get; set; }

        public string FunctionNamePrefix { get; set; }

        public CompileResult ResultDealer { get; set; }

        public void Compile()
        {
            VBFunction fun = ResultDealer.CreateFunction(FunctionNamePrefix);
            ClassObject.AddFucntion(fun);
            VBIf vbIf = null;
            foreach (ConditionResult condition in DataList)
            {
                VBIf branch = new VBIf() { LogicExpression = new VBLogicTextFactor(condition.Condition) };
                ResultDealer.Data = condition;
                ResultDealer.GenResultCode(branch, false);
                vbIf = VBIf.AddBranch(vbIf, branch);
            }
            vbIf.Else = new VBCompoundStatement();
            ResultDealer.GenAllConditionFalseCode(vbIf.Else);
            fun.AddStatement(vbIf);
        }
    }
}
