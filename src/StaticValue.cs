/*
 * Holds application-wide constants: name and version strings, two shared JSON serializer settings,
 * the main window size, the supported locale codes and integer codes for content formats.
 */
using System.CodeDom.Compiler;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace ZooKeeperAssistant
{
    public static class StaticValue
    {
        public const string AppName = "ZOOKEEPER_ASSISTANT";
        /// <summary>
        /// VersionNumber and Version repeat the same number, so a version change has to edit both.
        /// </summary>
        public const string VersionNumber = "1.1.2.5";
        public static readonly string Version = "Build Version 1.1.2.5, build on 2023.07";
        public static readonly int DebugSleep = 500;

        /// <summary>
        /// 支持中文不被编码
        /// </summary>
        public static readonly JsonSerializerOptions JsonSerializerOptions = new()
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        /// <summary>
        /// 单行显示Json
        /// </summary>
        public static readonly JsonSerializerOptions UglyJsonSerializerOptions = new()
        {
            WriteIndented = false,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };


        public static readonly int MainWindowWidth = 1240;
        public static readonly int MainWindowHeight = 740;

        // 暂时支持的语言
        public static readonly string[] AvailableLocales = { "zh", "zh-hant", "en" };
        /// <summary>
        /// Distinct format codes from 0 to 5, one per format name.
        /// </summary>
        public const int Text = 0;
        public const int Json = 1;
        public const int Xml = 2;
        public const int Hex = 3;
        public const int MsgPack = 4;
        public const int Yml = 5;
    }
}
