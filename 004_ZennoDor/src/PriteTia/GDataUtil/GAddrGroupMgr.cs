using System;

namespace PriteTia.GDataUtil
{
    /// <summary>
    /// Holds one account's groups feed, fetched by Initialize. Every lookup and insert returns null
    /// until Initialize has succeeded.
    /// </summary>
    public class GAddrGroupMgr
    {
        /// <summary>
        /// Query to get all the groups for a user
        /// </summary>
        private Google.GData.Contacts.GroupsQuery m_query;
        /// <summary>
        /// Contact service handle
        /// </summary>
        private Google.GData.Contacts.ContactsService m_service;
        /// <summary>
        /// Feed with all the user's groups
        /// </summary>
        private Google.GData.Contacts.GroupsFeed m_feed;

        /// <summary>
        /// User account name e-mail
        /// </summary>
        private string m_sEmail;

        public string Email
        {
            get
            {
                return m_sEmail;
            }
            set
            {
                m_sEmail = value;
            }
        }

        /// <summary>
        /// User account password
        /// </summary>
        private string m_sPassword;

        public string Password
        {
            get
            {
                return m_sPassword;
            }
            set
            {
                m_sPassword = value;
            }
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public GAddrGroupMgr()
        {
            m_query = null;
            m_service = null;
            m_feed = null;
            m_sEmail = null;
            m_sPassword = null;
        }

        /// <summary>
        /// Authenticate and build the feed with a user's groups
        /// </summary>
        /// <returns>true or false</returns>
        public bool Initialize()
        {
            // Only null is refused here. An empty email or password passes this check and fails
            // later, when the service is used.
            if (m_sEmail == null || m_sPassword == null)
                return false;

            try
            {
                // The groups URI is built from the account email, so Email must be set before this
                // call.
                m_query = new Google.GData.Contacts.GroupsQuery(Google.GData.Contacts.GroupsQuery.CreateGroupsUri(m_sEmail));

                // Instantiate a service object.
                m_service = new Google.GData.Contacts.ContactsService("PriteTia.GDataCommon");

                // Provide login credentials to the service. May throw exceptions.
                m_service.setUserCredentials(m_sEmail, m_sPassword);

                // Retrieve the feed.
                m_feed = m_service.Query(m_query);
            }
            catch (Exception ex)
            {
                // The inner exception is logged when there is one, because it holds the underlying
                // cause rather than the wrapper.
                if (ex.InnerException == null)
                    Common.CsDebug.LogException(ex, "Aborted", "GAddrGroupMgr.Initialize");
                else
                    Common.CsDebug.LogException(ex.InnerException, "Aborted", "GAddrGroupMgr.Initialize");

                // If anything before the query fails, m_feed keeps its earlier value. A failed
                // first call therefore leaves every lookup returning null.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Add a new group
        /// </summary>
        /// <param name="sGroupTitle">the name of the group</param>
        /// <returns>the new GroupEntry</returns>
        public Google.GData.Contacts.GroupEntry AddGroupByTitle(string sGroupTitle)
        {
            if (m_feed == null)
                return null;

            Google.GData.Contacts.GroupEntry group = new Google.GData.Contacts.GroupEntry();

            group.Title.Text = sGroupTitle;

            try
            {
                // The returned entry is the one created by the server. Its Id is what a contact's
                // group membership refers to.
                return m_feed.Insert(group);
            }
            catch (Exception ex)
            {
                if (ex.InnerException == null)
                    Common.CsDebug.LogException(ex, "Ignored", "GAddrGroupMgr.AddGroupByTitle");
                else
                    Common.CsDebug.LogException(ex.InnerException, "Ignored", "GAddrGroupMgr.AddGroupByTitle");
            }
            
            // Null means the insert threw or Initialize never succeeded. Callers treat it as "no
            // group" and skip it.
            return null;
        }

        /// <summary>
        /// Search feed for a GroupEntry with a specified title
        /// </summary>
        /// <param name="sGroupTitle">the name to search</param>
        /// <param name="bAdd">bool do I add it if it doesn't exist?</param>
        /// <returns>matching GroupEntry</returns>
        public Google.GData.Contacts.GroupEntry GetGroupByTitle(string sGroupTitle, bool bAdd)
        {
            if (m_feed == null)
                return null;

            foreach (Google.GData.Contacts.GroupEntry aEntry in m_feed.Entries)
            {
                // Exact, case-sensitive title match. If titles repeat, the first entry in feed
                // order wins.
                if (aEntry.Title.Text == sGroupTitle)
                    return aEntry;
            }

            // The group is created only when no entry in the loaded feed has this title.
            if (bAdd)
                return AddGroupByTitle(sGroupTitle);

            return null;
        }

        /// <summary>
        /// Search feed for a GroupEntry with a specified URI
        /// </summary>
        /// <param name="sURI">the URI to search</param>
        /// <returns>matching GroupEntry</returns>
        public Google.GData.Contacts.GroupEntry GetGroupByURI(string sURI)
        {
            if (m_feed == null)
                return null;

            foreach (Google.GData.Contacts.GroupEntry aEntry in m_feed.Entries)
            {
                // The whole Id URI text is compared. A membership HRef must match it character for
                // character.
                if (aEntry.Id.Uri.ToString() == sURI)
                    return aEntry;
            }

            return null;
        }

        private bool LoadGroups_()
        {
            return true;
        }
    }
}
