/*
 * Keeps an in-memory list of GTaskRec records and moves it between a binary file and a cloud side.
 * UpdateParams must run first, because it loads the email, password, mode, output path, file name
 * and app URL from a GParamFile. Run then works by mode: it either reads the cloud and writes the
 * file, or reads the file and writes the cloud. The file holds a 32-bit record count, followed by
 * that many records that GTaskRec reads and writes itself.
 */
using System;
using System.Collections;

namespace PriteTia.GDataUtil
{
    public class GTaskMgr
    {
        #region members
        private ArrayList m_alData = new ArrayList();
        private PriteTia.Common.CsBinFile m_pFile = new PriteTia.Common.CsBinFile();
        private GParamFile m_pParamFile = new GParamFile();

        private String m_sEmail = null;
        private String m_sPassword = null;
        private int m_nCurrMode;
        private String m_sOutputFile = null;
        private String m_sOutputPath = null;
        private String m_sAppURL = null;

        #endregion

        public bool UpdateParams(String sParamFile)
        {
            // If the load fails, the fields keep their previous values and the method returns
            // false.
            if (m_pParamFile.LoadFromFile(sParamFile))
            {
                m_sEmail = m_pParamFile.GetParam(GParamFile.GG_PARAM_EMAIL);
                m_sPassword = m_pParamFile.GetParam(GParamFile.GG_PARAM_PASSWORD);
                // Convert.ToInt32 yields 0 for a null string and throws on text that is not
                // numeric.
                m_nCurrMode = System.Convert.ToInt32(m_pParamFile.GetParam(GParamFile.GG_PARAM_MODE));
                m_sOutputFile = m_pParamFile.GetParam(GParamFile.GG_PARAM_OUPTUTFILE);
                m_sOutputPath = m_pParamFile.GetParam(GParamFile.GG_PARAM_OUTPUTPATH);
                m_sAppURL = m_pParamFile.GetParam(GParamFile.GG_PARAM_APPURL);
                return true;
            }
            return false;
        }

        public bool LoadFromCloud()
        {
            ClearAll();

            // Builds ten records, each with Subject "Test subject". Nothing is read from a
            // network.
            for (int nIdx = 0; nIdx < 10; nIdx++)
            {
                GTaskRec rec = new GTaskRec();
                rec.Subject = "Test subject";
                AddRecord(rec);
            }

            return true;
        }

        public bool SaveToCloud()
        {
            return true;
        }


        public bool Run()
        {
            if (m_nCurrMode == GParamFile.GG_PARAM_MODE_READ)
            {
                // The path is made by plain concatenation, so m_sOutputPath must end with its
                // separator, as in "C:\out\" + "tasks.bin".
                if (LoadFromCloud() && SaveToFile(m_sOutputPath + m_sOutputFile))
                {
                    return true;
                }
                
            }
            else if (m_nCurrMode == GParamFile.GG_PARAM_MODE_WRITE)
            {
                if (LoadFromFile(m_sOutputPath + m_sOutputFile) && SaveToCloud())
                {
                    return true;
                }
            }

            // Any other mode value, or any failed step, returns false.
            return false;
        }

        public GTaskRec AddRecord(GTaskRec rec)
        {
            m_alData.Add(rec);
            // Returns the element just appended, which is the same reference that was passed in.
            return (GTaskRec)m_alData[m_alData.Count - 1];
        }

        public bool DelRecord(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_alData.Count)
            {
                m_alData.RemoveAt(nIndex);
                return true;
            }
            return false;
        }

        public int Count
        {
            get{ return m_alData.Count; }
        }

        public GTaskRec GetRecord(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_alData.Count)
            {
                return (GTaskRec)m_alData[nIndex];
            }
            return null;
        }

        public bool LoadFromFile(String sFile)
        {
            // The list is cleared before the open is tried, so a failed open leaves it empty.
            m_alData.Clear();

            if (m_pFile.Open(sFile, PriteTia.Common.CsBinFile.OPEN_MODE_READ))
            {
                int nIdx = 0;
                int nTotal = 0;

                // The leading count sets how many records the loop reads back.
                m_pFile.ReadInt32(ref nTotal);

                for (nIdx = 0; nIdx < nTotal; nIdx++)
                {
                    GTaskRec rec = new GTaskRec();
                    rec.ReadFromFile(m_pFile);
                    AddRecord(rec);
                }

                m_pFile.Close();

                return true;
            }

            return false;
        }

        public bool SaveToFile(String sFile)
        {
            if (m_pFile.Open(sFile, PriteTia.Common.CsBinFile.OPEN_MODE_WRITE))
            {             
                int nIdx = 0;
                int nTotal = m_alData.Count;

                // The count is written first so that LoadFromFile knows how many records follow.
                m_pFile.WriteInt32(nTotal);

                for (nIdx = 0; nIdx < nTotal; nIdx++)
                {
                    GTaskRec rec = GetRecord(nIdx);

                    if( rec != null )
                    {                       
                        rec.WriteToFile(m_pFile);
                    } 
                }

                m_pFile.Close();

                return true;
            }

            return false;
        }

        public void ClearAll()
        {
            m_alData.Clear();
        }
    }
}
