/*
 * Stand-in for the native dbstruct.dll, the database-structure checker of the database
 * source dialog (ChangingDbDlg). Built by PropertiesInfo/PropertiesInfo.csproj into
 * bin/libdbstruct.so, where Mono finds it for DllImport("dbstruct.dll").
 *
 * CheckDbStructureAccess: the Access-style database is an SQLite file named by the Data
 * Source of the Jet connection string (relative to the working folder); every table the
 * structure file (<tables dbname="..."><table name="..."/>...</tables>) names must exist.
 * CheckDbStructureSQLServer: PostgreSQL stands in for SQL Server; the server name is the host,
 * reached with libpq under the user and password given (none: the server's default login). It
 * tells apart a server that does not answer, a refused login, a missing database and missing
 * tables (table names compared without case, as SQL Server does).
 *
 * Return codes as in ChangingDbDlg.cs (ReturnValues).
 */
#include <string.h>
#include <strings.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>
#include <sqlite3.h>
#include <libxml/parser.h>
#include <libpq-fe.h>

#define INSTSQL_FAIL_CONNECT			1
#define INSTSQL_TABLES_EXIST_CORRECT	8
#define INSTSQL_TABLES_EXIST_INCORRECT	9
#define INSTSQL_DB_DOES_NOT_EXIST		10
#define INSTSQL_FAILED_TO_READ_XML		11
#define INSTSQL_LOGIN_FAILED			12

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

/* The structure file with backslashes turned into slashes, or NULL when it cannot be read or
 * its root is not <tables>. */
static xmlDocPtr ReadTables(const char *tablesXML)
{
	char xmlPath[4096];
	xmlDocPtr doc;
	xmlNodePtr root;
	size_t i;

	for (i = 0; tablesXML[i] && i + 1 < sizeof xmlPath; i++)
		xmlPath[i] = (tablesXML[i] == '\\') ? '/' : tablesXML[i];
	xmlPath[i] = '\0';
	doc = xmlReadFile(xmlPath, NULL, XML_PARSE_NONET | XML_PARSE_NOERROR | XML_PARSE_NOWARNING);
	if (doc == NULL)
		return NULL;
	root = xmlDocGetRootElement(doc);
	if (root == NULL || strcmp((const char *)root->name, "tables") != 0)
	{
		xmlFreeDoc(doc);
		return NULL;
	}
	return doc;
}

/* Asks exists() for every <table name="..."> of the structure file: 1 found, 0 not, -1 the
 * database could not be asked (a file that is not an SQLite database fails to prepare). */
static int CheckTables(xmlDocPtr doc, int (*exists)(void *, const char *), void *db)
{
	xmlNodePtr node;
	int ret = INSTSQL_TABLES_EXIST_CORRECT;

	for (node = xmlDocGetRootElement(doc)->children; node != NULL && ret == INSTSQL_TABLES_EXIST_CORRECT; node = node->next)
	{
		xmlChar *name;
		int found;

		if (node->type != XML_ELEMENT_NODE || strcmp((const char *)node->name, "table") != 0)
			continue;
		name = xmlGetProp(node, (const xmlChar *)"name");
		if (name == NULL)
			return INSTSQL_FAILED_TO_READ_XML;
		found = exists(db, (const char *)name);
		xmlFree(name);
		if (found < 0)
			ret = INSTSQL_FAIL_CONNECT;
		else if (!found)
			ret = INSTSQL_TABLES_EXIST_INCORRECT;
	}
	return ret;
}

static int TableExists(void *db, const char *name)
{
	sqlite3_stmt *stmt;
	int found = -1;

	if (sqlite3_prepare_v2((sqlite3 *)db, "SELECT count(*) FROM sqlite_master WHERE type='table' AND name=?", -1, &stmt, NULL) != SQLITE_OK)
		return -1;
	sqlite3_bind_text(stmt, 1, name, -1, SQLITE_TRANSIENT);
	if (sqlite3_step(stmt) == SQLITE_ROW)
		found = sqlite3_column_int(stmt, 0) > 0;
	sqlite3_finalize(stmt);
	return found;
}

int CheckDbStructureAccess(const char *connStr, const char *tablesXML)
{
	char dbPath[4096];
	xmlDocPtr doc;
	sqlite3 *db;
	int ret;

	if (connStr == NULL || tablesXML == NULL || !DataSource(connStr, dbPath, sizeof dbPath))
		return INSTSQL_FAIL_CONNECT;
	doc = ReadTables(tablesXML);
	if (doc == NULL)
		return INSTSQL_FAILED_TO_READ_XML;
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
	ret = CheckTables(doc, TableExists, db);
	sqlite3_close(db);
	xmlFreeDoc(doc);
	return ret;
}

static int PgTableExists(void *conn, const char *name)
{
	const char *params[1] = { name };
	PGresult *res = PQexecParams((PGconn *)conn, "SELECT count(*) FROM pg_catalog.pg_tables WHERE lower(tablename) = lower($1) AND schemaname NOT IN ('pg_catalog', 'information_schema')", 1, NULL, params, NULL, NULL, 0);
	int found = -1;

	if (PQresultStatus(res) == PGRES_TUPLES_OK)
		found = atoi(PQgetvalue(res, 0, 0)) > 0;
	PQclear(res);
	return found;
}

/* Logs in to one database of the server; "" or NULL values are left to libpq's defaults. */
static PGconn *PgConnect(const char *server, const char *user, const char *password, const char *dbName)
{
	const char *keys[] = { "host", "user", "password", "dbname", "connect_timeout", NULL };
	const char *values[] = { server, user, password, dbName, "15", NULL };

	return PQconnectdbParams(keys, values, 0);
}

int CheckDbStructureSQLServer(const char *server, const char *user, const char *password, const char *tablesXML, const char *dbName)
{
	const char *keys[] = { "host", "connect_timeout", NULL };
	const char *values[] = { server, "15", NULL };
	xmlDocPtr doc;
	PGconn *conn;
	int ret;

	if (tablesXML == NULL || (doc = ReadTables(tablesXML)) == NULL)
		return INSTSQL_FAILED_TO_READ_XML;
	if (PQpingParams(keys, values, 0) != PQPING_OK)
	{
		xmlFreeDoc(doc);
		return INSTSQL_FAIL_CONNECT;
	}
	conn = PgConnect(server, user, password, dbName);
	if (PQstatus(conn) == CONNECTION_OK)
		ret = CheckTables(doc, PgTableExists, conn);
	else
	{
		/* The server answers: a login the maintenance database also refuses is a failed login;
		 * one it takes tells whether the database exists. */
		const char *params[1] = { dbName };
		PGresult *res;

		PQfinish(conn);
		conn = PgConnect(server, user, password, "postgres");
		ret = INSTSQL_LOGIN_FAILED;
		if (PQstatus(conn) == CONNECTION_OK)
		{
			res = PQexecParams(conn, "SELECT count(*) FROM pg_catalog.pg_database WHERE datname = $1", 1, NULL, params, NULL, NULL, 0);
			if (PQresultStatus(res) == PGRES_TUPLES_OK && atoi(PQgetvalue(res, 0, 0)) == 0)
				ret = INSTSQL_DB_DOES_NOT_EXIST;
			PQclear(res);
		}
	}
	PQfinish(conn);
	xmlFreeDoc(doc);
	return ret;
}
