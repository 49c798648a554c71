using System.Diagnostics;

namespace WMM.Common
{
    public static class FileUtils
    {
        /// <summary>
        /// Opens the URL in the system's default browser, or in Internet Explorer when defaultBrowser is false.
        /// </summary>
        public static void OpenUrlWithIE(string url, bool defaultBrowser)
        {
            if (defaultBrowser)
            {
                // UseShellExecute must be true so the shell hands the URL to its default handler
                // rather than running it as a program.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            else
            {
                Process.Start("iexplore.exe", url);
            }
        }
    }
}
