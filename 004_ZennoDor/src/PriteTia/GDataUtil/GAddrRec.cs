/*
 * Holds one address book contact and stores it in, or loads it from, a CsBinFile as a fixed layout
 * of Int32, string and double values. Most multi-valued data (emails, postal addresses, phones,
 * web sites, IM handles, dates and related persons) lives in parallel arrays: one array of slot
 * IDs plus one or more value arrays read at the same index. The SetXxxByID and GetXxxByID methods
 * find a slot by its ID and, when asked to add, claim the first slot whose ID equals the group's
 * NONE value through the matching GetFreeXxxIndex_ helper. Custom fields have no ID array and are
 * reached by plain index instead. ReadFromFile and SaveToFile must visit fields in the same order,
 * because the stored data carries no field names.
 */
using PriteTia.Common;

namespace PriteTia.GDataUtil
{
    /// <summary>
    /// Each group of constants pairs a NONE value of 0, which marks a slot as free, with a COUNT
    /// that sets how many slots the arrays of that group have. It also sets how many values of that
    /// group are read and written. Changing a COUNT therefore changes the length of every stored
    /// record, and files written with the old value no longer line up.
    /// </summary>
    public class GAddrRec
    {
        /////////////////////////////////////////////////////////////////////////////
        //
        //  Constant variables
        //
        /////////////////////////////////////////////////////////////////////////////

        public static int GADDR_ADDR_NONE = 0x0000;
        public static int GADDR_ADDR_HOME = 0x0001;
        public static int GADDR_ADDR_WORK = 0x0002;
        public static int GADDR_ADDR_OTHER = 0x0003;
        /// <summary>
        /// The count is 5 while the highest named address type is 3, so slots remain for IDs beyond
        /// the named ones. A record can hold at most five distinct address IDs.
        /// </summary>
        public static int GADDR_ADDR_COUNT = 0x0005;

        public static int GADDR_EMAIL_NONE = 0x0000;
        public static int GADDR_EMAIL_HOME = 0x0001;
        public static int GADDR_EMAIL_WORK = 0x0002;
        public static int GADDR_EMAIL_OTHER = 0x0003;
        public static int GADDR_EMAIL_COUNT = 0x0005;

        public static int GADDR_PHONE_NONE = 0x0000;
        public static int GADDR_PHONE_HOME = 0x0001;
        public static int GADDR_PHONE_WORK = 0x0002;
        public static int GADDR_PHONE_MOBILE = 0x0003;
        public static int GADDR_PHONE_HOMEFAX = 0x0004;
        public static int GADDR_PHONE_WORKFAX = 0x0005;
        public static int GADDR_PHONE_PAGER = 0x0006;
        public static int GADDR_PHONE_OTHER = 0x0007;
        /// <summary>
        /// Ten phone slots against seven named phone types leaves three spare slots for further
        /// IDs.
        /// </summary>
        public static int GADDR_PHONE_COUNT = 0x000A;

        public static int GADDR_WEBSITE_NONE = 0x0000;
        public static int GADDR_WEBSITE_HOME = 0x0001;
        public static int GADDR_WEBSITE_WORK = 0x0002;
        public static int GADDR_WEBSITE_HOMEPAGE = 0x0003;
        public static int GADDR_WEBSITE_FTP = 0x0004;
        public static int GADDR_WEBSITE_BLOG = 0x0005;
        public static int GADDR_WEBSITE_PROFILE = 0x0006;
        public static int GADDR_WEBSITE_OTHER = 0x0007;
        public static int GADDR_WEBSITE_COUNT = 0x000A;

        public static int GADDR_IM_NONE = 0x0000;
        public static int GADDR_IM_GTALK = 0x0001;
        public static int GADDR_IM_AIM = 0x0002;
        public static int GADDR_IM_YAHOO = 0x0003;
        public static int GADDR_IM_SKYPE = 0x0004;
        public static int GADDR_IM_QQ = 0x0005;
        public static int GADDR_IM_MSN = 0x0006;
        public static int GADDR_IM_ICQ = 0x0007;
        public static int GADDR_IM_JABBER = 0x0008;
        public static int GADDR_IM_COUNT = 0x000A;

        /// <summary>
        /// Custom fields have no ID array; GetCustom, SetCustom and the label methods reach them
        /// only by an index from 0 to 9.
        /// </summary>
        public static int GADDR_CUSTOM_COUNT = 0x000A;

        public static int GADDR_DATE_NONE = 0x0000;
        public static int GADDR_DATE_BIRTHDAY = 0x0001;
        public static int GADDR_DATE_ANNIVERSARY = 0x0002;
        public static int GADDR_DATE_OTHER = 0x0003;
        public static int GADDR_DATE_COUNT = 0x0005;

