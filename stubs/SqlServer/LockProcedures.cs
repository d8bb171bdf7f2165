// Stand-in for Microsoft SQL Server: the repository's three lock procedures (sp_GetIsObjectAvailable,
// sp_LockObject, sp_UnLockObject), served natively by this TDS front end storing in SQLite.
//
// They work on the Object_Locks table of the current database, which the repository's schema script
// creates (the stand-in never creates it):
//
//   CREATE TABLE Object_Locks (
//     Object_Id      uniqueidentifier NOT NULL,   -- the locked object
//     Lock_Level     char(1)          NOT NULL,   -- 'S' session, 'P' process
//     Lock_Type_Id   int              NOT NULL,   -- one bit: 1 read, 2 write, 4 exclusive
//     Lock_Type_Name varchar(20)      NULL,
//     Is_Permanent   char(1)          NOT NULL,   -- 'Y' or 'N'
//     Host_Name      varchar(128)     NOT NULL,   -- the client's host name (LOGIN7)
//     Process_Id     int              NOT NULL,   -- the client's process id (LOGIN7)
//     Session_Id     int              NOT NULL,   -- the server session (spid) that took it
//     Lock_Date      datetime         NOT NULL,
//     CONSTRAINT R_Object_Locks_Objects FOREIGN KEY (Object_Id) REFERENCES Objects (Object_Id)
//   )
//
// A session lock that is not permanent belongs to its session and goes when the session ends (or
// the server starts); any other lock belongs to the host and process that took it. A lock conflicts
// with a request when another owner holds it and its type bit is in the request's mask.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServer
{
	static class LockProcedures
	{
		// Parameters @p0..@p3 are the object id, the session, the host and the process of the caller.
		const string Mine = "(CASE WHEN Lock_Level = 'S' AND Is_Permanent <> 'Y' THEN Session_Id = @p1 ELSE Host_Name = @p2 AND Process_Id = @p3 END)";
		const string Conflicts = "FROM Object_Locks WHERE Object_Id = @p0 AND (Lock_Type_Id & @p4) <> 0 AND NOT " + Mine;

		/// <summary>
		/// Runs a procedure; its return value is RETURN_VALUE, and @@LockedByHost gets the host
		/// holding a conflicting lock.
		/// </summary>
		public static int Run(SqlEngine e, string proc, List<Param> ps)
		{
			Func<string, object> arg = n =>
			{
				Param p = ps.FirstOrDefault(x => x.Name.TrimStart('@').Equals(n, StringComparison.OrdinalIgnoreCase));
				if (p == null)
					throw new SqlError(201, "Procedure or function '" + proc + "' expects parameter '@@" + n + "', which was not supplied.");
				return p.Value;
			};
			Action<string> lockedBy = host =>
			{
				foreach (Param p in ps.Where(x => x.Name.TrimStart('@').Equals("LockedByHost", StringComparison.OrdinalIgnoreCase)))
					p.Value = host;
			};
			if (proc != "sp_getisobjectavailable" && proc != "sp_lockobject" && proc != "sp_unlockobject")
				throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
			object id = arg("ObjectId");
			object[] me = { id is Guid ? id : new Guid(Convert.ToString(id)), e.Session.Spid, e.Session.HostName, e.Session.ClientPid };
			Func<object[], object[]> with = more => me.Concat(more).ToArray();

			if (proc == "sp_unlockobject")
			{
				e.Exec("DELETE FROM Object_Locks WHERE Object_Id = @p0 AND " + Mine + " AND Lock_Level = @p4 AND Lock_Type_Id = @p5",
					with(new[] { arg("LockLevel"), arg("LockTypeId") }));
				return 0;
			}
			object mask = arg("LockTypeMask");
			if (proc == "sp_getisobjectavailable")
			{
				string holder = e.Scalar("SELECT Host_Name " + Conflicts, with(new[] { mask })) as string;
				lockedBy(holder);
				return holder == null ? 1 : 0;
			}
			return Atomic(e, () =>
			{
				if (Convert.ToInt64(e.Scalar("SELECT COUNT(*) FROM Objects WHERE Object_Id = @p0", me[0])) == 0)
					throw new SqlError(547, "The INSERT statement conflicted with the FOREIGN KEY constraint \"R_Object_Locks_Objects\". The conflict"
						+ " occurred in database \"" + e.DbName + "\", table \"dbo.Objects\", column 'Object_Id'.");
				string holder = e.Scalar("SELECT Host_Name " + Conflicts, with(new[] { mask })) as string;
				if (holder != null)
				{
					if (!"Y".Equals(arg("OverrideLock")))
					{
						lockedBy(holder);
						return 0;
					}
					e.Exec("DELETE " + Conflicts, with(new[] { mask }));
				}
				object level = arg("LockLevel"), type = arg("LockTypeId");
				e.Exec("DELETE FROM Object_Locks WHERE Object_Id = @p0 AND " + Mine + " AND Lock_Level = @p4 AND Lock_Type_Id = @p5", with(new[] { level, type }));
				e.Exec("INSERT INTO Object_Locks (Object_Id, Lock_Level, Lock_Type_Id, Lock_Type_Name, Is_Permanent, Host_Name, Process_Id, Session_Id, Lock_Date)"
					+ " VALUES (@p0, @p4, @p5, @p6, @p7, @p2, @p3, @p1, getdate())", with(new[] { level, type, arg("LockTypeName"), arg("IsPermanent") }));
				if ("S".Equals(level))
					e.LockDbs.Add(e.DbName);
				lockedBy(null);
				return 1;
			});
		}

		/// <summary>
		/// The check and the change are one step: in the caller's transaction when one is open,
		/// otherwise in a transaction of their own.
		/// </summary>
		static int Atomic(SqlEngine e, Func<int> work)
		{
			bool own = !e.InTransaction;
			e.Exec(own ? "BEGIN IMMEDIATE" : "SAVEPOINT lock");
			try
			{
				int result = work();
				e.Exec(own ? "COMMIT" : "RELEASE lock");
				return result;
			}
			catch (Exception)
			{
				e.Exec(own ? "ROLLBACK" : "ROLLBACK TO lock");
				if (!own)
					e.Exec("RELEASE lock");
				throw;
			}
		}

		/// <summary>
		/// Removes the session locks of one session, or of all sessions when spid is null.
		/// </summary>
		public static void ClearSessionLocks(SqliteConnection c, int? spid)
		{
			if (SqlEngine.Query(c, "SELECT 1 FROM sqlite_master WHERE type = 'table' AND name = 'Object_Locks' COLLATE NOCASE").Count == 0)
				return;
			using (SqliteCommand cmd = SqlEngine.Command(c, "DELETE FROM Object_Locks WHERE Lock_Level = 'S' AND Is_Permanent <> 'Y'"
				+ (spid == null ? "" : " AND Session_Id = @p0"), spid == null ? null : new object[] { spid.Value }))
				cmd.ExecuteNonQuery();
		}
	}
}
