using System.IO;
using PriteTia.GDataUtil;
using Xunit;

namespace BackEnd.Tests
{
    // The error file and the debug log that every run leaves
    public class ReportTests
    {
        private readonly Folder m_pFolder = new Folder();

        private const string InvalidParams = "Error.1=Invalid parameter(s). Either Google Account email or password is empty.";

        [Fact]
        public void ErrorsGoToTheErrorFile()
        {
            GDateMgr pDate = new GDateMgr();
            pDate.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_READ, "PASSWORD="));
            Assert.False(pDate.Run());
            // The header and count lines end in \n but the message line ends in \r\n; the expected
            // text keeps that mix.
            Assert.Equal("[Error]\n" + InvalidParams + "\r\nError.Count=1\n", m_pFolder.Text("error.txt"));
            // A failed parameter check leaves no records file behind.
            Assert.False(File.Exists(m_pFolder.Path + "records.bin"));

            GAddrMgr pAddr = new GAddrMgr();
            pAddr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_READ, "EMAIL="));
            Assert.False(pAddr.Run());
            // Count stays 1, so each run rewrites the error file rather than adding to it.
            Assert.Equal("[Error]\n" + InvalidParams + "\r\nError.Count=1\n", m_pFolder.Text("error.txt"));
            Assert.False(File.Exists(m_pFolder.Path + "records.bin"));

            // The cloud refuses the sign-in
            new GAddrMgr().SaveToFile(m_pFolder.Path + "records.bin");
            // In write mode the empty password gets past the parameter check and fails at the
            // cloud step instead.
            pAddr = new GAddrMgr();
            pAddr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_WRITE, "PASSWORD="));
            Assert.False(pAddr.Run());
            Assert.Contains("Error.1=(SaveToCloud Error) ", m_pFolder.Text("error.txt"));
            Assert.EndsWith("Error.Count=1\n", m_pFolder.Text("error.txt"));
        }

        [Fact]
        public void DebugLogKeepsTheLevelSet()
        {
            GDateMgr pMgr = new GDateMgr();
            pMgr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_READ, "DEBUGENABLE=0"));
            pMgr.Run();
            Assert.False(File.Exists(m_pFolder.Path + "debug.log"));

            pMgr = new GDateMgr();
            pMgr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_READ, "DEBUGENABLE=1", "DEBUGLEVEL=2"));
            pMgr.Run();
            Assert.Contains("GDateMgr.Run: PriteTia Google Calendar Utility starts running.", m_pFolder.Text("debug.log"));
            // Without this, the earlier start message would stay in the log and the last check
            // would fail.
            File.Delete(m_pFolder.Path + "debug.log");

            pMgr = new GDateMgr();
            pMgr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_READ, "DEBUGENABLE=1", "DEBUGLEVEL=0", "PASSWORD="));
            pMgr.Run();
            string sLog = m_pFolder.Text("debug.log");
            Assert.Contains("GDateMgr.Run: Failed to load Google Calendar information from Cloud.", sLog);
            Assert.DoesNotContain("starts running", sLog);
        }
    }
}
