using System;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using PriteTia.GDataUtil;
using Xunit;

namespace BackEnd.Tests
{
    public class GAddrTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder and store. Field
        /// initializers run in order, so GDATA_STORE is already set when the service below is
        /// built.
        /// </summary>
        private readonly Folder m_pFolder = new Folder();
        private readonly ContactsService m_pService = new ContactsService("BackEnd.Tests");

        public GAddrTests()
        {
            m_pService.setUserCredentials(Folder.Email, "secret");
        }

        // Runs GAddrUtil's manager as Main joins it, then loads the records file that it leaves
        private GAddrMgr Run(int nMode, params string[] pPairs)
        {
            GAddrMgr pMgr = new GAddrMgr();
            pMgr.UpdateParams(m_pFolder.Params(nMode, pPairs));
            pMgr.Run();

            // A second manager reads the file back, so the asserts see what the run wrote rather
            // than its in-memory state.
            GAddrMgr pFile = new GAddrMgr();
            pFile.LoadFromFile(m_pFolder.Path + "records.bin");
            return pFile;
        }

        // Writes the records file that a WRITE reads, as the desktop application does
        private void Save(params GAddrRec[] pRecs)
        {
            GAddrMgr pFile = new GAddrMgr();
            foreach (GAddrRec pRec in pRecs)
            {
                pFile.AddRecord(pRec);
            }
            pFile.SaveToFile(m_pFolder.Path + "records.bin");
        }

        private static GAddrRec NewRec(string sFirst, string sLast, string sEmail, string sCategory)
        {
            GAddrRec pRec = new GAddrRec();
            // WRITE with NEW inserts the contact when a WRITE run processes it.
            pRec.Type = GCommData.GG_RECTYPE_WRITE;
            pRec.Status = GCommData.GG_STATUS_NEW;
            pRec.FirstName = sFirst;
            pRec.LastName = sLast;
            pRec.PrimaryEmail = sEmail;
            pRec.Category = sCategory;
            return pRec;
        }

        private GAddrRec Find(GAddrMgr pFile, string sFirst)
        {
            // Returns the first record with that first name, or null when there is none.
            for (int i = 0; i < pFile.Count; i++)
            {
                if (pFile.GetRecord(i).FirstName == sFirst)
                {
                    return pFile.GetRecord(i);
                }
            }
            return null;
        }

        // Puts a contact straight into the account, as another client would
        private ContactEntry Seed(string sTitle)
        {
            ContactEntry pEntry = new ContactEntry();
            pEntry.Title.Text = sTitle;
            ContactsQuery pQuery = new ContactsQuery(ContactsQuery.CreateContactsUri(Folder.Email));
            // Insert goes through the contacts feed of the account, queried first.
            return m_pService.Insert(m_pService.Query(pQuery), pEntry);
        }

        [Fact]
        public void ReadWritesContactsWithTheirGroups()
        {
            GroupsFeed pGroups = m_pService.Query(new GroupsQuery(GroupsQuery.CreateGroupsUri(Folder.Email)));
            GroupEntry pGroup = new GroupEntry();
            pGroup.Title.Text = "Friends";
            pGroups.Insert(pGroup);

            ContactEntry pEntry = Seed("Ann Lee");
            pEntry.Name = new Name();
            pEntry.Name.GivenName = "Ann";
            pEntry.Name.FamilyName = "Lee";
            pEntry.Name.FullName = "Ann Lee";
            EMail pEmail = new EMail("ann@example.com");
            pEmail.Rel = ContactsRelationships.IsHome;
            pEntry.Emails.Add(pEmail);
            PhoneNumber pPhone = new PhoneNumber("555-0100");
            pPhone.Rel = ContactsRelationships.IsMobile;
            pEntry.Phonenumbers.Add(pPhone);
            GroupMembership pMember = new GroupMembership();
            // Membership names the group by its Id URI. A read must turn that back into the
            // Category "Friends".
            pMember.HRef = pGroup.Id.Uri.ToString();
            pEntry.GroupMembership.Add(pMember);
            pEntry.Update();

            GAddrMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            Assert.Equal(1, pFile.Count);
            GAddrRec pRec = pFile.GetRecord(0);
            Assert.Equal("Ann", pRec.FirstName);
            Assert.Equal("Lee", pRec.LastName);
            Assert.Equal("ann@example.com", pRec.PrimaryEmail);
            // sValue is shared by both lookups through ref, so each assert checks the latest
            // value.
            string sValue = null;
            Assert.True(pRec.GetEmailByID(GAddrRec.GADDR_EMAIL_HOME, ref sValue, false));
            Assert.Equal("ann@example.com", sValue);
            Assert.True(pRec.GetPhoneByID(GAddrRec.GADDR_PHONE_MOBILE, ref sValue, false));
            Assert.Equal("555-0100", sValue);
            Assert.Equal("Friends", pRec.Category);
            Assert.Equal(pEntry.Id.Uri.ToString(), pRec.URI);
            Assert.Contains("Error.Count=0", m_pFolder.Text("error.txt"));
        }

