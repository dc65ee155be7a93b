using System;
using Google.GData.Calendar;
using Google.GData.Client;
using Google.GData.Extensions;
using PriteTia.Common;
using PriteTia.GDataUtil;
using Xunit;

namespace BackEnd.Tests
{
    public class GDateTests
    {
        /// <summary>
        /// The primary calendar's feed, keyed by the account email. The calendar definition is
        /// expected to carry the same email as its name.
        /// </summary>
        private const string Primary = "http://www.google.com/calendar/feeds/" + Folder.Email + "/private/full";
        private readonly Folder m_pFolder = new Folder();
        /// <summary>
        /// Tomorrow at 10:00 local time. This stays well inside the read window and lets days be
        /// added without crossing midnight.
        /// </summary>
        private readonly DateTime m_dtTomorrow = DateTime.Today.AddDays(1).AddHours(10);

        // Runs GDateUtil's manager as Main joins it, then loads the records file that it leaves
        private GDateMgr Run(int nMode, params string[] pPairs)
        {
            GDateMgr pMgr = new GDateMgr();
            pMgr.UpdateParams(m_pFolder.Params(nMode, pPairs));
            pMgr.Run();

            GDateMgr pFile = new GDateMgr();
            pFile.LoadFromFile(m_pFolder.Path + "records.bin");
            return pFile;
        }

        // Writes the records file that a WRITE reads, as the desktop application does
        private void Save(params GDateRec[] pRecs)
        {
            GDateMgr pFile = new GDateMgr();
            foreach (GDateRec pRec in pRecs)
            {
                pFile.AddRecord(pRec);
            }
            pFile.SaveToFile(m_pFolder.Path + "records.bin");
        }

        private GDateRec NewRec(string sSubject, DateTime dtStart)
        {
            GDateRec pRec = new GDateRec();
            pRec.Type = GCommData.GG_RECTYPE_WRITE;
            pRec.Status = GCommData.GG_STATUS_NEW;
            pRec.Subject = sSubject;
            // Start and End are OLE Automation dates, in days. 10:00 adds about 0.41667 to the day
            // number, and one hour is 1/24 ≈ 0.04167.
            pRec.Start = dtStart.ToOADate();
            pRec.End = dtStart.AddHours(1).ToOADate();
            return pRec;
        }

        // Puts an event straight into a calendar of the account, as another client would
        private static void Seed(string sCalURI, string sSubject, DateTime dtStart)
        {
            CalendarService pService = new CalendarService("BackEnd.Tests");
            pService.setUserCredentials(Folder.Email, "secret");
            EventQuery pQuery = new EventQuery();
            pQuery.Uri = new Uri(sCalURI);

            EventEntry pEntry = new EventEntry();
            pEntry.Title.Text = sSubject;
            When pWhen = new When();
            pWhen.StartTime = dtStart;
            pWhen.EndTime = dtStart.AddHours(1);
            pEntry.Times.Add(pWhen);
            Where pWhere = new Where();
            pWhere.ValueString = "Room 1";
            pEntry.Locations.Add(pWhere);
            pService.Insert(pService.Query(pQuery), pEntry);
        }

        [Fact]
        public void ReadWritesEventsCalendarsAndReports()
        {
            Seed(Primary, "Dentist", m_dtTomorrow);

            GDateMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            Assert.Equal(1, pFile.Count);
            GDateRec pRec = pFile.GetRecord(0);
            Assert.Equal("Dentist", pRec.Subject);
            // Six decimal places of a day is about 0.09 seconds. This absorbs rounding through the
            // service without hiding a wrong minute.
            Assert.Equal(m_dtTomorrow.ToOADate(), pRec.Start, 6);
            Assert.Equal("Room 1", pRec.Location);
            Assert.Equal(Primary, pRec.CalURI);
            Assert.StartsWith(Primary + "/", pRec.URI);

            CsBinFile pDefs = new CsBinFile();
            int nCount = 0;
            GCalDef pDef = new GCalDef();
            pDefs.Open(m_pFolder.Path + "caldef.bin", CsBinFile.OPEN_MODE_READ);
            // The calendar definition file holds a count, then each GCalDef in turn.
            pDefs.ReadInt32(ref nCount);
            pDef.ReadFromFile(pDefs);
            pDefs.Close();
            Assert.Equal(1, nCount);
            Assert.Equal(Folder.Email, pDef.Name);
            Assert.Equal(Primary, pDef.URI);

            Assert.Contains("Error.Count=0", m_pFolder.Text("error.txt"));
            // The status file must mention the service read.
            Assert.Contains("Google Calendar", m_pFolder.Text("status.txt"));
        }

        [Fact]
        public void WriteInsertsNewAndDeletesDel()
        {
            Save(NewRec("Lunch", m_dtTomorrow), NewRec("Gym", m_dtTomorrow.AddDays(1)));
            Run(GParamFile.GG_PARAM_MODE_WRITE);
            GDateMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);
            Assert.Equal(2, pFile.Count);

