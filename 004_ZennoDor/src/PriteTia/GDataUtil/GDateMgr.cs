/*
 * Moves calendar events between a Google Calendar account and local binary files, driven by a
 * parameter file. After UpdateParams fills the settings, Run picks a direction from the mode
 * value. In read mode, LoadFromCloud queries the calendar list, walks every visible calendar and
 * pages through its events into an in-memory record list; SaveToFile and SaveDefToFile then write
 * the events and the calendar definitions. In write mode, LoadFromFile reads records back and
 * SaveToCloud inserts, updates or deletes entries according to each record's type and status. The
 * CalendarService field is set only while a cloud pass runs, progress goes to a status file that
 * keeps only the latest message, and failures go to a numbered error file that Run opens and
 * closes.
 */
using System;
using System.Collections;

using System.Net.Mail;
using System.IO;

using Google.GData.Calendar;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;

using PriteTia.Common;

namespace PriteTia.GDataUtil
{
	public class GDateMgr
	{
		/// <summary>
		/// Event records (GDateRec) gathered from the cloud or read from file; SaveToCloud and
		/// SaveToFile walk it by index.
		/// </summary>
		private ArrayList m_alData = new ArrayList();
		/// <summary>
		/// Calendar definitions (GCalDef) collected by LoadCalFromEntry and written by
		/// SaveDefToFile; ClearAll does not empty it.
		/// </summary>
		private ArrayList m_alCal = new ArrayList();
		/// <summary>
		/// One binary file object is reused for the event file and the definition file, so each
		/// Open is paired with a Close before the next use.
		/// </summary>
		private CsBinFile m_pFile = new CsBinFile();
		private GParamFile m_pParamFile = new GParamFile();

		private string m_sEmail;
		private string m_sPassword;
		/// <summary>
		/// Compared with GG_PARAM_MODE_READ and GG_PARAM_MODE_WRITE in Run; any other value makes
		/// Run only write the error header and count.
		/// </summary>
		private int m_nCurrMode;
		private string m_sOutputFile;
		private string m_sOutputPath;
		private string m_sAppURL;
		private string m_sTargetCalName;
		private string m_sTargetCalURI;
		private string m_sCalDefFile;
		private string m_sErrorFile;
		private string m_sStatusFile;
		/// <summary>
		/// Running error counter: reset by InitErrorReport, incremented by each ReportError and
		/// written as the final Error.Count line.
		/// </summary>
		private int		m_nErrorNo;

		private string	m_sDebugPath;
		private string	m_sDebugFile;
		private int		m_nDebugLevel;
		private bool	m_bEnableDebug;

		/// <summary>
		/// Non-null only during LoadFromCloud or SaveToCloud; LoadFromCal and GetEntryByRec query
		/// through it, so they work only inside one of those passes.
		/// </summary>
		private CalendarService	m_pCalService = null;
		
		/// <summary>
		/// Starts a fresh error file at m_sOutputPath + m_sErrorFile by deleting any old copy,
		/// writing the [Error] header and zeroing the counter. The path is plain string
		/// concatenation, so the output path needs its own trailing separator. Any I/O failure is
		/// logged and swallowed.
		/// </summary>
		private void InitErrorReport()
		{
            try
            {
                if (System.IO.File.Exists(m_sOutputPath+m_sErrorFile))
                {
                    System.IO.File.Delete(m_sOutputPath+m_sErrorFile);
                }
                StreamWriter pFile = System.IO.File.CreateText(m_sOutputPath + m_sErrorFile);
                if (pFile != null)
                {
                    pFile.WriteLine("[Error]");
                    m_nErrorNo = 0;

                    pFile.Close();
                }
            }
            catch (Exception e)
            {
                CsDebug.LogException(e, "Ignored", "GDateMgr.InitErrorReport");
            }
		}
		
