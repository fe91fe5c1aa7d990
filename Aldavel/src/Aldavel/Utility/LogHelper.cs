/*
 * Reads and changes the target file of log4net file appenders. GetLogFilePath returns the File of
 * the first FileAppender in the default repository, or null when there is none.
 */
using log4net;
using log4net.Appender;

namespace Aldavel.Utility
{
    public static class LogHelper
    {
        public static string GetLogFilePath()
        {
            foreach (log4net.Appender.IAppender appender in LogManager.GetRepository().GetAppenders())
            {
                if (appender is log4net.Appender.FileAppender fileAppender)
                {
                    return fileAppender.File;
                }
            }
            return null;
        }
        public static void SetLogFilePath(string logFilePath)
        {
            log4net.Config.XmlConfigurator.Configure();
            // Every FileAppender found after reloading the XML configuration is pointed at the new
            // path in append mode.
            foreach (var appender in LogManager.GetRepository().GetAppenders())
            {
                if (appender is FileAppender fileAppender)
                {
                    fileAppender.File = logFilePath;
                    fileAppender.AppendToFile = true;
                    // ActivateOptions is needed after changing File for the appender to open the
                    // new path; BasicConfigurator then attaches it to the root logger.
                    fileAppender.ActivateOptions();
                    log4net.Config.BasicConfigurator.Configure(fileAppender);
                }
            }
        }
    }
}
