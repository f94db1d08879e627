using System.Collections.Generic;
using Jalnovik.EGI.PlatformService.Contract.Dto;
using Velririx.EDS.EPD.File.Data;

namespace Jalnovik.EDS.ExcelAddIn.Business.Base
{
    /// <summary>
    /// The add-in's editor of the open file.
    /// </summary>
    public class EditorInterface
    {
        public CollectRefInfo CollectRefInfo { get; set; }

        public CompilerMangaerBase CompileManager { get; set; }

        public string PCNo
        {
            get { return FileData.Instance.PCNo; }
        }

        public Dictionary<string, EpdRangeInfoDto> RangeConfigInfo
        {
            get { return FileData.Instance.RangeConfigInfoCollections; }
        }

        public List<string> GetDbPropertyList()
        {
            return FileData.Instance.DbPropertyList;
        }
    }

    /// <summary>
    /// Collects the references of the editor's file.
    /// </summary>
    public class CollectRefInfo
    {
        protected EditorInterface Editor { get; private set; }

        public CollectRefInfo(EditorInterface editor)
        {
            Editor = editor;
        }
    }

    /// <summary>
    /// Compiles the editor's file into the source of its run item.
    /// </summary>
    public abstract class CompilerMangaerBase
    {
        protected EditorInterface CompileData { get; private set; }

        public string CurrentFileType
        {
            get { return FileData.Instance.FileType; }
        }

        public bool IsBlock
        {
            get { return FileData.Instance.IsBlock; }
        }

        public int Expand { get; protected set; }

        protected CompilerMangaerBase(EditorInterface editor)
        {
            CompileData = editor;
        }

        protected abstract void ReadData();

        protected abstract void GetExpand();

        protected abstract string CompileCode();

        /// <summary>
        /// Reads the file, sets Expand and returns the VB source.
        /// </summary>
        public string Compile()
        {
            ReadData();
            GetExpand();
            return CompileCode();
        }
    }
}
