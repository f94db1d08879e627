/*
 * Checks that an SCSEntity saved with Serialize and read back with Deserialize is a new object,
 * saves to the same text, and compiles to the same VB. Compile fills CompileForSCS from
 * FileData.Instance, so both entities compile against the sample loaded by Sample.Read.
 */
using System.IO;
using Jalnovik.EDS.ExcelAddIn.Business.SCS;
using Velririx.EDS.EPD.File.Data;
using Xunit;

namespace Tests
{
    public class SerializeTests
    {
        private static string Compile(SCSEntity entity)
        {
            FileData data = FileData.Instance;
            return new CompileForSCS() { CANo = data.PCNo, FileType = data.FileType, RangeConfigList = data.RangeConfigInfoCollections, DbPropertyList = data.DbPropertyList, ExcelData = entity }.Compile();
        }

        [Fact]
        public void Deserialize_GivesAnEntityThatCompilesToTheSameVB()
        {
            SCSEntity entity = Sample.Read();
            string file = Path.GetTempFileName();
            entity.Serialize(file);
            SCSEntity loaded = entity.Deserialize(file);
            string saved = File.ReadAllText(file);
            // Saving the loaded copy over the same temp file lets the two saved texts be compared
            // directly.
            loaded.Serialize(file);
            string savedAgain = File.ReadAllText(file);
            File.Delete(file);

            Assert.NotSame(entity, loaded);
            Assert.Equal(saved, savedAgain);
            Assert.Equal(Compile(entity), Compile(loaded));
        }
    }
}
