// Stand-in for the Google Data API client (Google.GData.Client) and for the servers
// behind it: each feed is kept in a plain XML file under the folder named by the
// GDATA_STORE environment variable ("gdata-store" in the working folder when unset).
// Only what the utilities call is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Google.GData.Client
{
    public enum AtomPersonType
    {
        Author
    }

    public class AtomPerson
    {
        private AtomPerson()
        {
        }

        public AtomPerson(AtomPersonType type)
        {
        }

        public string Name { get; set; }
        public string Email { get; set; }
    }

    public class AtomCategory
    {
        public string Label { get; set; }
        public string Term { get; set; }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomUri
    {
        public string Content { get; set; }

        public override string ToString()
        {
            return Content;
        }
    }

    public class AtomContent
    {
        public string Content { get; set; }
        public AtomUri Src { get; set; } = new AtomUri();
    }

    public class AtomId
    {
        public AtomUri Uri { get; set; }
    }

    public class AtomEntry
    {
        public AtomId Id { get; set; }
        public AtomTextConstruct Title { get; set; } = new AtomTextConstruct();
        public AtomTextConstruct Summary { get; set; } = new AtomTextConstruct();
        public AtomContent Content { get; set; } = new AtomContent();
        public List<AtomPerson> Authors { get; set; } = new List<AtomPerson>();
        public List<AtomCategory> Categories { get; set; } = new List<AtomCategory>();
        public DateTime Published { get; set; }
        public DateTime Updated { get; set; }

        // Stores the entry's present values under its Id
        public void Update()
        {
            string sFeed = FeedOf();
            IList pList = Store.Load(GetType(), sFeed);
            pList[IndexIn(pList)] = this;
            Store.Save(GetType(), sFeed, pList);
        }

        public void Delete()
        {
            string sFeed = FeedOf();
            IList pList = Store.Load(GetType(), sFeed);
            pList.RemoveAt(IndexIn(pList));
            Store.Save(GetType(), sFeed, pList);
        }

        private string FeedOf()
        {
            if (Id == null || Id.Uri == null)
            {
                throw new InvalidOperationException("The entry has not been stored.");
            }
            return Id.Uri.Content.Substring(0, Id.Uri.Content.LastIndexOf('/'));
        }

        private int IndexIn(IList pList)
        {
            for (int i = 0; i < pList.Count; i++)
            {
                if (((AtomEntry)pList[i]).Id.Uri.Content == Id.Uri.Content)
                {
                    return i;
                }
            }
            throw new InvalidOperationException("Entry not found: " + Id.Uri.Content);
        }
    }

    public class AtomFeed
    {
        public List<AtomEntry> Entries { get; } = new List<AtomEntry>();
        public string NextChunk { get; internal set; }

        internal Service Service { get; set; }
        internal string Uri { get; set; }
    }

    public class FeedQuery
    {
        public Uri Uri { get; set; }
    }

    public class Service
    {
        private const int PageSize = 25;

        private string m_sEmail;
        private string m_sPassword;

        public void setUserCredentials(string sEmail, string sPassword)
        {
            m_sEmail = sEmail;
            m_sPassword = sPassword;
        }

        // The signed-in email; a request with an empty email or password is refused
        protected string SignedIn()
        {
            if (string.IsNullOrEmpty(m_sEmail) || string.IsNullOrEmpty(m_sPassword))
            {
                throw new InvalidOperationException("Invalid credentials: sign-in refused.");
            }
            return m_sEmail;
        }

        // One page of the feed that the query names, of the entries that pass pFilter
        protected TFeed Query<TFeed, TEntry>(FeedQuery query, Predicate<TEntry> pFilter)
            where TFeed : AtomFeed, new()
            where TEntry : AtomEntry
        {
            TFeed feed = new TFeed();
            feed.Service = this;
            feed.Uri = query.Uri.GetLeftPart(UriPartial.Path).Replace("/default/", "/" + SignedIn() + "/");

            List<TEntry> pEntries = ((List<TEntry>)Store.Load(typeof(TEntry), feed.Uri)).FindAll(pFilter);

            int nStart = 1;
            if (query.Uri.Query.StartsWith("?start-index="))
            {
                nStart = Convert.ToInt32(query.Uri.Query.Substring("?start-index=".Length));
            }
            for (int i = nStart - 1; i < pEntries.Count && i < nStart - 1 + PageSize; i++)
            {
                feed.Entries.Add(pEntries[i]);
            }
            if (nStart - 1 + PageSize < pEntries.Count)
            {
                feed.NextChunk = feed.Uri + "?start-index=" + (nStart + PageSize);
            }
            return feed;
        }

        // Stores the entry in the feed under a new unique Id
        public TEntry Insert<TEntry>(AtomFeed feed, TEntry entry) where TEntry : AtomEntry
        {
            SignedIn();
            IList pList = Store.Load(entry.GetType(), feed.Uri);
            entry.Id = new AtomId();
            entry.Id.Uri = new AtomUri();
            entry.Id.Uri.Content = feed.Uri + "/" + Guid.NewGuid().ToString("N");
            pList.Add(entry);
            Store.Save(entry.GetType(), feed.Uri, pList);
            return entry;
        }
    }

    // The feeds' XML files: one a feed URI, scheme and host aside
    internal static class Store
    {
        private static string PathOf(string sFeed)
        {
            string sRoot = Environment.GetEnvironmentVariable("GDATA_STORE") ?? "gdata-store";
            return Path.Combine(sRoot, new Uri(sFeed).AbsolutePath.Trim('/') + ".xml");
        }

        private static XmlSerializer SerializerOf(Type tEntry)
        {
            return new XmlSerializer(typeof(List<>).MakeGenericType(tEntry));
        }

        public static IList Load(Type tEntry, string sFeed)
        {
            string sPath = PathOf(sFeed);
            if (!File.Exists(sPath))
            {
                return (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(tEntry));
            }
            using (FileStream pFile = File.OpenRead(sPath))
            {
                return (IList)SerializerOf(tEntry).Deserialize(pFile);
            }
        }

        public static void Save(Type tEntry, string sFeed, IList pList)
        {
            string sPath = PathOf(sFeed);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            using (FileStream pFile = File.Create(sPath))
            {
                SerializerOf(tEntry).Serialize(pFile, pList);
            }
        }
    }
}
