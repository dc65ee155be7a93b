/*
 * Holds shared integer codes in three groups, each numbered from zero: record type (none, read,
 * write, delete), record status (none, new, modified) and show status (default, public, private).
 */
namespace PriteTia.GDataUtil
{
    public class GCommData
    {
        public static int GG_RECTYPE_NONE = 0;
        public static int GG_RECTYPE_READ = 1;
        public static int GG_RECTYPE_WRITE = 2;
        public static int GG_RECTYPE_DEL = 3;

        public static int GG_STATUS_NONE = 0;
        public static int GG_STATUS_NEW = 1;
        public static int GG_STATUS_MODIFIED = 2;

        public static int GG_SHOWSTATUS_DEFAULT = 0;
        public static int GG_SHOWSTATUS_PUBLIC = 1;
        public static int GG_SHOWSTATUS_PRIVATE = 2;
    }
}