		/// <summary>
		/// Appends one line of the form Error.N=message, where N is the incremented counter. The
		/// key goes through a text writer and the =message part through a separate binary append in
		/// the system default encoding. Example: after calls with A and then B, the file holds
		/// [Error], Error.1=A and Error.2=B.
		/// </summary>
		private void ReportError( string sError )
		{
            try
            {
                StreamWriter pFile = System.IO.File.AppendText(m_sOutputPath + m_sErrorFile);
                if (pFile != null)
                {
                    m_nErrorNo++;

                    pFile.Write("Error.");
                    pFile.Write(m_nErrorNo);
                    pFile.Close();
                }


                // Write the [Error] BLOCK
                FileStream pBFile = File.Open(m_sOutputPath + m_sErrorFile, FileMode.Append, FileAccess.Write);
                if (pBFile != null)
                {
                    BinaryWriter pWriter = new BinaryWriter(pBFile);
                    if (pWriter != null)
                    {
                        // The line break is added here because the text writer above writes no
                        // newline after the number.
                        String sString = "=" + sError + "\r\n";
                        byte[] pByte = System.Text.Encoding.Default.GetBytes(sString);
                        pWriter.Write(pByte);

                        // Closes the writer and underlying stream.
                        pWriter.Close();
                    }
                    pBFile.Close();
                }

            }
            catch (Exception e)
            {
                CsDebug.LogException(e, "Ignored", "GDateMgr.ReportError");
            }
		}

		/// <summary>
		/// Closes the report with Error.Count=N, for example Error.Count=2 after two errors, so a
		/// reader can check it against the numbered lines.
		/// </summary>
		private void FiniErrorReport()
		{
            try
            {
                StreamWriter pFile = System.IO.File.AppendText(m_sOutputPath + m_sErrorFile);
                if (pFile != null)
                {
                    pFile.Write("Error.Count=");
                    pFile.Write(m_nErrorNo);
                    pFile.WriteLine("");

                    pFile.Close();
                }
            }
            catch (Exception e)
            {
                CsDebug.LogException(e, "Ignored", "GDateMgr.FiniErrorReport");
            }
		}

