/*
 * Reads the tables of a SQL Server Compact file through a single connection, which the constructor
 * opens and Dispose releases. Table names come from INFORMATION_SCHEMA, and each named table is
 * then loaded whole into a DataTable keyed by its name, or read as a scrollable result set. The
 * explicit IDatabaseImporter members only forward to protected versions, which derived classes can
 * also call. A failed open is shown and rethrown, while a failed query is shown and answered with
 * null.
 */
using System.Data.SqlServerCe;
using System.Data;
using System.Windows.Forms;
using System;
using System.Collections.Generic;

namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer
{
   /// <summary>
   /// Class that import database tables and their data from a Sdf file.
   /// </summary>
    public class SDFDatabaseImporter : IDatabaseImporter 
    {
        #region Constructor

        public SDFDatabaseImporter(string filePath)
        {
            m_FilePath = filePath;
            // The path has to be stored first, because ConnectionString reads it while connecting.
            ConnectToDatabase();
        }

        #endregion


      #region Database Methods
      /// <summary>
      /// Gets the connection string.
      /// </summary>
      private string ConnectionString
      {
         get
         {
            // The path is appended as is, so a path "C:\data\app.sdf" gives "Data Source =
            // C:\data\app.sdf".
            return "Data Source = " + m_FilePath;
         }
      }

      /// <summary>
      /// Connects to database.
      /// </summary>
      private void ConnectToDatabase()
      {
         try
         {
            m_Engine = new SqlCeEngine(ConnectionString);
            m_Connection = new SqlCeConnection(ConnectionString);
            // The connection stays open for the importer's lifetime, and every later query and
            // fill uses it.
            m_Connection.Open();
         }
         catch
         {
            MessageBox.Show("Could not open database file", "Error!");
            // Rethrowing makes the constructor fail, so no instance exists without an open
            // connection.
            throw;
         }
      }

      /// <summary>
      /// Runs the query.
      /// </summary>
      /// <param name="query">The query.</param>
      /// <returns></returns>
      protected SqlCeResultSet RunQuery(string query)
      {
         try
         {
            SqlCeCommand cmd = m_Connection.CreateCommand();
            cmd.CommandText = query;
            // A scrollable result set lets callers move back and forth through the rows while the
            // connection stays open.
            return cmd.ExecuteResultSet(ResultSetOptions.Scrollable);
         }
         catch (Exception exc)
         {
            MessageBox.Show(exc.Message, "Invalid query");
         }
         // Callers receive null only when the query threw.
         return null;
      }

      /// <summary>
      /// Gets the table contents.
      /// </summary>
      /// <param name="tableName">Name of the table.</param>
      /// <returns></returns>
      protected SqlCeResultSet GetTableContents(string tableName)
      {
         // Doubling any closing bracket keeps the name inside the brackets, so a table named "a]b"
         // is queried as "[a]]b]".
         return RunQuery("SELECT * FROM [" + tableName.Replace("]", "]]") + "]");
      }
      #endregion

      #region Properties            
           
               /// <summary>
               /// Gets the table names.
               /// </summary>
               protected List<string> TableNames
               {
                  get
                  {
                     List<string> tableNames = new List<string>();
                     // The schema query runs again on every access, so the list reflects the file
                     // at that moment.
                     SqlCeResultSet resultSet = RunQuery("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES");
                     try
                     {
                        while (resultSet.Read())
                        {
                           tableNames.Add(resultSet.GetString(0));
                        }
                     }
                     catch
                     {
                        // Reading stops at the first error and adds this text as a final entry
                        // after any names read so far.
                        tableNames.Add("Problems to read table names from database");
                     }
                     return tableNames;
                  }
               }

               /// <summary>
               /// Gets the tables.
               /// </summary>
               protected Dictionary<string, DataTable> Tables
               {
                  get
                  {
                     Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();
                     SqlCeDataAdapter adapter;
                     DataTable databaseTable;
                     // Every access rereads all the data into new DataTables, so the caller owns
                     // the returned dictionary.
                     foreach (string tableName in TableNames)
                     {
                   adapter = new SqlCeDataAdapter("SELECT * FROM [" + tableName.Replace("]", "]]") + "]", m_Connection);
                        databaseTable = new DataTable();
                        // The DataTable carries the source name, which the SQL Server export uses
                        // as the destination table name.
                        databaseTable.TableName = tableName;
                        try
                        {
                           adapter.Fill(databaseTable);
                        }
                        finally
                        {
                           // The adapter is disposed even when Fill throws, and the exception then
                           // leaves the getter.
                           adapter.Dispose();
                        }
                tables.Add(tableName, databaseTable);
                     }
                     return tables;
                  }
               }
               #endregion

      
               #region IDatabaseImporter Members

               /// <summary>
               /// Gets the names of the tables in database.
               /// </summary>
               /// <value>The names.</value>
               List<string> IDatabaseImporter.TableNames
               {
                  get
                  {
                     return TableNames;
                  }
               }

               /// <summary>
               /// Gets the tables with their data. A dictionary is used for faster search
               /// instead of List.
               /// </summary>
               /// <value>The tables.</value>
               Dictionary<string, DataTable> IDatabaseImporter.Tables
               {
                  get
                  {
                     return Tables;
                  }
               }            
               #endregion

               private string m_FilePath;
      private SqlCeEngine m_Engine;
      private SqlCeConnection m_Connection;

      #region IDatabaseImporter Members


      SqlCeResultSet IDatabaseImporter.GetTableContents(string tableName)
      {
         return GetTableContents(tableName);
      }

      SqlCeResultSet IDatabaseImporter.RunQuery(string query)
      {
         return RunQuery(query);
      }

      #endregion

      #region IDisposable Members

      void IDisposable.Dispose()
      {               
         m_Connection.Dispose();
         // The connection is released before the engine that was created for the same file.
         m_Engine.Dispose();
            }

      #endregion
        }
}
