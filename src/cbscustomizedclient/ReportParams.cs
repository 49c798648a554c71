/*
 * Holds the command-line settings for the process in static properties, filled by ParseParams and
 * read by CBSCustomClientManager. Arguments come as switch-value pairs. The recognised switches
 * are /FilePath, /Language, /AgentType and /OpenURL, and any other switch is skipped. The static
 * constructor sets the defaults (English, no agent type, no URL-only mode), which hold for any
 * switch not given.
 */
using System;
using WMM.Common;


namespace Syromex.CBSCustomizedClient
{
    public static class ReportParams
    {
        /// <summary>
        /// These numbers are what /AgentType carries, so each member's value must match the
        /// caller's; CBSCustomClientManager.OpenURL decides which of them open a page.
        /// </summary>
        public enum _AgentType
        {
            AT_NONE = -1, //空
            AT_ContactPage = 0, // 联系我们
            AT_HelpPage = 1, //帮助页
            AT_HomePage = 2, //主页
            AT_ProductPage = 3, // 产品页
            AT_OrderPage = 4, //订单页
            AT_RegJumpPage = 5, //注册跳转
            AT_SupportPage = 6, //客户支持
            AT_BootableOrderPage = 7, //高级订单 内部使用
            AT_BootableGuidUSB = 8, //修复USB帮助页  路径不固定 亚州4版本
            AT_BootableGuidDVD = 9, //修复DVD帮助页 路径不固定   亚州4版本
            AT_ProOrderPage = 10,   //专业订单 内部使用
            AT_BitLockerHowTo = 11, // Bitlocker如何恢复密码,
            AT_ProductGuid = 12,    //产品手册
            AT_RecommonSmile = 13,  //推销 syromex smile
            AT_RecommonKill = 14,   //推销 syromex kill app
            AT_GotoReview = 15,     //去review网络
            AT_PiracyBuy = 16,      //破解版购买链接
            AT_SupportFileExt = 17, //支持的文件格式 扫描结果点击
            AT_AdvanceOrderPage = 18, //高级订单
            AT_EssentialOrderPage = 19, //必备订单
            AT_BuyJumpPage = 20, //购买跳转 主界面点击
            AT_StandardAdvOrderPage = 21, //标准升级高级订单
            AT_BootGuid = 22, //帮助启动盘
            AT_ScanVideoRepair = 23,//打开破解版界面扫描结束显示推荐修复页面（要看这个视频，请先修复视频）
            AT_OnlyBootableUSB = 24,    // 购买Bootable USB
            AT_OnlyAdvanceRecovery = 25,        // 购买/升级为高级恢复 Find Lost Partition 功能
            AT_RecommonUBackit = 26,//Ubackit推销 关机时插入类型不是USB3.0的存储设备
            AT_RecommonDrFone = 27,//drfone推销 关机时插入移动设备
        }
        /// <summary>
        /// Null until /FilePath is given; Start passes it unchanged to CustomizeClient.Init.
        /// </summary>
        public static string FilePath { get; private set; }
        public static LanguageCode LanguageCode { get; private set; }
        public static _AgentType AgentType { get; private set; }
        /// <summary>
        /// Set to true by /OpenURL, which takes priority in Start over every other switch.
        /// </summary>
        public static Boolean OnlyURL { get; private set; }
        public static string StringURL { get; private set; }

        static ReportParams()
        {
            OnlyURL = false;
            AgentType = _AgentType.AT_NONE;
            LanguageCode = LanguageCode.ENG;
        }
        public static void ParseParams(string[] args)
        {
            if (args == null)
            {
                return;
            }
            // Steps two at a time and stops before the last element, so a trailing switch without
            // a value is ignored. Example: {"/Language","FRA","/FilePath"} reads only the
            // language. A switch given twice keeps its last value, and matching is case-sensitive.
            for (int i = 0; i < args.Length - 1; i += 2)
            {
                switch (args[i])
                {
                    case "/FilePath":
                        FilePath = args[i + 1];
                        break;
                    case "/Language":
                        ConvertLanguageCode(args[i + 1]);
                        break;
                    case "/AgentType":
                        // A non-numeric value throws FormatException and stops parsing; a number
                        // outside the enum is stored unchanged and later opens nothing.
                        AgentType = (_AgentType)Convert.ToInt32(args[i + 1]);
                        break;
                    case "/OpenURL":
                        StringURL = args[i + 1];
                        // Giving /OpenURL with an empty value still turns URL-only mode on, so
                        // Start then opens nothing and exits.
                        OnlyURL = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Matches the member names exactly, with case; an unrecognised code leaves the earlier
        /// value, which is ENG unless a prior /Language set it. Example: "FRA" gives FRA, while
        /// "fra" leaves ENG.
        /// </summary>
        private static void ConvertLanguageCode(string strLang)
        {
            switch(strLang)
            {
                case "ENG":
                    LanguageCode = LanguageCode.ENG;
                    break;
                case "CHS":
                    LanguageCode = LanguageCode.CHS;
                    break;
                case "CHT":
                    LanguageCode = LanguageCode.CHT;
                    break;
                case "ZHH":
                    LanguageCode = LanguageCode.ZHH;
                    break;
                case "FRA":
                    LanguageCode = LanguageCode.FRA;
                    break;
                case "ESP":
                    LanguageCode = LanguageCode.ESP;
                    break;
                case "ESM":
                    LanguageCode = LanguageCode.ESM;
                    break;
                case "DEU":
                    LanguageCode = LanguageCode.DEU;
                    break;
                case "JPN":
                    LanguageCode = LanguageCode.JPN;
                    break;
                case "PTG":
                    LanguageCode = LanguageCode.PTG;
                    break;
                case "RUS":
                    LanguageCode = LanguageCode.RUS;
                    break;
                case "ITA":
                    LanguageCode = LanguageCode.ITA;
                    break;
                case "PLK":
                    LanguageCode = LanguageCode.PLK;
                    break;
                case "ARG":
                    LanguageCode = LanguageCode.ARG;
                    break;
                case "HEB":
                    LanguageCode = LanguageCode.HEB;
                    break;
                case "KOR":
                    LanguageCode = LanguageCode.KOR;
                    break;
                case "NLD":
                    LanguageCode = LanguageCode.NLD;
                    break;
                case "ESN":
                    LanguageCode = LanguageCode.ESN;
                    break;
                case "SWE":
                    LanguageCode = LanguageCode.SWE;
                    break;
                case "IDN":
                    LanguageCode = LanguageCode.IDN;
                    break;
            }
        }
    }
}