        public static int GADDR_PERSON_NONE = 0x0000;
        public static int GADDR_PERSON_SPOUSE = 0x0001;
        public static int GADDR_PERSON_CHILD = 0x0002;
        public static int GADDR_PERSON_MOTHER = 0x0003;
        public static int GADDR_PERSON_FATHER = 0x0004;
        public static int GADDR_PERSON_PARENT = 0x0005;
        public static int GADDR_PERSON_BROTHER = 0x0006;
        public static int GADDR_PERSON_SISTER = 0x0007;
        public static int GADDR_PERSON_FRIEND = 0x0008;
        public static int GADDR_PERSON_RELATIVE = 0x0009;
        public static int GADDR_PERSON_DOMPARTNER = 0x000A;
        public static int GADDR_PERSON_MANAGER = 0x000B;
        public static int GADDR_PERSON_ASSISTANT = 0x000C;
        public static int GADDR_PERSON_PARTNER = 0x000D;
        public static int GADDR_PERSON_REFERRER = 0x000E;
        /// <summary>
        /// Thirty person slots against fourteen named relation types; m_nPersonIDs and m_sPerson
        /// both take this length.
        /// </summary>
        public static int GADDR_PERSON_COUNT = 0x001E;

        /////////////////////////////////////////////////////////////////////////////
        //
        //  Member variables
        //
        /////////////////////////////////////////////////////////////////////////////

        int m_nID;                                      // Local Address record ID
        /// <summary>
        /// Together with m_nID above, the type and status are the first three Int32 values of every
        /// stored record, in that order.
        /// </summary>
        int m_nType;                                    // Record type
        int m_nStatus;                                  // Record status

        string m_sFirstName;                            // First Name
        string m_sMiddleName;                           // Middle Name
        string m_sLastName;                             // Last Name
        string m_sNickName;                             // Nick Name
        string m_sDisplayName;                          // Display Name
        string m_sCompanyName;                          // Company Name
        string m_sTitle;                                // Title

        /// <summary>
        /// m_nEmailIDs[i] and m_sEmail[i] describe the same email slot. An ID of 0
        /// (GADDR_EMAIL_NONE) means the slot is free, and the freshly allocated array starts all
        /// zero, so every slot is free at construction.
        /// </summary>
        int[] m_nEmailIDs = new int[GADDR_EMAIL_COUNT];        // Email address ID's
        string[]    m_sEmail = new string[GADDR_EMAIL_COUNT];  // Email addresses

        string m_sPrimaryEmail;                         // Primary Email

        /// <summary>
        /// One ID array serves all six postal arrays below. Setting or adding any single postal
        /// part for a new ID claims a slot for that ID in street, city, state, country, postal and
        /// address alike.
        /// </summary>
        int[] m_nAddrIDs = new int[GADDR_ADDR_COUNT];          // Postal address ID's
        /// <summary>
        /// String arrays start with null entries, so a postal part never set for a claimed slot
        /// reads back as null rather than an empty string.
        /// </summary>
        string[]    m_sAddr = new string[GADDR_ADDR_COUNT];    // Postal addresses
        string[]  m_sStreet = new string[GADDR_ADDR_COUNT];   // Postal street info.
        string[]    m_sCity = new string[GADDR_ADDR_COUNT];    // Postal city info.
        string[]   m_sState = new string[GADDR_ADDR_COUNT];   // Postal state info.
        string[] m_sCountry = new string[GADDR_ADDR_COUNT];   // Postal country info.
        string[]  m_sPostal = new string[GADDR_ADDR_COUNT];   // Postal code info.

        int[] m_nPhoneIDs = new int[GADDR_PHONE_COUNT];        // Phone ID's
        string[]    m_sPhone = new string[GADDR_PHONE_COUNT];  // Phone numbers

        string m_sPrimaryPhone;                         // Primary Phone

        int[] m_nWebSiteIDs = new int[GADDR_WEBSITE_COUNT];        // Web site ID's
        string[]    m_sWebSite = new string[GADDR_WEBSITE_COUNT];  // Web site addresses

        string m_sPrimaryWebSite;                       // Primary Web site

        int[] m_nIMIDs = new int[GADDR_IM_COUNT];              // IM ID's
        string[]    m_sIM = new string[GADDR_IM_COUNT];        // IM numbers

        string m_sPrimaryIM;                            // Primary IM

        string[]    m_sCustomLabel = new string[GADDR_CUSTOM_COUNT];       // Custom labels
        string[]    m_sCustom = new string[GADDR_CUSTOM_COUNT];            // Custom

        int[] m_nDateIDs = new int[GADDR_DATE_COUNT];          // Date ID's
        /// <summary>
        /// Each date value is a double kept at the same index as its ID in m_nDateIDs; slots start
        /// at 0.0.
        /// </summary>
        double[] m_dblDate = new double[GADDR_DATE_COUNT];     // Dates

        /// <summary>
        /// Person slots work like the other ID groups: an ID of 0 marks a slot as free, and the
        /// string sits at the same index.
        /// </summary>
        int[] m_nPersonIDs = new int[GADDR_PERSON_COUNT];          // Person ID's
        string[]    m_sPerson = new string[GADDR_PERSON_COUNT];    // Persons (type / name)

        string m_sURI;           // URI (Unique ID)
        string m_sNote;          // General note field
        string m_sCategory;      // Category listing
        double m_dblCreationTime;       // Time of creation
        double m_dblLastModificationTime;// Time of last modification

        /////////////////////////////////////////////////////////////////////////////
        //
        //  Member properties
        //
        /////////////////////////////////////////////////////////////////////////////

        public int ID
        {
            // This is the record's own ID, separate from the per-slot IDs held in the email,
            // address, phone and other ID arrays.
            get { return m_nID; }
            set { m_nID = value; }
        }

