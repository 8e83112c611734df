/*
 * Holds an open OleDb connection per instance and records each instance in a static registry, so
 * that all of them, or those with a matching connection string, can be closed or reopened
 * together. The static sweeps walk the registry under a type-wide lock. Instance Open and Close
 * act under a per-instance lock and only change the connection when it is not already in the
 * wanted state. An instance leaves the registry, and loses its connection, only through Dispose.
 * Every step writes a trace dump.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage
{
	#region Class ConnectionPoolGuardingConnection

	[DebuggerDisplay("Connection = {_connection.ConnectionString}")]
	public sealed class ConnectionPoolGuardingConnection : IDisposable, IDumpable
	{
		#region Members

		/// <summary>
		/// Guards the registry and the open-and-register step of the constructor.
		/// </summary>
		private static readonly object TypeLock = new object();

		/// <summary>
		/// Holds strong references, so a registered guard stays reachable, and its finalizer cannot
		/// run, until doDispose removes it.
		/// </summary>
		private static readonly List<ConnectionPoolGuardingConnection> All =
			new List<ConnectionPoolGuardingConnection>();

		/// <summary>
		/// Serialises state checks and changes on _connection, and reads of it in Dump.
		/// </summary>
		private readonly object _thisLock = new object();
		private OleDbConnection _connection;
		/// <summary>
		/// Kept for the *Similar sweeps, which match on its ConnectionString.
		/// </summary>
		private readonly SmartConnectionString _connectionString;

		#endregion

		#region Public Static Methods

		public static int CloseAll()
		{
			// The count is every registered guard visited, not only those that were open: three
			// guards, one already closed, still return 3.
			int i = 0;
			lock (TypeLock)
			{
				foreach (ConnectionPoolGuardingConnection connectionPoolGuard in All)
				{
					connectionPoolGuard.Close();
					i++;
				}

				System.GC.Collect();
			}
			return i;
		}

		public static int OpenAll()
		{
			int i = 0;
			lock (TypeLock)
			{
				foreach (ConnectionPoolGuardingConnection connectionPoolGuard in All)
				{
					connectionPoolGuard.Open();
					i++;
				}
			}
			return i;
		}

		public static int CloseAllSimilar(SmartConnectionString connectionString)
		{
			// local IDs and connectionstring fields must not be the same !!!
			// just check connection string and DB name

			int i = 0;
			lock (TypeLock)
			{
				foreach (ConnectionPoolGuardingConnection connectionPoolGuard in All)
				{
					if (connectionPoolGuard != null &&
						connectionPoolGuard._connectionString != null &&
						connectionPoolGuard._connectionString.ConnectionString != null &&
						connectionString != null &&
						connectionString.ConnectionString != null)
					{
						// The comparison covers the whole connection string, ignoring case: "Data
						// Source=A.mdb" matches "data source=a.mdb", but extra spaces or reordered
						// keys do not match. Any null on either side skips that guard, so a null
						// argument closes none and returns 0.
						if (string.Compare(
							connectionPoolGuard._connectionString.ConnectionString,
							connectionString.ConnectionString, true) == 0)
						{
							connectionPoolGuard.Close();
							i++;
						}
					}
				}
				System.GC.Collect();
			}
			return i;
		}

		public static int OpenAllSimilar(SmartConnectionString connectionString)
		{
			// local IDs and connectionstring fields must not be the same !!!
			// just check connection string and DB name
			int i = 0;

			// A null argument returns 0 without taking the lock; matching is the same
			// case-insensitive comparison as in CloseAllSimilar.
			if (connectionString != null)
			{
				lock (TypeLock)
				{
					foreach (ConnectionPoolGuardingConnection connectionPoolGuard in All)
					{
						if (string.Compare(
							connectionPoolGuard._connectionString.ConnectionString,
							connectionString.ConnectionString, true) == 0)
						{
							connectionPoolGuard.Open();
							i++;
						}
					}
				}
			}
			return i;
		}

		/// <summary>
		/// Nulls the caller's reference so it cannot be reused; the guard is disposed whatever
		/// isDisposing says, as nothing else disposes it and the registry keeps its finalizer from running.
		/// </summary>
		public static void SafeCloseFully(ref ConnectionPoolGuardingConnection connectionPoolGuard,
			bool isDisposing)
		{
			if (connectionPoolGuard != null)
			{
				connectionPoolGuard.Close();
				connectionPoolGuard.Dispose();
				// With the caller's variable set to null, a second call on it does nothing.
				connectionPoolGuard = null;
				System.GC.Collect();
			}
		}

		#endregion

		#region Constructor / Destructor

		public ConnectionPoolGuardingConnection(SmartConnectionString connectionString)
		{
			// The connection is opened inside the type lock and registered only after Open
			// succeeds; if Open throws, the instance is never registered and _connection stays
			// null.
			lock (TypeLock)
			{
				this._connectionString = connectionString;

				var connection = new OleDbConnection(connectionString.ConnectionString);
				connection.Open();
				this._connection = connection;
				All.Add(this);

				Trace.WriteLine(
					string.Format(
						"[CPGC] Constructing connection pool guarding connection:"));
				Trace.WriteLine(this.Dump(1, false));
			}
		}

		/// <summary>
		/// Runs only for an instance that is no longer registered and was never disposed, for
		/// example one whose constructor threw; doDispose(false) then finds nothing registered and
		/// a null connection.
		/// </summary>
		~ConnectionPoolGuardingConnection()
		{
			Trace.WriteLine(string.Format(
				"[CPGC] Destructing connection pool guarding connection:"));
			Trace.WriteLine(this.Dump(1, false));

			doDispose(false);
		}

		#endregion

		#region IDisposable Implementation

		public void Dispose()
		{
			Trace.WriteLine(string.Format(
				"[CPGC] Disposing connection pool guarding connection:"));
			Trace.WriteLine(this.Dump(1, false));
			doDispose(true);
			// Suppressing finalization keeps doDispose from running a second time on the finalizer
			// thread.
			System.GC.SuppressFinalize(this);
		}

		#endregion

		#region Public Methods

		public void Open()
		{
			Trace.WriteLine(string.Format(
				"[CPGC] Opening connection pool guarding connection:"));
			Trace.WriteLine(this.Dump(1, false));

			lock (this._thisLock)
			{
				// ConnectionState is tested as flags, so the connection is opened only when the
				// Open bit is clear; after disposal _connection is null and nothing happens.
				if (this._connection != null &&
					(this._connection.State & ConnectionState.Open) == 0)
				{
					this._connection.Open();
				}
			}
		}

		public void Close()
		{
			Trace.WriteLine(string.Format(
				"[CPGC] Closing connection pool guarding connection:"));
			Trace.WriteLine(this.Dump(1, false));

			lock (this._thisLock)
			{
				if (this._connection != null &&
					(this._connection.State & ConnectionState.Open) != 0)
				{
					// If closing throws InvalidOperationException, the exception is swallowed and
					// the connection stays open; a later Close tries again.
					try
					{
						this._connection.Close();
					}
					catch (System.InvalidOperationException)
					{
						// you cannot close a transaction-enlisted connection
					}
				}
			}
		}

		public string Dump()
		{
			return Dump(0, false);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Lock order is TypeLock first, then the instance lock, as in CloseAll; any other path
		/// taking both must keep that order to avoid deadlock.
		/// </summary>
		private void doDispose(bool isDisposing)
		{
			Trace.WriteLine(string.Format(
				"[CPGC] DoDisposing connection pool guarding connection:"));
			Trace.WriteLine(this.Dump(1, false));

			lock (TypeLock)
			{
				lock (this._thisLock)
				{
					// Throws only for a guard that is not registered yet still holds a connection;
					// a repeated Dispose finds it unregistered with a null connection and does
					// nothing.
					if (!All.Remove(this) && this._connection != null)
					{
						throw new System.Exception(
							string.Format(
								Resources.
									SR_ConnectionPoolGuardingConnection_DoDispose_FailedToRemoveAConnectionPoolGuardForTheConnectionString,
								this._connection.ConnectionString));
					}

					if (this._connection != null)
					{
						// Only the disposing path disposes the OleDbConnection; from the finalizer
						// it is just dropped, since it may already have been finalized itself.
						if (isDisposing)
						{
							this._connection.Dispose();
						}
						this._connection = null;
					}
				}
			}
		}

		#endregion

		#region IDumpable Members

		public string Dump(int indentLevel, bool deep)
		{
			// Reads the connection fields under the instance lock and the registry count under the
			// type lock, one after the other and never nested.
			DumpBuilder dumpBuilder = new DumpBuilder(indentLevel, deep, GetType());

			lock (this._thisLock)
			{
				if (this._connection == null)
				{
					dumpBuilder.AddLine("Connection", "(null)");
				}
				else
				{
					dumpBuilder.AddLine("Connection", this._connection);
					dumpBuilder.AddLine("ConnectionString", this._connection.ConnectionString);
					dumpBuilder.AddLine("ConnectionState", this._connection.State);
				}
			}

			lock (TypeLock)
			{
				dumpBuilder.AddLine("Static all count", All.Count);
			}

			return dumpBuilder.ToString();
		}

		#endregion
	}

	#endregion
}
