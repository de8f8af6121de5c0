/*
 * Runs the converter once per process. The static constructor and Main both call EnsureStarted,
 * and the flag turns the later call into a no-op.
 */
using XSLTConvertor.Extension;

namespace ExtensionHost
{
    using Microsoft.FSharp.Core;

    internal static class Bootstrap
    {
        internal static int StartedFlag;

        public static void EnsureStarted()
        {
            if (StartedFlag == 0)
            {
                StartedFlag = 1;
                Program.start();
            }
        }
    }

    internal static class ModuleInitializer
    {
        static ModuleInitializer()
        {
            Bootstrap.EnsureStarted();
        }

        public static void Main()
        {
            Bootstrap.EnsureStarted();
        }
    }
}
