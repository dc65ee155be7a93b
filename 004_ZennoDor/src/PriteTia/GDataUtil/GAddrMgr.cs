/*
 * Moves contact records between a Google Contacts account and a local binary file, one direction
 * per run. UpdateParams reads credentials, mode, file names and debug settings from a parameter
 * file. Run then takes one of two paths: it pulls every contact page by page through LoadFromCloud
 * and LoadFromEntry into the in-memory record list and writes that list with SaveToFile, or it
 * reads the list with LoadFromFile and pushes it through SaveToCloud, which creates, updates or
 * deletes entries by each record's type and status. The contacts service field is set only inside
 * LoadFromCloud and SaveToCloud, so the entry helpers depend on being called from them. Failures
 * go to a numbered error file, and progress goes to a one-line status file, both under the output
 * path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Text;
using PriteTia.Common;

using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Contacts;
using ContactsProtocols = PriteTia.GDataUtil.IMProtocols;

namespace PriteTia.GDataUtil
{
    /// <summary>
    /// Address Manager
    /// </summary>
    public class GAddrMgr
    {
        /// <summary>
        /// In-memory list of GAddrRec objects, kept in insertion order. LoadFromEntry and
        /// LoadFromFile fill it through AddRecord. SaveToFile and SaveToCloud walk it by index from
        /// 0 to Count - 1. LoadFromCloud, LoadFromFile and ClearAll empty it before any refill.
        /// </summary>
        private ArrayList m_alData = new ArrayList();
        /// <summary>
        /// One binary file object serves both LoadFromFile and SaveToFile. Each of those methods
        /// opens it, uses it and closes it before returning, so the two never hold it open at the
        /// same time.
        /// </summary>
        private CsBinFile m_pFile = new CsBinFile();
        /// <summary>
        /// Holds the parsed parameter file. UpdateParams copies its values into the fields below,
        /// and nothing else reads from it afterwards.
        /// </summary>
        private GParamFile m_pParamFile = new GParamFile();

        /// <summary>
        /// Group lookup helper. It is given the same account email and password and initialised at
        /// the start of LoadFromCloud and SaveToCloud. After that it resolves membership URIs to
        /// group titles when loading, and titles back to groups when creating entries.
        /// </summary>
        private GAddrGroupMgr m_GroupMgr = new GAddrGroupMgr();
        /// <summary>
        /// Contacts service used for queries, inserts and paging. It is created at the start of
        /// LoadFromCloud and SaveToCloud and set back to null in their finally blocks.
        /// CreateEntryByRec and GetEntryByRec call through it directly, so they only work while one
        /// of those two methods is running.
        /// </summary>
        private ContactsService m_pContactService = null;

        //Params
        private string m_sEmail = null;
        /// <summary>
        /// Together with the email above, these account credentials come from the parameter file.
        /// LoadFromCloud refuses to start and reports an error if either one is null or empty.
        /// SaveToCloud passes them on without that check.
        /// </summary>
        private string m_sPassword = null;
        /// <summary>
        /// Run mode read from the parameter file. Run compares it against the read and write mode
        /// constants; any other value makes Run skip both paths and return false.
        /// </summary>
        private int m_nCurrMode = 0;
        private string m_sOutputFile = null;
        /// <summary>
        /// Joined directly in front of the output, error and status file names with plain string
        /// concatenation. It must therefore already end with a path separator, or the combined name
        /// points at a sibling path.
        /// </summary>
        private string m_sOutputPath = null;
        private string m_sAppURL = null;
        /// <summary>
        /// Name of the error report file under the output path. InitErrorReport recreates it,
        /// ReportError appends numbered lines, and FiniErrorReport appends the total count.
        /// </summary>
        private string m_sErrorFile = null;
        /// <summary>
        /// Name of the status file under the output path. ReportStatus overwrites it on every call,
        /// so it only ever holds the latest message.
        /// </summary>
        private string m_sStatusFile = null;
        /// <summary>
        /// Running count of errors reported since the last InitErrorReport. ReportError uses it to
        /// number each line, and FiniErrorReport writes the final value.
        /// </summary>
        private int m_nErrorNo = 0;

        //Debug
        private string m_sDebugPath = null;
        private string m_sDebugFile = null;
        private int m_nDebugLevel;
        /// <summary>
        /// These four debug settings are read by UpdateParams and immediately pushed into the
        /// static CsDebug logger. The class does not read them again afterwards.
        /// </summary>
        private bool m_bEnableDebug = false;

        /// <summary>
        /// Starts a fresh error report by deleting any old file and writing a single "[Error]"
        /// header line. It also resets the counter, so numbering restarts at 1 for each Run. Any
        /// I/O exception is logged and swallowed, and Run carries on regardless.
        /// </summary>
        private void InitErrorReport()
        {
            try
            {
                if (File.Exists(m_sOutputPath + m_sErrorFile))
                {
                    File.Delete(m_sOutputPath + m_sErrorFile);
                }
                // CreateText would truncate an existing file anyway, so the Delete above only
                // makes the old report disappear explicitly before the header is written.
                StreamWriter pWriter = File.CreateText(m_sOutputPath + m_sErrorFile);

                if (pWriter != null)
                {
                    pWriter.WriteLine("[Error]");
                    m_nErrorNo = 0;
                    pWriter.Close();
                }
            }
            catch (Exception ex)
            {
                CsDebug.LogException(ex, "Ignored", "GAddrMgr.InitErrorReport");
            }
        }
        /// <summary>
        /// Appends one numbered error line in two steps. First "Error." and the new counter value
        /// are written as text; then "=", the message and CRLF are appended as raw bytes. With
        /// messages "x" then "y", the file reads "[Error]", "Error.1=x", "Error.2=y", each on its
        /// own line. Exceptions are logged and swallowed, so a failing report never stops the
        /// caller.
        /// </summary>
        private void ReportError(string sError)
        {
            try
            {
                // The counter is incremented only once the file opens for append. If opening
                // fails, the exception skips the increment and that error is not counted.
                StreamWriter pWriter = File.AppendText(m_sOutputPath + m_sErrorFile);

                if (pWriter != null)
                {
                    m_nErrorNo++;
                    pWriter.Write("Error.");
                    pWriter.Write(m_nErrorNo);
                    pWriter.Close();
                }

                // The second half of the line is written through a separate append stream, after
                // the first writer has been closed. Writing in this order keeps "Error.N"
                // immediately in front of "=message" in the file.
                FileStream fs = File.Open(m_sOutputPath + m_sErrorFile, FileMode.Append, FileAccess.Write);
                if (fs != null)
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    if (bw != null)
                    {
                        // The message is encoded with Encoding.Default, the system's default code
                        // page, rather than the writer's encoding. Characters that code page
                        // cannot represent are replaced during GetBytes.
                        string sTemp = "=" + sError + "\r\n";
                        byte[] byteArray = Encoding.Default.GetBytes(sTemp);
                        bw.Write(byteArray);
                        bw.Close();
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                CsDebug.LogException(ex, "Ignored", "GAddrMgr.ReportError");
            }
        }
        /// <summary>
        /// Ends the report with "Error.Count=N" and a line break. N is the number of ReportError
        /// calls that got past opening the file since InitErrorReport. Run calls this on every
        /// path, including when neither mode matched.
        /// </summary>
        private void FiniErrorReport()
        {
            try
            {
                StreamWriter pWriter = File.AppendText(m_sOutputPath + m_sErrorFile);

                if (pWriter != null)
                {
                    pWriter.Write("Error.Count=");
                    pWriter.Write(m_nErrorNo);
                    pWriter.WriteLine("");
                    pWriter.Close();
                }
            }
            catch (Exception ex)
            {
                CsDebug.LogException(ex, "Ignored", "GAddrMgr.FiniErrorReport");
            }
        }
        /// <summary>
        /// Replaces the whole status file with the given message followed by CRLF, encoded in the
        /// default code page. Failures are logged and ignored, so status updates never interrupt
        /// loading or saving.
        /// </summary>
        private void ReportStatus(string sStatus)
        {
            try
            {
                // FileMode.Create truncates the file on each call, which keeps only the latest
                // status. FileShare.ReadWrite lets other handles open the file while it is being
                // rewritten.
                FileStream fs = File.Open(m_sOutputPath + m_sStatusFile, 
                    FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                if (fs != null)
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    if (bw != null)
                    {
                        string sTemp = sStatus + "\r\n";
                        byte[] byteArray = Encoding.Default.GetBytes(sTemp);
                        bw.Write(byteArray);
                        bw.Close();
                    }
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                CsDebug.LogException(ex, "Ignored", "GAddrMgr.ReportStatus");
            }
        }

        /// <summary>
        /// Update parameter list
        /// </summary>
        /// <param name="sParamFile">parameter list file path</param>
        /// <returns>
        /// true successful
        /// false failed
        /// </returns>
        public bool UpdateParams(string sParamFile)
        {
            // Copies every needed parameter out of the file into fields and configures the debug
            // logger from it. It returns false without changing any field if the file cannot be
            // loaded. It must run before Run, because every path and credential Run uses comes
            // from here.
            if (m_pParamFile.LoadFromFile(sParamFile))
            {
                m_sEmail = m_pParamFile.GetParam(GParamFile.GG_PARAM_EMAIL);
                m_sPassword = m_pParamFile.GetParam(GParamFile.GG_PARAM_PASSWORD);
                // Convert.ToInt32 turns a null string into 0, so a missing mode becomes 0. A
                // non-numeric value throws FormatException, which this method does not catch. The
                // same applies to the debug level and debug enable values below.
                m_nCurrMode = Convert.ToInt32(m_pParamFile.GetParam(GParamFile.GG_PARAM_MODE));
                m_sOutputFile = m_pParamFile.GetParam(GParamFile.GG_PARAM_OUPTUTFILE);
                m_sOutputPath = m_pParamFile.GetParam(GParamFile.GG_PARAM_OUTPUTPATH);
                m_sAppURL = m_pParamFile.GetParam(GParamFile.GG_PARAM_APPURL);
                m_sErrorFile = m_pParamFile.GetParam(GParamFile.GG_PARAM_ERRORFILE);
                m_sStatusFile = m_pParamFile.GetParam(GParamFile.GG_PARAM_STATUSFILE);

                m_sDebugPath = m_pParamFile.GetParam(GParamFile.GG_PARAM_DEBUGPATH);
                m_sDebugFile = m_pParamFile.GetParam(GParamFile.GG_PARAM_DEBUGFILE);
                m_nDebugLevel = Convert.ToInt32(m_pParamFile.GetParam(GParamFile.GG_PARAM_DEBUGLEVEL));
                // Any non-zero number enables the debug log. For example, "2" gives true, while
                // "0" or a missing value gives false.
                m_bEnableDebug = (Convert.ToInt32(m_pParamFile.GetParam(GParamFile.GG_PARAM_DEBUGENABLE)) != 0);

                // The logger is configured here, after the values are read, so log calls made
                // later by LoadFromCloud, SaveToCloud and the file methods go to the configured
                // location at the configured level.
                CsDebug.SetDebugFPath(m_sDebugPath);
                CsDebug.SetDebugFName(m_sDebugFile);
                CsDebug.SetDebugLogLevel(m_nDebugLevel);
                CsDebug.EnableDebugLog(m_bEnableDebug);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load Address Manager object from Google Contacts.
        /// </summary>
        /// <returns>
        /// true successful
        /// false failed
        /// </returns> 
        public bool LoadFromCloud()
        {
            // The list is cleared before validation. A failed or aborted load therefore leaves the
            // manager empty, or holding only the contacts read before the failure, rather than
            // holding stale data.
            ClearAll();
            // Both credentials must be non-empty before any network work starts. Otherwise one
            // error line is written and false is returned without creating the service.
            if (m_sEmail == null || m_sEmail.Length == 0 ||
                m_sPassword == null || m_sPassword.Length == 0)
            {
                ReportError("Invalid parameter(s). Either Google Account email or password is empty.");
                return false;
            }
            try
            {
                ReportStatus("Initializing Google Contacts Service...");
                CsDebug.LogMsg("Initializing Google Contacts Service.", "GAddrMgr.LoadFromCloud");
                m_pContactService = new ContactsService("PriteTia.GDataCommon");
                if (m_pContactService == null)
                {
                    CsDebug.LogError("Failed to initialize Google Contacts service. Return NULL pointer.", "GAddrMgr.LoadFromCloud");
                    return false;
                }
                CsDebug.LogMsg("Prepare Google Contacts group information.", "GAddrMgr.LoadFromCloud");
                m_GroupMgr.Email = m_sEmail;
                m_GroupMgr.Password = m_sPassword;
                // Groups are loaded before any contact is read, because LoadFromEntry resolves
                // each membership URI through this manager while building the Category string.
                m_GroupMgr.Initialize();
                ReportStatus("Checking Google user creditials");
                CsDebug.LogMsg("Checking Google account user creditials.", "GAddrMgr.LoadFromCloud");
                // Credentials are attached to the service here; the first Query below uses them.
                // An authentication failure surfaces as an exception caught by the handler below.
                m_pContactService.setUserCredentials(m_sEmail, m_sPassword);
                CsDebug.LogMsg("Google account user creditial checked successfully.", "GAddrMgr.LoadFromCloud");
                ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri(m_sEmail));
                ReportStatus("Performing Google Contacts queries...");
                CsDebug.LogMsg("Performing Google Contacts queries...", "GAddrMgr.LoadFromCloud");

                /* get all contacts from whole feed */
                ContactsFeed feed = m_pContactService.Query(query);
                // Pages through the whole contacts feed. Each pass loads every entry on the
                // current page, then follows NextChunk if there is one. The loop ends when there
                // is no next link, or when a fetched page is null or has no entries.
                while (feed != null && feed.Entries.Count > 0)
                {
                    foreach (ContactEntry pEntry in feed.Entries)
                    {
                        ReportStatus("Loading Google Contacts (" + pEntry.Title.Text + ")");
                        CsDebug.LogMsg("Loading Google Contacts information (" + pEntry.Title.Text + ")", "GAddrMgr.LoadFromCloud");
                        LoadFromEntry(pEntry);
                    }

                    if (feed.NextChunk != null)
                    {
                        ReportStatus("Query more Google Contacts entries...");
                        CsDebug.LogMsg("Query next chunk in Google Contacts feed (" + feed.NextChunk + ")", "GAddrRec.LoadFromCloud");
                        // The same query object is reused, with its Uri replaced by the next-page
                        // link, so each Query call fetches exactly the following page.
                        query.Uri = new Uri(feed.NextChunk);
                        feed = m_pContactService.Query(query);
                    }
                    else
                        feed = null;
                }
            }
            catch (Exception ex)
            {
                // When an exception wraps another, the inner message is reported, since it carries
                // the underlying cause. Either way the load aborts, returns false and keeps
                // whatever records were added before the failure.
                if (ex.InnerException == null)
                {
                    ReportError("(LoadFromCloud Error) " + ex.Message);
                    CsDebug.LogException(ex, "Aborted", "GAddrMgr.LoadFromCloud");
                }
                else
                {
                    ReportError("(LoadFromCloud Error) " + ex.InnerException.Message);
                    CsDebug.LogException(ex.InnerException, "Aborted", "GAddrMgr.LoadFromCloud");
                }
                return false;
            }
            finally
            {
                // The service is dropped on every exit, including success, failure and the early
                // returns inside the try. A later call to SaveToCloud must therefore create its
                // own service.
                if (m_pContactService != null)
                {
                    m_pContactService = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Load Google Contacts record from Google Contacts Entry object.
        /// </summary>
        /// <param name="entry">pointer to Google Contacts Entry object</param>
        /// <returns>
        /// true successful
        /// false failed
        /// </returns> 
        private bool LoadFromEntry(ContactEntry entry)
        {
            // Builds one GAddrRec from a contact entry and appends it to the list. Typed emails,
            // phones, addresses, IMs and websites are mapped into the record's numbered slots,
            // with fallbacks for unknown types. Group memberships are turned into a
            // comma-separated Category. The method has no try block, so an exception here ends the
            // whole LoadFromCloud loop.
            GAddrRec pRec = new GAddrRec();

            if (entry.Name != null)
            {
                pRec.FirstName = entry.Name.GivenName;
                pRec.LastName = entry.Name.FamilyName;
                pRec.DisplayName = entry.Name.FullName;
            }
            else
            {
                CsDebug.LogMsg("Contact Name structure doesn't exist.", "GAddrMgr.LoadFromEntry");
                // Without a structured name, the title is split on single spaces. "A B" gives
                // first A and last B. "A B C" gives first A, middle B and last C. "A B C D" gives
                // the same three parts, and D is kept only in DisplayName.
                string sName = entry.Title.Text;
                string[] strArray = sName.Split(' ');
                if (strArray.Length > 0)
                {
                    pRec.FirstName = strArray[0];
                }
                else
                {
                    pRec.FirstName = sName;
                }
                if (strArray.Length > 2)
                {
                    pRec.MiddleName = strArray[1];
                }
                if (strArray.Length == 2)
                {
                    pRec.LastName = strArray[1];
                }
                else if( strArray.Length > 2)
                {
                    pRec.LastName = strArray[2];
                }
                pRec.DisplayName = entry.Title.Text;
            }

            // The primary email, phone and IM are copied first. The typed loops below may then
            // fill the same record's other slots, and the primary email and phone are only
            // back-filled below when still empty.
            pRec.NickName = entry.Nickname;
            if (entry.PrimaryEmail != null)
            {
                pRec.PrimaryEmail = entry.PrimaryEmail.Address;
            }
            if (entry.PrimaryPhonenumber != null)
            {
                pRec.PrimaryPhone = entry.PrimaryPhonenumber.Value;
            }
            if (entry.PrimaryIMAddress != null)
            {
                pRec.PrimaryIM = entry.PrimaryIMAddress.Address;
            }

            // Each email goes to the home, work or other slot by its relation. Any unrecognised
            // relation is stored in the work slot. When two emails share a slot, the later one
            // wins if SetEmailByID overwrites it.
            if (entry.Emails != null && entry.Emails.Count > 0)
            {
                foreach (EMail pEmail in entry.Emails)
                {
                    if (pEmail.Rel == ContactsRelationships.IsHome)
                    {
                        pRec.SetEmailByID(GAddrRec.GADDR_EMAIL_HOME, pEmail.Address);
                    }
                    else if (pEmail.Rel == ContactsRelationships.IsWork)
                    {
                        pRec.SetEmailByID(GAddrRec.GADDR_EMAIL_WORK, pEmail.Address);
                    }
                    else if (pEmail.Rel == ContactsRelationships.IsOther)
                    {
                        pRec.SetEmailByID(GAddrRec.GADDR_EMAIL_OTHER, pEmail.Address);
                    }
                    else
                    {
                        pRec.SetEmailByID(GAddrRec.GADDR_EMAIL_WORK, pEmail.Address);
                    }
                }
                // If the entry marks no email as primary, the first email in the entry's list
                // becomes the record's primary email. This keeps PrimaryEmail non-empty whenever
                // the entry has at least one address.
                if (pRec.PrimaryEmail == null || pRec.PrimaryEmail.Length == 0)
                {
                    pRec.PrimaryEmail = entry.Emails[0].Address;
                }
            }

            // Phones map onto seven slots by relation, and unrecognised relations fall into the
            // other slot. The first number in the list fills PrimaryPhone when no primary number
            // is marked.
            if (entry.Phonenumbers != null && entry.Phonenumbers.Count > 0)
            {
                foreach (PhoneNumber pPhone in entry.Phonenumbers)
                {
                    if (pPhone.Rel == ContactsRelationships.IsHome)
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_HOME, pPhone.Value);
                    }
                    else if (pPhone.Rel == ContactsRelationships.IsWork)
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_WORK, pPhone.Value);
                    }
                    else if (pPhone.Rel == ContactsRelationships.IsOther)
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_OTHER, pPhone.Value);
                    }
                    else if (pPhone.Rel == ContactsRelationships.IsMobile)
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_MOBILE, pPhone.Value);
                    }
                    else if (pPhone.Rel == ContactsRelationships.IsHomeFax)
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_HOMEFAX, pPhone.Value);
                    }
                    else if (pPhone.Rel == ContactsRelationships.IsWorkFax)
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_WORKFAX, pPhone.Value);
                    }
                    else if (pPhone.Rel == ContactsRelationships.IsPager)
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_PAGER, pPhone.Value);
                    }
                    else
                    {
                        pRec.SetPhoneByID(GAddrRec.GADDR_PHONE_OTHER, pPhone.Value);
                    }
                }
                if (pRec.PrimaryPhone == null || pRec.PrimaryPhone.Length == 0)
                {
                    pRec.PrimaryPhone = entry.Phonenumbers[0].Value;
                }
            }

            // Each postal address is copied field by field into the home, work or other address
            // slot. Addresses with an unrecognised relation go to the work slot, as emails do.
            if (entry.PostalAddresses != null && entry.PostalAddresses.Count > 0)
            {
                foreach (StructuredPostalAddress pAddress in entry.PostalAddresses)
                {
                    if (pAddress.Rel == ContactsRelationships.IsHome)
                    {
                        pRec.SetStreetByID(GAddrRec.GADDR_ADDR_HOME, pAddress.Street);
                        pRec.SetCityByID(GAddrRec.GADDR_ADDR_HOME, pAddress.City);
                        pRec.SetPostalByID(GAddrRec.GADDR_ADDR_HOME, pAddress.Postcode);
                        pRec.SetStateByID(GAddrRec.GADDR_ADDR_HOME, pAddress.Region);
                        pRec.SetCountryByID(GAddrRec.GADDR_ADDR_HOME, pAddress.Country);
                        // When the entry has only a free-form formatted address and every
                        // structured part is null, that text is stored as the street. The address
                        // is still kept, just unsplit.
                        if (pAddress.Street == null && pAddress.City == null && pAddress.Postcode == null &&
                            pAddress.Region == null && pAddress.Country == null && pAddress.FormattedAddress != null)
                        {
                            pRec.SetStreetByID(GAddrRec.GADDR_ADDR_HOME, pAddress.FormattedAddress);
                        }
                    }
                    else if (pAddress.Rel == ContactsRelationships.IsWork)
                    {
                        pRec.SetStreetByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Street);
                        pRec.SetCityByID(GAddrRec.GADDR_ADDR_WORK, pAddress.City);
                        pRec.SetPostalByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Postcode);
                        pRec.SetStateByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Region);
                        pRec.SetCountryByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Country);
                        if (pAddress.Street == null && pAddress.City == null && pAddress.Postcode == null &&
                            pAddress.Region == null && pAddress.Country == null && pAddress.FormattedAddress != null)
                        {
                            pRec.SetStreetByID(GAddrRec.GADDR_ADDR_WORK, pAddress.FormattedAddress);
                        }
                    }
                    else if (pAddress.Rel == ContactsRelationships.IsOther)
                    {
                        pRec.SetStreetByID(GAddrRec.GADDR_ADDR_OTHER, pAddress.Street);
                        pRec.SetCityByID(GAddrRec.GADDR_ADDR_OTHER, pAddress.City);
                        pRec.SetPostalByID(GAddrRec.GADDR_ADDR_OTHER, pAddress.Postcode);
                        pRec.SetStateByID(GAddrRec.GADDR_ADDR_OTHER, pAddress.Region);
                        pRec.SetCountryByID(GAddrRec.GADDR_ADDR_OTHER, pAddress.Country);
                        if (pAddress.Street == null && pAddress.City == null && pAddress.Postcode == null &&
                            pAddress.Region == null && pAddress.Country == null && pAddress.FormattedAddress != null)
                        {
                            pRec.SetStreetByID(GAddrRec.GADDR_ADDR_OTHER, pAddress.FormattedAddress);
                        }
                    }
                    else
                    {
                        pRec.SetStreetByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Street);
                        pRec.SetCityByID(GAddrRec.GADDR_ADDR_WORK, pAddress.City);
                        pRec.SetPostalByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Postcode);
                        pRec.SetStateByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Region);
                        pRec.SetCountryByID(GAddrRec.GADDR_ADDR_WORK, pAddress.Country);
                        if (pAddress.Street == null && pAddress.City == null && pAddress.Postcode == null &&
                            pAddress.Region == null && pAddress.Country == null && pAddress.FormattedAddress != null)
                        {
                            pRec.SetStreetByID(GAddrRec.GADDR_ADDR_WORK, pAddress.FormattedAddress);
                        }
                    }
                }
            }

            // IM addresses map onto eight protocol slots. An IM whose protocol matches none of
            // them is not copied into the slots, although a primary IM still reached PrimaryIM
            // above.
            if (entry.IMs != null && entry.IMs.Count > 0)
            {
                foreach (IMAddress pIM in entry.IMs)
                {
                    if (pIM.Protocol == ContactsProtocols.IsAIM)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_AIM, pIM.Address);
                    }
                    else if (pIM.Protocol == ContactsProtocols.IsMSN)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_MSN, pIM.Address);
                    }
                    else if (pIM.Protocol == ContactsProtocols.IsSkype)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_SKYPE, pIM.Address);
                    }
                    else if (pIM.Protocol == ContactsProtocols.IsICQ)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_ICQ, pIM.Address);
                    }
                    else if (pIM.Protocol == ContactsProtocols.IsYahoo)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_YAHOO, pIM.Address);
                    }
                    else if (pIM.Protocol == ContactsProtocols.IsQQ)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_QQ, pIM.Address);
                    }
                    else if (pIM.Protocol == ContactsProtocols.IsGoogleTalk)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_GTALK, pIM.Address);
                    }
                    else if (pIM.Protocol == ContactsProtocols.IsJabber)
                    {
                        pRec.SetIMByID(GAddrRec.GADDR_IM_JABBER, pIM.Address);
                    }
                }
            }

            // Website relations are compared as literal strings. Any relation outside the six
            // listed ones, including a missing one, is stored in the other slot, which
            // UpdateEntryValue writes back with the relation "other".
            if (entry.Websites != null && entry.Websites.Count > 0)
            {
                foreach (Website pWeb in entry.Websites)
                {
                    if (pWeb.Rel == "work")
                    {
                        pRec.SetWebSiteByID(GAddrRec.GADDR_WEBSITE_WORK, pWeb.Href);
                    }
                    else if (pWeb.Rel == "home")
                    {
                        pRec.SetWebSiteByID(GAddrRec.GADDR_WEBSITE_HOME, pWeb.Href);
                    }
                    else if (pWeb.Rel == "home-page")
                    {
                        pRec.SetWebSiteByID(GAddrRec.GADDR_WEBSITE_HOMEPAGE, pWeb.Href);
                    }
                    else if (pWeb.Rel == "blog")
                    {
                        pRec.SetWebSiteByID(GAddrRec.GADDR_WEBSITE_BLOG, pWeb.Href);
                    }
                    else if (pWeb.Rel == "profile")
                    {
                        pRec.SetWebSiteByID(GAddrRec.GADDR_WEBSITE_PROFILE, pWeb.Href);
                    }
                    else if (pWeb.Rel == "ftp")
                    {
                        pRec.SetWebSiteByID(GAddrRec.GADDR_WEBSITE_FTP, pWeb.Href);
                    }
                    else
                    {
                        pRec.SetWebSiteByID(GAddrRec.GADDR_WEBSITE_OTHER, pWeb.Href);
                    }
                }
            }

            // Only the first organisation is used, for company name and job title. Any further
            // organisations on the entry are not copied.
            if (entry.Organizations != null && entry.Organizations.Count > 0)
            {
                pRec.CompanyName = entry.Organizations[0].Name;
                pRec.Title = entry.Organizations[0].Title;
            }

            // The entry id URI is saved as the record's key. GetEntryByRec later finds the
            // matching cloud entry by comparing this exact string, so records without it cannot be
            // updated or deleted.
            if (entry.Id != null && entry.Id.Uri != null)
            {
                pRec.URI = entry.Id.Uri.ToString();
            }

            if (entry.Content != null)
            {
                pRec.Note = entry.Content.Content;
            }

            //Load group memberships
            if (entry.GroupMembership != null && entry.GroupMembership.Count > 0)
            {
                // Builds Category by joining the titles of known groups with commas. Memberships
                // whose URI the group manager does not resolve are skipped. A comma is added after
                // a title whenever a later membership exists, so if the last membership is
                // unresolved the string ends in a comma; for example, groups "A", "B" and an
                // unresolved one give "A,B,".
                string sCategory = "";
                for (int i = 0; i < entry.GroupMembership.Count; i++)
                {
                    GroupEntry pGroup = m_GroupMgr.GetGroupByURI(entry.GroupMembership[i].HRef);
                    if (pGroup != null)
                    {
                        string sTitle = pGroup.Title.Text;
                        // Titles containing the "System Group" marker have their first 14
                        // characters removed, and the remainder is used as the category name.
                        if (sTitle.Contains("System Group"))
                        {
                            sTitle = sTitle.Substring(14);
                        }
                        sCategory += sTitle;
                        if (i + 1 < entry.GroupMembership.Count)
                        {
                            sCategory += ",";
                        }
                    }
                }
                pRec.Category = sCategory;
            }

            // The record is appended even when most fields stayed empty. Every entry on the
            // fetched pages therefore yields exactly one record, in feed order.
            AddRecord(pRec);
            return true;
        }

        /// <summary>
        /// Creates a new cloud contact from a record. It fills a fresh entry through
        /// UpdateEntryValue, inserts it into the feed, then attaches group memberships taken from
        /// the comma-separated Category. It returns false and reports the error if filling or
        /// inserting fails. It uses the live service, so it only works while SaveToCloud is
        /// running.
        /// </summary>
        private bool CreateEntryByRec(GAddrRec pRec, ContactsFeed feed)
        {
            try
            {
                ContactEntry pNewEntry = new ContactEntry();

                // The account email is used for both the author's name and email, and both
                // timestamps are set to the local current time, before the entry is sent.
                AtomPerson person = new AtomPerson(AtomPersonType.Author);
                person.Name = m_sEmail;
                person.Email = m_sEmail;
                pNewEntry.Authors.Add(person);

                pNewEntry.Published = System.DateTime.Now;
                pNewEntry.Updated = System.DateTime.Now;
                // A record with no usable email makes UpdateEntryValue return false. The contact
                // is then not inserted, and one error line is written for it.
                if (!UpdateEntryValue(pRec, ref pNewEntry))
                {
                    return false;
                }

                // Insert returns the entry as stored by the service. Memberships are edited on
                // that returned object rather than on the local one, so the Update calls below act
                // on the stored contact.
                ContactEntry pEntry = m_pContactService.Insert(feed, pNewEntry);

                //Update group membership
                if (pRec.Category != null && pRec.Category.Length > 0)
                {
                    string[] strArray = pRec.Category.Split(',');
                    if (strArray.Length > 0)
                    {
                        // Existing memberships on the stored entry are cleared first, so the
                        // groups listed in Category fully replace them. For example, Category
                        // "A,B" ends with exactly groups A and B, as long as both resolve.
                        pEntry.GroupMembership.Clear();

                        for (int i = 0; i < strArray.Length; i++)
                        {
                            GroupEntry pGroup = m_GroupMgr.GetGroupByTitle(strArray[i], true);
                            if (pGroup != null)
                            {
                                GroupMembership group = new GroupMembership();
                                group.HRef = pGroup.Id.Uri.ToString();
                                pEntry.GroupMembership.Add(group);
                                // Update is called once per added group rather than once after the
                                // loop. Each call sends the membership list built so far, and an
                                // exception part-way leaves the earlier groups already saved.
                                pEntry.Update();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                if (ex.InnerException == null)
                {
                    ReportError("(CreateEntryByRec Error) " + ex.Message);
                    CsDebug.LogException(ex, "Aborted", "GAddrMgr.CreateEntryByRec");
                }
                else
                {
                    ReportError("(CreateEntryByRec Error) " + ex.InnerException.Message);
                    CsDebug.LogException(ex.InnerException, "Aborted", "GAddrMgr.CreateEntryByRec");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the cloud entry whose id URI equals the record's URI by scanning the given first
        /// page and then fetching each following page. It returns the first match, or null when
        /// nothing matches, when either argument is null, or when a query throws.
        /// </summary>
        private ContactEntry GetEntryByRec(GAddrRec pRec, ContactsFeed pFeed)
        {
            if (pRec == null || pFeed == null)
            {
                return null;
            }

            try
            {
                // Each call starts from the first page passed in and re-queries every later page.
                // With P pages, a record near the end costs P - 1 extra queries, repeated for
                // every modified or deleted record.
                ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri(m_sEmail));

                /* get all contacts from whole feed */
                while (pFeed != null && pFeed.Entries.Count > 0)
                {
                    foreach (ContactEntry pEntry in pFeed.Entries)
                    {
                        // Matching is an exact, case-sensitive string comparison against the URI
                        // stored by LoadFromEntry. A record whose URI is null or empty never
                        // matches an entry that has an id.
                        if (pEntry.Id != null && pEntry.Id.Uri != null && pEntry.Id.Uri.ToString() == pRec.URI)
                        {
                            return pEntry;
                        }
                    }

                    if (pFeed.NextChunk != null)
                    {
                        query.Uri = new Uri(pFeed.NextChunk);
                        pFeed = m_pContactService.Query(query);
                    }
                    else
                        pFeed = null;
                }
            }
            catch (Exception ex)
            {
                if (ex.InnerException == null)
                {
                    ReportError("(GetEntryByRec Error)" + ex.Message);
                    CsDebug.LogException(ex, "Aborted", "GAddrMgr.GetEntryByRec");
                }
                else
                {
                    ReportError("(GetEntryByRec Error)" + ex.InnerException.Message);
                    CsDebug.LogException(ex.InnerException, "Aborted", "GAddrMgr.GetEntryByRec");
                }
            }

            return null;
        }

        /// <summary>
        /// Copies a record's names, emails, IMs, phones, organisation, addresses, websites and note
        /// onto a contact entry. SaveToCloud uses it for existing entries and CreateEntryByRec for
        /// new ones. It returns false if the record has no email at all, or if any step throws,
        /// after reporting the error.
        /// </summary>
        private bool UpdateEntryValue(GAddrRec pRec, ref ContactEntry entry)
        {
            if (pRec == null || entry == null)
            {
                return false;
            }

            try
            {
                // An empty display name is rebuilt as first name, a space and last name. The
                // record itself is changed, so "A" and "B" leave DisplayName "A B" on the record
                // as well.
                if (pRec.DisplayName == null || pRec.DisplayName.Length == 0)
                {
                    pRec.DisplayName = pRec.FirstName + " " + pRec.LastName;
                }
                entry.Title.Text = pRec.DisplayName;
                // New entries have no Name object yet, so one is created before the given, family
                // and full names are assigned.
                if (entry.Name == null)
                {
                    entry.Name = new Name();
                }
                
                entry.Name.GivenName = pRec.FirstName;
                entry.Name.FamilyName = pRec.LastName;
                entry.Name.FullName = pRec.DisplayName;

                entry.Nickname = pRec.NickName;

                // Tracks whether any email was supplied, either as primary or through one of the
                // three typed slots. If none was, the whole update is refused further below.
                bool bIsUpdated = false;

                // A primary email either updates the address already marked primary or is added as
                // a new primary email. The typed slots below then either reuse that same entry or
                // add further ones.
                if (pRec.PrimaryEmail != null && pRec.PrimaryEmail.Length > 0)
                {
                    if (entry.PrimaryEmail == null)
                    {
                        EMail pEmail = new EMail(pRec.PrimaryEmail);
                        pEmail.Primary = true;
                        entry.Emails.Add(pEmail);
                    }
                    else
                    {
                        entry.PrimaryEmail.Address = pRec.PrimaryEmail;
                    }
                    bIsUpdated = true;
                }

                string sValue = "";
                // Each typed slot either rewrites the first existing email with the same relation
                // or relabels an existing email with the same address; only when neither exists is
                // a new email added. Because both tests run per element in list order, an earlier
                // email with the same address is relabeled before a later one of the same type is
                // reached.
                if (pRec.GetEmailByID(GAddrRec.GADDR_EMAIL_HOME, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        // For example, with emails [x as work, y as home] and home value x, the
                        // first element has a different relation but the same address. It is
                        // relabeled home, and y keeps its home relation.
                        foreach (EMail pEmail in entry.Emails)
                        {
                            if (pEmail.Rel == ContactsRelationships.IsHome)
                            {
                                pEmail.Address = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pEmail.Address == sValue)
                            {
                                pEmail.Rel = ContactsRelationships.IsHome;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            EMail pEmail = new EMail(sValue);
                            pEmail.Rel = ContactsRelationships.IsHome;
                            entry.Emails.Add(pEmail);
                        }
                    }
                    // The flag is set whenever the slot lookup succeeds, even if the value it
                    // returned is empty. A present but empty slot therefore still counts as an
                    // email for the check below.
                    bIsUpdated = true;
                }

                sValue = "";
                if (pRec.GetEmailByID(GAddrRec.GADDR_EMAIL_WORK, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (EMail pEmail in entry.Emails)
                        {
                            if (pEmail.Rel == ContactsRelationships.IsWork)
                            {
                                pEmail.Address = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pEmail.Address == sValue)
                            {
                                pEmail.Rel = ContactsRelationships.IsWork;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            EMail pEmail = new EMail(sValue);
                            pEmail.Rel = ContactsRelationships.IsWork;
                            entry.Emails.Add(pEmail);
                        }
                    }
                    bIsUpdated = true;
                }

                sValue = "";
                if (pRec.GetEmailByID(GAddrRec.GADDR_EMAIL_OTHER, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (EMail pEmail in entry.Emails)
                        {
                            if (pEmail.Rel == ContactsRelationships.IsOther)
                            {
                                pEmail.Address = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pEmail.Address == sValue)
                            {
                                pEmail.Rel = ContactsRelationships.IsOther;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            EMail pEmail = new EMail(sValue);
                            pEmail.Rel = ContactsRelationships.IsOther;
                            entry.Emails.Add(pEmail);
                        }
                    }
                    bIsUpdated = true;
                }

                // Without any email the entry is not written, and the error names the record's
                // display name. SaveToCloud then skips its Update call, and CreateEntryByRec skips
                // its insert.
                if (!bIsUpdated)
                {
                    ReportError("(UpdateEntryValue Error) No email address: " + pRec.DisplayName);
                    return false;
                }

                // The primary IM is handled like the primary email: it updates the primary IM
                // address if one exists, or adds a new primary one.
                if (pRec.PrimaryIM != null && pRec.PrimaryIM.Length > 0 )
                {
                    if ( entry.PrimaryIMAddress == null )
                    {
                        IMAddress pIM = new IMAddress(pRec.PrimaryIM);
                        pIM.Primary = true;
                        entry.IMs.Add(pIM);
                    }
                    else
                    {
                        entry.PrimaryIMAddress.Address = pRec.PrimaryIM;
                    }
                }

                sValue = "";
                // Each IM protocol slot follows the same match-or-add pattern as emails. It first
                // looks for an entry with that protocol, then for one with the same address to
                // take over; otherwise it adds a new IM marked with the other relation. The two
                // ifs act as alternatives because each one breaks out of the loop.
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_AIM, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsAIM)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsAIM;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsAIM;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }
                sValue = "";
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_MSN, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsMSN)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsMSN;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsMSN;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }
                sValue = "";
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_ICQ, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsICQ)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsICQ;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsICQ;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }
                sValue = "";
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_QQ, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsQQ)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsQQ;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsQQ;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }
                sValue = "";
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_SKYPE, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsSkype)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsSkype;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsSkype;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }
                sValue = "";
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_GTALK, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsGoogleTalk)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsGoogleTalk;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsGoogleTalk;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }
                sValue = "";
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_JABBER, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsJabber)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsJabber;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsJabber;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }
                sValue = "";
                if (pRec.GetIMByID(GAddrRec.GADDR_IM_YAHOO, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (IMAddress pIM in entry.IMs)
                        {
                            if (pIM.Protocol == ContactsProtocols.IsYahoo)
                            {
                                bFound = true;
                                pIM.Address = sValue;
                                break;
                            }
                            if (pIM.Address == sValue)
                            {
                                bFound = true;
                                pIM.Protocol = ContactsProtocols.IsYahoo;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            IMAddress pIM = new IMAddress();
                            pIM.Protocol = ContactsProtocols.IsYahoo;
                            pIM.Address = sValue;
                            pIM.Rel = ContactsRelationships.IsOther;
                            entry.IMs.Add(pIM);
                        }
                    }
                }

                // A primary phone updates the number already marked primary or is added as a new
                // primary number with the other relation. Because that relation is other, the
                // other-phone step further below finds this number first, and when the record has
                // an other phone it writes that value over this one.
                if (pRec.PrimaryPhone != null && pRec.PrimaryPhone.Length > 0)
                {
                    if (entry.PrimaryPhonenumber == null)
                    {
                        PhoneNumber pNumber = new PhoneNumber(pRec.PrimaryPhone);
                        pNumber.Primary = true;
                        pNumber.Rel = ContactsRelationships.IsOther;
                        entry.Phonenumbers.Add(pNumber);
                    }
                    else
                    {
                        entry.PrimaryPhonenumber.Value = pRec.PrimaryPhone;
                    }
                }

                sValue = "";
                // Each phone slot repeats the email pattern. It rewrites the first number with the
                // same relation or relabels a number with the same value, in list order, and
                // otherwise adds a new number with that relation.
                if (pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_HOME, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (PhoneNumber pPhone in entry.Phonenumbers)
                        {
                            if (pPhone.Rel == ContactsRelationships.IsHome)
                            {
                                pPhone.Value = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pPhone.Value == sValue)
                            {
                                pPhone.Rel = ContactsRelationships.IsHome;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            PhoneNumber pPhone = new PhoneNumber(sValue);
                            pPhone.Rel = ContactsRelationships.IsHome;
                            entry.Phonenumbers.Add(pPhone);
                        }
                    }
                }

                sValue = "";
                if (pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_WORK, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (PhoneNumber pPhone in entry.Phonenumbers)
                        {
                            if (pPhone.Rel == ContactsRelationships.IsWork)
                            {
                                pPhone.Value = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pPhone.Value == sValue)
                            {
                                pPhone.Rel = ContactsRelationships.IsWork;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            PhoneNumber pPhone = new PhoneNumber(sValue);
                            pPhone.Rel = ContactsRelationships.IsWork;
                            entry.Phonenumbers.Add(pPhone);
                        }
                    }
                }

                sValue = "";
                if (pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_MOBILE, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (PhoneNumber pPhone in entry.Phonenumbers)
                        {
                            if (pPhone.Rel == ContactsRelationships.IsMobile)
                            {
                                pPhone.Value = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pPhone.Value == sValue)
                            {
                                pPhone.Rel = ContactsRelationships.IsMobile;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            PhoneNumber pPhone = new PhoneNumber(sValue);
                            pPhone.Rel = ContactsRelationships.IsMobile;
                            entry.Phonenumbers.Add(pPhone);
                        }
                    }
                }

                sValue = "";
                if (pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_HOMEFAX, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (PhoneNumber pPhone in entry.Phonenumbers)
                        {
                            if (pPhone.Rel == ContactsRelationships.IsHomeFax)
                            {
                                pPhone.Value = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pPhone.Value == sValue)
                            {
                                pPhone.Rel = ContactsRelationships.IsHomeFax;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            PhoneNumber pPhone = new PhoneNumber(sValue);
                            pPhone.Rel = ContactsRelationships.IsHomeFax;
                            entry.Phonenumbers.Add(pPhone);
                        }
                    }

                }
                sValue = "";
                if (pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_WORKFAX, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (PhoneNumber pPhone in entry.Phonenumbers)
                        {
                            if (pPhone.Rel == ContactsRelationships.IsWorkFax)
                            {
                                pPhone.Value = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pPhone.Value == sValue)
                            {
                                pPhone.Rel = ContactsRelationships.IsWorkFax;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            PhoneNumber pPhone = new PhoneNumber(sValue);
                            pPhone.Rel = ContactsRelationships.IsWorkFax;
                            entry.Phonenumbers.Add(pPhone);
                        }
                    }

                }
                sValue = "";
                if (pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_PAGER, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (PhoneNumber pPhone in entry.Phonenumbers)
                        {
                            if (pPhone.Rel == ContactsRelationships.IsPager)
                            {
                                pPhone.Value = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pPhone.Value == sValue)
                            {
                                pPhone.Rel = ContactsRelationships.IsPager;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            PhoneNumber pPhone = new PhoneNumber(sValue);
                            pPhone.Rel = ContactsRelationships.IsPager;
                            entry.Phonenumbers.Add(pPhone);
                        }
                    }

                }
                sValue = "";
                if (pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_OTHER, ref sValue, false))
                {
                    if (sValue != null && sValue.Length > 0)
                    {
                        bool bFound = false;
                        foreach (PhoneNumber pPhone in entry.Phonenumbers)
                        {
                            if (pPhone.Rel == ContactsRelationships.IsOther)
                            {
                                pPhone.Value = sValue;
                                bFound = true;
                                break;
                            }
                            else if (pPhone.Value == sValue)
                            {
                                pPhone.Rel = ContactsRelationships.IsOther;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            PhoneNumber pPhone = new PhoneNumber(sValue);
                            pPhone.Rel = ContactsRelationships.IsOther;
                            entry.Phonenumbers.Add(pPhone);
                        }
                    }
                }

                // Company name and job title share the first organisation. If the entry has none,
                // the company name creates one labelled work, and the title step below then finds
                // it and only sets its title.
                if (pRec.CompanyName != null && pRec.CompanyName.Length > 0)
                {
                    if (entry.Organizations == null || entry.Organizations.Count < 1)
                    {
                        Organization pOrg = new Organization();
                        pOrg.Label = ContactsRelationships.IsWork;
                        pOrg.Name = pRec.CompanyName;
                        entry.Organizations.Add(pOrg);
                    }
                    else
                    {
                        entry.Organizations[0].Name = pRec.CompanyName;
                    }
                }
                if (pRec.Title != null && pRec.Title.Length > 0)
                {
                    if (entry.Organizations == null || entry.Organizations.Count < 1)
                    {
                        Organization pOrg = new Organization();
                        pOrg.Label = ContactsRelationships.IsWork;
                        pOrg.Title = pRec.Title;
                        entry.Organizations.Add(pOrg);
                    }
                    else
                    {
                        entry.Organizations[0].Title = pRec.Title;
                    }
                }

                string sStreet, sCity, sPostal, sState, sCountry;

                sStreet = "";
                sCity = "";
                sPostal = "";
                sState = "";
                sCountry = "";
                // The lookups ignore their return values, so these local values stay empty for a
                // missing slot. The address is written only if at least one of the five parts is
                // non-empty.
                pRec.GetStreetByID(GAddrRec.GADDR_ADDR_HOME, ref sStreet, false);
                pRec.GetCityByID(GAddrRec.GADDR_ADDR_HOME, ref sCity, false);
                pRec.GetPostalByID(GAddrRec.GADDR_ADDR_HOME, ref sPostal, false);
                pRec.GetStateByID(GAddrRec.GADDR_ADDR_HOME, ref sState, false);
                pRec.GetCountryByID(GAddrRec.GADDR_ADDR_HOME, ref sCountry, false);
                if ((sStreet != null && sStreet.Length > 0) ||
                    (sCity != null && sCity.Length > 0) ||
                    (sPostal != null && sPostal.Length > 0) ||
                    (sState != null && sState.Length > 0) ||
                    (sCountry != null && sCountry.Length > 0))
                {
                    bool bFound = false;
                    // The first existing address with the home relation has all five parts
                    // overwritten, including parts that are empty in the record. Any formatted
                    // address it held is left unchanged.
                    foreach (StructuredPostalAddress pAddress in entry.PostalAddresses)
                    {
                        if (pAddress.Rel == ContactsRelationships.IsHome)
                        {
                            pAddress.Street = sStreet;
                            pAddress.City = sCity;
                            pAddress.Postcode = sPostal;
                            pAddress.Region = sState;
                            pAddress.Country = sCountry;
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        StructuredPostalAddress pAddress = new StructuredPostalAddress();
                        pAddress.Rel = ContactsRelationships.IsHome;
                        pAddress.Street = sStreet;
                        pAddress.City = sCity;
                        pAddress.Postcode = sPostal;
                        pAddress.Region = sState;
                        pAddress.Country = sCountry;
                        entry.PostalAddresses.Add(pAddress);
                    }
                }

                sStreet = "";
                sCity = "";
                sPostal = "";
                sState = "";
                sCountry = "";
                pRec.GetStreetByID(GAddrRec.GADDR_ADDR_WORK, ref sStreet, false);
                pRec.GetCityByID(GAddrRec.GADDR_ADDR_WORK, ref sCity, false);
                pRec.GetPostalByID(GAddrRec.GADDR_ADDR_WORK, ref sPostal, false);
                pRec.GetStateByID(GAddrRec.GADDR_ADDR_WORK, ref sState, false);
                pRec.GetCountryByID(GAddrRec.GADDR_ADDR_WORK, ref sCountry, false);

                if ((sStreet != null && sStreet.Length > 0) ||
                    (sCity != null && sCity.Length > 0) ||
                    (sPostal != null && sPostal.Length > 0) ||
                    (sState != null && sState.Length > 0) ||
                    (sCountry != null && sCountry.Length > 0))
                {
                    bool bFound = false;
                    foreach (StructuredPostalAddress pAddress in entry.PostalAddresses)
                    {
                        if (pAddress.Rel == ContactsRelationships.IsWork)
                        {
                            pAddress.Street = sStreet;
                            pAddress.City = sCity;
                            pAddress.Postcode = sPostal;
                            pAddress.Region = sState;
                            pAddress.Country = sCountry;
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        StructuredPostalAddress pAddress = new StructuredPostalAddress();
                        pAddress.Rel = ContactsRelationships.IsWork;
                        pAddress.Street = sStreet;
                        pAddress.City = sCity;
                        pAddress.Postcode = sPostal;
                        pAddress.Region = sState;
                        pAddress.Country = sCountry;
                        entry.PostalAddresses.Add(pAddress);
                    }
                }

                sStreet = "";
                sCity = "";
                sPostal = "";
                sState = "";
                sCountry = "";
                pRec.GetStreetByID(GAddrRec.GADDR_ADDR_OTHER, ref sStreet, false);
                pRec.GetCityByID(GAddrRec.GADDR_ADDR_OTHER, ref sCity, false);
                pRec.GetPostalByID(GAddrRec.GADDR_ADDR_OTHER, ref sPostal, false);
                pRec.GetStateByID(GAddrRec.GADDR_ADDR_OTHER, ref sState, false);
                pRec.GetCountryByID(GAddrRec.GADDR_ADDR_OTHER, ref sCountry, false);
                if ((sStreet != null && sStreet.Length > 0) ||
                    (sCity != null && sCity.Length > 0) ||
                    (sPostal != null && sPostal.Length > 0) ||
                    (sState != null && sState.Length > 0) ||
                    (sCountry != null && sCountry.Length > 0))
                {
                    bool bFound = false;
                    foreach (StructuredPostalAddress pAddress in entry.PostalAddresses)
                    {
                        if (pAddress.Rel == ContactsRelationships.IsOther)
                        {
                            pAddress.Street = sStreet;
                            pAddress.City = sCity;
                            pAddress.Postcode = sPostal;
                            pAddress.Region = sState;
                            pAddress.Country = sCountry;
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        StructuredPostalAddress pAddress = new StructuredPostalAddress();
                        pAddress.Rel = ContactsRelationships.IsOther;
                        pAddress.Street = sStreet;
                        pAddress.City = sCity;
                        pAddress.Postcode = sPostal;
                        pAddress.Region = sState;
                        pAddress.Country = sCountry;
                        entry.PostalAddresses.Add(pAddress);
                    }
                }

                // Websites follow the match-or-add pattern using literal relation strings. The
                // first website with the same relation gets the new link; otherwise one with the
                // same link is relabeled; otherwise a new website is added.
                sValue = "";
                pRec.GetWebSiteByID(GAddrRec.GADDR_WEBSITE_BLOG, ref sValue, false);
                if (sValue != null && sValue.Length > 0)
                {
                    bool bFound = false;
                    foreach (Website pWeb in entry.Websites)
                    {
                        if (pWeb.Rel == "blog")
                        {
                            pWeb.Href = sValue;
                            bFound = true;
                            break;
                        }
                        else if (pWeb.Href == sValue)
                        {
                            pWeb.Rel = "blog";
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        Website pWeb = new Website();
                        pWeb.Href = sValue;
                        pWeb.Rel = "blog";
                        entry.Websites.Add(pWeb);
                    }
                }
                sValue = "";
                pRec.GetWebSiteByID(GAddrRec.GADDR_WEBSITE_WORK, ref sValue, false);
                if (sValue != null && sValue.Length > 0)
                {
                    bool bFound = false;
                    foreach (Website pWeb in entry.Websites)
                    {
                        if (pWeb.Rel == "work")
                        {
                            pWeb.Href = sValue;
                            bFound = true;
                            break;
                        }
                        else if (pWeb.Href == sValue)
                        {
                            pWeb.Rel = "work";
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        Website pWeb = new Website();
                        pWeb.Href = sValue;
                        pWeb.Rel = "work";
                        entry.Websites.Add(pWeb);
                    }

                }
                sValue = "";
                pRec.GetWebSiteByID(GAddrRec.GADDR_WEBSITE_HOME, ref sValue, false);
                if (sValue != null && sValue.Length > 0)
                {
                    bool bFound = false;
                    foreach (Website pWeb in entry.Websites)
                    {
                        if (pWeb.Rel == "home")
                        {
                            pWeb.Href = sValue;
                            bFound = true;
                            break;
                        }
                        else if (pWeb.Href == sValue)
                        {
                            pWeb.Rel = "home";
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        Website pWeb = new Website();
                        pWeb.Href = sValue;
                        pWeb.Rel = "home";
                        entry.Websites.Add(pWeb);
                    }
                }
                sValue = "";
                pRec.GetWebSiteByID(GAddrRec.GADDR_WEBSITE_HOMEPAGE, ref sValue, false);
                if (sValue != null && sValue.Length > 0)
                {
                    bool bFound = false;
                    foreach (Website pWeb in entry.Websites)
                    {
                        if (pWeb.Rel == "home-page")
                        {
                            pWeb.Href = sValue;
                            bFound = true;
                            break;
                        }
                        else if (pWeb.Href == sValue)
                        {
                            pWeb.Rel = "home-page";
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        Website pWeb = new Website();
                        pWeb.Href = sValue;
                        pWeb.Rel = "home-page";
                        entry.Websites.Add(pWeb);
                    }
                }
                sValue = "";
                pRec.GetWebSiteByID(GAddrRec.GADDR_WEBSITE_PROFILE, ref sValue, false);
                if (sValue != null && sValue.Length > 0)
                {
                    bool bFound = false;
                    foreach (Website pWeb in entry.Websites)
                    {
                        if (pWeb.Rel == "profile")
                        {
                            pWeb.Href = sValue;
                            bFound = true;
                            break;
                        }
                        else if (pWeb.Href == sValue)
                        {
                            pWeb.Rel = "profile";
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        Website pWeb = new Website();
                        pWeb.Href = sValue;
                        pWeb.Rel = "profile";
                        entry.Websites.Add(pWeb);
                    }
                }
                sValue = "";
                pRec.GetWebSiteByID(GAddrRec.GADDR_WEBSITE_FTP, ref sValue, false);
                if (sValue != null && sValue.Length > 0)
                {
                    bool bFound = false;
                    foreach (Website pWeb in entry.Websites)
                    {
                        if (pWeb.Rel == "ftp")
                        {
                            pWeb.Href = sValue;
                            bFound = true;
                            break;
                        }
                        else if (pWeb.Href == sValue)
                        {
                            pWeb.Rel = "ftp";
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        Website pWeb = new Website();
                        pWeb.Href = sValue;
                        pWeb.Rel = "ftp";
                        entry.Websites.Add(pWeb);
                    }
                }
                sValue = "";
                // The other slot is written back with the literal relation "other". A website that
                // LoadFromEntry put here because of an unknown relation therefore returns to the
                // cloud under "other" rather than its original relation.
                pRec.GetWebSiteByID(GAddrRec.GADDR_WEBSITE_OTHER, ref sValue, false);
                if (sValue != null && sValue.Length > 0)
                {
                    bool bFound = false;
                    foreach (Website pWeb in entry.Websites)
                    {
                        if (pWeb.Rel == "other")
                        {
                            pWeb.Href = sValue;
                            bFound = true;
                            break;
                        }
                        else if (pWeb.Href == sValue)
                        {
                            pWeb.Rel = "other";
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        Website pWeb = new Website();
                        pWeb.Href = sValue;
                        pWeb.Rel = "other";
                        entry.Websites.Add(pWeb);
                    }
                }

                // The note replaces the entry's content only when non-empty. An empty note leaves
                // any existing content in place.
                if (pRec.Note != null && pRec.Note.Length > 0)
                {
                    entry.Content.Content = pRec.Note;
                }

            }
            catch (Exception ex)
            {
                // Any exception thrown part-way leaves the entry partly changed. Returning false
                // keeps SaveToCloud from sending it and CreateEntryByRec from inserting it.
                if (ex.InnerException == null)
                {
                    ReportError("(UpdateEntryValue Error) " + ex.Message);
                    CsDebug.LogException(ex, "Aborted", "GAddrMgr.UpdateEntryValue");
                }
                else
                {
                    ReportError("(UpdateEntryValue Error) " + ex.InnerException.Message);
                    CsDebug.LogException(ex.InnerException, "Aborted", "GAddrMgr.UpdateEntryValue");
                }
                return false;
            }

            return true;
        }
        /// <summary>
        /// Rewrite Google contacts
        /// </summary>
        /// <returns></returns>
        public bool SaveToCloud()
        {
            // Pushes the loaded records to the account. It opens a service, loads groups, fetches
            // the first contacts page, then processes each record by type and status. Failures on
            // single updates or deletes are reported and skipped. A failure outside those, such as
            // authentication or the first query, aborts the whole save and returns false.
            try
            {
                CsDebug.LogMsg("Create Google Contacts Service object.", "GAddrMgr.SaveToCloud");
                m_pContactService = new ContactsService("PriteTia.GDataCommon");
                if (m_pContactService == null)
                {
                    CsDebug.LogError("Create Google Contacts Service failed. NULL pointer returned.", "GAddrMgr.SaveToCloud");
                    return false;
                }
                // Unlike LoadFromCloud, no check for empty credentials happens here. Missing
                // values surface as exceptions from the group manager or the service, and the
                // handler below reports them.
                m_GroupMgr.Email = m_sEmail;
                m_GroupMgr.Password = m_sPassword;
                m_GroupMgr.Initialize();

                CsDebug.LogMsg("Checking Google account credentials.", "GAddrMgr.SaveToCloud");
                m_pContactService.setUserCredentials(m_sEmail, m_sPassword);

                CsDebug.LogMsg("Perform Google Contacts queries.", "GAddrMgr.SaveToCloud");
                ContactsQuery query = new ContactsQuery(ContactsQuery.CreateContactsUri(m_sEmail));
                // Only this first page is fetched up front. GetEntryByRec pages onward from it on
                // each lookup, and CreateEntryByRec inserts into it.
                ContactsFeed feed = m_pContactService.Query(query);
                ContactEntry pEntry = null;

                CsDebug.LogMsg("Updating Google Contacts records.", "GAddrMgr.SaveToCloud");
                // Records are processed in list order. Write records with a status other than new
                // or modified are skipped, as are records of any other type.
                for (int i = 0; i < Count; i++)
                {
                    GAddrRec pRec = GetRecord(i);
                    if (pRec.Type == GCommData.GG_RECTYPE_WRITE)
                    {
                        if (pRec.Status == GCommData.GG_STATUS_NEW)
                        {
                            CsDebug.LogMsg("Create new record (" + pRec.DisplayName + ")", "GAddrMgr.SaveToCloud");
                            // The result of creation is not checked. A failed create has already
                            // written its own error line, and the loop continues with the next
                            // record.
                            CreateEntryByRec(pRec, feed);
                        }
                        else if (pRec.Status == GCommData.GG_STATUS_MODIFIED)
                        {
                            CsDebug.LogMsg("Update existed record (" + pRec.DisplayName + ")", "GAddrMgr.SaveToCloud");
                            // A modified record must be found by URI first. If it is not found,
                            // only a debug message is logged, no error line is written, and the
                            // record is skipped.
                            pEntry = GetEntryByRec(pRec, feed);
                            if (pEntry != null)
                            {
                                CsDebug.LogMsg("Record found in Google Contacts.", "GAddrMgr.SaveToCloud");
                                try
                                {
                                    // The entry is sent only if UpdateEntryValue succeeds. An
                                    // exception from Update is caught here, so one failed contact
                                    // does not stop the rest.
                                    if (UpdateEntryValue(pRec, ref pEntry))
                                    {
                                        pEntry.Update();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (ex.InnerException == null)
                                    {
                                        ReportError("(UpdateEntry Error) " + ex.Message);
                                        CsDebug.LogException(ex, "Ignored", "GAddrMgr.SaveToCloud.UpdateEntry");
                                    }
                                    else
                                    {
                                        ReportError("(UpdateEntry Error) " + ex.InnerException.Message);
                                        CsDebug.LogException(ex.InnerException, "Ignored", "GAddrMgr.SaveToCloud.UpdateEntry");
                                    }
                                }
                            }
                            else
                            {
                                CsDebug.LogMsg("Record not found in Google Contacts.", "GAddrMgr.SaveToCloud");
                            }
                        }
                    }
                    else if (pRec.Type == GCommData.GG_RECTYPE_DEL)
                    {
                        CsDebug.LogMsg("Delete existed record (" + pRec.DisplayName + ")", "GAddrMgr.SaveToCloud");
                        // Deletions also locate the entry by URI. A record that is not found is
                        // skipped silently apart from a debug message.
                        pEntry = GetEntryByRec(pRec, feed);
                        if (pEntry != null)
                        {
                            CsDebug.LogMsg("Record found in Google Contacts.", "GAddrMgr.SaveToCloud");
                            try
                            {
                                // Delete acts on the live entry returned by the lookup. A failure
                                // is reported and ignored, so later records are still processed.
                                pEntry.Delete();
                            }
                            catch (Exception ex)
                            {
                                if (ex.InnerException == null)
                                {
                                    ReportError("(DeleteEntry Error) " + ex.Message);
                                    CsDebug.LogException(ex, "Ignored", "GAddrMgr.SaveToCloud.DeleteEntry");
                                }
                                else
                                {
                                    ReportError("(DeleteEntry Error) " + ex.InnerException.Message);
                                    CsDebug.LogException(ex.InnerException, "Ignored", "GAddrMgr.SaveToCloud.DeleteEntry");
                                }
                            }
                        }
                        else
                        {
                            CsDebug.LogMsg("Record not found in Google Contacts.", "GAddrMgr.SaveToCloud");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This handler sees only failures outside the per-record handlers, such as group
                // loading, credentials, the first query or an exception thrown inside
                // CreateEntryByRec's own error handling. It returns false, although earlier
                // records may already have been written.
                if (ex.InnerException == null)
                {
                    ReportError("(SaveToCloud Error) " + ex.Message);
                    CsDebug.LogException(ex, "Aborted", "GAddrMgr.SaveToCloud");
                }
                else
                {
                    ReportError("(SaveToCloud Error) " + ex.InnerException.Message);
                    CsDebug.LogException(ex, "Aborted", "GAddrMgr.SaveToCloud");
                }
                return false;
            }
            finally
            {
                // The service is released on every exit. CreateEntryByRec and GetEntryByRec rely
                // on it, so they must not be called once this method has returned.
                m_pContactService = null;
            }
            return true;
        }

        /// <summary>
        /// Perform either reading from getting or writing to Google Contacts,
        /// which is decided by running mode. 
        /// </summary>
        /// <returns>
        /// true successful
        /// false failed
        /// </returns>
        public bool Run()
        {
            // Runs one complete transfer in the configured mode and returns true only if both
            // halves succeed. Read mode loads from the cloud and then saves the file; write mode
            // loads the file and then saves to the cloud. The error report is opened first and
            // closed last in both cases.
            bool retVal = false;

            CsDebug.LogMsg("PriteTia Google Contacts Utility starts running.", "GAddrMgr.Run");

            // The error file is recreated before any work begins, so failures from either
            // direction, including the empty-credential check in LoadFromCloud, are numbered from
            // 1.
            InitErrorReport();
            // Read mode writes the fetched contacts to the output path plus the output file name.
            // Nothing is saved if loading fails, so an old output file stays as it was.
            if (m_nCurrMode == GParamFile.GG_PARAM_MODE_READ)
            {
                CsDebug.LogMsg("PriteTia Google Contacts Utility is running in READ mode.", "GAddrMgr.Run");
                if (LoadFromCloud())
                {
                    CsDebug.LogMsg("Load Google Contacts information from cloud successfully.", "GAddrMgr.Run");
                    if (SaveToFile(m_sOutputPath + m_sOutputFile))
                    {
                        CsDebug.LogMsg("Save Google Contacts information to file successfully.", "GAddrMgr.Run");
                        retVal = true;
                    }
                    else
                    {
                        CsDebug.LogError("Failed to save Google Contacts information to file.", "GAddrMgr.Run");
                    }
                }
                else
                {
                    CsDebug.LogError("Failed to load Google Contacts information from Cloud.", "GAddrMgr.Run");
                }
            }
            else if (m_nCurrMode == GParamFile.GG_PARAM_MODE_WRITE)
            {
                CsDebug.LogMsg("PriteTia Google Contacts Utility is running in WRITE mode.", "GAddrMgr.Run");
                // Write mode reads from the same output file name that read mode produces, so a
                // read run followed by a write run sends back the records it stored.
                if (LoadFromFile(m_sOutputPath + m_sOutputFile))
                {
                    CsDebug.LogMsg("Load Google Contacts information from file successfully.", "GAddrMgr.Run");
                    if (SaveToCloud())
                    {
                        CsDebug.LogMsg("Save Google Contacts information to cloud successfully.", "GAddrMgr.Run");
                        retVal = true;
                    }
                    else
                    {
                        CsDebug.LogError("Failed to save Google Contacts information to cloud.", "GAddrMgr.Run");
                    }
                }
                else
                {
                    CsDebug.LogError("Failed to load Google Contacts information from local file.", "GAddrMgr.Run");
                }
            }
            CsDebug.LogMsg("PriteTia Google Contacts Utility starts exiting.", "GAddrMgr.Run");
            // The count line is written even when neither mode matched. In that case the report
            // contains only the header and "Error.Count=0".
            FiniErrorReport();
            return retVal;
        }

        /// <summary>
        /// Append a Google Contact record
        /// </summary>
        /// <param name="rec">
        /// pointer to a Google Contact record
        /// </param>
        /// <returns>
        /// return the pointer to the record added
        /// </returns>
        public GAddrRec AddRecord(GAddrRec rec)
        {
            // The record is stored by reference and the same object is returned, so a caller
            // changing the returned record changes the stored one.
            m_alData.Add(rec);
            return (GAddrRec)m_alData[m_alData.Count - 1];
        }

        /// <summary>
        /// Delete a Google Contact record
        /// </summary>
        /// <param name="nIndex">position of the record to be deleted</param>
        /// <returns>
        /// true successful
        /// false failed
        /// </returns>
        public bool DelRecord(int nIndex)
        {
            // Out-of-range indexes, including negative ones, are refused with false and the list
            // is left unchanged. On success, later records move down one position.
            if (nIndex >= 0 && nIndex < m_alData.Count)
            {
                m_alData.RemoveAt(nIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the number of Google Contact records
        /// </summary>
        /// <returns>
        /// return the number of Google Contact records
        /// </returns>
        public int Count
        {
            // Reflects the list as it is now. SaveToCloud reads it on every pass of its loop, so
            // it must not change while that loop runs.
            get { return m_alData.Count; }
        }

        /// <summary>
        /// Get a Google Contact record by position
        /// </summary>
        /// <param name="nIndex">position of the record</param>
        /// <returns>
        /// return the pointer to the record, if found, otherwise return NULL.
        /// </returns>
        public GAddrRec GetRecord(int nIndex)
        {
            // Returns null for any index outside 0 to Count - 1 instead of throwing. Inside that
            // range it returns the stored object itself.
            if (nIndex >= 0 && nIndex < m_alData.Count)
            {
                return (GAddrRec)m_alData[nIndex];
            }
            return null;
        }

        /// <summary>
        /// Load Google Contact records from a file
        /// </summary>
        /// <param name="sFile">file path</param>
        /// <returns>
        /// true successful
        /// false failed
        /// </returns>
        public bool LoadFromFile(string sFile)
        {
            // The list is cleared before the open is attempted. If the file cannot be opened,
            // false is returned and the manager is left empty.
            m_alData.Clear();

            if (m_pFile.Open(sFile, CsBinFile.OPEN_MODE_READ))
            {
                int i;

                int nCount = 0;
                // The file starts with a 32-bit record count, followed by that many records, each
                // read by GAddrRec.ReadFromFile. A count of 0 gives an empty list and still
                // returns true.
                m_pFile.ReadInt32(ref nCount);

                /* Load Google Contact records from file */
                for (i = 0; i < nCount; i++)
                {
                    GAddrRec rec = new GAddrRec();
                    // Each record reads its own fields from the shared file in order. The layout
                    // must match GAddrRec.SaveToFile exactly for the records that follow to line
                    // up.
                    rec.ReadFromFile(m_pFile);
                    AddRecord(rec);
                }
                m_pFile.Close();

                return true;
            }
            else
            {
                CsDebug.LogError("Failed to open file for reading: " + sFile, "GAddrMgr.LoadFromFile");
            }
            return false;
        }

        /// <summary>
        /// Save Google Contact records to a file
        /// </summary>
        /// <param name="sFile">file path</param>
        /// <returns>
        /// true successful
        /// false failed
        /// </returns>
        public bool SaveToFile(string sFile)
        {
            // Writes the count followed by each record, the same layout LoadFromFile expects. It
            // returns false after logging if the file cannot be opened, and nothing is written in
            // that case.
            if (m_pFile.Open(sFile, CsBinFile.OPEN_MODE_WRITE))
            {
                int i;
                // The count is taken once, before writing, so it equals the number of records
                // written as long as no stored entry is null.
                int nCount = m_alData.Count;

                /* Save Google Contact records to file */
                m_pFile.WriteInt32(nCount);
                for (i = 0; i < nCount; i++)
                {
                    GAddrRec rec = GetRecord(i);
                    if (rec != null)
                    {
                        rec.SaveToFile(m_pFile);
                    }
                }
                m_pFile.Close();

                return true;
            }
            else
            {
                CsDebug.LogError("Failed to open file for writing: " + sFile, "GAddrMgr.LoadFromFile");
            }
            return false;
        }

        /// <summary>
        /// Clear all Google Contact records
        /// </summary>
        public void ClearAll()
        {
            // Empties the record list only. The parameters, error counter and group manager are
            // not touched.
            m_alData.Clear();
        }
    }
}
