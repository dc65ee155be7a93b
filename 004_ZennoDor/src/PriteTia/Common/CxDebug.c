/*
 * CxDebug: the debug log library that CsDebug imports.
 * While enabled, DebugLog appends one line (time, category, location, message)
 * to the file named by the debug path and name, for a category at or below the
 * level set (0 critical, 1 high, 2 normal, 3 low).
 */
#include <stdio.h>
#include <string.h>
#include <time.h>

static char g_szDebugPath[1024] = "";
static char g_szDebugName[256] = "";
static int  g_nDebugLevel = 0;
static int  g_bEnableDebug = 0;

void SetDebugFilePath(const char *szDebugPath)
{
	snprintf(g_szDebugPath, sizeof(g_szDebugPath), "%s", szDebugPath ? szDebugPath : "");
}

void SetDebugFileName(const char *szDebugName)
{
	snprintf(g_szDebugName, sizeof(g_szDebugName), "%s", szDebugName ? szDebugName : "");
}

void SetDebugLevel(int nLevel)
{
	g_nDebugLevel = nLevel;
}

void EnableDebug(int bEnable)
{
	g_bEnableDebug = bEnable;
}

int DebugLog(int iCategory, const char *szFilename, int iLine, const char *sLog)
{
	char szFile[1300];
	char szTime[32];
	size_t nLen = strlen(g_szDebugPath);
	time_t tNow = time(NULL);
	struct tm tmNow;
	FILE *pFile;

	if (!g_bEnableDebug || iCategory > g_nDebugLevel)
		return 0;

	snprintf(szFile, sizeof(szFile), "%s%s%s", g_szDebugPath,
		(nLen > 0 && g_szDebugPath[nLen - 1] != '/') ? "/" : "", g_szDebugName);
	pFile = fopen(szFile, "a");
	if (pFile == NULL)
		return 0;

	localtime_r(&tNow, &tmNow);
	strftime(szTime, sizeof(szTime), "%Y-%m-%d %H:%M:%S", &tmNow);
	fprintf(pFile, "%s [%d] %s: %s\n", szTime, iCategory,
		szFilename ? szFilename : "", sLog ? sLog : "");
	fclose(pFile);
	return 1;
}
