/*
 * Appends timestamped log lines to one file per day. Info and Error both go through Write, which
 * creates the folder when needed and swallows any failure.
 */
using Odyssey.WPF.Common.Constants;

namespace Odyssey.WPF.Common.Services.System
{
    /// <summary>
    /// 파일 로그 — AppConfig.AppDataFolder\Logs\yyyy-MM-dd.log 에 하루 한 파일로 덧붙인다.
    /// </summary>
    public class LogService
    {
        private readonly object _lock = new();

        private static string LogFolder => Path.Combine(AppConfig.AppDataFolder, "Logs");

        public void Info(string message) => Write("INFO", message);

        /// <summary>
        /// When an exception is given, its full ToString(), stack trace included, follows the
        /// message.
        /// </summary>
        public void Error(string message, Exception? ex) =>
            Write("ERROR", ex == null ? message : $"{message} — {ex}");

        private void Write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(LogFolder);
                    // One captured time names the file and stamps the line, so a write just after
                    // midnight goes to the new day's file with a matching date.
                    var now = DateTime.Now;
                    File.AppendAllText(
                        Path.Combine(LogFolder, $"{now:yyyy-MM-dd}.log"),
                        $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch { /* 로그 실패가 앱을 막지 않도록 무시 */ }
        }
    }
}