        public int Type
        {
            get { return m_nType; }
            set { m_nType = value; }
        }

        public int Status
        {
            get { return m_nStatus; }
            set { m_nStatus = value; }
        }

        public string FirstName
        {
            get { return m_sFirstName; }
            set { m_sFirstName = value; }
        }

        public string MiddleName
        {
            get { return m_sMiddleName; }
            set { m_sMiddleName = value; }
        }

        public string LastName
        {
            get { return m_sLastName; }
            set { m_sLastName = value; }
        }

        public string NickName
        {
            get { return m_sNickName; }
            set { m_sNickName = value; }
        }

        public string DisplayName
        {
            get { return m_sDisplayName; }
            set { m_sDisplayName = value; }
        }

        public string CompanyName
        {
            get { return m_sCompanyName; }
            set { m_sCompanyName = value; }
        }

        public string Title
        {
            get { return m_sTitle; }
            set { m_sTitle = value; }
        }

        public string PrimaryEmail
        {
            get { return m_sPrimaryEmail; }
            set { m_sPrimaryEmail = value; }
        }

        public string PrimaryPhone
        {
            get { return m_sPrimaryPhone; }
            set { m_sPrimaryPhone = value; }
        }

        public string PrimaryWebSite
        {
            get { return m_sPrimaryWebSite; }
            set { m_sPrimaryWebSite = value; }
        }

        public string PrimaryIM
        {
            get { return m_sPrimaryIM; }
            set { m_sPrimaryIM = value; }
        }

        public string URI
        {
            get { return m_sURI; }
            set { m_sURI = value; }
        }

        public string Note
        {
            get { return m_sNote; }
            set { m_sNote = value; }
        }

        public string Category
        {
            get { return m_sCategory; }
            set { m_sCategory = value; }
        }

        public double CreationTime
        {
            // Stored as a double and written just before LastModificationTime, at the very end of
            // the record.
            get { return m_dblCreationTime; }
            set { m_dblCreationTime = value; }
        }

        public double LastModificationTime
        {
            get { return m_dblLastModificationTime; }
            set { m_dblLastModificationTime = value; }
        }

        /////////////////////////////////////////////////////////////////////////////
        //
        //  Member functions
        //
        /////////////////////////////////////////////////////////////////////////////

        /* ctor */
        public GAddrRec()
        {
        }

