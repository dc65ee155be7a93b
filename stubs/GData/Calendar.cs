// Stand-in for Google.GData.Calendar: the calendar feeds kept by the store of Client.cs.
using System;
using System.Collections.Generic;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Calendar
{
    public class CalendarQuery : FeedQuery
    {
    }

    public class EventQuery : FeedQuery
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class CalendarEntry : AtomEntry
    {
        public bool Hidden { get; set; }
        public string TimeZone { get; set; }
    }

    public class EventEntry : AtomEntry
    {
        public List<When> Times { get; set; } = new List<When>();
        public List<Where> Locations { get; set; } = new List<Where>();
        public Recurrence Recurrence { get; set; }
    }

    public class CalendarFeed : AtomFeed
    {
    }

    public class EventFeed : AtomFeed
    {
    }

    public class CalendarService : Service
    {
        public CalendarService(string sApplicationName)
        {
        }

        // The account's calendars; an account with none yet gets its primary calendar
        public CalendarFeed Query(CalendarQuery query)
        {
            CalendarFeed feed = Query<CalendarFeed, CalendarEntry>(query, pEntry => true);
            if (feed.Entries.Count == 0 && feed.NextChunk == null)
            {
                CalendarEntry pPrimary = new CalendarEntry();
                pPrimary.Title.Text = SignedIn();
                pPrimary.Content.Src.Content = new Uri(query.Uri, "/calendar/feeds/" + SignedIn() + "/private/full").ToString();
                feed.Entries.Add(Insert(feed, pPrimary));
            }
            return feed;
        }

        // The events whose time overlaps StartTime..EndTime, and those without a time
        public EventFeed Query(EventQuery query)
        {
            return Query<EventFeed, EventEntry>(query, pEntry => pEntry.Times.Count == 0 ||
                pEntry.Times.Exists(pTime => pTime.StartTime <= query.EndTime && pTime.EndTime >= query.StartTime));
        }
    }
}
