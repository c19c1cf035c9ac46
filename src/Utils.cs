/*
 * Appends timestamped messages to a fixed log file in the system temp folder, reopening the file
 * for each message.
 */
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using RevitServices.Persistence;
using RevitAPIUI = Autodesk.Revit.UI;
using RevitDB = Autodesk.Revit.DB;
using RevitNS = Revit.Elements;

namespace DynamoSELLEVEL
{
    internal class Utils
    {
        [IsVisibleInDynamoLibrary(false)]
        public static void Log(string message)
        {
            var logPath = System.IO.Path.Combine(
                System.IO.Path.GetTempPath(), "DynamoSELLEVEL_temp.log");
            // True means append, so entries pile up across runs; disposing flushes each line.
            using (var sw = new System.IO.StreamWriter(logPath, true))
            {
                sw.WriteLine($"[{System.DateTime.Now}] {message}");
            }
        }
    }
}
