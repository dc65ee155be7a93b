// Stand-in for Google.GData.Contacts: the contacts and groups feeds kept by the store of Client.cs.
using System.Collections.Generic;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Contacts
{
    public static class ContactsRelationships
    {
        public const string IsHome = "http://schemas.google.com/g/2005#home";
        public const string IsWork = "http://schemas.google.com/g/2005#work";
        public const string IsOther = "http://schemas.google.com/g/2005#other";
        public const string IsMobile = "http://schemas.google.com/g/2005#mobile";
        public const string IsHomeFax = "http://schemas.google.com/g/2005#home_fax";
        public const string IsWorkFax = "http://schemas.google.com/g/2005#work_fax";
        public const string IsPager = "http://schemas.google.com/g/2005#pager";
    }

    public class ContactsQuery : FeedQuery
    {
        public ContactsQuery(string sUri)
        {
            Uri = new System.Uri(sUri);
        }

        public static string CreateContactsUri(string sEmail)
        {
            return "http://www.google.com/m8/feeds/contacts/" + sEmail + "/full";
        }
    }

    public class GroupsQuery : FeedQuery
    {
        public GroupsQuery(string sUri)
        {
            Uri = new System.Uri(sUri);
        }

        public static string CreateGroupsUri(string sEmail)
        {
            return "http://www.google.com/m8/feeds/groups/" + sEmail + "/full";
        }
    }

    public class GroupMembership
    {
        public string HRef { get; set; }
    }

    public class Website
    {
        public string Rel { get; set; }
        public string Href { get; set; }
    }

    public class GroupEntry : AtomEntry
    {
    }

    public class ContactEntry : AtomEntry
    {
        public Name Name { get; set; }
        public string Nickname { get; set; }
        public List<EMail> Emails { get; set; } = new List<EMail>();
        public List<PhoneNumber> Phonenumbers { get; set; } = new List<PhoneNumber>();
        public List<IMAddress> IMs { get; set; } = new List<IMAddress>();
        public List<StructuredPostalAddress> PostalAddresses { get; set; } = new List<StructuredPostalAddress>();
        public List<Website> Websites { get; set; } = new List<Website>();
        public List<Organization> Organizations { get; set; } = new List<Organization>();
        public List<GroupMembership> GroupMembership { get; set; } = new List<GroupMembership>();

        public EMail PrimaryEmail
        {
            get { return Emails.Find(pItem => pItem.Primary); }
        }

        public PhoneNumber PrimaryPhonenumber
        {
            get { return Phonenumbers.Find(pItem => pItem.Primary); }
        }

        public IMAddress PrimaryIMAddress
        {
            get { return IMs.Find(pItem => pItem.Primary); }
        }
    }

    public class ContactsFeed : AtomFeed
    {
    }

    public class GroupsFeed : AtomFeed
    {
        public GroupEntry Insert(GroupEntry entry)
        {
            GroupEntry pEntry = Service.Insert(this, entry);
            Entries.Add(pEntry);
            return pEntry;
        }
    }

    public class ContactsService : Service
    {
        public ContactsService(string sApplicationName)
        {
        }

        public ContactsFeed Query(ContactsQuery query)
        {
            return Query<ContactsFeed, ContactEntry>(query, pEntry => true);
        }

        public GroupsFeed Query(GroupsQuery query)
        {
            return Query<GroupsFeed, GroupEntry>(query, pEntry => true);
        }
    }
}
