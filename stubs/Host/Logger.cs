// Stand-in for the Galvefen and ATS foundation loggers (Galvefen.Foundation.Utils.Logger,
// Ats.Foundation.Utils.Logger): one root logger writing level and text to standard error.
using System;

namespace Galvefen.Foundation.Utils.Logger
{
    public class RootLogger
    {
        private void Write(string level, object message, Exception ex)
        {
            string text = DateTime.Now.ToString("HH:mm:ss.fff") + " " + level + " " + message;
            if (ex != null && !ReferenceEquals(ex, message))
            {
                text += " " + ex;
            }
            Console.Error.WriteLine(text);
        }

        public void Debug(object message) { Write("DEBUG", message, null); }

        public void Debug(object message, Exception ex) { Write("DEBUG", message, ex); }

        public void Info(object message) { Write("INFO", message, null); }

        public void Warn(object message) { Write("WARN", message, null); }

        public void Warn(object message, Exception ex) { Write("WARN", message, ex); }

        public void Error(object message) { Write("ERROR", message, null); }

        public void Error(object message, Exception ex) { Write("ERROR", message, ex); }
    }

    public class LoggerManager
    {
        private static readonly LoggerManager instance = new LoggerManager();
        private readonly RootLogger root = new RootLogger();

        public static LoggerManager Instance()
        {
            return instance;
        }

        public RootLogger GetRootLogger()
        {
            return root;
        }
    }
}

namespace Ats.Foundation.Utils.Logger
{
    public class LoggerManager
    {
        private static readonly LoggerManager instance = new LoggerManager();

        public static LoggerManager Instance()
        {
            return instance;
        }

        public Galvefen.Foundation.Utils.Logger.RootLogger GetRootLogger()
        {
            return Galvefen.Foundation.Utils.Logger.LoggerManager.Instance().GetRootLogger();
        }
    }
}
