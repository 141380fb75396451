/*
 * Stand-in for the native dbstruct.dll, the database-structure checker of the database
 * source dialog (ChangingDbDlg). Built by 007_PropertiesInfo/PropertiesInfo.csproj into
 * bin/libdbstruct.so, where Mono finds it for DllImport("dbstruct.dll").
 *
 * CheckDbStructureAccess: the Access-style database is an SQLite file named by the Data
 * Source of the Jet connection string (relative to the working folder); every table the
 * structure file (<tables dbname="..."><table name="..."/>...</tables>) names must exist.
 * CheckDbStructureSQLServer: no SQL Server client here yet, so it cannot connect.
 *
 * Return codes as in changingdbdlg.cs (ReturnValues).
 */
#include <string.h>
#include <strings.h>
#include <stdio.h>
#include <unistd.h>
#include <sqlite3.h>
#include <libxml/parser.h>

#define INSTSQL_FAIL_CONNECT			1
#define INSTSQL_TABLES_EXIST_CORRECT	8
#define INSTSQL_TABLES_EXIST_INCORRECT	9
#define INSTSQL_DB_DOES_NOT_EXIST		10
#define INSTSQL_FAILED_TO_READ_XML		11

/* Copies the value of "Data Source=" from the connection string, backslashes turned into
 * slashes. Returns 0 when the key is missing. */
static int DataSource(const char *connStr, char *path, size_t size)
{
	const char *key = "data source=";
	const char *p;
	size_t n = 0;

	for (p = connStr; *p; p++)
		if (strncasecmp(p, key, strlen(key)) == 0)
			break;
	if (!*p)
		return 0;
	for (p += strlen(key); *p && *p != ';' && n + 1 < size; p++)
		path[n++] = (*p == '\\') ? '/' : *p;
	path[n] = '\0';
	return n > 0;
}

static int TableExists(sqlite3 *db, const char *name)
{
	sqlite3_stmt *stmt;
	int found = -1;

	if (sqlite3_prepare_v2(db, "SELECT count(*) FROM sqlite_master WHERE type='table' AND name=?", -1, &stmt, NULL) != SQLITE_OK)
		return -1;
	sqlite3_bind_text(stmt, 1, name, -1, SQLITE_TRANSIENT);
	if (sqlite3_step(stmt) == SQLITE_ROW)
		found = sqlite3_column_int(stmt, 0) > 0;
	sqlite3_finalize(stmt);
	return found;
}

int CheckDbStructureAccess(const char *connStr, const char *tablesXML)
{
	char dbPath[4096], xmlPath[4096];
	xmlDocPtr doc;
	xmlNodePtr root, node;
	sqlite3 *db;
	int ret = INSTSQL_TABLES_EXIST_CORRECT;
	size_t i;

	if (connStr == NULL || tablesXML == NULL || !DataSource(connStr, dbPath, sizeof dbPath))
		return INSTSQL_FAIL_CONNECT;
	for (i = 0; tablesXML[i] && i + 1 < sizeof xmlPath; i++)
		xmlPath[i] = (tablesXML[i] == '\\') ? '/' : tablesXML[i];
	xmlPath[i] = '\0';

	doc = xmlReadFile(xmlPath, NULL, XML_PARSE_NONET | XML_PARSE_NOERROR | XML_PARSE_NOWARNING);
	if (doc == NULL)
		return INSTSQL_FAILED_TO_READ_XML;
	root = xmlDocGetRootElement(doc);
	if (root == NULL || strcmp((const char *)root->name, "tables") != 0)
	{
		xmlFreeDoc(doc);
		return INSTSQL_FAILED_TO_READ_XML;
	}
	if (access(dbPath, F_OK) != 0)
	{
		xmlFreeDoc(doc);
		return INSTSQL_DB_DOES_NOT_EXIST;
	}
	if (sqlite3_open_v2(dbPath, &db, SQLITE_OPEN_READONLY, NULL) != SQLITE_OK)
	{
		sqlite3_close(db);
		xmlFreeDoc(doc);
		return INSTSQL_FAIL_CONNECT;
	}
	for (node = root->children; node != NULL && ret == INSTSQL_TABLES_EXIST_CORRECT; node = node->next)
	{
		xmlChar *name;
		int found;

		if (node->type != XML_ELEMENT_NODE || strcmp((const char *)node->name, "table") != 0)
			continue;
		name = xmlGetProp(node, (const xmlChar *)"name");
		if (name == NULL)
		{
			ret = INSTSQL_FAILED_TO_READ_XML;
			break;
		}
		found = TableExists(db, (const char *)name);
		xmlFree(name);
		/* A file that is not an SQLite database fails to prepare: it cannot be opened as one. */
		if (found < 0)
			ret = INSTSQL_FAIL_CONNECT;
		else if (!found)
			ret = INSTSQL_TABLES_EXIST_INCORRECT;
	}
	sqlite3_close(db);
	xmlFreeDoc(doc);
	return ret;
}

int CheckDbStructureSQLServer(const char *server, const char *user, const char *password, const char *tablesXML, const char *dbName)
{
	return INSTSQL_FAIL_CONNECT;
}
