/*
 * Writes log lines to a dated text file through System.Diagnostics Trace, and falls back to the
 * Windows Application event log when a file write throws. Both Log overloads call InitTrace lazily
 * while the shared _traceInitialized flag is false. InitTrace creates the log folder, attaches a
 * file listener and sets the shared date format. Exception entries are first flattened across
 * their inner-exception chain. LogEvent swallows its own failures, so no logging call throws into
 * the caller.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using JaldaRel.Data.Enums;

namespace JaldaRel.Logger
{
	public static class Logger
	{
		#region Members

		/// <summary>
		/// H is a 24-hour hour without a leading zero, e.g. "03/05/2024 9:07:02".
		/// </summary>
		private const string DateTimeFormatMonthDayPattern = "MM/dd/yyyy H:mm:ss";

		private static DateTimeFormatInfo _dateTimeFormat;
		private static bool _traceInitialized;

		#endregion

		#region Properties

		private static string LogFile
		{
			get
			{
				// The nested Path.Combine calls build
				// "<AppData>\braveBex\PSTSplitter\Logs\PSTSplitter.log".
				return Path.Combine(
					Path.Combine(
						Path.Combine(
							Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
							"braveBex"),
						"PSTSplitter"),
					@"Logs\PSTSplitter.log");
			}
		}

		#endregion

		#region Methods

		public static void InitTrace()
		{
			try
			{
				// For March 5 this turns "...\Logs\PSTSplitter.log" into
				// "...\Logs\PSTSplitter_03_05.log", so each day gets its own file.
				string logFilePath = GetLogFilePathWithDate(LogFile);

				string filePathDirectory = Path.GetDirectoryName(logFilePath);
				if (!string.IsNullOrEmpty(filePathDirectory) && !Directory.Exists(filePathDirectory))
				{
					Directory.CreateDirectory(filePathDirectory);
				}

				var textListener = new TextWriterTraceListener(logFilePath);
				if (!Trace.Listeners.Contains(textListener))
				{
					Trace.Listeners.Add(textListener);
				}

				// Each WriteLine is pushed to disk at once, so entries survive a crash.
				Trace.AutoFlush = true;

				_dateTimeFormat = new DateTimeFormatInfo { MonthDayPattern = DateTimeFormatMonthDayPattern };
				// Set only after every step above succeeded, so a failure leaves later Log calls
				// retrying InitTrace.
				_traceInitialized = true;
			}
			catch (Exception ex)
			{
				_traceInitialized = false;
				LogEvent(ex, LogErrorTypes.Error);
			}
		}

		public static void Log(Exception exception, LogErrorTypes type)
		{
			try
			{
				if (!_traceInitialized)
				{
					InitTrace();
				}

				string errorText = string.Empty;
				string stackTrace = string.Empty;
				// For an exception A wrapping B, errorText becomes the type and message of A, then
				// those of B.
				GetExceptionBody(exception, ref errorText, ref stackTrace);
				errorText = errorText + Environment.NewLine + "Stack trace: " + Environment.NewLine + stackTrace;

				Trace.WriteLine(string.Format("[{0}] Log type \"{1}\": {2}", DateTime.Now.ToString(DateTimeFormatMonthDayPattern, _dateTimeFormat), type,
					errorText));
			}
			catch (Exception)
			{
				// Any failure while writing the file sends the same exception to the event log
				// instead.
				LogEvent(exception, type);
			}
		}

		public static void Log(string message, LogErrorTypes type)
		{
			try
			{
				if (!_traceInitialized)
				{
					InitTrace();
				}

				Trace.WriteLine(string.Format("[{0}] Log type \"{1}\": {2}", DateTime.Now.ToString(DateTimeFormatMonthDayPattern, _dateTimeFormat), type,
					message));
			}
			catch (Exception)
			{
				LogEvent(message, type);
			}
		}

		public static void LogEvent(Exception exception, LogErrorTypes type)
		{
			LogEvent(exception.ToString(), type);
		}

		public static void LogEvent(string message, LogErrorTypes type)
		{
			// Creating an event source needs administrative rights; without them the entry is lost,
			// and nothing is thrown into the caller.
			try
			{
				if (!EventLog.SourceExists("PSTSplitter"))
				{
					EventLog.CreateEventSource("PSTSplitter", "Application");
				}
				using (var eventLog = new EventLog { Source = "PSTSplitter" })
				{
					// Error and Exception map to Error, Warning maps to Warning, and every other
					// type maps to Information.
					EventLogEntryType logStatus = type == LogErrorTypes.Error || type == LogErrorTypes.Exception
						? EventLogEntryType.Error
						: type == LogErrorTypes.Warning
							? EventLogEntryType.Warning
							: EventLogEntryType.Information;
					eventLog.WriteEntry(message, logStatus);
				}
			}
			catch (Exception)
			{ }
		}

		private static void GetExceptionBody(Exception err, ref string errorText, ref string stackTrace)
		{
			try
			{
				if (err != null)
				{
					// The check runs before recursing, so the outermost exception that has a stack
					// trace supplies it.
					if (string.IsNullOrEmpty(stackTrace) && err.StackTrace != null)
					{
						stackTrace = err.StackTrace;
					}
					GetExceptionBody(err.InnerException, ref errorText, ref stackTrace);
					// The outer entry is prepended after the inner ones are built, so the chain
					// reads outermost first.
					errorText = Environment.NewLine + "Err Type: " + err.GetType() + Environment.NewLine + "Description: "
						+ err.Message + errorText;
				}
			}
			catch
			{ }
		}

		private static string GetLogFilePathWithDate(string initialLogPath)
		{
			string fileExtension = Path.GetExtension(initialLogPath);
			if (string.IsNullOrEmpty(fileExtension))
			{
				return initialLogPath;
			}

			return initialLogPath.Replace(fileExtension, string.Format("_{0}_{1}{2}", DateTime.Now.Month.ToString("00"),
				DateTime.Now.Day.ToString("00"), fileExtension));
		}
		#endregion
	}
}