		/// <summary>
		/// Each call overwrites the status file (FileMode.Create), so it holds only the most recent
		/// message; FileShare.ReadWrite lets other openers share the file while it is written.
		/// </summary>
		private void ReportStatus( string sStatus )
		{
            try
            {
                // Write the [Status] BLOCK
                FileStream pBFile = File.Open(m_sOutputPath + m_sStatusFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                if (pBFile != null)
                {
                    BinaryWriter pWriter = new BinaryWriter(pBFile);
                    if (pWriter != null)
                    {
                        String sString = sStatus + "\r\n";
                        byte[] pByte = System.Text.Encoding.Default.GetBytes(sString);
                        pWriter.Write(pByte);

                        // Closes the writer and underlying stream.
                        pWriter.Close();
                    }
                    pBFile.Close();
                }

            }
            catch (Exception e)
            {
                CsDebug.LogException(e, "Ignored", "GDateMgr.ReportStatus");
            }
		}

		/// <summary>
		/// Loads the parameter file, copies every setting into the fields and configures the
		/// CsDebug path, name, level and enable flag. It must run before Run, because all file
		/// paths and credentials come from here. Convert.ToInt32 turns a null mode or level into 0
		/// and throws on non-numeric text, which this method does not catch. If the file cannot be
		/// loaded, it returns false and leaves the fields unchanged.
		/// </summary>
		public bool UpdateParams( string sParamFile )
		{
			if( m_pParamFile.LoadFromFile( sParamFile ))
			{
				m_sEmail			= m_pParamFile.GetParam( GParamFile.GG_PARAM_EMAIL );
				m_sPassword			= m_pParamFile.GetParam( GParamFile.GG_PARAM_PASSWORD );
				m_nCurrMode			= Convert.ToInt32( m_pParamFile.GetParam( GParamFile.GG_PARAM_MODE ));
				m_sOutputFile		= m_pParamFile.GetParam( GParamFile.GG_PARAM_OUPTUTFILE );
				m_sOutputPath		= m_pParamFile.GetParam( GParamFile.GG_PARAM_OUTPUTPATH );
				m_sAppURL			= m_pParamFile.GetParam( GParamFile.GG_PARAM_APPURL );
				m_sTargetCalName	= m_pParamFile.GetParam( GParamFile.GG_PARAM_TARGETCALNAME );
				m_sTargetCalURI		= m_pParamFile.GetParam( GParamFile.GG_PARAM_TARGETCALURI );
				m_sCalDefFile		= m_pParamFile.GetParam( GParamFile.GG_PARAM_CALDEFFILE );
				m_sErrorFile		= m_pParamFile.GetParam( GParamFile.GG_PARAM_ERRORFILE );
				m_sStatusFile		= m_pParamFile.GetParam( GParamFile.GG_PARAM_STATUSFILE );

				m_sDebugPath		= m_pParamFile.GetParam( GParamFile.GG_PARAM_DEBUGPATH );
				m_sDebugFile		= m_pParamFile.GetParam( GParamFile.GG_PARAM_DEBUGFILE );
				m_nDebugLevel		= Convert.ToInt32( m_pParamFile.GetParam( GParamFile.GG_PARAM_DEBUGLEVEL ));
                // Any nonzero number enables the debug log; 0 or a missing value disables it.
                m_bEnableDebug		= (Convert.ToInt32( m_pParamFile.GetParam( GParamFile.GG_PARAM_DEBUGENABLE )) != 0 );

				CsDebug.SetDebugFPath( m_sDebugPath );
				CsDebug.SetDebugFName( m_sDebugFile );
				CsDebug.SetDebugLogLevel( m_nDebugLevel );
				CsDebug.EnableDebugLog( m_bEnableDebug );

				return true;
			}

			return false;
		}

		/// <summary>
		/// Clears the event records, checks the credentials, builds and authenticates a
		/// CalendarService, and then hands off to LoadCalendars. Exceptions are reported with the
		/// inner exception's message when one exists, otherwise with the outer message.
		/// </summary>
		public bool LoadFromCloud()
		{
			ClearAll();

			// Parameter checking
			if( m_sEmail == null || m_sEmail.Length == 0 ||
				m_sPassword == null || m_sPassword.Length == 0 )
			{
				ReportError( "Invalid parameter(s). Either Google Account email or password is empty." );
				return false;
			}

			if( m_sAppURL == null || m_sAppURL.Length == 0 )
			{
				// Default feed that lists all the account's calendars, used when no application
				// URL is configured.
				m_sAppURL = "http://www.google.com/calendar/feeds/default/allcalendars/full";
			}

			try
			{
				ReportStatus( "Initializing Google Calendar Service..." );
				CsDebug.LogMsg( "Initializing Google Calendar Service...", "GDateMgr.LoadFromCloud" );
				m_pCalService = new CalendarService("PriteTia.GDateUtil");

				ReportStatus( "Checking Google user credenitials..." );
				CsDebug.LogMsg( "Checking Google user credentials.", "GDateMgr.LoadFromCloud" );
				m_pCalService.setUserCredentials( m_sEmail, m_sPassword );

				ReportStatus( "Start loading Google Calendar entries..." );
				CsDebug.LogMsg( "Start loading Google Calendar entries...", "GDateMgr.LoadFromCloud" );

				if( !LoadCalendars() )
				{
					return false;
				}
			}
			catch( System.Exception e )
			{
				if( e.InnerException == null )
				{
					ReportError( "(LoadFromCloud Error) " + e.Message );
					CsDebug.LogException( e, "Aborted", "GDateMgr.LoadFromCloud" );
				}
				else
				{
					ReportError( "(LoadFromCloud Error) " + e.InnerException.Message );
					CsDebug.LogException( e.InnerException, "Aborted", "GDateMgr.LoadFromCloud" );
				}

				return false;
			}
			finally
			{
				// Runs on every exit path, including the early return when LoadCalendars fails, so
				// the service never outlives this call.
				m_pCalService = null;
			}

			return true;
		}
	

        /// <summary>
        /// Queries the calendar list feed at m_sAppURL and loads each visible calendar's events.
        /// The bool from LoadCalFromEntry is not checked: a calendar whose events fail to load does
        /// not stop the others, and the method still returns true. Only an exception reaching this
        /// method returns false.
        /// </summary>
        bool LoadCalendars()
        {
            CalendarQuery query = new CalendarQuery();
            query.Uri = new Uri(m_sAppURL);

            try
            {
                CalendarFeed resultFeed = m_pCalService.Query(query);

                ReportStatus("Querying Google Calendar entries...");
                foreach (CalendarEntry entry in resultFeed.Entries)
                {
                    // Hidden calendars are skipped entirely, so they appear neither in the event
                    // list nor in the definition file.
                    if (!entry.Hidden)
                    {
                        LoadCalFromEntry(entry);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (e.InnerException == null)
                {
                    ReportError("(LoadFromCal Error) " + e.Message);
                    CsDebug.LogException(e, "Aborted", "GDateMgr.LoadCalendars");
                }
                else
                {
                    ReportError("(LoadFromCal Error) " + e.InnerException.Message);
                    CsDebug.LogException(e.InnerException, "Aborted", "GDateMgr.LoadCalendars");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Pages through one calendar's event feed within a window of three years on either side of
        /// now and turns each entry into a record. Events outside that window are never loaded.
        /// Returns false on an exception or when no service is active; records added before a
        /// failure stay in the list.
        /// </summary>
        private bool LoadFromCal( string sCalURI )
        {
            try
            {
                if (m_pCalService == null)
                {
                    return false;
                }

                EventQuery query = new EventQuery();
                query.Uri = new Uri(sCalURI);

                query.StartTime = DateTime.Now.AddYears(-3);
                query.EndTime = DateTime.Now.AddYears(3);

                EventFeed resultFeed = m_pCalService.Query(query);

                while (resultFeed != null)
                {
                    foreach (EventEntry entry in resultFeed.Entries)
                    {
                        // The status file is rewritten for every event, so it names the event
                        // currently being read.
                        ReportStatus("Querying Google Calendar event :" + entry.Title.Text);
                        CsDebug.LogMsg("Query Google Calendar event: " + entry.Title.Text, "GDateMgr.LoadFromCal");

                        LoadFromEntry(entry, sCalURI);
                    }

                    // Load next chunk if any
                    if (resultFeed.NextChunk != null)
                    {
                        // NextChunk holds the URI of the following page. Reusing the same query
                        // object keeps the time window while only the URI moves on, and the loop
                        // ends when no further page exists.
                        query.Uri = new Uri(resultFeed.NextChunk);
                        resultFeed = m_pCalService.Query(query);
                    }
                    else
                    {
                        resultFeed = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                if (e.InnerException == null)
                {
                    ReportError("(LoadFromCal Error) " + e.Message);
                    CsDebug.LogException(e, "Aborted", "GDateMgr.LoadFromCal");
                }
                else
                {
                    ReportError("(LoadFromCal Error) " + e.InnerException.Message);
                    CsDebug.LogException(e.InnerException, "Aborted", "GDateMgr.LoadFromCal");
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Records the calendar's name, event feed URI, summary and time zone as a GCalDef, then
        /// loads that calendar's events. The definition is added before the events are loaded, so
        /// it is kept even when loading fails.
        /// </summary>
        private bool LoadCalFromEntry(CalendarEntry entry)
        {
            if (entry == null)
            {
                return false;
            }

            GCalDef pRec = new GCalDef();
            pRec.Name = entry.Title.Text;
            // The content source link is the calendar's event feed, which LoadFromCal queries next
            // and which each event record stores as CalURI.
            pRec.URI = entry.Content.Src.Content;
            pRec.Summary = entry.Summary.Text;
            pRec.TimeZone = entry.TimeZone;

            m_alCal.Add(pRec);

            ReportStatus("Loading Google Calendar: " + pRec.Name);
            CsDebug.LogMsg("Start loading Google Calendar: " + pRec.Name, "GDateMgr.LoadCalFromEntry");

            bool bResult = LoadFromCal(pRec.URI);
            if( bResult == false )
            {
                CsDebug.LogError( "LoadCalFromEntry Failed: (" + pRec.Name + ")", "GDateMgr.LoadCalFromEntry" );
            }
            else
            {
                CsDebug.LogMsg( "Loaded Google Calendar successfully: (" + pRec.Name + ")", "GDateMgr.LoadCalFromEntry" );
            }
            return bResult;
        }

		/// <summary>
		/// Copies one event entry into a GDateRec tagged with its calendar URI. Only the first time
		/// span and the first location are kept, and a missing title gives a null subject. Start
		/// and end become OLE Automation date doubles through ToOADate, and the entry's Id URI
		/// becomes the record URI that GetEntryByRec later matches on.
		/// </summary>
		private bool LoadFromEntry( EventEntry entry, string sCalURI )
		{
			GDateRec pRec = new GDateRec();

			pRec.CalURI = sCalURI;

			if( entry.Title != null )
			{
				pRec.Subject = entry.Title.Text;
			}
			else
			{
				pRec.Subject = null;
			}

			if( entry.Times != null && entry.Times.Count > 0 )
			{
				pRec.Start = entry.Times[0].StartTime.ToOADate();
				pRec.End = entry.Times[0].EndTime.ToOADate();
				pRec.AllDayEvent = entry.Times[0].AllDay;
			}

			if( entry.Locations != null && entry.Locations.Count > 0 )
			{
				pRec.Location = entry.Locations[0].ValueString;
			}

			if( entry.Id != null && entry.Id.Uri != null )
			{
				pRec.URI = entry.Id.Uri.ToString();
			}

			if( entry.Content != null )
			{
				pRec.Note = entry.Content.Content;
			}

			if( entry.Recurrence != null )
			{
				pRec.RecurString = entry.Recurrence.Value;
			}

			AddRecord(pRec);

			return true;
		}

		/// <summary>
		/// Builds a new event entry with fixed author and category values and fills it from the
		/// record through UpdateEntryValue; returns null if that step fails.
		/// </summary>
		private EventEntry CreateEntryByRec( GDateRec pRec )
		{
			EventEntry entry = new EventEntry();
			AtomPerson author = new AtomPerson( AtomPersonType.Author );
            author.Name = "Sample Software";
			author.Email = "info@samplesoft.example";
			entry.Authors.Add( author );

			AtomCategory category = new AtomCategory();
			category.Label = "Default";
			category.Term = "Default Term";
			entry.Categories.Add(category);

			if( UpdateEntryValue( pRec, ref entry ) == false )
			{
				return null;
			}

			return entry;
		}

		/// <summary>
		/// Finds the cloud entry for a record by re-querying the record's calendar in the same
		/// three-year window and comparing each entry's Id URI with pRec.URI, following page links
		/// until it finds a match or reaches the last page. Each call scans the calendar again, so
		/// saving N modified or deleted records costs N full scans. Returns null when nothing
		/// matches, when the event lies outside the window, or after an exception, which is
		/// reported and not rethrown.
		/// </summary>
		private EventEntry GetEntryByRec( GDateRec pRec )
		{
			if( pRec == null )
			{
				return null;
			}

			try
			{
				EventQuery query = new EventQuery();
				query.Uri = new Uri( pRec.CalURI );
				query.StartTime = DateTime.Now.AddYears(-3);
				query.EndTime = DateTime.Now.AddYears(3);
				EventFeed resultFeed = m_pCalService.Query(query);

				// The loop also stops on an empty page, not only when there is no next-page link.
				while( resultFeed != null && resultFeed.Entries.Count > 0 )
				{
					foreach(EventEntry entry in resultFeed.Entries)
					{
						if( entry.Id != null && entry.Id.Uri != null &&
							entry.Id.Uri.ToString() == pRec.URI )
						{
							return entry;
						}
					}

					// Load next chunk if any
					if( resultFeed.NextChunk != null )
					{
						query.Uri = new Uri(resultFeed.NextChunk);
						resultFeed = m_pCalService.Query(query);
					}
					else
					{
						resultFeed = null;
					}
				}
			}
			catch( System.Exception e )
			{
                if (e.InnerException == null)
                {
                    ReportError("(GetEntryByRec Error) " + e.Message);
                    CsDebug.LogException(e, "Ignored", "GDateMgr.GetEntryByRec");
                }
                else
                {
                    ReportError("(GetEntryByRec Error) " + e.Message);
                    CsDebug.LogException(e.InnerException, "Ignored", "GDateMgr.GetEntryByRec");
                }
			}

			return null;
		}

		/// <summary>
		/// Overwrites the entry's title, content, time, location and recurrence from the record.
		/// Times and Locations are cleared first, so an update replaces the old values instead of
		/// adding to them. Returns false only when either argument is null.
		/// </summary>
		private bool UpdateEntryValue( GDateRec pRec, ref EventEntry entry )
		{
			if( pRec == null || entry == null )
			{
				return false;
			}

			entry.Title.Text = pRec.Subject;
			entry.Content.Content = pRec.Note;

			//Set time
			When eventTime = new When();
			// FromOADate reverses the ToOADate in LoadFromEntry, so times pass through the file as
			// doubles and come back as DateTime values.
			eventTime.StartTime = DateTime.FromOADate(pRec.Start);
			eventTime.EndTime = DateTime.FromOADate(pRec.End);
			eventTime.AllDay = pRec.AllDayEvent;
			entry.Times.Clear();
			entry.Times.Add(eventTime);

			//Set Location
			entry.Locations.Clear();
			if( pRec.Location != null && pRec.Location.Length > 0 )
			{
				Where eventLocation = new Where();
				eventLocation.ValueString = pRec.Location;
				entry.Locations.Add(eventLocation);
			}

            // Recurrence
            if (pRec.RecurString != null && pRec.RecurString.Length > 0)
            {
                entry.Recurrence = new Recurrence();

                // Line breaks are normalised to LF and one LF is appended: lines A and B joined by
                // CRLF become A, LF, B, LF.
                string sValue = pRec.RecurString.Replace("\r\n", "\n");
                sValue += "\n";

                entry.Recurrence.Value = sValue;

                // With a recurrence set, the single When added above is removed, so the recurrence
                // value is the only timing left on the entry.
                entry.Times.Clear();
            }

			return true;
		}

		/// <summary>
		/// Authenticates a fresh CalendarService, fetches the target calendar's event feed, then
		/// walks every record. Write-type records with new status are inserted into that feed,
		/// write-type records with modified status are looked up by URI and updated, and
		/// delete-type records are looked up and deleted. Other type and status combinations are
		/// skipped. An error on a single record is reported and the loop continues; an error in
		/// authentication or the initial query aborts with false.
		/// </summary>
		public bool SaveToCloud()
		{
			// Parameter checking
            if (m_sEmail == null || m_sEmail.Length == 0 ||
                m_sPassword == null || m_sPassword.Length == 0)
            {
                ReportError("Invalid parameter(s). Either Google Account email or password is empty.");
                return false;
            }

			if( m_sTargetCalURI == null || m_sTargetCalURI.Length == 0 )
			{
				// Default target feed used when none is configured; new events go into this
				// calendar whatever each record's CalURI says.
				m_sTargetCalURI = "http://www.google.com/calendar/feeds/default/private/full";
			}

            try
            {
				CalendarService pService = new CalendarService("PriteTia.GDateUtil");
				EventQuery pQuery = new EventQuery();

				pService.setUserCredentials( m_sEmail, m_sPassword );
				// Stored in the field because GetEntryByRec queries through m_pCalService; the
				// finally block clears it again.
				m_pCalService = pService;

				pQuery.Uri = new Uri( m_sTargetCalURI );
				pQuery.StartTime = DateTime.Now.AddYears(-3);
				pQuery.EndTime = DateTime.Now.AddYears(3);

				// Fetched once and reused as the insert target for every new record.
				EventFeed feed = pService.Query(pQuery);

				EventEntry entry = null;

				// Loop for each Date
				for( int i = 0; i < Count; i++ )
				{
					GDateRec pRec = GetRecord(i);
					if( pRec.Type == GCommData.GG_RECTYPE_WRITE )
					{
						if( pRec.Status == GCommData.GG_STATUS_NEW )
						{
							entry = CreateEntryByRec( pRec );
							if( entry != null )
							{
								try
								{
									// A failed insert is reported and the loop moves on to the
									// next record.
									pService.Insert(feed, entry);
								}
								catch( System.Exception e )
								{
                                    if (e.InnerException == null)
                                    {
                                        ReportError("(InsertEntry Error) " + e.Message);
                                        CsDebug.LogException(e, "Ignored", "GDateMgr.SaveToCloud.InsertEntry");
                                    }
                                    else
                                    {
                                        ReportError("(InsertEntry Error) " + e.InnerException.Message);
                                        CsDebug.LogException(e.InnerException, "Ignored", "GDateMgr.SaveToCloud.InsertEntry");
                                    }
								}
							}
						}
						else if( pRec.Status == GCommData.GG_STATUS_MODIFIED )
						{
							// When no matching entry comes back, the record is skipped; no error
							// line is added beyond any that GetEntryByRec reported.
							entry = GetEntryByRec( pRec );
							if( entry != null )
							{
								try
								{
									if( UpdateEntryValue( pRec, ref entry ) == true )
									{
										entry.Update();
									}
								}
								catch( System.Exception e )
								{
                                    if (e.InnerException == null)
                                    {
                                        ReportError("(UpdateEntry Error) " + e.Message);
                                        CsDebug.LogException(e, "Ignored", "GDateMgr.SaveToCloud.UpdateEntry");
                                    }
                                    else
                                    {
                                        ReportError("(UpdateEntry Error) " + e.InnerException.Message);
                                        CsDebug.LogException(e.InnerException, "Ignored", "GDateMgr.SaveToCloud.UpdateEntry");
                                    }
								}
							}
						}
					}
					else if( pRec.Type == GCommData.GG_RECTYPE_DEL )
					{
						entry = GetEntryByRec( pRec );
						if( entry != null )
						{
							try
							{
								entry.Delete();
							}
							catch( System.Exception e )
							{
                                if (e.InnerException == null)
                                {
                                    ReportError("(DeleteEntry Error) " + e.Message);
                                    CsDebug.LogException(e, "Ignored", "GDateMgr.SaveToCloud.DeleteEntry");
                                }
                                else
                                {
                                    ReportError("(DeleteEntry Error) " + e.InnerException.Message);
                                    CsDebug.LogException(e.InnerException, "Ignored", "GDateMgr.SaveToCloud.DeleteEntry");
                                }
							}
						}
					}
				}
            }
            catch (System.Exception e)
            {
                if (e.InnerException == null)
                {
                    ReportError("(SaveToCloud Error) " + e.Message);
                    CsDebug.LogException(e, "Aborted", "GDateMgr.SaveToCloud");
                }
                else
                {
                    ReportError("(SaveToCloud Error) " + e.InnerException.Message);
                    CsDebug.LogException(e.InnerException, "Aborted", "GDateMgr.SaveToCloud");
                }

                return false;
            }
			finally
			{
				m_pCalService = null;
			}

			return true;
		}

		/// <summary>
		/// Entry point after UpdateParams: opens the error report, runs the read or write pipeline
		/// chosen by m_nCurrMode, and always finishes the report with the count. Each pipeline
		/// stops at its first failing step, and the result is true only when every step succeeds.
		/// Read mode goes from the cloud to the event file to the definition file, all under
		/// m_sOutputPath; write mode goes from the event file to the cloud.
		/// </summary>
		public bool Run()
		{
			bool bResult = false;

			CsDebug.LogMsg( "PriteTia Google Calendar Utility starts running.", "GDateMgr.Run" );
			InitErrorReport(); 

			if( m_nCurrMode == GParamFile.GG_PARAM_MODE_READ )
			{
				CsDebug.LogMsg( "PriteTia Google Calendar Utility is running in READ mode.", "GDateMgr.Run" );

				// Load from Cloud, and save to file
				if( LoadFromCloud() )
				{
					CsDebug.LogMsg( "Load Google Calendar information from cloud successfully.", "GDateMgr.Run" );
					if( SaveToFile( m_sOutputPath + m_sOutputFile ))
					{
						CsDebug.LogMsg( "Save Google Calendar events information to file successfully.", "GDateMgr.Run" );
						if( SaveDefToFile( m_sOutputPath + m_sCalDefFile ))
						{
							CsDebug.LogMsg( "Save Google Calendar definition information to file successfully.", "GDateMgr.Run" );
							bResult = true;
						}
						else
						{
							CsDebug.LogError( "Failed to save Google Calendar definition information to file.", "GDateMgr.Run" );
						}
					}
					else
					{
						CsDebug.LogError( "Failed to save Google Calendar events information to file.", "GDateMgr.Run" );
					}
				}
				else
				{
					CsDebug.LogError( "Failed to load Google Calendar information from Cloud.", "GDateMgr.Run" );
				}
			}
			else if( m_nCurrMode == GParamFile.GG_PARAM_MODE_WRITE )
			{
				CsDebug.LogMsg( "PriteTia Google Calendar Utility is running in WRITE mode.", "GDateMgr.Run" );

				// Load from file, and save to cloud
				if( LoadFromFile( m_sOutputPath + m_sOutputFile ))
				{
					CsDebug.LogMsg( "Load Google Calendar information from file successfully.", "GDateMgr.Run" );
					if( SaveToCloud() )
					{
						CsDebug.LogMsg( "Save Google Calendar information to cloud successfully.", "GDateMgr.Run" );
						bResult = true;
					}
					else
					{
						CsDebug.LogError( "Failed to save Google Calendar information to cloud.", "GDateMgr.Run" );
					}
				}
				else
				{
					CsDebug.LogError( "Failed to load Google Calendar information from local file.", "GDateMgr.Run" );
				}
			}

			CsDebug.LogMsg( "PriteTia Google Calendar Utility starts exiting.", "GDateMgr.Run" );
			// Runs on every path, including an unknown mode, so the error file always ends with
			// its count line.
			FiniErrorReport();

			return bResult;
		}

		#region GDATERECORD OPERATIONS

		/// <summary>
		/// Appends the record and returns the element just stored, which is the same object that
		/// was passed in.
		/// </summary>
		public GDateRec AddRecord( GDateRec rec )
		{
			m_alData.Add( rec );
			return (GDateRec)(m_alData[m_alData.Count - 1]);
		}

		/// <summary>
		/// Removes by index; an index out of range returns false and changes nothing.
		/// </summary>
		public bool DelRecord( int nIndex )
		{
			if( nIndex >= 0 && nIndex < m_alData.Count )
			{
				m_alData.RemoveAt(nIndex);
				return true;
			}

			return false;
		}

		public int Count
		{
			get
			{
				return m_alData.Count;
			}
		}

		/// <summary>
		/// Returns null instead of throwing for an index outside 0 to Count-1.
		/// </summary>
		public GDateRec GetRecord( int nIndex )
		{
			if( nIndex >= 0 && nIndex < m_alData.Count )
			{
				return (GDateRec)(m_alData[nIndex]);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Replaces the event list with records from a binary file laid out as an Int32 count
		/// followed by that many GDateRec records, which is the layout SaveToFile writes. The list
		/// is cleared even when the file fails to open.
		/// </summary>
		public bool LoadFromFile( string sFile )
		{
			m_alData.Clear();

			if( m_pFile.Open( sFile, CsBinFile.OPEN_MODE_READ ))
			{
				int i;
				int nDataCount = 0;

				m_pFile.ReadInt32(ref nDataCount);
				for( i = 0; i < nDataCount; i++ )
				{
					GDateRec rec = new GDateRec();

					rec.ReadFromFile( m_pFile );
					AddRecord( rec );
				}

				m_pFile.Close();

				return true;
			}
			else
			{
				CsDebug.LogError( "Failed to open file for reading: " + sFile, "GDateMgr.LoadFromFile" );
			}

			return false;
		}

		/// <summary>
		/// Writes the Int32 record count and then each record in list order, matching what
		/// LoadFromFile reads back.
		/// </summary>
		public bool SaveToFile( string sFile )
		{
			if( m_pFile.Open( sFile, CsBinFile.OPEN_MODE_WRITE ))
			{
				int i;
				int nCount = m_alData.Count;

				m_pFile.WriteInt32( nCount );

				for( i = 0; i < nCount; i++ )
				{
					GDateRec rec = GetRecord(i);
					if( rec != null )
					{
						rec.WriteToFile( m_pFile );
					}
				}

				m_pFile.Close();

				return true;
			}
			else
			{
				CsDebug.LogError( "Failed to open file for writing: " + sFile, "GDateMgr.SaveToFile" );
			}

			return false;
		}

		/// <summary>
		/// Writes the calendar definitions in the same count-then-records layout; unlike
		/// SaveToFile, it logs nothing when the file cannot be opened.
		/// </summary>
		public bool SaveDefToFile( string sFile )
		{
			if( m_pFile.Open( sFile, CsBinFile.OPEN_MODE_WRITE ))
			{
				int i;
				int nCount = m_alCal.Count;

				m_pFile.WriteInt32( nCount );

				for( i = 0; i < nCount; i++ )
				{
					GCalDef rec = (GCalDef)(m_alCal[i]);
					if( rec != null )
					{
						rec.SaveToFile( m_pFile );
					}
				}

				m_pFile.Close();

				return true;
			}

			return false;
		}

		/// <summary>
		/// Empties only the event records; the calendar definitions in m_alCal stay in place.
		/// </summary>
		public void ClearAll()
		{
			m_alData.Clear();
		}

		#endregion // GDATERECORD OPERATIONS

	}
}
