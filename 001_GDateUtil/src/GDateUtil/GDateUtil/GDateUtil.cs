/*
 * Runs a GDateMgr set up from the first command-line argument; with no arguments the program exits
 * without doing anything.
 */
using System.Net;
using System.Data.SqlClient;

using PriteTia.GDataUtil;

namespace PriteTia.GDateUtil
{
    class GDateUtil
    {
        private static GDateMgr m_pDateMgr;

        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                m_pDateMgr = new GDateMgr();
                m_pDateMgr.UpdateParams(args[0]);

                // Set before Run so its HTTP requests send bodies without waiting for a
                // 100-continue reply.
                ServicePointManager.Expect100Continue = false;

                m_pDateMgr.Run();
            }
        }
    }


}
