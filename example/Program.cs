// Plays Excel's part, and nothing more: loads the workbook folder named on the command line as the open file, creates
// the add-in's SCSDbDataSaver, runs its compile manager and prints the VB source and Expand.
using System;
using Jalnovik.EDS.ExcelAddIn.Business.SCS;
using Velririx.EDS.EPD.File.Data;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <workbook folder>");
                return 2;
            }
            FileData.Load(args[0]);
            SCSDbDataSaver saver = new SCSDbDataSaver();
            Console.WriteLine(saver.CompileManager.Compile());
            Console.WriteLine("Expand: " + saver.CompileManager.Expand);
            return 0;
        }
    }
}
