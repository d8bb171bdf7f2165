-- sp_UnLockObject: releases the caller's lock of the given level and type on an object; a session
-- lock that is not permanent is the connection's (@@SPID), any other the client host and process's
-- (HOST_NAME(), HOST_ID()). Locks of other owners are left alone.
CREATE PROCEDURE sp_UnLockObject
  @@ObjectId   uniqueidentifier,
  @@LockLevel  varchar(1),
  @@LockTypeId int
AS
SET NOCOUNT ON
DECLARE @Host varchar(128), @Pid int
SELECT @Host = ISNULL(HOST_NAME(), ''), @Pid = ISNULL(CONVERT(int, HOST_ID()), 0)

DELETE FROM Object_Locks
 WHERE Object_Id = @@ObjectId
   AND Lock_Level = @@LockLevel
   AND Lock_Type_Id = @@LockTypeId
   AND ((Lock_Level = 'S' AND Is_Permanent = 'N' AND Session_Id = @@SPID)
     OR (NOT (Lock_Level = 'S' AND Is_Permanent = 'N') AND Host_Name = @Host AND Process_Id = @Pid))
