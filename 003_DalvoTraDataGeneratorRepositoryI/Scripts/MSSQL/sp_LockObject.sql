-- sp_LockObject: takes a lock on an object. @@LockLevel is S (session) or P (process), @@LockTypeId
-- one type bit (1 read, 2 write, 4 exclusive), @@LockTypeMask the type bits of other owners' locks
-- that conflict with it. Returns 1 when the lock is held (taken now or already held by the caller,
-- whose lock date is then renewed), 0 on a conflict, with the conflicting host in @@LockedByHost.
-- With @@OverrideLock = 'Y' the conflicting locks of other owners are removed instead.
-- Ownership and liveness of locks are as in sp_GetIsObjectAvailable; session locks of connections
-- that are gone are removed. A missing object fails on the foreign key R_Object_Locks_Objects.
CREATE PROCEDURE sp_LockObject
  @@ObjectId     uniqueidentifier,
  @@LockLevel    varchar(1),
  @@LockTypeId   int,
  @@LockTypeName varchar(20),
  @@IsPermanent  varchar(1),
  @@LockTypeMask int,
  @@LockTimeOut  int = 60,
  @@OverrideLock varchar(1) = 'N',
  @@LockedByHost varchar(128) = NULL OUTPUT
AS
SET NOCOUNT ON
DECLARE @Host varchar(128), @Pid int, @Rows int, @Err int
SELECT @Host = ISNULL(HOST_NAME(), ''), @Pid = ISNULL(CONVERT(int, HOST_ID()), 0), @Err = 0
SET @@LockedByHost = NULL

BEGIN TRANSACTION

-- Holds the object's lock rows until the end, so that two callers cannot both pass the check.
SELECT @Rows = COUNT(*) FROM Object_Locks WITH (UPDLOCK, HOLDLOCK) WHERE Object_Id = @@ObjectId

DELETE FROM Object_Locks
 WHERE Object_Id = @@ObjectId
   AND Lock_Level = 'S' AND Is_Permanent = 'N' AND Session_Id <> @@SPID
   AND Lock_Date <= DATEADD(second, -@@LockTimeOut, GETDATE())
   AND NOT EXISTS (SELECT * FROM master.dbo.sysprocesses p
                    WHERE p.spid = Object_Locks.Session_Id AND p.login_time <= Object_Locks.Lock_Date)

IF @@OverrideLock = 'Y'
  DELETE FROM Object_Locks
   WHERE Object_Id = @@ObjectId
     AND (Lock_Type_Id & @@LockTypeMask) <> 0
     AND NOT ((Lock_Level = 'S' AND Is_Permanent = 'N' AND Session_Id = @@SPID)
           OR (NOT (Lock_Level = 'S' AND Is_Permanent = 'N') AND Host_Name = @Host AND Process_Id = @Pid))
ELSE
  SELECT @@LockedByHost = MIN(Host_Name)
    FROM Object_Locks
   WHERE Object_Id = @@ObjectId
     AND (Lock_Type_Id & @@LockTypeMask) <> 0
     AND NOT ((Lock_Level = 'S' AND Is_Permanent = 'N' AND Session_Id = @@SPID)
           OR (NOT (Lock_Level = 'S' AND Is_Permanent = 'N') AND Host_Name = @Host AND Process_Id = @Pid))

IF @@LockedByHost IS NOT NULL
BEGIN
  COMMIT TRANSACTION
  RETURN 0
END

UPDATE Object_Locks
   SET Lock_Type_Name = @@LockTypeName, Session_Id = @@SPID, Lock_Date = GETDATE()
 WHERE Object_Id = @@ObjectId
   AND Lock_Level = @@LockLevel AND Lock_Type_Id = @@LockTypeId AND Is_Permanent = @@IsPermanent
   AND ((@@LockLevel = 'S' AND @@IsPermanent = 'N' AND Session_Id = @@SPID)
     OR (NOT (@@LockLevel = 'S' AND @@IsPermanent = 'N') AND Host_Name = @Host AND Process_Id = @Pid))
SELECT @Rows = @@ROWCOUNT, @Err = @@ERROR

IF @Rows = 0 AND @Err = 0
BEGIN
  INSERT INTO Object_Locks (Object_Id, Lock_Level, Lock_Type_Id, Lock_Type_Name, Is_Permanent,
                            Host_Name, Process_Id, Session_Id, Lock_Date)
  VALUES (@@ObjectId, @@LockLevel, @@LockTypeId, @@LockTypeName, @@IsPermanent,
          @Host, @Pid, @@SPID, GETDATE())
  SET @Err = @@ERROR
END

COMMIT TRANSACTION
IF @Err <> 0
  RETURN 0
RETURN 1
