using Pro.Common.Log;
using System.Reflection;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 本程序集的日志
    /// </summary>
    internal class PrintManager
    {
        private static readonly string AssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        private static MyLogParent _logger;

        public static LogPrint Print
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new MyLogParent(MyLogParent.DefaultLogLevel, AssemblyName);
                }
                return _logger.Print;
            }
        }
    }
}