        /* ReadFromFile */
        public bool ReadFromFile(CsBinFile pFile)
        {
            // Fills every field from pFile in the fixed stored order and returns false only when
            // pFile is null. The order of reads must match SaveToFile call for call; otherwise
            // each following value lands in the wrong field.
            if (pFile == null)
                return (false);
            // The three header Int32 values come first: record ID, type, status.
            pFile.ReadInt32(ref m_nID);
            pFile.ReadInt32(ref m_nType);
            pFile.ReadInt32(ref m_nStatus);
            pFile.ReadString(ref m_sFirstName);
            pFile.ReadString(ref m_sMiddleName);
            pFile.ReadString(ref m_sLastName);
            // DisplayName is read before NickName, which differs from the field declaration order
            // but matches SaveToFile.
            pFile.ReadString(ref m_sDisplayName);
            pFile.ReadString(ref m_sNickName);
            pFile.ReadString(ref m_sCompanyName);
            pFile.ReadString(ref m_sTitle);
            // Email
            int nI;
            // Each ID group is stored as all its IDs first and then all its values, not as
            // ID/value pairs. For email that means 5 Int32 values, then 5 strings, then the
            // primary email string.
            for (nI = 0; nI < GADDR_EMAIL_COUNT; nI++)
                pFile.ReadInt32(ref m_nEmailIDs[nI]);
            for (nI = 0; nI < GADDR_EMAIL_COUNT; nI++)
                pFile.ReadString(ref m_sEmail[nI]);
            pFile.ReadString(ref m_sPrimaryEmail);
            // Postal address
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.ReadInt32(ref m_nAddrIDs[nI]);
            // The six postal arrays come after the 5 address IDs, each as 5 strings, in the order
            // address, city, state, country, postal, street. Street comes last, so 30 postal
            // strings in all follow the IDs.
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.ReadString(ref m_sAddr[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.ReadString(ref m_sCity[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.ReadString(ref m_sState[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.ReadString(ref m_sCountry[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.ReadString(ref m_sPostal[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.ReadString(ref m_sStreet[nI]);
            // Phone numbers
            for (nI = 0; nI < GADDR_PHONE_COUNT; nI++)
                pFile.ReadInt32(ref m_nPhoneIDs[nI]);
            // Phone, web site and IM groups each use 10 slots, so each contributes 10 Int32 IDs,
            // 10 strings and one primary string.
            for (nI = 0; nI < GADDR_PHONE_COUNT; nI++)
                pFile.ReadString(ref m_sPhone[nI]);
            pFile.ReadString(ref m_sPrimaryPhone);
            // Web sites
            for (nI = 0; nI < GADDR_WEBSITE_COUNT; nI++)
                pFile.ReadInt32(ref m_nWebSiteIDs[nI]);
            for (nI = 0; nI < GADDR_WEBSITE_COUNT; nI++)
                pFile.ReadString(ref m_sWebSite[nI]);
            pFile.ReadString(ref m_sPrimaryWebSite);
            // IM
            for (nI = 0; nI < GADDR_IM_COUNT; nI++)
                pFile.ReadInt32(ref m_nIMIDs[nI]);
            for (nI = 0; nI < GADDR_IM_COUNT; nI++)
                pFile.ReadString(ref m_sIM[nI]);
            pFile.ReadString(ref m_sPrimaryIM);
            // Custom
            for (nI = 0; nI < GADDR_CUSTOM_COUNT; nI++)
                pFile.ReadString(ref m_sCustomLabel[nI]);
            for (nI = 0; nI < GADDR_CUSTOM_COUNT; nI++)
                pFile.ReadString(ref m_sCustom[nI]);
            // Date
            for (nI = 0; nI < GADDR_DATE_COUNT; nI++)
                pFile.ReadInt32(ref m_nDateIDs[nI]);
            // Dates are the only slot values read as doubles: 5 Int32 IDs followed by 5 double
            // values.
            for (nI = 0; nI < GADDR_DATE_COUNT; nI++)
                pFile.ReadDouble(ref m_dblDate[nI]);
            // Person association
            for (nI = 0; nI < GADDR_PERSON_COUNT; nI++)
                pFile.ReadInt32(ref m_nPersonIDs[nI]);
            // The 30 person IDs are followed by 30 person strings.
            for (nI = 0; nI < GADDR_PERSON_COUNT; nI++)
                pFile.ReadString(ref m_sPerson[nI]);
            // URI, note and category are read as strings, then the two timestamps as doubles. The
            // whole record holds 78 Int32, 129 string and 7 double values.
            pFile.ReadString(ref m_sURI);
            pFile.ReadString(ref m_sNote);
            pFile.ReadString(ref m_sCategory);
            pFile.ReadDouble(ref m_dblCreationTime);
            pFile.ReadDouble(ref m_dblLastModificationTime);
            // Reaching this point returns true; the outcome of the individual reads is not
            // inspected here.
            return (true);
        }

        /* SaveToFile */
        public bool SaveToFile(CsBinFile pFile)
        {
            // Writes every field to pFile in exactly the order ReadFromFile reads them and returns
            // false only when pFile is null. Any field added or moved here has to be added or
            // moved in ReadFromFile at the same position.
            if (pFile == null)
                return (false);
            // The header is written as three Int32 values: record ID, type, status.
            pFile.WriteInt32(m_nID);
            pFile.WriteInt32(m_nType);
            pFile.WriteInt32(m_nStatus);
            pFile.WriteString(m_sFirstName);
            pFile.WriteString(m_sMiddleName);
            pFile.WriteString(m_sLastName);
            // DisplayName goes out before NickName, mirroring ReadFromFile.
            pFile.WriteString(m_sDisplayName);
            pFile.WriteString(m_sNickName);
            pFile.WriteString(m_sCompanyName);
            pFile.WriteString(m_sTitle);
            // Email
            int nI;
            // As in reading, each group writes all its IDs first and then all its values. Slots
            // with an ID of 0 are still written, so every record has the same number of values
            // whatever it contains.
            for (nI = 0; nI < GADDR_EMAIL_COUNT; nI++)
                pFile.WriteInt32(m_nEmailIDs[nI]);
            for (nI = 0; nI < GADDR_EMAIL_COUNT; nI++)
                pFile.WriteString(m_sEmail[nI]);
            pFile.WriteString(m_sPrimaryEmail);
            // Postal address
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.WriteInt32(m_nAddrIDs[nI]);
            // The postal strings follow the same order used when reading: address, city, state,
            // country, postal, street.
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.WriteString(m_sAddr[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.WriteString(m_sCity[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.WriteString(m_sState[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.WriteString(m_sCountry[nI]);
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.WriteString(m_sPostal[nI]);
            // Street is written after postal codes; moving it would shift every later value for
            // ReadFromFile.
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
                pFile.WriteString(m_sStreet[nI]);
            // Phone numbers
            for (nI = 0; nI < GADDR_PHONE_COUNT; nI++)
                pFile.WriteInt32(m_nPhoneIDs[nI]);
            for (nI = 0; nI < GADDR_PHONE_COUNT; nI++)
                pFile.WriteString(m_sPhone[nI]);
            pFile.WriteString(m_sPrimaryPhone);
            // Web sites
            for (nI = 0; nI < GADDR_WEBSITE_COUNT; nI++)
                pFile.WriteInt32(m_nWebSiteIDs[nI]);
            for (nI = 0; nI < GADDR_WEBSITE_COUNT; nI++)
                pFile.WriteString(m_sWebSite[nI]);
            pFile.WriteString(m_sPrimaryWebSite);
            // IM
            for (nI = 0; nI < GADDR_IM_COUNT; nI++)
                pFile.WriteInt32(m_nIMIDs[nI]);
            for (nI = 0; nI < GADDR_IM_COUNT; nI++)
                pFile.WriteString(m_sIM[nI]);
            pFile.WriteString(m_sPrimaryIM);
            // Custom
            for (nI = 0; nI < GADDR_CUSTOM_COUNT; nI++)
                pFile.WriteString(m_sCustomLabel[nI]);
            for (nI = 0; nI < GADDR_CUSTOM_COUNT; nI++)
                pFile.WriteString(m_sCustom[nI]);
            // Date
            for (nI = 0; nI < GADDR_DATE_COUNT; nI++)
                pFile.WriteInt32(m_nDateIDs[nI]);
            // Dates are written as doubles, matching ReadDouble on the read side.
            for (nI = 0; nI < GADDR_DATE_COUNT; nI++)
                pFile.WriteDouble(m_dblDate[nI]);
            // Person association
            for (nI = 0; nI < GADDR_PERSON_COUNT; nI++)
                pFile.WriteInt32(m_nPersonIDs[nI]);
            for (nI = 0; nI < GADDR_PERSON_COUNT; nI++)
                pFile.WriteString(m_sPerson[nI]);
            // The tail is URI, note, category, creation time and last modification time, the same
            // five values that end ReadFromFile.
            pFile.WriteString(m_sURI);
            pFile.WriteString(m_sNote);
            pFile.WriteString(m_sCategory);
            pFile.WriteDouble(m_dblCreationTime);
            pFile.WriteDouble(m_dblLastModificationTime);
            // Returns true once all writes have been issued.
            return (true);
        }

        /* GetFreeEmailIndex_ */
        int GetFreeEmailIndex_()
        {
            // Returns the index of the first email slot whose ID is GADDR_EMAIL_NONE, or -1 when
            // every slot is taken. For IDs {2, 0, 1, 0, 0} the scan stops at index 1.
            int nI;
            int nFreeIndex = -1;

            // The scan runs low to high and breaks on the first free slot, so new entries always
            // fill the lowest free index.
            for (nI = 0; nI < GADDR_EMAIL_COUNT; nI++)
            {
                if (m_nEmailIDs[nI] == GADDR_EMAIL_NONE)
                {
                    nFreeIndex = nI;
                    break;
                }
            }
            // -1 is the only "full" signal; callers test for a negative result before indexing.
            return (nFreeIndex);
        }

        /* GetFreeAddrIndex_ */
        int GetFreeAddrIndex_()
        {
            // Same first-free scan over the address IDs. Because the six postal arrays share those
            // IDs, a free index here is free for all of them.
            int nI;
            int nFreeIndex = -1;

            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == GADDR_ADDR_NONE)
                {
                    nFreeIndex = nI;
                    break;
                }
            }
            return(nFreeIndex);
        }

        /* GetFreePhoneIndex_ */
        int GetFreePhoneIndex_()
        {
            // First-free scan over the 10 phone IDs; returns -1 when none equals GADDR_PHONE_NONE.
            int nI;
            int nFreeIndex = -1;

            for (nI = 0; nI < GADDR_PHONE_COUNT; nI++)
            {
                if (m_nPhoneIDs[nI] == GADDR_PHONE_NONE)
                {
                    nFreeIndex = nI;
                    break;
                }
            }
            return(nFreeIndex);
        }

        /* GetFreeWebSiteIndex_ */
        int GetFreeWebSiteIndex_()
        {
            // First-free scan over the 10 web site IDs; returns -1 when all are taken.
            int nI;
            int nFreeIndex = -1;

            for (nI = 0; nI < GADDR_WEBSITE_COUNT; nI++)
            {
                if (m_nWebSiteIDs[nI] == GADDR_WEBSITE_NONE)
                {
                    nFreeIndex = nI;
                    break;
                }
            }
            return (nFreeIndex);
        }

        /* GetFreeIMIndex_ */
        int GetFreeIMIndex_()
        {
            // First-free scan over the 10 IM IDs; returns -1 when all are taken.
            int nI;
            int nFreeIndex = -1;

            for (nI = 0; nI < GADDR_IM_COUNT; nI++)
            {
                if (m_nIMIDs[nI] == GADDR_IM_NONE)
                {
                    nFreeIndex = nI;
                    break;
                }
            }
            return (nFreeIndex);
        }

        /* GetFreeDateIndex_ */
        int GetFreeDateIndex_()
        {
            // First-free scan over the 5 date IDs; returns -1 when all are taken.
            int nI;
            int nFreeIndex = -1;

            for (nI = 0; nI < GADDR_DATE_COUNT; nI++)
            {
                if (m_nDateIDs[nI] == GADDR_DATE_NONE)
                {
                    nFreeIndex = nI;
                    break;
                }
            }
            return (nFreeIndex);
        }

        /* GetFreePersonIndex_ */
        int GetFreePersonIndex_()
        {
            // First-free scan over the 30 person IDs; returns -1 when all are taken.
            int nI;
            int nFreeIndex = -1;

            for (nI = 0; nI < GADDR_PERSON_COUNT; nI++)
            {
                if (m_nPersonIDs[nI] == GADDR_PERSON_NONE)
                {
                    nFreeIndex = nI;
                    break;
                }
            }
            return (nFreeIndex);
        }

        /* SetAddrByID */
        public bool SetAddrByID(int nID, string sAddr)
        {
            // Stores sAddr under nID: it overwrites the slot already holding nID, or else claims
            // the lowest free address slot. It returns false only when nID is absent and all 5
            // slots are taken.
            int nI, nIndex = -1;
            // An existing slot for nID is searched first, so repeated calls with the same ID
            // update one slot instead of filling new ones.
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    m_sAddr[nI] = sAddr;
                    return (true);
                }
            }
            // nIndex receives the free slot inside the condition; a negative value means the
            // record already holds five other address IDs.
            if ((nIndex = GetFreeAddrIndex_()) < 0)
                return (false);
            m_sAddr[nIndex] = sAddr;
            // Writing the ID marks the slot as taken for all postal arrays; the other postal parts
            // at this index keep whatever they held.
            m_nAddrIDs[nIndex] = nID;
            return (true);
        }

        /* GetAddrByID */
        public bool GetAddrByID(int nID, ref string sAddr, bool bAdd)
        {
            // Copies the address stored under nID into sAddr and returns true. When nID is absent
            // and bAdd is true, it claims a free slot, sets its address to empty and returns true
            // with an empty string. Otherwise it returns false and leaves sAddr untouched.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    sAddr = m_sAddr[nI];
                    return (true);
                }
            }
            // With bAdd false, a missing ID never changes the record.
            if (bAdd)
            {
                if ((nIndex = GetFreeAddrIndex_()) < 0)
                    return (false);
                m_nAddrIDs[nIndex] = nID;
                // Only the address string of the new slot is set to empty. City, state and the
                // other postal parts at this index stay as they were, which is null if the slot
                // was never used.
                m_sAddr[nIndex] = string.Empty;
                sAddr = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetStreetByID */
        public bool SetStreetByID(int nID, string sStreet)
        {
            // Works like SetAddrByID but writes the street part. For a new ID it claims the shared
            // address slot, so a later SetCityByID with the same ID lands at the same index.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    m_sStreet[nI] = sStreet;
                    return (true);
                }
            }
            // Returns false when nID is absent and all 5 shared address slots are taken by other
            // IDs.
            if ((nIndex = GetFreeAddrIndex_()) < 0)
                return (false);
            m_sStreet[nIndex] = sStreet;
            m_nAddrIDs[nIndex] = nID;
            return (true);
        }

        /* GetStreetByID */
        public bool GetStreetByID(int nID, ref string sStreet, bool bAdd)
        {
            // Reads the street part for nID. With bAdd true, a missing ID gets a new shared
            // address slot whose street is set to empty.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    sStreet = m_sStreet[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeAddrIndex_()) < 0)
                    return (false);
                m_nAddrIDs[nIndex] = nID;
                // Only m_sStreet is cleared for the new slot; the other postal arrays at this
                // index are not touched.
                m_sStreet[nIndex] = string.Empty;
                sStreet = string.Empty;
                return (true);
            }
            else
                return (false);
         }

        /* SetCityByID */
        public bool SetCityByID(int nID, string sCity)
        {
            // Writes the city part under nID, reusing the shared address slot or claiming the
            // first free one; returns false when no slot is available.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    m_sCity[nI] = sCity;
                    return (true);
                }
            }
            if ((nIndex = GetFreeAddrIndex_()) < 0)
                return (false);
            m_sCity[nIndex] = sCity;
            m_nAddrIDs[nIndex] = nID;
            return (true);
        }

        /* GetCityByID */
        public bool GetCityByID(int nID, ref string sCity, bool bAdd)
        {
            // Reads the city part for nID. With bAdd true, a missing ID gets a new shared slot
            // with an empty city and returns true.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    sCity = m_sCity[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeAddrIndex_()) < 0)
                    return (false);
                m_nAddrIDs[nIndex] = nID;
                m_sCity[nIndex] = string.Empty;
                sCity = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetStateByID */
        public bool SetStateByID(int nID, string sState)
        {
            // Writes the state part under nID through the shared address slots, with the same
            // update-or-claim rule as the other postal setters.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    m_sState[nI] = sState;
                    return (true);
                }
            }
            if ((nIndex = GetFreeAddrIndex_()) < 0)
                return (false);
            m_sState[nIndex] = sState;
            m_nAddrIDs[nIndex] = nID;
            return (true);
        }

        /* GetStateByID */
        public bool GetStateByID(int nID, ref string sState, bool bAdd)
        {
            // Reads the state part for nID. With bAdd true, a missing ID claims a shared slot,
            // sets only its state to empty and returns true.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    sState = m_sState[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeAddrIndex_()) < 0)
                    return (false);
                m_nAddrIDs[nIndex] = nID;
                m_sState[nIndex] = string.Empty;
                sState = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetCountryByID */
        public bool SetCountryByID(int nID, string sCountry)
        {
            // Writes the country part under nID; it fails only when nID is absent and every
            // address slot holds another ID.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    m_sCountry[nI] = sCountry;
                    return (true);
                }
            }
            if ((nIndex = GetFreeAddrIndex_()) < 0)
                return (false);
            m_sCountry[nIndex] = sCountry;
            m_nAddrIDs[nIndex] = nID;
            return (true);
        }

        /* GetCountryByID */
        public bool GetCountryByID(int nID, ref string sCountry, bool bAdd)
        {
            // Reads the country part for nID. With bAdd true, a missing ID claims a shared slot
            // with an empty country.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    sCountry = m_sCountry[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeAddrIndex_()) < 0)
                    return (false);
                m_nAddrIDs[nIndex] = nID;
                m_sCountry[nIndex] = string.Empty;
                sCountry = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetPostalByID */
        public bool SetPostalByID(int nID, string sPostal)
        {
            // Writes the postal code part under nID through the shared address slots.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    m_sPostal[nI] = sPostal;
                    return (true);
                }
            }
            if ((nIndex = GetFreeAddrIndex_()) < 0)
                return (false);
            m_sPostal[nIndex] = sPostal;
            m_nAddrIDs[nIndex] = nID;
            return (true);
        }

        /* GetPostalByID */
        public bool GetPostalByID(int nID, ref string sPostal, bool bAdd)
        {
            // Reads the postal code part for nID. With bAdd true, a missing ID claims a shared
            // slot whose postal code is set to empty.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_ADDR_COUNT; nI++)
            {
                if (m_nAddrIDs[nI] == nID)
                {
                    sPostal = m_sPostal[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeAddrIndex_()) < 0)
                    return (false);
                m_nAddrIDs[nIndex] = nID;
                m_sPostal[nIndex] = string.Empty;
                sPostal = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetEmailByID */
        public bool SetEmailByID(int nID, string sEmail)
        {
            // Stores sEmail under nID in one of 5 email slots, updating an existing slot first and
            // otherwise claiming the lowest free one. With IDs {1, 2, 0, 0, 0}, a call with nID 3
            // takes index 2; once all five hold IDs, a new ID returns false.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_EMAIL_COUNT; nI++)
            {
                if (m_nEmailIDs[nI] == nID)
                {
                    m_sEmail[nI] = sEmail;
                    return (true);
                }
            }
            if ((nIndex = GetFreeEmailIndex_()) < 0)
                return (false);
            m_nEmailIDs[nIndex] = nID;
            m_sEmail[nIndex] = sEmail;
            return (true);
        }

        /* GetEmailByID */
        public bool GetEmailByID(int nID, ref string sEmail, bool bAdd)
        {
            // Copies the email for nID into sEmail. With bAdd true, a missing ID claims a free
            // slot with an empty email and returns true; with bAdd false it returns false and
            // leaves sEmail as passed in.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_EMAIL_COUNT; nI++)
            {
                if (m_nEmailIDs[nI] == nID)
                {
                    sEmail = m_sEmail[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeEmailIndex_()) < 0)
                    return (false);
                m_nEmailIDs[nIndex] = nID;
                m_sEmail[nIndex] = string.Empty;
                sEmail = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetPhoneByID */
        public bool SetPhoneByID(int nID, string sPhone)
        {
            // Stores sPhone under nID among 10 phone slots, by update first and then by claiming
            // the first free slot; returns false only when nID is absent and all ten are taken.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_PHONE_COUNT; nI++)
            {
                if (m_nPhoneIDs[nI] == nID)
                {
                    m_sPhone[nI] = sPhone;
                    return (true);
                }
            }
            if ((nIndex = GetFreePhoneIndex_()) < 0)
                return (false);
            m_nPhoneIDs[nIndex] = nID;
            m_sPhone[nIndex] = sPhone;
            return (true);
        }

        /* GetPhoneByID */
        public bool GetPhoneByID(int nID, ref string sPhone, bool bAdd)
        {
            // Reads the phone for nID, optionally adding an empty slot for a missing ID when bAdd
            // is true.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_PHONE_COUNT; nI++)
            {
                if (m_nPhoneIDs[nI] == nID)
                {
                    sPhone = m_sPhone[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreePhoneIndex_()) < 0)
                    return (false);
                // The out value is set before the slot is claimed; nothing between the two steps
                // can fail, so the order has no effect.
                sPhone = string.Empty;
                m_nPhoneIDs[nIndex] = nID;
                m_sPhone[nIndex] = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetWebSiteByID */
        public bool SetWebSiteByID(int nID, string sWebSite)
        {
            // Stores sWebSite under nID among 10 web site slots, with the same update-or-claim
            // rule as the other setters.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_WEBSITE_COUNT; nI++)
            {
                if (m_nWebSiteIDs[nI] == nID)
                {
                    m_sWebSite[nI] = sWebSite;
                    return (true);
                }
            }
            if ((nIndex = GetFreeWebSiteIndex_()) < 0)
                return (false);
            m_nWebSiteIDs[nIndex] = nID;
            m_sWebSite[nIndex] = sWebSite;
            return (true);
        }

        /* GetWebSiteByID */
        public bool GetWebSiteByID(int nID, ref string sWebSite, bool bAdd)
        {
            // Reads the web site for nID. With bAdd true, a missing ID claims a free slot with an
            // empty value and returns true.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_WEBSITE_COUNT; nI++)
            {
                if (m_nWebSiteIDs[nI] == nID)
                {
                    sWebSite = m_sWebSite[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeWebSiteIndex_()) < 0)
                    return (false);
                m_sWebSite[nIndex] = string.Empty;
                m_nWebSiteIDs[nIndex] = nID;
                sWebSite = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetIMByID */
        public bool SetIMByID(int nID, string sIM)
        {
            // Stores sIM under nID among 10 IM slots; fails only when nID is new and all slots are
            // taken.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_IM_COUNT; nI++)
            {
                if (m_nIMIDs[nI] == nID)
                {
                    m_sIM[nI] = sIM;
                    return (true);
                }
            }
            if ((nIndex = GetFreeIMIndex_()) < 0)
                return (false);
            m_nIMIDs[nIndex] = nID;
            m_sIM[nIndex] = sIM;
            return (true);
        }

        /* GetIMByID */
        public bool GetIMByID(int nID, ref string sIM, bool bAdd)
        {
            // Reads the IM value for nID. With bAdd true, a missing ID claims a free slot with an
            // empty value.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_IM_COUNT; nI++)
            {
                if (m_nIMIDs[nI] == nID)
                {
                    sIM = m_sIM[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeIMIndex_()) < 0)
                    return (false);
                m_nIMIDs[nIndex] = nID;
                m_sIM[nIndex] = string.Empty;
                sIM = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* SetDateByID */
        public bool SetDateByID(int nID, double dblDate)
        {
            // Stores dblDate under nID among 5 date slots, updating an existing slot or claiming
            // the lowest free one.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_DATE_COUNT; nI++)
            {
                if (m_nDateIDs[nI] == nID)
                {
                    m_dblDate[nI] = dblDate;
                    return (true);
                }
            }
            if ((nIndex = GetFreeDateIndex_()) < 0)
                return (false);
            m_nDateIDs[nIndex] = nID;
            m_dblDate[nIndex] = dblDate;
            return (true);
        }

        /* GetDateByID */
        bool GetDateByID(int nID, ref double dblDate, bool bAdd)
        {
            // Reads the date for nID. With bAdd true, a missing ID claims a slot whose date is set
            // to 0.0 and returns true with 0.0. The method has no access modifier, so only code
            // inside this class can call it.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_DATE_COUNT; nI++)
            {
                if (m_nDateIDs[nI] == nID)
                {
                    dblDate = m_dblDate[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreeDateIndex_()) < 0)
                    return (false);
                m_nDateIDs[nIndex] = nID;
                // A new date slot starts at 0.0, the same value a never-used slot holds in a new
                // instance.
                m_dblDate[nIndex] = 0.0;
                dblDate = 0.0;
                return (true);
            }
            else
                return (false);
        }

        /* SetPersonByID */
        public bool SetPersonByID(int nID, string sPerson)
        {
            // Stores sPerson under nID among 30 person slots, by update first and then by claiming
            // the first free slot.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_PERSON_COUNT; nI++)
            {
                if (m_nPersonIDs[nI] == nID)
                {
                    m_sPerson[nI] = sPerson;
                    return (true);
                }
            }
            if ((nIndex = GetFreePersonIndex_()) < 0)
                return (false);
            m_nPersonIDs[nIndex] = nID;
            m_sPerson[nIndex] = sPerson;
            return (true);
        }

        /* GetPersonByID */
        bool GetPersonByID(int nID, ref string sPerson, bool bAdd)
        {
            // Reads the person string for nID, optionally claiming an empty slot for a missing ID.
            // Like GetDateByID, it is private to this class.
            int nI, nIndex = -1;
            for (nI = 0; nI < GADDR_PERSON_COUNT; nI++)
            {
                if (m_nPersonIDs[nI] == nID)
                {
                    sPerson = m_sPerson[nI];
                    return (true);
                }
            }
            if (bAdd)
            {
                if ((nIndex = GetFreePersonIndex_()) < 0)
                    return (false);
                m_nPersonIDs[nIndex] = nID;
                m_sPerson[nIndex] = string.Empty;
                sPerson = string.Empty;
                return (true);
            }
            else
                return (false);
        }

        /* GetCustomLabel */
        public string GetCustomLabel(int nIndex)
        {
            // Custom labels are reached by position, not by ID. An index outside 0 to 9 returns an
            // empty string, while an in-range slot never set returns its stored value, which is
            // null in a new instance.
            if ((nIndex < 0) || (nIndex >= GADDR_CUSTOM_COUNT))
                return (string.Empty);
            return (m_sCustomLabel[nIndex]);
        }

        /* SetCustomLabel */
        public bool SetCustomLabel(int nIndex, string sCustomLabel)
        {
            // Out-of-range indexes return false and change nothing; any in-range index is
            // overwritten without checks.
            if ((nIndex < 0) || (nIndex >= GADDR_CUSTOM_COUNT))
                return (false);
            m_sCustomLabel[nIndex] = sCustomLabel;
            return (true);
        }

        /* GetCustom */
        public string GetCustom(int nIndex)
        {
            // Returns the custom value at nIndex, or an empty string when nIndex is outside 0 to
            // 9. Values and labels share indexes, so label i names value i.
            if ((nIndex < 0) || (nIndex >= GADDR_CUSTOM_COUNT))
                return (string.Empty);
            return (m_sCustom[nIndex]);
        }

        /* SetCustom */
        public bool SetCustom(int nIndex, string sCustom)
        {
            // Writes the custom value at nIndex and returns true, or returns false for an index
            // outside 0 to 9.
            if ((nIndex < 0) || (nIndex >= GADDR_CUSTOM_COUNT))
                return (false);
            m_sCustom[nIndex] = sCustom;
            return (true);
        }

        }
    }
