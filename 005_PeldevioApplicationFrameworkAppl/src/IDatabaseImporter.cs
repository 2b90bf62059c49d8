using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace Peldevio.ApplicationFramework.Applications.DatabaseViewer
{
   /// <summary>
   /// Interface for classes that import tables and data from databases.
   /// </summary>
   public interface IDatabaseImporter: IDisposable
   {
      /// <summary>
      /// Gets the names of the tables in database.
      /// </summary>
      /// <value>The names.</value>
      List<string> TableNames { get; }

      /// <summary>
      /// Gets the tables with their data.
      /// </summary>
      /// <value>The tables.</value>
      Dictionary<string, DataTable> Tables { get; }

      /// <summary>
      /// Gets the table contents.
      /// </summary>
      /// <param name="tableName">Name of the table.</param>
      /// <returns></returns>
      SqlCeResultSet GetTableContents(string tableName);

      /// <summary>
      /// Runs the query.
      /// </summary>
      /// <param name="query">The query.</param>
      /// <returns></returns>
      SqlCeResultSet RunQuery(string query);
   }
}
