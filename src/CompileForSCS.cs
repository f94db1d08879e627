/*
 * Generates the source text of one VB class, in namespace "SCS" and derived from "SCSRunItem",
 * from the sheet data in ExcelData. Compile runs a fixed sequence. It builds the class and an
 * empty SelectSubPart override, then compiles formulas, XY tables and calculation ODS into
 * functions handed to the base to form the internal-parameter computation. It then adds
 * limitations, parameter saving, table-entity selection code and output and CAD functions.
 * ClassObject is shared: helper compilers add their functions to it directly, so it must exist
 * before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovik.EDS.ExcelAddIn.Business.Base;
using Jalnovik.EDS.ExcelAddIn.Commons;
using Jalnovik.EDS.ExcelAddIn.DataEntity.SCS;
using Jalnovik.EDS.ExcelAddIn.DataEntityBase;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
namespace Jalnovik.EDS.ExcelAddIn.Business.SCS
{
    public class CompileForSCS : CompilerBase
    {
        #region 构造函数
        public CompileForSCS()
        {
        }
        #endregion

        #region 属性定义
        /// <summary>
        /// Read throughout Compile, so it must be set before Compile is called.
        /// </summary>
        public SCSEntity ExcelData
        {
            get;
            set;
        }

        VBFunction FunSetInputParam { get; set; }
        /// <summary>
        /// Created by CreateOverridesFunction and then filled by SaveAllParaList and by every
        /// compiled table entity, which use it as their owner function.
        /// </summary>
        VBFunction FunSelectSubPart { get; set; }
        #endregion

        #region 接口实现
        // 编译函数
        public override string Compile()
        {
            // Must run first: every later step adds functions to the ClassObject created here.
            CreateClass();
            // SelectSubPart has to exist before SaveAllParaList and CompileTableEntities write
            // statements into it.
            CreateOverridesFunction();
            this.Initialize(ExcelData);
            VBFunction formulaBody = CompileFormula(ExcelData.FormulaList);
            VBFunction xytable = CompileXYTable(ExcelData.XyTableEntities);
            VBFunction calodsBody = CompileCalculationODS(ExcelData.DocumentTableEntityList);
            GenSetInputParameterFunc();
            // The three compiled functions go to the base as one array, in the order XY table,
            // formula, ODS.
            base.GenComputInternalPara(new VBFunction[] { xytable, formulaBody, calodsBody });
            CompileLimitation(ExcelData.LimitationList);
            SaveAllParaList(FunSelectSubPart);
            CompileTableEntities(ExcelData.TableEntityList);
            GenOutputProertyListFunction();
            #region 装配平台修改，DocumentData侧边栏关联计算结果ODS抽出来的关键信息,类似：名称、版本信息、尺寸 
            // With per-CAD-type title infos, each title gets a dictionary of four info objects
            // keyed by fixed names. Otherwise the single CAD fields are emitted as a title
            // function plus four separate getter functions.
            if (ExcelData.CADTitleInfos != null && ExcelData.CADTitleInfos.Count > 0)
            {
                IDictionary<CADTitleInfo, IDictionary<string, CADCommandInfo>> cadInfos = new Dictionary<CADTitleInfo, IDictionary<string, CADCommandInfo>>();
                foreach (CADTitleInfo cadTitleInfo in ExcelData.CADTitleInfos)
                {
                    Dictionary<string, CADCommandInfo> dic = new Dictionary<string, CADCommandInfo>();
                    // FirstOrDefault picks the first info whose CadType matches the title, and
                    // stores null when none matches.
                    dic["CADPropertyDataList"] = ExcelData.CADPropertyInfos.FirstOrDefault(o => o.CadType == cadTitleInfo.CadType);
                    dic["CADDimensionsList"] = ExcelData.CADDimensionsInfos.FirstOrDefault(o => o.CadType == cadTitleInfo.CadType);
                    dic["CADChildStatusDataList"] = ExcelData.CADChildStatusInfos.FirstOrDefault(o => o.CadType == cadTitleInfo.CadType);
                    dic["CADFeatureDataList"] = ExcelData.CADFeatureInfos.FirstOrDefault(o => o.CadType == cadTitleInfo.CadType);
                    // Indexer assignment, so a title object that appears twice keeps only the last
                    // dictionary built for it.
                    cadInfos[cadTitleInfo] = dic;
                }
                GenCADInfo(cadInfos);
            }
            else
            {
                this.GenCADTitleInfo(ExcelData.CADTitleInfo);
                this.GenOutputCADProertyFunction("GetCADPropertyDataList", ExcelData.CADPropertyInfo);
                this.GenOutputCADProertyFunction("GetCADDimensionsList", ExcelData.CADDimensionsInfo);
                this.GenOutputCADProertyFunction("GetCADChildStatusDataList", ExcelData.CADChildStatusInfo);
                this.GenOutputCADProertyFunction("GetCADFeatureDataList", ExcelData.CADFeatureInfo);
            }
            #endregion
            // The generated code of the whole class, including functions added by the helper
            // compilers.
            return ClassObject.GenCode();
        }
        #endregion

        #region 私有函数
        /// <summary>
        /// 编译ODS
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private VBFunction CompileCalculationODS(List<CaluclationODSEntity> list)
        {
            // The ODS compiler shares this compiler's variable lists and writes its functions into
            // ClassObject. Only its CreateFormulaFunc is returned for the internal-parameter call
            // chain.
            CompileForCalculationODS compileForCalculationODS = new CompileForCalculationODS(list);
            compileForCalculationODS.VariableList = this.AllVariables;
            compileForCalculationODS.InternalVariable = this.InternalVariables;

            compileForCalculationODS.Compile(ClassObject);
            return compileForCalculationODS.CreateFormulaFunc;
        }
        /// <summary>
        /// Builds a public override Sub named ComputeInternalParameter that calls each given
        /// function in argument order, leaving out any that is null.
        /// </summary>
        private void GenComputInternalPara(VBFunction subfun1, VBFunction subfun2)
        {
            VBFunction funComputInternalPara = new VBFunction("ComputeInternalParameter");
            funComputInternalPara.IsOverride = true;
            funComputInternalPara.IsPublic = true;
            funComputInternalPara.IsSub = true;
            if (subfun1 != null)
            {
                funComputInternalPara.AddStatement(subfun1.GenCallStatement());
            }
            if (subfun2 != null)
            {
                funComputInternalPara.AddStatement(subfun2.GenCallStatement());
            }
            ClassObject.AddFucntion(funComputInternalPara);
        }
        /// <summary>
        /// 创建类
        /// </summary>
        private void CreateClass()
        {
            // A new class object on each call, so calling Compile again does not add to earlier
            // output.
            ClassObject = new VBClass();
            //2.编译Using.....各个Code只管当前范围由自己创建的变量属性
            ClassObject.AddUsing("System");
            ClassObject.AddUsing("System.Collections");
            ClassObject.AddUsing("System.Collections.Generic");
            ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.FunctionLibrary");
            ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.Business.RunItemBase");
            ClassObject.AddUsing("Microsoft.VisualBasic.Information");
            ClassObject.AddUsing("Jalnovik.EDS.ExcelAddIn.Core.Data");

            ClassObject.Namespace = "SCS";
            ClassObject.IsPublic = true;
            // Copied from the compiler's own IsBlock, which the compile manager sets.
            ClassObject.IsBlock = IsBlock;
            ClassObject.BaseClass = "SCSRunItem";
        }
        private void CreateOverridesFunction()
        {
            FunSelectSubPart = new VBFunction("SelectSubPart");
            FunSelectSubPart.IsPublic = true;
            FunSelectSubPart.IsOverride = true;
            FunSelectSubPart.IsSub = true;
            ClassObject.AddFucntion(FunSelectSubPart);
        }
        /// <summary>
        /// An entity with sub-entities is a group: only its children are compiled, not the group
        /// row. Children are compiled directly, so a child's own sub-list is not expanded.
        /// </summary>
        private void CompileTableEntities(List<TableEntityBase> listEnt)
        {
            //2.编译判断部分
            foreach (TableEntityBase ent in listEnt)
            {                
                if (ent.SubEntityList != null && ent.SubEntityList.Count > 0)
                {
                    //说明当前只是一个分组的
                    foreach (TableEntityBase subEnt in ent.SubEntityList)
                    {
                        CompileTableEntity(subEnt);
                    }
                }
                else
                {
                    //说明是一个实体的PartInfo
                    CompileTableEntity(ent);
                }
            }

        }
        private void CompileTableEntity(TableEntityBase tableEnt)
        {
            // A remark starting with "//" marks an explanatory row. It is checked both on the
            // Remark property and on the "Remark" data cell, and either one skips the entity.
            if (!string.IsNullOrEmpty(tableEnt.Remark) && tableEnt.Remark.StartsWith("//"))//这种情况下是对Excel表格中添加说明性的语句
                return;

            if (tableEnt.Data.ContainsKey("Remark") && !string.IsNullOrEmpty(tableEnt.Data["Remark"]))
            {
                if (tableEnt.Data["Remark"].StartsWith("//"))
                    return;
            }

            // A table typed DELETEID is skipped when read and so has no parts to compile.
            if (!string.IsNullOrWhiteSpace(tableEnt.TableType) && tableEnt.TableType.ToUpper().Trim() == SCSTableReader._DeleteId) return;

            // The range names passed to the helper compilers are looked up by find-name ("Table",
            // "PartInfo", "Drawing") in the range configuration.
            CompileForTableEntitySeem<TableEntityBase> compileForTableEntitySeem = new CompileForTableEntitySeem<TableEntityBase>(GetRangeConfigByFindName("Table").RangeFullInfo.Name);
            compileForTableEntitySeem.ClassObject = this.ClassObject;
            compileForTableEntitySeem.VariableList = AllVariables;
            // The condition-matching code for this entity is written into SelectSubPart.
            compileForTableEntitySeem.OwnerFunct = FunSelectSubPart;
            TableEntityReturnValueParser<PartInfoBase> resultValueParser =  new TableEntityReturnValueParser<PartInfoBase>(GetRangeConfigByFindName("PartInfo").RangeFullInfo.Name);

            // Only the first PartInfo of the entity drives the part compilation below.
            PartInfoBase partInfo = tableEnt.PartInfoList[0];
            resultValueParser.AssistantInfo = partInfo;
            compileForTableEntitySeem.ResultValueParser = resultValueParser;
            var pResult = compileForTableEntitySeem.Compile(tableEnt);

            // The result takes its Id from the part's "ID" data cell, or null when the part has no
            // such cell.
            pResult.Id = resultValueParser.AssistantInfo.Data.ContainsKey("ID") ? resultValueParser.AssistantInfo.Data["ID"] : null;
            #region 对返回的结果进行处理；第1部分，对PN进行处理，传递参数；
            pResult.GenPNAssginment();


            #endregion
            #region 对返回的结果进行处理；第2部分，对PartInfo下的下的内容进行解析；
            // When the compiled result says not to continue, no part-info, part-number or drawing
            // code is generated for this entity.
            if (pResult.IsContinueCompile)
            {
                VBBomItem item = new VBBomItem();
                //====================先处理PartInfo.ParaTo====================
                VBFunction funBomBody = pResult.PartInfoFunction;
                //原理：1、如果某个函数参数在当前节点的TempParams下有存储，则优先存储上；
                //      2、如果某个函数参数在当前节点的TempParams下没有存储，取自上一个节点的value；
                if (!string.IsNullOrEmpty(resultValueParser.AssistantInfo.ParaTo))
                {
                    var dteTo = SerializationHelper.ParseParaTo(resultValueParser.AssistantInfo.ParaTo, ",", ">");
                    foreach (KeyValuePair<string, string> kv in dteTo)
                    {
                        // A value starting with "V:" loses that prefix and is emitted as a bare
                        // expression; any other value is emitted unchanged. For example, key "L"
                        // with value "V:Len" emits `<item>.TempParams("L") = Len`.
                        funBomBody.AddStatement(new VBStatementConst(item.Name + ".TempParams(\"" + kv.Key + "\") = " + ((kv.Value.StartsWith("V:"))?kv.Value.Substring(2):kv.Value)));
                    }
                }

                //====================先处理PartInfo中的对象====================
                CompileForLeftMostEntityOfPartInfo<PartInfoBase> compileForPartInfo = new CompileForLeftMostEntityOfPartInfo<PartInfoBase>(GetRangeConfigByFindName("PartInfo").RangeFullInfo.Name);
                compileForPartInfo.BomVariable = new VBBomItem();
                compileForPartInfo.OwnerFunction = funBomBody;
                compileForPartInfo.TableTypeDictionary = pResult.TableTypeDictionary;
                // Compiles the leftmost part-info fields into the part-info function, using the
                // table-type map from the condition result.
                compileForPartInfo.Compile(resultValueParser.AssistantInfo);
                //====================计算当前条件下的PartNumber====================
                List<string> numModelList = new List<string>();

                // With conditions, one part number is built for each condition that has a PN
                // result, joining base and suffix with the underscores between them trimmed,
                // e.g. "AB_" + "_12" gives "AB12"; a blank base or suffix adds nothing. Without
                // conditions, the base part number is used unchanged, even when empty.
                if(tableEnt.Condition!=null)
                {
                    foreach (ConditionResult cr in tableEnt.Condition)
                    {
                        // Takes the first result keyed "PN" of this condition; a condition without
                        // one adds no part number.
                        var pnResult = cr.Results.Where(p => p.Key == "PN").FirstOrDefault();

                        if (pnResult != null)
                        {
                            string currentPN = pnResult.Value;
                            if(!string.IsNullOrEmpty(resultValueParser.AssistantInfo.PartNumber) && !string.IsNullOrEmpty(currentPN))
                            numModelList.Add(resultValueParser.AssistantInfo.PartNumber.TrimEnd('_') + currentPN.TrimStart('_'));
                        }
                    }
                }
                else
                {
                    numModelList.Add(resultValueParser.AssistantInfo.PartNumber);
                }
                // The collected part numbers are written as drawing-number code into the part-info
                // function, followed by the code that computes the part number.
                GenDrawingNumber(numModelList, funBomBody);
                item.GenComputePartNumberCodeSnap(funBomBody);
                CompileBomAssociateRange(partInfo.DataConfigableRang, funBomBody); 

                var drawingRangeName = GetRangeConfigByFindName("Drawing").RangeFullInfo.Name;
                // A table without conditions has no if/else over drawings. Only the first drawing
                // is compiled, straight into the part-info function.
                if (pResult.IsNoConditionTable)
                {
                    //表示没有条件，只有零件信息的计算表
                    if (resultValueParser.AssistantInfo.PartDrawingList != null && resultValueParser.AssistantInfo.PartDrawingList.Count > 0)
                    {
                        var drawInfo = resultValueParser.AssistantInfo.PartDrawingList[0];
                        CompileDrawingInfo(drawInfo, drawingRangeName, pResult.PartInfoFunction);
                        CompileBomAssociateRange(drawInfo.DataConfigableRang, funBomBody);
                    }
                }
                else
                {
                    // For conditional tables, an if/else over the drawing list is generated into
                    // the part-info body, with DRAWING_NOT_MATCH passed as the not-matched result.
                    // It returns a map from condition key to generated function.
                    CompileForDrawingEntitySeem<DrawingInfoBase> ifelseGen = new CompileForDrawingEntitySeem<DrawingInfoBase>(drawingRangeName, EnumBomTableComputeResult.DRAWING_NOT_MATCH);
                    ifelseGen.FunPrefix = "SetDrawingPartInfo";
                    var drawinfos = ifelseGen.Compile(resultValueParser.AssistantInfo.PartDrawingList, pResult.PartInfoFunction.Body);
                    if (drawinfos != null)
                    {
                        foreach (var drawingFunction in drawinfos)
                        {
                            ClassObject.AddFucntion(drawingFunction.Value);
                            // Each generated function is filled from the first drawing whose
                            // if/else key value equals that function's key. A key with no matching
                            // drawing leaves its function added but without drawing code.
                            var curDrawInfos = resultValueParser.AssistantInfo.PartDrawingList.Where(p => ifelseGen.IfElseKey.FetchValue(p) == drawingFunction.Key).ToList();
                            if (curDrawInfos.Count > 0)
                            {
                                CompileDrawingInfo(curDrawInfos[0], drawingRangeName, drawingFunction.Value);
                                CompileBomAssociateRange(curDrawInfos[0].DataConfigableRang,drawingFunction.Value);
                            }
                        }
                    }
                }
            }
            #endregion
        }
        #endregion

    }
}
