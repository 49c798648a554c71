/*
 * Wraps a native customization library that loads a settings file and answers lookups by item name
 * and language, and caches the common pages, ids and switches in static fields. Init loads the
 * file, records the language and fills the cache. Changing LanguageCode to a different value
 * refills the cache, while StringInfo and BoolInfo query the library afresh on each call. The
 * public properties read only the cache, so before a successful Init they return empty strings,
 * true flags and the Jump and None defaults. OpenUrl, OpenUrlHide and OpenStaticURL hand URLs to
 * the library's opener with an open mode of 0 or 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using WMM.Common;
using System.Diagnostics;
using System.Reflection;

namespace Syromex.CBSCustomizedClient
{
    /// <summary>
    /// Parsed from the CustomizeType item: "DR" and "Normal" match case-insensitively, and anything
    /// else, including an empty read, gives None.
    /// </summary>
    public enum CustomizeType
    {
        None,
        Normal,
        DR
    }
    /// <summary>
    /// Member names double as the language strings sent to the native lookups through ToString and
    /// as the tokens StringToLanguageCode matches, so renaming a member changes which entries are
    /// read.
    /// </summary>
    [Obfuscation()]
    public enum LanguageCode
    {
        ENG = 0,
        CHS,
        CHT,
        ZHH,
        FRA,
        ESP,
        ESM,
        DEU,
        JPN,
        PTG,
        RUS,
        ITA,
        PLK,
        ARG,
        HEB,
        KOR,
        NLD,
        ESN,
        SWE,
        IDN
    }
    /// <summary>
    /// Steers URL opening: with Hide, OpenUrl uses hidden mode for jumped links and drops the
    /// browser fallback when the native opener fails.
    /// </summary>
    public enum CBSJumpType
    {
        Disable,
        Jump,
        Hide
    }

    public class CustomizeClient
    {
        /// <summary>
        /// Buffer capacity, in characters, that StringInfo allocates and reports to the native
        /// read.
        /// </summary>
        const int MAX_URL_LEN = 1024;
        /// <summary>
        /// Size of the buffer each enumerated language name is read into by GetSupportLang.
        /// </summary>
        const int MAX_SETTING_LEN = 128;

        /// <summary>
        /// Cast to int for the native enumerator, so declaration order fixes the values 0, 1 and 2;
        /// GetSupportLang asks for LanguageName.
        /// </summary>
        enum NameEnumertorType
        {
            LanguageName,
            SettingName,
            URLName
        }

        [DllImport("WSUtilities.dll", EntryPoint = "LoadCustomizeXMLFileW", CharSet = CharSet.Unicode)]
        static extern bool LoadFile(
            [MarshalAs(UnmanagedType.LPTStr)]string fileName);

        [DllImport("WSUtilities.dll", EntryPoint = "ReadCustomizeInfoW", CharSet = CharSet.Unicode)]
        static extern bool ReadInfo(
            [MarshalAs(UnmanagedType.LPTStr)]string name, 
            [MarshalAs(UnmanagedType.LPTStr)]string language, 
            [MarshalAs(UnmanagedType.LPTStr)]System.Text.StringBuilder value, 
            long valueSize, 
            [MarshalAs(UnmanagedType.LPTStr)]string type, 
            long typeSize);

        [DllImport("WSUtilities.dll", EntryPoint = "ReadCustomizeBoolInfoW", CharSet = CharSet.Unicode)]
        static extern bool ReadBoolInfo(
            [MarshalAs(UnmanagedType.LPTStr)]string name, 
            [MarshalAs(UnmanagedType.LPTStr)]string language);

        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr CustomizeNameEnumeratorW(
            int entorType,
            [MarshalAs(UnmanagedType.LPTStr)]string valueType, 
            [MarshalAs(UnmanagedType.LPTStr)]string language);

        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        static extern bool EnumerateCustomizeNameW(
            IntPtr enumerator, 
            [MarshalAs(UnmanagedType.LPTStr)]string value, 
            long valueSize);

        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        static extern void ReleaseCustomizeNameEnumerator(IntPtr enumerator);

        [DllImport("WSUtilities.dll", CharSet = CharSet.Unicode)]
        static extern bool WSOpenURLW(
            [MarshalAs(UnmanagedType.LPTStr)]string strURL, 
            int nOpenMode);

        /// <summary>
        /// Sets the language even when loading fails, but fills the cache only on success, so after
        /// a failed load the properties keep their previous or default values.
        /// </summary>
        public static bool Init(string customizeConfigFile, LanguageCode defLanguageCode)
        {
            bool ret = LoadFile(customizeConfigFile);
            m_currentLang = defLanguageCode;
            if (ret)
                LoadDefaultInfosInno(m_currentLang);
            return ret;
        }
        /// <summary>
        /// Reads itemName for the current language into a 1024-character buffer, passing an empty
        /// type with size 0; a false return from the native read yields an empty string, never
        /// null.
        /// </summary>
        public static string StringInfo(string itemName)
        {
            StringBuilder value = new StringBuilder(MAX_URL_LEN);
            string lang = m_currentLang.ToString();

            if (ReadInfo(itemName, lang, value, MAX_URL_LEN, string.Empty, 0))
            {
                return value.ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Queried afresh on each call with the current language; nothing is cached here.
        /// </summary>
        public static bool BoolInfo(string itemName)
        {
            string lang = m_currentLang.ToString();

            return ReadBoolInfo(itemName, lang);
        }
        /// <summary>
        /// Each get enumerates the library again and returns a new list.
        /// </summary>
        public static List<string> SupportLanguage
        {
            get
            {
                return GetSupportLang();
            }
        }

        public static LanguageCode LanguageCode
        {
            get { return m_currentLang; }
            // Setting the same language does nothing; a different one reloads every cached value.
            set { SetLanguage(value); }
        }
        
        /// <summary>
        /// bJumed selects hidden mode 1 only when CBSJumpType is Hide, otherwise mode 0. If the
        /// native opener reports failure, the FileUtils.OpenUrlWithIE fallback runs unless the jump
        /// type is Hide, in which case the link does not open. Exceptions, such as a missing native
        /// library, are traced and swallowed.
        /// </summary>
        public static void OpenUrl(string strURL, bool bJumed = false)
        {
            if(string.IsNullOrEmpty(strURL))
            {
                return;
            }
            int nOpenMode = 0;
            if (bJumed && CBSJumpType == CBSJumpType.Hide)
            {
                nOpenMode = 1;
            }
            try
            {
                if(!WSOpenURLW(strURL, nOpenMode))//调启动器打开失败，则调用系统浏览器打开
                {
                    if (CBSJumpType != CBSJumpType.Hide)
                    {
                        FileUtils.OpenUrlWithIE(strURL, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("OpenUrl :" + ex.Message);
            }
        }

        //专门用于产品启动的时候 调用customizeclient.exe 来打开相应的url页面
        //因为在产品启动的时候 可能还不知道是否设置了隐藏跳转  所以此函数单独定义出来
        public static void OpenUrlHide(string strURL)
        {
            if (string.IsNullOrEmpty(strURL))
            {
                return;
            }
            // Mode 1 is fixed and the native result is ignored, so a failed open has no browser
            // fallback; exceptions are only traced.
            int nOpenMode =1;
            try
            {
                
                WSOpenURLW(strURL, nOpenMode);
                
            }
            catch (Exception ex)
            {
                Trace.WriteLine("OpenUrl :" + ex.Message);
            }
        }
        // 固定的链接 都用隐藏跳转 
        public static void OpenStaticURL(string url)
        {
            // Unlike OpenUrlHide, there is no empty check and no exception handling: the url goes
            // straight to the native opener in mode 1, and any exception reaches the caller.
            WSOpenURLW(url, 1);
        }
        #region Public property 

        /// <summary>
        /// Every string property trims its cached value on each read; the fields start as
        /// string.Empty, so reads before Init return empty rather than throwing.
        /// </summary>
        public static string PID
        {
            get
            {
                return m_PID.Trim();
            }
        }
        public static string OrderPage
        {
            get
            {
                return m_OrderPage.Trim();
            }
        }
        public static string InstallJumpPage
        {
            get
            {
                return m_InstallJumpPage.Trim();
            }
        }
        public static string UninstallJumpPage
        {
            get
            {
                return m_UninstallJumpPage.Trim();
            }
        }
        public static string RegisterJumpPage
        {
            get
            {
                return m_RegisterJumpPage.Trim();
            }
        }
        public static string UpdateJumpPage
        {
            get
            {
                return m_UpdateJumpPage.Trim();
            }
        }
        public static string HomePage
        {
            get
            {
                return m_HomePage.Trim();
            }
        }
        public static string ProductPage
        {
            get
            {
                return m_ProductPage.Trim();
            }
        }
        public static string SupportPage
        {
            get
            {
                return m_SupportPage.Trim();
            }
        }
        public static string ContactPage
        {
            get
            {
                return m_ContactPage.Trim();
            }
        }
        public static string HelpOnlinePage
        {
            get
            {
                return m_HelpOnlinePage.Trim();
            }
        }
        public static CustomizeType CustomizeType
        {
            get
            {
                return m_CustomizeType;
            }
        }
        /// <summary>
        /// Jump until the file is loaded; after loading, any value other than Jump or Disable,
        /// including an empty read, becomes Hide.
        /// </summary>
        public static CBSJumpType CBSJumpType
        {
            get
            {
                return m_CBSJumpType;
            }
        }
        public static string AID
        {
            get
            {
                return m_AID.Trim();
            }
        }
        /// <summary>
        /// The flag properties read true until a successful load replaces them with the native
        /// boolean reads.
        /// </summary>
        public static bool EnabelAD
        {
            get
            {
                return m_EnabelAD;
            }
        }
        public static bool EnableUpdate
        {
            get
            {
                return m_EnableUpdate;
            }
        }
        public static bool TipsEnable
        {
            get
            {
                return m_TipsEnable;
            }
        }
        public static bool EnableProductSuit
        {
            get
            {
                return m_EnableProductSuit;
            }
        }
        #endregion
        /// <summary>
        /// Reads every cached item by its fixed name in m_currentLang through StringInfo and
        /// BoolInfo, so the language must be set before this runs; a string item that cannot be
        /// read caches as empty.
        /// </summary>
        static void LoadDefaultInfosInno(LanguageCode languageCode)
        {   
            m_OrderPage = StringInfo("OrderPage");
            m_InstallJumpPage = StringInfo("InstallJumpPage");
            m_UninstallJumpPage = StringInfo("UninstallJumpPage");
            m_RegisterJumpPage = StringInfo("RegisterJumpPage");
            m_UpdateJumpPage = StringInfo("UpdateJumpPage");
            m_HomePage = StringInfo("HomePage");
            m_ProductPage = StringInfo("ProductPage");
            m_SupportPage = StringInfo("SupportPage");
            m_ContactPage = StringInfo("ContactPage");
            m_HelpOnlinePage = StringInfo("HelpOnlinePage");
            m_AID = StringInfo("AID");
            m_PID = StringInfo("PID");
            m_EnabelAD = BoolInfo("EnableAD");
            m_EnableUpdate = BoolInfo("EnableUpdate");
            m_TipsEnable = BoolInfo("TipsEnable");
            m_EnableProductSuit = BoolInfo("EnableProductSuit");
            // Example: "hide", "" or "xyz" all map to Hide, while "JUMP" maps to Jump.
            m_CBSJumpType = StringToCBSJumpType(StringInfo("CBSJumpType"));   
            m_CustomizeType = StringToCustomizeType(StringInfo("CustomizeType"));
        }
        static void SetLanguage(LanguageCode languageCode)
        {
            if (languageCode != m_currentLang)
            {
                m_currentLang = languageCode;
                LoadDefaultInfosInno(m_currentLang);
            }
        }
        /// <summary>
        /// Opens a native enumerator over language names for the current language and reads each
        /// name into the fixed 128-character buffer, keeping the text up to its first NUL. It
        /// releases the enumerator after the loop ends.
        /// </summary>
        static List<string> GetSupportLang()
        {
            List<string> list = new List<string>();
            string lang = new string('\0', MAX_SETTING_LEN);
            IntPtr ptr = CustomizeNameEnumeratorW((int)NameEnumertorType.LanguageName, string.Empty, m_currentLang.ToString());

            while (EnumerateCustomizeNameW(ptr, lang, MAX_SETTING_LEN))
            {
                list.Add(lang.Substring(0, lang.IndexOf('\0')));
            }
            ReleaseCustomizeNameEnumerator(ptr);

            return list;
        }
        /// <summary>
        /// Case-insensitive under the current culture; Hide is the fallback, not Jump.
        /// </summary>
        static CBSJumpType StringToCBSJumpType(string jumpType)
        {
            if (string.Equals(jumpType, "Jump", StringComparison.CurrentCultureIgnoreCase))
            {
                return CBSJumpType.Jump;
            }
            if (string.Equals(jumpType, "Disable", StringComparison.CurrentCultureIgnoreCase))
            {
                return CBSJumpType.Disable;
            }
            return CBSJumpType.Hide;
        }
        static CustomizeType StringToCustomizeType(string customizeType)
        {
            if (string.Equals(customizeType, "DR", StringComparison.CurrentCultureIgnoreCase))
            {
                return CustomizeType.DR;
            }
            if (string.Equals(customizeType, "Normal", StringComparison.CurrentCultureIgnoreCase))
            {
                return CustomizeType.Normal;
            }
            return CustomizeType.None;
        }
        /// <summary>
        /// The membership test is case-sensitive, so only exact member names get through, and the
        /// ignoreCase flag of Enum.Parse never changes the result. Example: "CHS" gives CHS, while
        /// "chs" or "XYZ" give ENG.
        /// </summary>
        public static LanguageCode StringToLanguageCode(string language)
        {
            LanguageCode code = LanguageCode.ENG;
            if (Array.IndexOf(Enum.GetNames(typeof(LanguageCode)), language) != -1)
            {
                code = (LanguageCode)Enum.Parse(typeof(LanguageCode), language, true);
            }
            return code;

        }
        /// <summary>
        /// Current lookup language; ENG until Init or the LanguageCode setter changes it.
        /// </summary>
        static LanguageCode m_currentLang = LanguageCode.ENG;
        static string m_OrderPage = string.Empty;
        static string m_InstallJumpPage = string.Empty;
        static string m_UninstallJumpPage = string.Empty;
        static string m_RegisterJumpPage = string.Empty;
        static string m_UpdateJumpPage = string.Empty;
        static string m_HomePage = string.Empty;
        static string m_ProductPage = string.Empty;
        static string m_SupportPage = string.Empty;
        static string m_ContactPage = string.Empty;
        static string m_HelpOnlinePage = string.Empty;
        static string m_AID = string.Empty;
        static string m_PID = string.Empty;
        /// <summary>
        /// Flags default to true and the jump type to Jump, so code reading them before Init sees
        /// features enabled.
        /// </summary>
        static bool m_EnabelAD = true;
        static bool m_EnableUpdate = true;
        static bool m_TipsEnable = true;
        static bool m_EnableProductSuit = true;
        static CustomizeType m_CustomizeType = CustomizeType.None;
        static CBSJumpType m_CBSJumpType = CBSJumpType.Jump;
    }
}
