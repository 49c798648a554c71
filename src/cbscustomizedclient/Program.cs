/*
 * Entry point: exits unless at least one switch-value pair is given, then parses the arguments and
 * runs the manager.
 */
using WMM.Common;

namespace Syromex.CBSCustomizedClient
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                return;
            }
            ReportParams.ParseParams(args);
            CBSCustomClientManager.Start();
        }
    }
}
