/*
 * Keeps one process-wide log level and one shared MyLogParent for the validators' exception
 * logging. GetLogParent builds the parent lazily from the level set at that first call plus this
 * assembly's name, and SetLogParent can replace it or, given null, force a rebuild on the next
 * call.
 */
using System.Reflection;
using Pro.Common.Log;

namespace Bootstrap2
{
	internal class ServiceLocator
	{
		private static readonly string AssemblyName = Assembly.GetExecutingAssembly().GetName().Name;

		private static LogLevel logLevel = MyLogParent.DefaultLogLevel;

		private static MyLogParent logParent;

		public static LogLevel GetLogLevel()
		{
			return logLevel;
		}

		public static void SetLogLevel(LogLevel level)
		{
			logLevel = level;
		}

		public static MyLogParent GetLogParent()
		{
			if (logParent == null)
			{
				logParent = new MyLogParent(GetLogLevel(), AssemblyName);
			}

			return logParent;
		}

		public static void SetLogParent(MyLogParent parent)
		{
			logParent = parent;
		}
	}
}
