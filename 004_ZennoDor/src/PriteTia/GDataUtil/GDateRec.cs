using System;
using PriteTia.Common;

namespace PriteTia.GDataUtil
{
    /// <summary>
    /// Calendar entry record. ReadFromFile and WriteToFile must list the same fields in the same
    /// order with the same types, because the file carries no field tags or version. Any change to
    /// one must be mirrored in the other.
    /// </summary>
    public class GDateRec
    {
        public static int GDATE_REMINDERTYPE_POPWIN = 0;
        public static int GDATE_REMINDERTYPE_EMAIL = 1;

        public static int GDATE_REMINDERINT_MINUTE = 0;
        public static int GDATE_REMINDERINT_HOUR = 1;
        public static int GDATE_REMINDERINT_DAY = 2;
        public static int GDATE_REMINDERINT_WEEK = 3;

        public static int GDATE_RECUR_NONE = 0;
        public static int GDATE_RECUR_DAILY = 1;
        public static int GDATE_RECUR_WEEKLY = 2;
        public static int GDATE_RECUR_MONTHLY = 3;
        public static int GDATE_RECUR_YEARLY = 4;
        public static int GDATE_RECUR_WORKDAYS = 5;
        public static int GDATE_RECUR_WEEK135 = 6;
        public static int GDATE_RECUR_WEEK24 = 7;

        /// <summary>
        /// Three reminder slots are always stored, whatever the value of m_nReminderCount.
        /// </summary>
        int[] m_nReminderType = new int[3];
        int[] m_nReminderInterval = new int[3];
        int[] m_nReminderIntType = new int[3];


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

        private int m_nStatus;
        public int Status
        {
            set { m_nStatus = value; }
            get { return m_nStatus; }
        }

        private string m_sIDString;
        public string IDString
        {
            set { m_sIDString = value; }
            get { return m_sIDString; }
        }

        private string m_sSubject;
        public string Subject
        {
            set { m_sSubject = value; }
            get { return m_sSubject; }
        }

        private string m_sLocation;
        public string Location
        {
            set { m_sLocation = value; }
            get { return m_sLocation; }
        }

        private double m_dblStart;
        public double Start
        {
            set { m_dblStart = value; }
            get { return m_dblStart; }
        }

        private double m_dblEnd;
        public double End
        {
            set { m_dblEnd = value; }
            get { return m_dblEnd; }
        }

        /// <summary>
        /// Kept as an int so it serializes as a four-byte Int32. The getter treats any nonzero
        /// stored value as true.
        /// </summary>
        private int m_nAllDayEvent;
        public bool AllDayEvent
        {
            set 
            {
                if (value == true)
                {
                    m_nAllDayEvent = 1;
                }
                else
                {
                    m_nAllDayEvent = 0;
                }
            }
            get 
            {
                if (m_nAllDayEvent != 0)
                    return true;
                else
                    return false;
            }
        }
        
        private int m_nPubType;
        public int PubType
        {
            set { m_nPubType = value; }
            get { return m_nPubType; }
        }

        private int m_nShowStatus;
        public int ShowStatus
        {
            set { m_nShowStatus = value; }
            get { return m_nShowStatus; }
        }

        private int m_nReminderCount;

        private string m_sURI;
        public string URI
        {
            set { m_sURI = value; }
            get { return m_sURI; }
        }

        private string m_sCalURI;
        public string CalURI
        {
            set { m_sCalURI = value; }
            get { return m_sCalURI; }
        }

        private string m_sNote;
        public string Note
        {
            set { m_sNote = value; }
            get { return m_sNote; }
        }

        private string m_sCategory;
        public string Category
        {
            set { m_sCategory = value; }
            get { return m_sCategory; }
        }

        private string m_sRecurString;
        public string RecurString
        {
            set { m_sRecurString = value; }
            get { return m_sRecurString; }
        }

