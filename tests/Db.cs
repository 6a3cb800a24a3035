/*
 * Gives each test a throwaway database file, named by a fresh GUID under the temp folder and built
 * from Schema.sql, plus helpers that seed rows and read settings. Insert returns the same DataLib,
 * so seeding calls chain.
 */
using System;
using System.IO;
using System.Linq;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.Tests
{
	public static class Db
	{
		// A fresh database file made by Schema.sql.
		public static DataLib Create()
		{
			DataLib dataLib = new DataLib("Data Source=" + Path.Combine(Path.GetTempPath(), "test_" + Guid.NewGuid().ToString("N") + ".db"));
			dataLib.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema", "Schema.sql")));
			return dataLib;
		}

		// Inserts rows into "TABLE(COLUMNS)", as many values a row as the columns named.
		public static DataLib Insert(this DataLib dataLib, string table, params object[] values)
		{
			// Columns are counted by commas: "FUNDS(FUND_ID, FUND_NAME)" gives 2, so the values 1,
			// Alpha, 2, Beta make two rows.
			int columns = table.Split(',').Length;
			string sql = "INSERT INTO " + table + " VALUES (" + string.Join(", ", Enumerable.Range(0, columns).Select(i => "@p" + i)) + ")";
			for (int row = 0; row < values.Length; row += columns)
			{
				dataLib.ExecuteNonQuery(sql, values.Skip(row).Take(columns).ToArray());
			}
			return dataLib;
		}

		public static object Setting(this DataLib dataLib, string name)
		{
			return dataLib.ExecuteScalar("SELECT SETT_VALUE FROM APP_SETTINGS WHERE SETT_NAME = @p0", name);
		}
	}
}
