/*
 * Reads and upgrades the schema version of a SQLite database through a connection the caller has
 * already opened. GetDBVersion reads the version from DB_INFO and falls back to 0 when that read
 * fails. UpdateDB sends universe databases to a step-by-step migration, which applies one step per
 * stored version until the version reaches DB_VERSION_UNIVERSE.
 */
using System;
using System.Data.Common;
using Microsoft.Xna.Framework;
using Microsoft.Data.Sqlite;

namespace SignsOfLife.IO
{
    class SQLiteHandler
    {
        /// <summary>
        /// This is the target schema version for universe databases; the migration loop runs until
        /// the stored version reaches it.
        /// </summary>
        public const int DB_VERSION_UNIVERSE = 1;

        public static int GetDBVersion(SqliteConnection openConnection)
        {
            // 0 stands for a database with no readable version, which is where the migration
            // starts.
            int dbVersion = 0;

            SqliteCommand sqlCommand = openConnection.CreateCommand();
            sqlCommand.CommandText = "SELECT DBVersion FROM DB_INFO;";

            try
            {
                using (SqliteDataReader dataReader = sqlCommand.ExecuteReader())
                {
                    // Only the first row of DB_INFO is read.
                    if (dataReader.HasRows && dataReader.Read())
                    {
                        dbVersion = Convert.ToInt32(dataReader["DBVersion"]);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors, such as DB_INFO not existing yet, are logged and not rethrown, so the
                // method returns 0.
                Logger.Echo(e.ToString());
            }

            return dbVersion;
        }

        public static void UpdateDB(SqliteConnection openConnection, DBType dbType)
        {
            if (dbType == DBType.UNIVERSE)
            {
                UpdateDB_Universe(openConnection);                
            }
        }

        private static void UpdateDB_Universe(SqliteConnection openConnection)
        {
            // The loop starts from the stored version, and each step sets nextDBVersion to the
            // version it produces so the loop moves forward.
            int nextDBVersion = GetDBVersion(openConnection);

            while (nextDBVersion < DB_VERSION_UNIVERSE)
            {
                switch (nextDBVersion)
                {
                    // The step from 0 to 1 creates DB_INFO with a version row and then alters
                    // inventoryItems. Each statement runs on its own, not inside a transaction, so
                    // statements that succeed before a failure stay applied.
                    case 0:
                        int toDBVersion = 1;

                        DbCommand tmpCmd = openConnection.CreateCommand();

                        tmpCmd.CommandText = "CREATE TABLE DB_INFO(DBVersion INTEGER)";
                        tmpCmd.ExecuteNonQuery();

                        tmpCmd.CommandText = "INSERT INTO DB_INFO(DBVersion) VALUES('"
                                                    + toDBVersion.ToString()
                                                    + "');";

                        tmpCmd.ExecuteNonQuery();

                        tmpCmd.CommandText = "ALTER TABLE inventoryItems" +
                                                " ADD COLUMN CustomName TEXT " +
                                                "DisplayNameInInventory INTEGER";

                        tmpCmd.ExecuteNonQuery();

                        nextDBVersion = toDBVersion;
                        break;
                    case 1:
                        toDBVersion = 2;

                        openConnection.CreateCommand();

                        nextDBVersion = toDBVersion;
                        break;
                }
            }
        }
    }
}
