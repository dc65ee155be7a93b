/*
 * Sends logging from managed code to functions exported by the native CxDebug.dll. The log methods
 * build their text, pick a severity and pass both through Write to DebugLog. The setters forward
 * the log path, file name, level and on/off switch unchanged to the library.
 */
using System;
using System.Runtime.InteropServices;

namespace PriteTia.Common
{
	public class CsDebug
	{
		// Importing the DLL functions

		const int LEVEL_LOW =		3;
		const int LEVEL_NORMAL =	2;
		const int LEVEL_HIGH =		1;
		const int LEVEL_CRITICAL =	0;

		/// <summary>
		/// Strings are marshalled as ANSI char pointers, so text is converted to the system's ANSI
		/// code page on the way in.
		/// </summary>
		[DllImport("CxDebug.dll",
			CharSet=CharSet.Ansi,
			CallingConvention=CallingConvention.StdCall)]  
		static extern int DebugLog(int iCategory, [MarshalAs(UnmanagedType.LPStr)]String szFilename, int iLine, [MarshalAs(UnmanagedType.LPStr)]String sLog);
		
		[DllImport("CxDebug.dll" )]  
		static extern void SetDebugFilePath([MarshalAs(UnmanagedType.LPStr)]String szDebugPath);
        [DllImport("CxDebug.dll")]
		static extern void SetDebugFileName([MarshalAs(UnmanagedType.LPStr)]String szDebugPath);
        [DllImport("CxDebug.dll")]
        static extern void SetDebugLevel(int nLevel);
        [DllImport("CxDebug.dll")]
        static extern void EnableDebug(bool bEnable);

		private static void Write(int iCategory, String sLog, String sLoc)
		{
			// The location string fills the native file-name slot, and the line argument is always
			// 0.
			DebugLog(iCategory, sLoc, 0, sLog);
		}

        public static void LogMsg(String sLog, String sLoc)
        {
            Write(LEVEL_NORMAL, sLog, sLoc);
        }

        public static void LogError(String sLog, String sLoc)
        {
            Write(LEVEL_CRITICAL, sLog, sLoc);
        }

		public static void LogException(Exception ex, String sContent, String sLoc)
		{
			// Null or empty context becomes "default action". For example, LogException(ex, "",
			// "Save") logs "Exception caught (default action): " followed by ex.Message at
			// critical level.
			if(sContent == null || sContent.Length == 0)
				sContent = "default action";

			String sLog = String.Format("Exception caught ({0}): {1}", sContent, ex.Message);
			Write(LEVEL_CRITICAL, sLog, sLoc);
		}

		public static void LogExceptionAndStackTrace(Exception ex, String sContent, String sLoc)
		{
			if(sContent == null || sContent.Length == 0)
				sContent = "default action";

			// Same as LogException, with the stack trace appended after the message.
			String sLog = String.Format("Exception caught ({0}): {1}, StackTrace: {2}", sContent, ex.Message, ex.StackTrace);
			Write(LEVEL_CRITICAL, sLog, sLoc);
		}

        public static void SetDebugFPath(String sPath)
        {
            SetDebugFilePath(sPath);
        }

        public static void SetDebugFName(String sName)
        {
            SetDebugFileName(sName);
        }

        public static void SetDebugLogLevel(int nLevel)
        {
            SetDebugLevel(nLevel);
        }

        public static void EnableDebugLog(bool bEnable)
        {
            EnableDebug(bEnable);
        }
	}
}
