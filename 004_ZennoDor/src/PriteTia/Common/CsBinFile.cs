using System;
using System.Text;
using System.IO;

namespace PriteTia.Common
{
    /// <summary>
    /// Sequential binary file wrapper: a reader or a writer is open, never both. Every Read/Write
    /// method catches its own exceptions and reports failure as false.
    /// </summary>
    public class CsBinFile
    {
        public static int OPEN_MODE_READ = 0;
        public static int OPEN_MODE_WRITE = 1;

        private string m_sFileName;
        private FileStream m_fs;
        private BinaryReader m_binReader;
        private BinaryWriter m_binWriter;
        
        public bool Open(string sName, int nMode)
        {
            // Closing first releases any stream left from an earlier Open, so one instance can be
            // reused across files.
            Close();

            try
            {
                if (nMode == OPEN_MODE_WRITE)
                {
                    // FileMode.Create truncates an existing file. With no FileShare argument,
                    // other processes cannot open the file while it is being written.
                    m_fs = File.Open(sName, FileMode.Create, FileAccess.Write);

                    if (m_fs != null && m_fs.CanWrite == true)
                    {
                        m_binWriter = new BinaryWriter(m_fs);
                    }
                }
                else
                {
                    if (nMode == OPEN_MODE_READ)
                    {
                        // FileShare.Read lets other readers open the same file at the same time
                        // but blocks writers.
                        m_fs = File.Open(sName, FileMode.Open, FileAccess.Read, FileShare.Read );

                        if (m_fs != null && m_fs.CanRead == true)
                        {
                            m_binReader = new BinaryReader(m_fs);
                        }
                    }
                }
                // A mode other than OPEN_MODE_READ or OPEN_MODE_WRITE leaves m_fs null after
                // Close, so Open returns false.
                if (m_fs == null)
                    return false;

                m_sFileName = sName;
            }
            catch(Exception e)
            {
                return false;
            }

            return true;
        }

        public void Close()
        {
            try
            {
                if (m_binReader != null)
                {
                    m_binReader.Close();
                    m_binReader = null;
                }

                if (m_binWriter != null)
                {
                    m_binWriter.Flush();
                    m_binWriter.Close();
                    m_binWriter = null;
                }

                if (m_fs != null)
                {
                    m_fs.Close();
                    m_fs = null;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// A bool takes four bytes, stored as an Int32. Any nonzero value reads as true, which
        /// matches the 1/0 that WriteBool writes.
        /// </summary>
        public bool ReadBool(ref bool bValue)
        {
            try
            {
                int nValue = m_binReader.ReadInt32();
                if (nValue == 0)
                {
                    bValue = false;
                }
                else
                {
                    bValue = true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public bool ReadInt32(ref int nValue)
        {
            try
            {
                nValue = m_binReader.ReadInt32();
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public bool ReadDouble(ref double dblValue)
        {
            try
            {
                dblValue = m_binReader.ReadDouble();
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The format is an Int32 byte count followed by that many bytes in Encoding.Default. When
        /// the count is zero or negative, sValue keeps whatever it held before the call.
        /// </summary>
        public bool ReadString(ref string sValue)
        {
            try
            {
                int nLen = 0;
                if (ReadInt32(ref nLen) == false)
                    return false;

                if (nLen > 0)
                {
                    byte[] bt = m_binReader.ReadBytes(nLen);
                    sValue = new string(Encoding.Default.GetChars(bt));
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public bool WriteBool(bool bValue)
        {
            try
            {
                int nValue;
                if (bValue == true)
                {
                    nValue = 1;
                }
                else
                {
                    nValue = 0;
                }
                m_binWriter.Write(nValue);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public bool WriteInt32(int nValue)
        {
            try
            {
                m_binWriter.Write(nValue);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public bool WriteDouble(double dblValue)
        {
            try
            {
                m_binWriter.Write(dblValue);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        public bool WriteString(string sValue)
        {
            try
            {
                if (sValue == null)
                {
                    // Null and empty strings both serialize as a zero length, so they read back
                    // the same way.
                    WriteInt32(0);
                }
                else
                {
                    if (sValue.Length > 0)
                    {
                        // The cap counts characters before encoding, so with a multibyte default
                        // code page the byte count written can exceed 8192.
                        if (sValue.Length > 8192)
                        {
                            sValue = sValue.Substring(0, 8192);
                        }

                        byte[] bt = Encoding.Default.GetBytes(sValue);
                        // The prefix is the byte length, not the character length, because
                        // ReadString reads back raw bytes.
                        WriteInt32(bt.Length);
                        m_binWriter.Write(bt);
                    }
                    else
                    {
                        WriteInt32(0);
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only while a stream is open.
        /// </summary>
        public bool IsValue()
        {
            if (m_fs == null)
                return false;

            return true;
        }
    }
    
    
}
