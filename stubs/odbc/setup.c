/*
 * Stand-in for the API Server ODBC driver's setup library (ConfigDSN), which can't be had here.
 * unixODBC's SQLConfigDataSource loads it through the Setup entry of odbcinst.ini. It writes the
 * DSN, its attributes and, as a Windows driver setup does, the driver's file path as the DSN's
 * Driver. The library is also registered as the driver file, so that its name follows the rule
 * that the broker's ProviderFactoryHelper uses to find the managed provider beside it.
 */
#include <string.h>
#include <strings.h>
#include <sql.h>
#include <odbcinst.h>

#ifndef TRUE
#define TRUE 1
#define FALSE 0
#endif

static void write_attributes(LPCSTR dsn, LPCSTR attributes)
{
    LPCSTR pair;
    char key[256];
    for (pair = attributes; *pair; pair += strlen(pair) + 1)
    {
        const char *eq = strchr(pair, '=');
        size_t length = eq ? (size_t)(eq - pair) : 0;
        if (length == 0 || length >= sizeof(key))
            continue;
        memcpy(key, pair, length);
        key[length] = '\0';
        if (strcasecmp(key, "DSN") != 0 && strcasecmp(key, "Driver") != 0)
            SQLWritePrivateProfileString(dsn, key, eq + 1, "ODBC.INI");
    }
}

BOOL INSTAPI ConfigDSN(HWND hwndParent, WORD fRequest, LPCSTR lpszDriver, LPCSTR lpszAttributes)
{
    char dsn[256] = "";
    char path[1024] = "";
    char keys[256] = "";
    LPCSTR pair;
    if (lpszAttributes == NULL)
        return FALSE;
    for (pair = lpszAttributes; *pair; pair += strlen(pair) + 1)
    {
        if (strncasecmp(pair, "DSN=", 4) == 0)
        {
            strncpy(dsn, pair + 4, sizeof(dsn) - 1);
        }
    }
    if (dsn[0] == '\0')
        return FALSE;
    switch (fRequest)
    {
    case ODBC_ADD_DSN:
    case ODBC_CONFIG_DSN:
        /* SQLWriteDSNToIni removes the section first: a DSN that is configured keeps its other keys */
        if ((fRequest == ODBC_ADD_DSN || SQLGetPrivateProfileString(dsn, NULL, "", keys, sizeof(keys), "ODBC.INI") == 0)
            && !SQLWriteDSNToIni(dsn, lpszDriver))
            return FALSE;
        SQLGetPrivateProfileString(lpszDriver, "Driver", "", path, sizeof(path), "ODBCINST.INI");
        if (path[0] != '\0')
            SQLWritePrivateProfileString(dsn, "Driver", path, "ODBC.INI");
        write_attributes(dsn, lpszAttributes);
        return TRUE;
    case ODBC_REMOVE_DSN:
        return SQLRemoveDSNFromIni(dsn);
    default:
        return FALSE;
    }
}
