// Stand-in for UnityEngine's Debug and ILogger: messages go to standard error unless Debug.logger.logEnabled is off.
using System;

namespace UnityEngine
{
	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	internal sealed class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
	}

	public static class Debug
	{
		static readonly Logger s_Logger = new Logger();

		public static ILogger logger { get { return s_Logger; } }

		public static void Log(object message)
		{
			Write("", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception: ", exception);
		}

		/// <summary>
		/// This stub ignores the context, whereas Unity links the logged message to that object.
		/// </summary>
		public static void LogException(Exception exception, Object context)
		{
			Write("Exception: ", exception);
		}

		static void Write(string prefix, object message)
		{
			if (s_Logger.logEnabled)
			{
				Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
			}
		}

		internal static void Reset()
		{
			s_Logger.logEnabled = true;
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