        [Fact]
        public void WriteInsertsUpdatesAndDeletes()
        {
            // Category holds group names separated by commas. Null means no group.
            Save(NewRec("Ann", "Lee", "ann@example.com", "Friends,Work"), NewRec("Bob", "Stone", "bob@example.com", null));
            Run(GParamFile.GG_PARAM_MODE_WRITE);
            GAddrMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);
            Assert.Equal(2, pFile.Count);
            GAddrRec pAnn = Find(pFile, "Ann");
            GAddrRec pBob = Find(pFile, "Bob");
            Assert.Equal("Friends,Work", pAnn.Category);

            // Records from a read are marked WRITE/MODIFIED to update, or DEL to delete.
            // PrimaryEmail is untouched and must survive the update.
            pAnn.Type = GCommData.GG_RECTYPE_WRITE;
            pAnn.Status = GCommData.GG_STATUS_MODIFIED;
            pAnn.LastName = "Park";
            pAnn.CompanyName = "Acme";
            pBob.Type = GCommData.GG_RECTYPE_DEL;
            Save(pAnn, pBob);
            Run(GParamFile.GG_PARAM_MODE_WRITE);
            pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            Assert.Equal(1, pFile.Count);
            Assert.Equal("Park", pFile.GetRecord(0).LastName);
            Assert.Equal("Acme", pFile.GetRecord(0).CompanyName);
            Assert.Equal("ann@example.com", pFile.GetRecord(0).PrimaryEmail);
        }

        [Fact]
        public void WriteReportsAContactWithoutEmail()
        {
            // A contact without email is rejected. The run reports one error and nothing reaches
            // the account.
            Save(NewRec("Ann", "Lee", null, null));
            Run(GParamFile.GG_PARAM_MODE_WRITE);
            Assert.Contains("Error.Count=1", m_pFolder.Text("error.txt"));

            Assert.Equal(0, Run(GParamFile.GG_PARAM_MODE_READ).Count);
        }

        [Fact]
        public void WriteCreatesAGroupOnceForTwoContacts()
        {
            // Both contacts name "Friends", yet the account must end with a single group.
            Save(NewRec("Ann", "Lee", "ann@example.com", "Friends"), NewRec("Bob", "Stone", "bob@example.com", "Friends"));
            Run(GParamFile.GG_PARAM_MODE_WRITE);

            GroupsFeed pGroups = m_pService.Query(new GroupsQuery(GroupsQuery.CreateGroupsUri(Folder.Email)));
            Assert.Single(pGroups.Entries);
            GAddrMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);
            Assert.Equal("Friends", Find(pFile, "Ann").Category);
            Assert.Equal("Friends", Find(pFile, "Bob").Category);
        }

        [Fact]
        public void ReadSplitsTheTitleOfAContactWithoutName()
        {
            // Titles split on spaces: three words give first, middle and last; two give first and
            // last; one gives only the first name.
            Seed("Ann Marie Lee");
            Seed("Bob Stone");
            Seed("Cher");

            GAddrMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            GAddrRec pAnn = Find(pFile, "Ann");
            Assert.Equal("Marie", pAnn.MiddleName);
            Assert.Equal("Lee", pAnn.LastName);
            Assert.Equal("Ann Marie Lee", pAnn.DisplayName);
            GAddrRec pBob = Find(pFile, "Bob");
            Assert.Null(pBob.MiddleName);
            Assert.Equal("Stone", pBob.LastName);
            GAddrRec pCher = Find(pFile, "Cher");
            Assert.Null(pCher.LastName);
        }
    }
}
