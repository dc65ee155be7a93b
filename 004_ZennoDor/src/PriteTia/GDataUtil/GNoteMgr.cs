using System;
using System.Collections;
using PriteTia.Common;

namespace PriteTia.GDataUtil
{
    /// <summary>
    /// Holds GNoteRec items and moves them between the binary file and the cloud side, in the
    /// direction set by the mode from the parameter file.
    /// </summary>
    public class GNoteMgr
    {
        ArrayList m_alData = new ArrayList();

        CsBinFile m_pFile = new CsBinFile();
        GParamFile m_pParamFile = new GParamFile();

        private string m_sEmail;
        private string m_sPassword;
        private int m_nCurrMode;
        private string m_sOutputFile;
        private string m_sOutputPath;
        private string m_sAppURL;

        public bool UpdateParams(string sParamFile)
        {
            // The fields change only after the parameter file loads. If loading fails, the
            // previous settings stay.
            if (m_pParamFile.LoadFromFile(sParamFile) == true)
            {
                m_sEmail = m_pParamFile.GetParam(GParamFile.GG_PARAM_EMAIL);
                m_sPassword = m_pParamFile.GetParam(GParamFile.GG_PARAM_PASSWORD);
                // Convert.ToInt32 throws on a non-numeric mode string, and nothing here catches
                // it. A null string converts to 0.
                m_nCurrMode = Convert.ToInt32(m_pParamFile.GetParam(GParamFile.GG_PARAM_MODE));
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

            for (int i = 0; i < 10; i++)
            {
                GNoteRec rec = new GNoteRec();
                rec.Subject = "Test subject";
                rec.Note = "Test Note";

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
            // Read mode pulls from the cloud and then writes the file. Write mode loads the file
            // and then pushes to the cloud. Any other mode returns false, and the second step is
            // skipped when the first fails.
            if (m_nCurrMode == GParamFile.GG_PARAM_MODE_READ)
            {
                // The path and file name are joined with no separator, so m_sOutputPath must
                // already end with one.
                if (LoadFromCloud() == true && 
                    SaveToFile(m_sOutputPath + m_sOutputFile) == true)
                {
                    return true;
                }
            }
            else
            {
                if (m_nCurrMode == GParamFile.GG_PARAM_MODE_WRITE)
                {
                    if (LoadFromFile(m_sOutputPath + m_sOutputFile) == true &&
                        SaveToCloud() == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the same reference that was passed in, now the last element.
        /// </summary>
        public GNoteRec AddRecord(GNoteRec rec)
        {
            m_alData.Add(rec);
            return (GNoteRec)m_alData[m_alData.Count - 1];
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
            get
            {
                return m_alData.Count;
            }
        }

        public GNoteRec GetRecord(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_alData.Count)
            {
                return (GNoteRec)m_alData[nIndex];
            }
            return null;
        }

        public bool LoadFromFile(string sFile)
        {
            // The list is cleared before the open is attempted, so a failed open leaves it empty.
            m_alData.Clear();

            if (m_pFile.Open(sFile, CsBinFile.OPEN_MODE_READ) == true)
            {
                //get the initial count
                int nCount = 0;
                int i = 0;

                // If the count cannot be read it stays 0. A zero or negative count yields no
                // records.
                m_pFile.ReadInt32(ref nCount);
                for (i = 0; i < nCount; i++)
                {
                    GNoteRec rec = new GNoteRec();
                    rec.ReadFromFile(m_pFile);
                    AddRecord(rec);
                }

                m_pFile.Close();
                return true;
            }
            return false;
        }

        public bool SaveToFile(string sFile)
        {
            if (m_pFile.Open(sFile, CsBinFile.OPEN_MODE_WRITE) == true)
            {
                //save the recount of the array
                int i = 0;
                int nCount = m_alData.Count;
                // The leading count tells LoadFromFile how many records follow, since records vary
                // in length.
                m_pFile.WriteInt32(nCount);

                for (i = 0; i < nCount; i++)
                {
                    GNoteRec rec = this.GetRecord(i);
                    if (rec != null)
                        rec.WriteToFile(m_pFile);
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
