/*
 * Holds one task's fields and serialises them to and from a CsBinFile in a fixed field order.
 */
using System;

using PriteTia.Common;

namespace PriteTia.GDataUtil
{
	public class GTaskRec
	{
		private int			m_nID;
		private int			m_nType;
		/// <summary>
		/// Status has no property here but is still read and written with the other fields.
		/// </summary>
		private int			m_nStatus;

		private string		m_sSubject;
		private double		m_dblDueDate;
		private int			m_nPriority;
		/// <summary>
		/// Kept as an int so it serialises as Int32; Completed exposes it as a bool.
		/// </summary>
		private int			m_nCompleted;
		private string		m_sNote;
		private double		m_dblCreationTime;
		private double		m_dblLastModificationTime;


		public int ID
		{
			get{ return m_nID; }
			set{ m_nID = value; }
		}

		public int Type
		{
			get{ return m_nType; }
			set{ m_nType = value; }
		}

		public string Subject
		{
			get{ return m_sSubject; }
			set{ m_sSubject = value; }
		}

		public double DueDate
		{
			get{ return m_dblDueDate; }
			set{ m_dblDueDate = value; }
		}

		public int Priority
		{
			get{ return m_nPriority; }
			set{ m_nPriority = value; }
		}

		/// <summary>
		/// Any nonzero stored value reads as true; setting writes 1 or 0.
		/// </summary>
		public bool Completed
		{
			get
			{
				if( m_nCompleted == 0 ) return false;
				return true;
			}
			set
			{
				if( value ) m_nCompleted = 1;
				else m_nCompleted = 0;
			}
		}

		public string Note
		{
			get{ return m_sNote; }
			set{ m_sNote = value; }
		}

		public double CreationTime
		{
			get{ return m_dblCreationTime; }
			set{ m_dblCreationTime = value; }
		}

		public double LastModificationTime
		{
			get{ return m_dblLastModificationTime; }
			set{ m_dblLastModificationTime = value; }
		}


		/// <summary>
		/// Reads the fields in exactly the order WriteToFile writes them, so changing either order
		/// breaks files written by the other. Returns false only for a null file and does not check
		/// individual reads.
		/// </summary>
		public bool ReadFromFile( CsBinFile pFile )
		{
			if( pFile == null )
			{
				return false;
			}

			pFile.ReadInt32( ref m_nID );
			pFile.ReadInt32( ref m_nType );
			pFile.ReadInt32( ref m_nStatus );
			pFile.ReadString( ref m_sSubject );
			pFile.ReadDouble( ref m_dblDueDate );
			pFile.ReadInt32( ref m_nPriority );
			pFile.ReadInt32( ref m_nCompleted );
			pFile.ReadString( ref m_sNote );
			pFile.ReadDouble( ref m_dblCreationTime );
			pFile.ReadDouble( ref m_dblLastModificationTime );

			return true;
		}

		/// <summary>
		/// Writes ID, type, status, subject, due date, priority, completion flag, note and the two
		/// times, in the order ReadFromFile expects.
		/// </summary>
		public bool WriteToFile( CsBinFile pFile )
		{
			if( pFile == null )
			{
				return false;
			}

			pFile.WriteInt32( m_nID );
			pFile.WriteInt32( m_nType );
			pFile.WriteInt32( m_nStatus );
			pFile.WriteString( m_sSubject );
			pFile.WriteDouble( m_dblDueDate );
			pFile.WriteInt32( m_nPriority );
			pFile.WriteInt32( m_nCompleted );
			pFile.WriteString( m_sNote );
			pFile.WriteDouble( m_dblCreationTime );
			pFile.WriteDouble( m_dblLastModificationTime );

			return true;
		}

	}
}
