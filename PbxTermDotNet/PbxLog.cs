/*
 * Holds the process-wide log sink; while it is null, every Log call is skipped.
 */
using System;

namespace PbxTermDotNet
{
	public static class PbxLog
	{
		internal static Action<String> WriteLog = null;

		public static void SetLoggerAction(Action<String> action)
		{
		    WriteLog = action;
		}
	}
}
