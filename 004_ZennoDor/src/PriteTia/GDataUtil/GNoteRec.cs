using System;
using PriteTia.Common;

namespace PriteTia.GDataUtil
{
    /// <summary>
    /// Note record. The field order in ReadFromFile and WriteToFile must stay identical, because
    /// the file holds no tags.
    /// </summary>
    public class GNoteRec
    {
        private int m_nID;
        public int ID
        {
            set { m_nID = value; }
            get { return m_nID; }
        }

        private int m_nType;
        public int Type
        {
            set { m_nType = value; }
            get { return m_nType; }
        }

        /// <summary>
        /// Status has no property but is still read and written, so the on-disk layout keeps its
        /// slot.
        /// </summary>
        private int m_nStatus;

        private string m_sSubject;
        public string Subject
        {
            set { m_sSubject = value; }
            get { return m_sSubject; }
        }

        private string m_sNote;
        public string Note
        {
            set { m_sNote = value; }
            get { return m_sNote; }
        }

        private double m_dblCreationTime;
        public double CreationTime
        {
            set { m_dblCreationTime = value; }
            get { return m_dblCreationTime; }
        }

        private double m_dblLastModificationTime;
        public double LastModificationTime
        {
            set { m_dblLastModificationTime = value; }
            get { return m_dblLastModificationTime; }
        }

        /// <summary>
        /// Returns true whenever pFile is non-null. Read failures are not checked, and fields left
        /// unread keep their prior values.
        /// </summary>
        public bool ReadFromFile(CsBinFile pFile)
        {
            if (pFile == null)
                return false;

            pFile.ReadInt32(ref m_nID);
            pFile.ReadInt32(ref m_nType);
            pFile.ReadInt32(ref m_nStatus);
            pFile.ReadString(ref m_sSubject);
            pFile.ReadString(ref m_sNote);
            pFile.ReadDouble(ref m_dblCreationTime);
            pFile.ReadDouble(ref m_dblLastModificationTime);

            return true;
        }

        /// <summary>
        /// With an empty subject and note, a record takes 36 bytes: three Int32s (12), two string
        /// length prefixes (8) and two doubles (16).
        /// </summary>
        public bool WriteToFile(CsBinFile pFile)
        {
            if (pFile == null)
                return false;

            pFile.WriteInt32(m_nID);
            pFile.WriteInt32(m_nType);
            pFile.WriteInt32(m_nStatus);
            pFile.WriteString(m_sSubject);
            pFile.WriteString(m_sNote);
            pFile.WriteDouble(m_dblCreationTime);
            pFile.WriteDouble(m_dblLastModificationTime);

            return true;
        }
    }
}
