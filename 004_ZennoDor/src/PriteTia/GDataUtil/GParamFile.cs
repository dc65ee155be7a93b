/*
 * Keeps string parameters keyed by integer id in a dictionary that callers read and write through
 * GetParam and SetParam. LoadFromFile fills that same dictionary from a binary file opened through
 * CsBinFile. It first calls ReadInt32 for an entry count, then reads an id, a size and a string
 * for each entry and stores each pair through SetParam.
 */
using System.Collections.Generic;

using PriteTia.Common;

namespace PriteTia.GDataUtil
{
    class GParamFile
    {
        /// <summary>
        /// Parameter ids start at 1000, so they never coincide with the mode values 0 to 2 below.
        /// </summary>
        public static int GG_PARAM_EMAIL            = 1000;
        public static int GG_PARAM_PASSWORD         = 1001;
        public static int GG_PARAM_OUPTUTFILE       = 1002;
        public static int GG_PARAM_OUTPUTPATH       = 1003;
        public static int GG_PARAM_APPURL           = 1004;
        public static int GG_PARAM_MODE             = 1005;
        public static int GG_PARAM_TARGETCALNAME    = 1006;
        public static int GG_PARAM_TARGETCALURI     = 1007;
        public static int GG_PARAM_CALDEFFILE       = 1008;
        public static int GG_PARAM_ERRORFILE        = 1009;
        public static int GG_PARAM_STATUSFILE       = 1010;
        public static int GG_PARAM_CALSTART         = 1011;
        public static int GG_PARAM_CALEND           = 1012;
        public static int GG_PARAM_DEBUGPATH        = 1013;
        public static int GG_PARAM_DEBUGFILE        = 1014;
        public static int GG_PARAM_DEBUGLEVEL       = 1015;
        public static int GG_PARAM_DEBUGENABLE      = 1016;

        public static int GG_PARAM_MODE_NONE        = 0;
        public static int GG_PARAM_MODE_READ        = 1;
        public static int GG_PARAM_MODE_WRITE       = 2;

        CsBinFile m_pFile = new CsBinFile();
        /// <summary>
        /// Keys are the GG_PARAM_ ids; file loads and caller calls share this one map.
        /// </summary>
        Dictionary<int, string> m_ParamMap = new Dictionary<int,string>();

        public string GetParam( int nIndex )
        {
            // The dictionary indexer throws KeyNotFoundException for an id that was never set or
            // loaded, rather than returning a default.
            return m_ParamMap[ nIndex ];
        }

        public void SetParam( int nIndex, string sParamValue )
        {
            // The indexer adds or replaces, so setting id 1000 to "a" and then to "b" leaves "b".
            m_ParamMap[ nIndex ] = sParamValue ;
        }

        public bool LoadFromFile( string sFile )
        {
            // If Open fails, nothing is read, the map is left as it was and false is returned.
            if ( m_pFile.Open ( sFile, CsBinFile.OPEN_MODE_READ ))
            {
                int nInx, nSize = 0;

                // A count of zero or less skips the loop, so the map stays unchanged.
                m_pFile.ReadInt32(ref nSize);

                for ( nInx = 0; nInx < nSize; nInx++ )
                {
                    int nParamId = 0, nParamSize = 0;
                    string sValue = string.Empty;

                    m_pFile.ReadInt32( ref nParamId );
                    m_pFile.ReadInt32( ref nParamSize );
                    m_pFile.ReadString( ref sValue);

                    // Loaded entries merge into the existing map: ids already present are
                    // overwritten and the rest are kept.
                    SetParam( nParamId, sValue );
                }
                m_pFile.Close();

                return true;
            }
            return false;
            
        }
    }
}
