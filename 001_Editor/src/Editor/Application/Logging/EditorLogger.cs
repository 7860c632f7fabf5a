/*
 * Keeps one logger for the whole editor assembly. Reading Logger builds it on first use from the
 * current LogLevel and the executing assembly's name. Changing LogLevel afterwards does not
 * rebuild a logger that already exists. Assigning Logger replaces it outright.
 */
namespace Editor.Application.Logging
{
    using Pro.Common.Log;
    using System.Reflection;

    internal class EditorLogger
    {
        private static readonly string AssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        private static Pro.Common.Log.LogLevel _logLevel = Pro.Common.Log.MyLogParent.DefaultLogLevel;
        private static Pro.Common.Log.MyLogParent _logger;

        public static Pro.Common.Log.LogLevel LogLevel
        {
            get
            {
                return _logLevel;
            }
            set
            {
                _logLevel = value;
            }
        }

        public static Pro.Common.Log.MyLogParent Logger
        {
            get
            {
                // There is no locking, so the first concurrent reads could each build a logger and
                // the last assignment stays.
                if (_logger == null)
                {
                    _logger = new Pro.Common.Log.MyLogParent(LogLevel, AssemblyName);
                }
                return _logger;
            }
            set
            {
                _logger = value;
            }
        }
    }
}