        private int m_nRecurType;
        private int m_nRecurEnd;
        private double m_dblRecurStart;
        private double m_dblRecurEnd;
        private int m_nRecurInterval;
        private int m_nRecurDayOfWeekMask;      
        private int m_nRecurDayOfMonth;
        private int m_nRecurMonthOfYear;
        private int m_nRecurInstance;
        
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
        /// Each read's result is ignored, so this returns true whenever pFile is non-null. After a
        /// failed read, the remaining fields keep their prior values. Strings read with a zero
        /// length also keep their prior values.
        /// </summary>
        public bool ReadFromFile(CsBinFile pFile)
        {
            if (pFile == null)
                return false;

            pFile.ReadInt32(ref m_nID);
            pFile.ReadInt32(ref m_nType);
            pFile.ReadInt32(ref m_nStatus);
            pFile.ReadString(ref m_sIDString);
            pFile.ReadString(ref m_sSubject);
            pFile.ReadString(ref m_sLocation);
            pFile.ReadDouble(ref m_dblStart);
            pFile.ReadDouble(ref m_dblEnd);
            pFile.ReadInt32(ref m_nAllDayEvent);
            pFile.ReadInt32(ref m_nPubType);
            pFile.ReadInt32(ref m_nShowStatus);
            // m_nReminderCount is stored on its own and does not limit the loops below, which
            // always read all three slots of each array.
            pFile.ReadInt32(ref m_nReminderCount);

            // The arrays are laid out one after another (all types, then all intervals, then all
            // interval types) rather than interleaved per reminder.
            for (int i = 0; i < 3; i++)
            {
                pFile.ReadInt32(ref m_nReminderType[i]);
            }

            for (int i = 0; i < 3; i++)
            {
                pFile.ReadInt32(ref m_nReminderInterval[i]);
            }

            for (int i = 0; i < 3; i++)
            {
                pFile.ReadInt32(ref m_nReminderIntType[i]);
            }

            pFile.ReadString(ref m_sRecurString);
            pFile.ReadInt32(ref m_nRecurType);
            pFile.ReadInt32(ref m_nRecurEnd);
            pFile.ReadDouble(ref m_dblRecurStart);
            pFile.ReadDouble(ref m_dblRecurEnd);
            pFile.ReadInt32(ref m_nRecurInterval);
            pFile.ReadInt32(ref m_nRecurDayOfWeekMask);
            pFile.ReadInt32(ref m_nRecurDayOfMonth);
            pFile.ReadInt32(ref m_nRecurMonthOfYear);
            pFile.ReadInt32(ref m_nRecurInstance);
            
            pFile.ReadString(ref m_sURI);
            pFile.ReadString(ref m_sCalURI);
            pFile.ReadString(ref m_sNote);
            pFile.ReadString(ref m_sCategory);
            pFile.ReadDouble(ref m_dblCreationTime);
            pFile.ReadDouble(ref m_dblLastModificationTime);
            return true;
        }

        /// <summary>
        /// With every string empty, a record takes 172 bytes: 23 Int32 fields (92), 6 doubles (48)
        /// and 8 four-byte string length prefixes (32).
        /// </summary>
        public bool WriteToFile(CsBinFile pFile)
        {
            if (pFile == null)
                return false;

            pFile.WriteInt32(m_nID);
            pFile.WriteInt32(m_nType);
            pFile.WriteInt32(m_nStatus);
            // CsBinFile.WriteString cuts each string to 8192 characters, so a longer subject or
            // note does not round-trip in full.
            pFile.WriteString(m_sIDString);
            pFile.WriteString(m_sSubject);
            pFile.WriteString(m_sLocation);
            pFile.WriteDouble(m_dblStart);
            pFile.WriteDouble(m_dblEnd);
            pFile.WriteInt32(m_nAllDayEvent);
            pFile.WriteInt32(m_nPubType);
            pFile.WriteInt32(m_nShowStatus);
            pFile.WriteInt32(m_nReminderCount);


            for (int i = 0; i < 3; i++)
            {
                pFile.WriteInt32(m_nReminderType[i]);
            }

            for (int i = 0; i < 3; i++)
            {
                pFile.WriteInt32(m_nReminderInterval[i]);
            }

            for (int i = 0; i < 3; i++)
            {
                pFile.WriteInt32(m_nReminderIntType[i]);
            }
            
            pFile.WriteString(m_sRecurString);
            pFile.WriteInt32(m_nRecurType);
            pFile.WriteInt32(m_nRecurEnd);
            pFile.WriteDouble(m_dblRecurStart);
            pFile.WriteDouble(m_dblRecurEnd);
            pFile.WriteInt32(m_nRecurInterval);
            pFile.WriteInt32(m_nRecurDayOfWeekMask);
            pFile.WriteInt32(m_nRecurDayOfMonth);
            pFile.WriteInt32(m_nRecurMonthOfYear);
            pFile.WriteInt32(m_nRecurInstance);
            
            pFile.WriteString(m_sURI);
            pFile.WriteString(m_sCalURI);
            pFile.WriteString(m_sNote);
            pFile.WriteString(m_sCategory);
            pFile.WriteDouble(m_dblCreationTime);
            pFile.WriteDouble(m_dblLastModificationTime);

            return true;
        }
    }

    /// <summary>
    /// Calendar definition stored as four length-prefixed strings. SaveToFile and ReadFromFile
    /// share the order Name, URI, Summary, TimeZone.
    /// </summary>
    public class GCalDef
    {
        private string m_sName;
        private string m_sURI;
        private string m_sSummary;
        private string m_sTimeZone;

        public string Name
        {
            set { m_sName = value; }
            get { return m_sName; }
        }

        public string URI
        {
            set { m_sURI = value; }
            get { return m_sURI; }
        }

        public string Summary
        {
            set { m_sSummary = value; }
            get { return m_sSummary; }
        }

        public string TimeZone
        {
            set { m_sTimeZone = value; }
            get { return m_sTimeZone; }
        }
        /// <summary>
        /// Returns true whenever pFile is non-null, even if the strings could not be read.
        /// </summary>
        public bool ReadFromFile(CsBinFile pFile)
        {
            if (pFile == null)
                return false;

            pFile.ReadString(ref m_sName);
            pFile.ReadString(ref m_sURI);
            pFile.ReadString(ref m_sSummary);
            pFile.ReadString(ref m_sTimeZone);
            return true;
        }

        public bool SaveToFile(CsBinFile pFile)
        {
            if (pFile == null)
                return false;

            pFile.WriteString(m_sName);
            pFile.WriteString(m_sURI);
            pFile.WriteString(m_sSummary);
            pFile.WriteString(m_sTimeZone);
            return true;
        }
    } 
}
