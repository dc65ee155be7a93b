using System.Net;
using PriteTia.GDataUtil;

namespace PriteTia.GAddrUtil
{
	// GAddrUtil
	class GAddrUtil
	{
		// Command line instance 
		private static GAddrMgr     m_pAddrMgr;

		/// <summary>
		/// With no arguments the program exits without creating the manager or changing any
		/// settings.
		/// </summary>
		static void Main(string[] args)
		{
			// Only support :
			//	UCL.exe RECEIVE_PATH
			if (args.Length > 0)
			{
				// Extract the Command Line
				m_pAddrMgr	= new GAddrMgr();
				// Only the first argument is used; any further arguments are ignored.
				m_pAddrMgr.UpdateParams(args[0]);

				// Disable Expect: 100-Continue to improve loading time
				ServicePointManager.Expect100Continue = false;

				// Logic begin
				m_pAddrMgr.Run();
            }
		} // Main
	} // GAddrUtil
} // PriteTia.GAddrUtil
