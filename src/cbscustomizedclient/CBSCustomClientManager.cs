/*
 * Runs one of two flows, chosen by the parsed command line. When /OpenURL is given, it checks for
 * a live network connection and opens that URL in hidden mode, without loading any customization
 * file. Otherwise it loads the customization file in the requested language through
 * CustomizeClient. It then copies the product id and update switch into LiveUpdate.ini beside the
 * running executable, and opens the page that matches the agent type. ReportParams.ParseParams
 * must run before Start, since every branch reads its properties.
 */
using WMM.Common;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;

namespace Syromex.CBSCustomizedClient
{
    class CBSCustomClientManager
    {
        /// <summary>
        /// Win32 query from the Windows internet library; it returns true when the machine reports
        /// a connection and writes connection flags into conState.
        /// </summary>
        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(ref int conState, int reserved);

        public static void Start()
        {
            // URL-only mode returns here in every case, so the customization file is never loaded
            // and LiveUpdate.ini is never written; an empty URL or no connection simply opens
            // nothing.
            if (ReportParams.OnlyURL)
            {
                if (!string.IsNullOrEmpty(ReportParams.StringURL))
                {
                    if(!IsNetworkConnected)
                    {
                        return;
                    }
                    CustomizeClient.OpenUrlHide(ReportParams.StringURL);
                }
                return;
            }

            // Directory of the running executable, so LiveUpdate.ini is written next to the
            // program rather than in the current working directory.
            string productPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // Init returns false when the native loader rejects the file, and then nothing is
            // written and no page opens; on success the cached pages, ids and flags are filled for
            // the chosen language.
            if (CustomizeClient.Init(ReportParams.FilePath, ReportParams.LanguageCode))
            {
                IniFile ini = new IniFile(Path.Combine(productPath, "LiveUpdate.ini"));
                // Written after Init so PID holds the trimmed value read from the file;
                // WritePrivateProfileString creates the file or section if absent.
                ini.IniWriteValue("System", "ProductID", CustomizeClient.PID);

                // The INI stores the switch as 1 or 0, not as True or False.
                string value = CustomizeClient.EnableUpdate ? "1" : "0";
                ini.IniWriteValue("System", "EnableUpdate", value);

                OpenURL();
            }
        }
        /// <summary>
        /// 返回当前电脑的网络状态
        /// </summary>
        public static bool IsNetworkConnected
        {
            get
            {
                int i = 0;//  在API文档中有说明，返回值为0时表示没有连接上互联网。
                return InternetGetConnectedState(ref i, 0);
            }
        }
        /// <summary>
        /// Maps ReportParams.AgentType to a URL and opens it through CustomizeClient.OpenUrl in its
        /// default non-hidden mode. Pages come from three sources: cached properties filled by
        /// Init, named StringInfo lookups in the current language, and fixed links whose pid query
        /// holds CustomizeClient.PID.
        /// </summary>
        static void OpenURL()
        {
            string url = "";
            // Agent types without a case here (AT_NONE, AT_BootableGuidUSB, AT_BootableGuidDVD,
            // AT_BuyJumpPage, or any number outside the enum) leave url empty, so nothing opens.
            switch (ReportParams.AgentType)
            {
                case ReportParams._AgentType.AT_ContactPage:
                    url = CustomizeClient.ContactPage;
                    break;
                case ReportParams._AgentType.AT_HelpPage:
                    url = CustomizeClient.HelpOnlinePage;
                    break;
                case ReportParams._AgentType.AT_HomePage:
                    url = CustomizeClient.HomePage;
                    break;
                case ReportParams._AgentType.AT_OrderPage:
                    url = CustomizeClient.OrderPage;
                    break;
                case ReportParams._AgentType.AT_RegJumpPage:
                    url = CustomizeClient.RegisterJumpPage;
                    break;
                case ReportParams._AgentType.AT_SupportPage:
                    url = CustomizeClient.SupportPage;
                    break;
                case ReportParams._AgentType.AT_ProductPage:
                    url = CustomizeClient.ProductPage;
                    break;
                case ReportParams._AgentType.AT_BootableOrderPage:                 
                    url = CustomizeClient.StringInfo("EssentialUpgradetoAdavnceOrderPage");
                    break;
                case ReportParams._AgentType.AT_ProOrderPage:                 
                    url = CustomizeClient.StringInfo("StandardOrderPage");
                    break;
                case ReportParams._AgentType.AT_AdvanceOrderPage:                 
                    url = CustomizeClient.StringInfo("AdvancedOrderPage");
                    break;
                case ReportParams._AgentType.AT_EssentialOrderPage:                 
                    url = CustomizeClient.StringInfo("EssentialOrderPage");
                    break;
                case ReportParams._AgentType.AT_StandardAdvOrderPage:                 
                    url = CustomizeClient.StringInfo("StandardUpgradetoAdvancedOrderPage");
                    break;
                case ReportParams._AgentType.AT_BitLockerHowTo:
                    // Example: with PID "1234" this yields pid=1234 followed by the fixed m
                    // parameter; an empty PID gives an empty pid value, and the link still opens.
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=c9", CustomizeClient.PID);
                    break;
                case ReportParams._AgentType.AT_ProductGuid:
                    url = CustomizeClient.StringInfo("ProductGuid");
                    break;
                case ReportParams._AgentType.AT_RecommonSmile:
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=C7", CustomizeClient.PID);
                    break;
                case ReportParams._AgentType.AT_RecommonKill:
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=C10", CustomizeClient.PID);
                    break;
                case ReportParams._AgentType.AT_GotoReview:
                    url = "https://www.trustpilot.com/review/product.example";
                    break;
                case ReportParams._AgentType.AT_PiracyBuy:
                    url = CustomizeClient.StringInfo("PiracyUserOrderPage");
                    break;
                case ReportParams._AgentType.AT_SupportFileExt:
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=c2", CustomizeClient.PID);
                    break;
                case ReportParams._AgentType.AT_BootGuid:
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=c15", CustomizeClient.PID);
                    break;
                case ReportParams._AgentType.AT_ScanVideoRepair:
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=c14", CustomizeClient.PID);
                    break;
                case ReportParams._AgentType.AT_OnlyBootableUSB:
                    url = CustomizeClient.StringInfo("BuyBootableUSB");
                    break;
                case ReportParams._AgentType.AT_OnlyAdvanceRecovery:
                    url = CustomizeClient.StringInfo("BuyAdvanceRecovery");
                    break;
                case ReportParams._AgentType.AT_RecommonUBackit:
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=c22", CustomizeClient.PID);
                    break;
                case ReportParams._AgentType.AT_RecommonDrFone:
                    url = string.Format("http://cbs.example/go.php?pid={0:s}&m=c21", CustomizeClient.PID);
                    break;
            }
            // A lookup whose native read fails returns an empty string, which is skipped here
            // instead of being opened.
            if (!string.IsNullOrEmpty(url))
                CustomizeClient.OpenUrl(url);
        }
    }
}
