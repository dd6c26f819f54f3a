using System;
using System.IO;

namespace Wizard.Tests
{
    /// <summary>
    /// The wizard resolves a component's files against the folder of the entry assembly, which a
    /// test's application domain lacks. This runs a test's body in a domain whose entry assembly is
    /// this test program, in the tests' folder, as the wizard's program is in its own.
    /// </summary>
    public static class EntryAssemblyDomain
    {
        private const string Result = "result";

        public static void Keep(params object[] values)
        {
            AppDomain.CurrentDomain.SetData(Result, Array.ConvertAll(values, x => Convert.ToString(x)));
        }

        public static void Main()
        {
        }

        /// <summary>
        /// Runs the body in that domain and gives what it kept with Keep; asserts belong in the
        /// caller, since the assertions' exceptions do not cross domains.
        /// </summary>
        public static string[] Run(CrossAppDomainDelegate body)
        {
            // The test runner's domain runs a shadow copy of this program; the new one runs it in place.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain domain = AppDomain.CreateDomain("wizard", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                domain.ExecuteAssembly(Path.Combine(folder, Path.GetFileName(typeof(EntryAssemblyDomain).Assembly.Location)));
                domain.DoCallBack(body);
                return (string[])domain.GetData(Result);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
