using System.Reflection;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpireDemo01.Tests
{
    internal static class TestHelpers
    {
        /// <summary>Runs the program as a user would, returning what it wrote to standard output.</summary>
        public static string Run(params string[] args)
        {
            // Main is found as a non-public static method and runs in this process.
            var main = typeof(SpireDemo01.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var old = Console.Out;
            var sw = new StringWriter();
            // Console.Out is process-wide, which is why the assembly turns off test
            // parallelization: concurrent runs would write into each other's capture.
            Console.SetOut(sw);
            try
            {
                // args is passed as a single element, filling Main's string[] parameter. An
                // exception from Main reaches the test wrapped in TargetInvocationException.
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                // The console is restored even when Main throws, so later tests write to the real
                // console.
                Console.SetOut(old);
            }
            return sw.ToString();
        }

        /// <summary>Writes the workbook to folder/name and returns its path.</summary>
        public static string Save(NPOI.SS.UserModel.IWorkbook wb, string folder, string name)
        {
            string path = Path.Combine(folder, name);
            using (var file = File.Create(path))
            {
                wb.Write(file);
            }
            return path;
        }

        /// <summary>A new empty folder under the system temp folder.</summary>
        public static string NewFolder()
        {
            // The GUID keeps folders apart. They are never deleted.
            string dir = Path.Combine(Path.GetTempPath(), "spiredemo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
