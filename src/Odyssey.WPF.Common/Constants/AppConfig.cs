/*
 * Holds app-wide constants (version, name, database file names, activation file name pattern) and
 * resolves two storage folders. ContentDbFolder is computed once, when the class is first
 * initialized, and does not change afterwards. AppDataFolder is rebuilt on every access under the
 * per-user ApplicationData folder.
 */
using System;
using System.IO;

namespace Odyssey.WPF.Common.Constants
{
    public static class AppConfig
    {
        /// <summary>
        /// 앱 버전 ({MAJOR}.{CONTENT}.{PATCH} 형식)
        /// </summary>
        public const string AppVersion = "1.0.3";
        public const string AppName = "Odyssey English";
        public const string DataDbFileName = "odyssey_data.db";
        public const string ContentDbFileName = "odyssey_content.db";
        public const string LearnedDbFileName = "odyssey_learned.db";
        /// <summary>
        /// {0} is a composite-format placeholder, so callers fill it with string.Format.
        /// </summary>
        public const string ActivationFileNameFormat = "activation.{0}.json";

        /// <summary>
        /// Content DB 폴더 결정: 우선순위 ① appsettings.json의 ContentDbFolder 키 → ② CommonApplicationData\OdysseyEnglish\ContentDb 폴백.
        /// </summary>
        private static string ResolveContentDbFolder()
        {
            try
            {
                string appsettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
                if (File.Exists(appsettingsPath))
                {
                    string json = File.ReadAllText(appsettingsPath);
                    // Malformed JSON makes Parse throw; the catch below turns that into the
                    // fallback path, just like an unreadable file.
                    using var doc = System.Text.Json.JsonDocument.Parse(json);
                    if (doc.RootElement.TryGetProperty("ContentDbFolder", out var elem)
                        && elem.ValueKind == System.Text.Json.JsonValueKind.String)
                    {
                        string? configured = elem.GetString();
                        // A blank or whitespace-only value falls through to the fallback; any
                        // other value is returned as written, without checking that the folder
                        // exists or is absolute.
                        if (!string.IsNullOrWhiteSpace(configured)) return configured;
                    }
                }
            }
            catch { /* 폴백으로 폴더 경로 */ }

            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "OdysseyEnglish",
                "ContentDb");
        }

        /// <summary>Activation 토큰/로그인 상태 저장 폴더</summary>
        public static string AppDataFolder =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "OdysseyEnglish");

        /// <summary>Core DB(Content/Learned) 폴더 풀패스</summary>
        public static readonly string ContentDbFolder = ResolveContentDbFolder();
    }
}
