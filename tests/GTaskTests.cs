using PriteTia.GDataUtil;
using Xunit;

namespace BackEnd.Tests
{
    public class GTaskTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own Folder.
        /// </summary>
        private readonly Folder m_pFolder = new Folder();

        [Fact]
        public void TasksGoToTheFileAndBack()
        {
            GTaskMgr pMgr = new GTaskMgr();
            pMgr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_READ));
            Assert.True(pMgr.Run());

            // A second manager reads records.bin, so the checks below see what the read run wrote,
            // not what the first manager holds in memory.
            GTaskMgr pFile = new GTaskMgr();
            Assert.True(pFile.LoadFromFile(m_pFolder.Path + "records.bin"));
            Assert.Equal(10, pFile.Count);
            Assert.Equal("Test subject", pFile.GetRecord(9).Subject);

            pMgr = new GTaskMgr();
            pMgr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_WRITE));
            Assert.True(pMgr.Run());
            Assert.Equal(10, pMgr.Count);
        }

        [Fact]
        public void NotesGoToTheFileAndBack()
        {
            GNoteMgr pMgr = new GNoteMgr();
            pMgr.UpdateParams(m_pFolder.Params(GParamFile.GG_PARAM_MODE_READ));
            Assert.True(pMgr.Run());

            GNoteMgr pFile = new GNoteMgr();
            Assert.True(pFile.LoadFromFile(m_pFolder.Path + "records.bin"));
            Assert.Equal(10, pFile.Count);
            Assert.Equal("Test Note", pFile.GetRecord(9).Note);
        }
    }
}
