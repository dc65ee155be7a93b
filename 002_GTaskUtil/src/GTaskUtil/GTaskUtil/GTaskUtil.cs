using System.Net;

namespace PriteTia.GTaskUtil
{
    class GTaskUtil
    {
        private static GDataUtil.GTaskMgr m_pTaskMgr;
        
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                
                m_pTaskMgr = new GDataUtil.GTaskMgr();
                m_pTaskMgr.UpdateParams(args[0]);
                ServicePointManager.Expect100Continue = false;
                m_pTaskMgr.Run();
            }
            
        }
    }
}