            // The read order of records is not assumed, so Lunch is picked by subject.
            GDateRec pLunch = pFile.GetRecord(0).Subject == "Lunch" ? pFile.GetRecord(0) : pFile.GetRecord(1);
            pLunch.Type = GCommData.GG_RECTYPE_DEL;
            Save(pLunch);
            Run(GParamFile.GG_PARAM_MODE_WRITE);
            pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            Assert.Equal(1, pFile.Count);
            Assert.Equal("Gym", pFile.GetRecord(0).Subject);
        }

        [Fact]
        public void WriteModifiedGivesTheNewTimeAndPlace()
        {
            Save(NewRec("Meeting", m_dtTomorrow));
            Run(GParamFile.GG_PARAM_MODE_WRITE);
            GDateRec pRec = Run(GParamFile.GG_PARAM_MODE_READ).GetRecord(0);

            pRec.Type = GCommData.GG_RECTYPE_WRITE;
            pRec.Status = GCommData.GG_STATUS_MODIFIED;
            // Start and End move together, so the modified event keeps End after Start.
            pRec.Start = m_dtTomorrow.AddDays(2).ToOADate();
            pRec.End = m_dtTomorrow.AddDays(2).AddHours(2).ToOADate();
            pRec.Location = "Room 9";
            Save(pRec);
            Run(GParamFile.GG_PARAM_MODE_WRITE);
            GDateMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            Assert.Equal(1, pFile.Count);
            Assert.Equal(m_dtTomorrow.AddDays(2).ToOADate(), pFile.GetRecord(0).Start, 6);
            Assert.Equal(m_dtTomorrow.AddDays(2).AddHours(2).ToOADate(), pFile.GetRecord(0).End, 6);
            Assert.Equal("Room 9", pFile.GetRecord(0).Location);
        }

        [Fact]
        public void ReadTakesEventsWithinThreeYearsOnly()
        {
            // Four years before and after fall outside the three-year window that the read keeps.
            // Only the event tomorrow comes back.
            Seed(Primary, "Past", DateTime.Now.AddYears(-4));
            Seed(Primary, "Now", m_dtTomorrow);
            Seed(Primary, "Future", DateTime.Now.AddYears(4));

            GDateMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            Assert.Equal(1, pFile.Count);
            Assert.Equal("Now", pFile.GetRecord(0).Subject);
        }

        [Fact]
        public void ReadSkipsHiddenCalendars()
        {
            const string sHidden = "http://www.google.com/calendar/feeds/hidden-calendar/private/full";
            CalendarService pService = new CalendarService("BackEnd.Tests");
            pService.setUserCredentials(Folder.Email, "secret");
            CalendarQuery pQuery = new CalendarQuery();
            pQuery.Uri = new Uri("http://www.google.com/calendar/feeds/default/allcalendars/full");
            CalendarEntry pCal = new CalendarEntry();
            pCal.Title.Text = "Hidden";
            pCal.Hidden = true;
            // Content.Src gives the hidden calendar's feed URI, which the seed below then targets.
            pCal.Content.Src.Content = sHidden;
            pService.Insert(pService.Query(pQuery), pCal);
            Seed(sHidden, "Secret", m_dtTomorrow);
            Seed(Primary, "Shown", m_dtTomorrow);

            GDateMgr pFile = Run(GParamFile.GG_PARAM_MODE_READ);

            Assert.Equal(1, pFile.Count);
            Assert.Equal("Shown", pFile.GetRecord(0).Subject);
        }

        [Fact]
        public void ReadKeepsTheRecordsFileWhenTheCalendarListFails()
        {
            Save(NewRec("Lunch", m_dtTomorrow));
            // A calendar list that is not a feed makes the read fail. The records file saved just
            // before must then survive with its one record, and one error must be reported.
            string sList = m_pFolder.Path + "store/calendar/feeds/" + Folder.Email + "/allcalendars/";
            System.IO.Directory.CreateDirectory(sList);
            System.IO.File.WriteAllText(sList + "full.xml", "not a feed");

            Assert.Equal(1, Run(GParamFile.GG_PARAM_MODE_READ).Count);
            Assert.Contains("Error.Count=1", m_pFolder.Text("error.txt"));
        }

        [Fact]
        public void ReadFollowsNextChunkPast25()
        {
            // Thirty events exceed a chunk of 25, so a full read must follow the next chunk.
            GDateRec[] pRecs = new GDateRec[30];
            for (int i = 0; i < pRecs.Length; i++)
            {
                pRecs[i] = NewRec("Event " + i, m_dtTomorrow.AddDays(i));
            }
            Save(pRecs);
            Run(GParamFile.GG_PARAM_MODE_WRITE);

            Assert.Equal(30, Run(GParamFile.GG_PARAM_MODE_READ).Count);
        }
    }
}
