using System;
using System.Collections.Generic;
using System.IO;
using PriteTia.Common;
using PriteTia.GDataUtil;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
    // A fresh folder for one test: its parameter, records, error and status files, and its own cloud store
    internal class Folder
    {
        public const string Email = "me@example.com";
        public readonly string Path;

        public Folder()
        {
            // A new GUID per folder keeps tests apart. The trailing "/" lets callers append file
            // names directly.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(Path);
            // The store path lives in a process-wide variable, which is why the assembly disables
            // test parallelization.
            Environment.SetEnvironmentVariable("GDATA_STORE", Path + "store");
        }

        // Writes the parameter file as the desktop application does; NAME=VALUE pairs override the defaults
        public string Params(int nMode, params string[] pPairs)
        {
            Dictionary<string, string> pValues = new Dictionary<string, string>
            {
                { "EMAIL", Email }, { "PASSWORD", "secret" }, { "MODE", nMode.ToString() },
                { "OUPTUTFILE", "records.bin" }, { "OUTPUTPATH", Path }, { "APPURL", "" },
                { "TARGETCALNAME", "" }, { "TARGETCALURI", "" }, { "CALDEFFILE", "caldef.bin" },
                { "ERRORFILE", "error.txt" }, { "STATUSFILE", "status.txt" },
                { "DEBUGPATH", Path }, { "DEBUGFILE", "debug.log" }, { "DEBUGLEVEL", "2" }, { "DEBUGENABLE", "0" }
            };
            foreach (string sPair in pPairs)
            {
                // A count of 2 keeps any further '=' inside the value. A pair without '=' throws
                // here.
                string[] pParts = sPair.Split('=', 2);
                pValues[pParts[0]] = pParts[1];
            }

            CsBinFile pFile = new CsBinFile();
            pFile.Open(Path + "params.bin", CsBinFile.OPEN_MODE_WRITE);
            // The entry count comes first, then each entry's ID and value.
            pFile.WriteInt32(pValues.Count);
            foreach (KeyValuePair<string, string> pValue in pValues)
            {
                // Each key must match a GG_PARAM_ field of GParamFile as spelled. A key with no
                // match gives null from GetField, and the cast throws.
                pFile.WriteInt32((int)typeof(GParamFile).GetField("GG_PARAM_" + pValue.Key).GetValue(null));
                pFile.WriteInt32(0);
                pFile.WriteString(pValue.Value);
            }
            pFile.Close();
            return Path + "params.bin";
        }

        public string Text(string sFile)
        {
            return File.ReadAllText(Path + sFile);
        }
    }
}
