-- sp_GetIsObjectAvailable: tells whether a lock with the given type mask could be taken on an
-- object now. Returns 1 when no other owner holds a lock whose type bit is in @@LockTypeMask,
-- otherwise 0 with the host holding such a lock in @@LockedByHost.
-- A session lock that is not permanent belongs to its connection (@@SPID) and counts while that
-- connection is alive (master.dbo.sysprocesses, which needs VIEW SERVER STATE on SQL Server 2005
-- to show other connections) or is younger than @@LockTimeOut seconds; any other lock belongs to
-- the client host and process (HOST_NAME(), HOST_ID()) until it is released or overridden.
CREATE PROCEDURE sp_GetIsObjectAvailable
  @@ObjectId     uniqueidentifier,
  @@LockTypeMask int,
  @@LockTimeOut  int = 60,
  @@LockedByHost varchar(128) = NULL OUTPUT
AS
SET NOCOUNT ON
DECLARE @Host varchar(128), @Pid int
SELECT @Host = ISNULL(HOST_NAME(), ''), @Pid = ISNULL(CONVERT(int, HOST_ID()), 0)

SELECT @@LockedByHost = MIN(l.Host_Name)
  FROM Object_Locks l
 WHERE l.Object_Id = @@ObjectId
   AND (l.Lock_Type_Id & @@LockTypeMask) <> 0
   AND NOT ((l.Lock_Level = 'S' AND l.Is_Permanent = 'N' AND l.Session_Id = @@SPID)
         OR (NOT (l.Lock_Level = 'S' AND l.Is_Permanent = 'N') AND l.Host_Name = @Host AND l.Process_Id = @Pid))
   AND (NOT (l.Lock_Level = 'S' AND l.Is_Permanent = 'N')
        OR l.Lock_Date > DATEADD(second, -@@LockTimeOut, GETDATE())
        OR EXISTS (SELECT * FROM master.dbo.sysprocesses p
                    WHERE p.spid = l.Session_Id AND p.login_time <= l.Lock_Date))

IF @@LockedByHost IS NULL
  RETURN 1
RETURN 0
