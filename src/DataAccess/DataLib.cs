/*
 * Runs SQL against SQLite, opening a fresh connection per call unless a connection or transaction
 * is passed in. CreateCommand binds the values as @p0, @p1, ... by array position, turning
 * DateTime into yyyy-MM-dd text and null into DBNull. ToDate parses that text back.
 */
using System;
using System.Data;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace Bralerio.Shared.DataAccess
{
	/// <summary>
	/// Data library over SQLite. Values go in as parameters @p0, @p1, ... by position; a DateTime
	/// goes in as yyyy-MM-dd text, which ToDate reads back.
	/// </summary>
	public class DataLib
	{
		private string connectionString;

		public DataLib(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public IDbConnection GetConnection()
		{
			SqliteConnection connection = new SqliteConnection(connectionString);
			// The connection is returned open; the caller owns it and must dispose it.
			connection.Open();
			return connection;
		}

		public DataTable GetDataTable(string sql, params object[] values)
		{
			using (IDbConnection connection = GetConnection())
			{
				return GetDataTable(connection, sql, values);
			}
		}

		public DataTable GetDataTable(IDbConnection connection, string sql, params object[] values)
		{
			using (IDbCommand command = CreateCommand(connection, null, sql, values))
			using (IDataReader reader = command.ExecuteReader())
			{
				DataTable table = new DataTable();
				// Load reads every row before the reader and connection are disposed, so the table
				// stays usable.
				table.Load(reader);
				return table;
			}
		}

		public object ExecuteScalar(string sql, params object[] values)
		{
			using (IDbConnection connection = GetConnection())
			using (IDbCommand command = CreateCommand(connection, null, sql, values))
			{
				return command.ExecuteScalar();
			}
		}

		public object ExecuteScalar(IDbTransaction transaction, string sql, params object[] values)
		{
			// Runs on the transaction's connection, which the caller keeps open.
			using (IDbCommand command = CreateCommand(transaction.Connection, transaction, sql, values))
			{
				return command.ExecuteScalar();
			}
		}

		public int ExecuteNonQuery(string sql, params object[] values)
		{
			using (IDbConnection connection = GetConnection())
			{
				return ExecuteNonQuery(connection, sql, values);
			}
		}

		public int ExecuteNonQuery(IDbConnection connection, string sql, params object[] values)
		{
			using (IDbCommand command = CreateCommand(connection, null, sql, values))
			{
				return command.ExecuteNonQuery();
			}
		}

		public static DateTime ToDate(object value)
		{
			// Only exact yyyy-MM-dd text parses; anything else throws FormatException.
			return DateTime.ParseExact(value.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		private static IDbCommand CreateCommand(IDbConnection connection, IDbTransaction transaction, string sql, object[] values)
		{
			IDbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = transaction;
			for (int i = 0; i < values.Length; i++)
			{
				IDbDataParameter parameter = command.CreateParameter();
				// Names follow position, so SQL can use @p0 more than once for one value.
				parameter.ParameterName = "@p" + i;
				// The time of day is dropped: 2026-01-01 15:30 binds as "2026-01-01".
				parameter.Value = values[i] is DateTime ? ((DateTime)values[i]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : values[i] ?? DBNull.Value;
				command.Parameters.Add(parameter);
			}
			return command;
		}
	}
}
