-- Repository database: the tables of the metadata (applications, classes, properties, actions,
-- domains, console attributes), of the stored objects and their references, and of the object
-- locks. Runs as one batch on an empty database; the metadata rows are in Metadata.sql.
-- Flag columns hold 'Y' or 'N'.

CREATE TABLE Applications (
  Application_Cd             varchar(50)  NOT NULL,
  Application_Name           varchar(100) NOT NULL,
  Application_Version        varchar(20)  NULL,
  Application_Build          int          NULL,
  Application_Folder         varchar(255) NULL,
  Application_Class_Assembly varchar(255) NOT NULL,
  Application_Class_Name     varchar(255) NOT NULL,
  Is_Hidden                  char(1)      NOT NULL,
  CONSTRAINT PK_Applications PRIMARY KEY (Application_Cd)
)

CREATE TABLE Gui_Consoles (
  Gui_Console_Cd   varchar(50)  NOT NULL,
  Gui_Console_Name varchar(100) NULL,
  CONSTRAINT PK_Gui_Consoles PRIMARY KEY (Gui_Console_Cd)
)

-- Attr_Type_Cd: Class, Action or Property (the kinds of NxConsoleAttrType).
CREATE TABLE Gui_Console_Attrs (
  Gui_Console_Cd      varchar(50) NOT NULL,
  Gui_Console_Attr_Cd varchar(50) NOT NULL,
  Attr_Type_Cd        varchar(20) NOT NULL,
  CONSTRAINT PK_Gui_Console_Attrs PRIMARY KEY (Gui_Console_Cd, Gui_Console_Attr_Cd),
  CONSTRAINT R_Gui_Console_Attrs_Gui_Consoles FOREIGN KEY (Gui_Console_Cd) REFERENCES Gui_Consoles (Gui_Console_Cd)
)

CREATE TABLE Property_Classes (
  Property_Class_Cd       varchar(50)  NOT NULL,
  Property_Class_Name     varchar(255) NOT NULL,
  Property_Class_Assembly varchar(255) NOT NULL,
  CONSTRAINT PK_Property_Classes PRIMARY KEY (Property_Class_Cd)
)

CREATE TABLE Action_Groups (
  Action_Group_Cd   varchar(50)  NOT NULL,
  Action_Group_Name varchar(100) NOT NULL,
  Action_Group_Sqk  int          NOT NULL,
  CONSTRAINT PK_Action_Groups PRIMARY KEY (Action_Group_Cd)
)

-- Action_Launch_Mode: BeforeLoad, AfterLoad, FromCode or null (on demand).
-- Is_Valid_For_Children and Is_Valid_For_Closed: Y, D (disabled) or N.
-- Read_Only_State: D (disabled), H (hidden) or null. Check_State: C, U or null.
CREATE TABLE Actions (
  Action_Cd               varchar(50)  NOT NULL,
  Action_Name             varchar(100) NOT NULL,
  Action_Desc             varchar(255) NULL,
  Action_Sqk              int          NOT NULL,
  Action_Group_Cd         varchar(50)  NOT NULL,
  Parent_Action_Cd        varchar(50)  NULL,
  Action_Launch_Mode      varchar(20)  NULL,
  Is_Valid_For_Children   char(1)      NOT NULL,
  Is_Valid_For_Closed     char(1)      NOT NULL,
  Read_Only_State         char(1)      NULL,
  Check_State             char(1)      NULL,
  Is_Redirected_To_Parent char(1)      NOT NULL,
  Is_Disabled_For_Locked  char(1)      NOT NULL,
  Is_Hidden               char(1)      NOT NULL,
  Is_Disabled             char(1)      NOT NULL,
  CONSTRAINT PK_Actions PRIMARY KEY (Action_Cd),
  CONSTRAINT R_Actions_Action_Groups FOREIGN KEY (Action_Group_Cd) REFERENCES Action_Groups (Action_Group_Cd),
  CONSTRAINT R_Actions_Parent_Actions FOREIGN KEY (Parent_Action_Cd) REFERENCES Actions (Action_Cd)
)

-- Class_Name and Class_Assembly: the .NET class of the objects and its assembly file, looked up
-- in the application's folder. Import_Behavior: D, R or S.
CREATE TABLE Classes (
  Class_Cd                  varchar(50)  NOT NULL,
  Application_Cd            varchar(50)  NOT NULL,
  Class_Name                varchar(255) NOT NULL,
  Class_Assembly            varchar(255) NOT NULL,
  Class_Desc                varchar(255) NULL,
  Class_Caption             varchar(100) NOT NULL,
  Child_Class_Cd            varchar(50)  NULL,
  Import_Behavior           char(1)      NOT NULL,
  Is_Read_Only              char(1)      NOT NULL,
  Is_Hidden                 char(1)      NOT NULL,
  Is_Closed                 char(1)      NOT NULL,
  Is_Hidden_In_Display_Path char(1)      NOT NULL,
  Children_Sort_Order       varchar(255) NULL,
  Default_Action_Cd         varchar(50)  NULL,
  Name_Property_Desc        varchar(255) NULL,
  Is_Lock_Node              char(1)      NOT NULL,
  CONSTRAINT PK_Classes PRIMARY KEY (Class_Cd),
  CONSTRAINT R_Classes_Applications FOREIGN KEY (Application_Cd) REFERENCES Applications (Application_Cd),
  CONSTRAINT R_Classes_Child_Classes FOREIGN KEY (Child_Class_Cd) REFERENCES Classes (Class_Cd),
  CONSTRAINT R_Classes_Actions FOREIGN KEY (Default_Action_Cd) REFERENCES Actions (Action_Cd)
)

-- One row per class and each of its ancestors; Ancestor_Sqk 1 is the nearest ancestor.
CREATE TABLE Class_Inheritance (
  Class_Cd          varchar(50) NOT NULL,
  Ancestor_Class_Cd varchar(50) NOT NULL,
  Ancestor_Sqk      int         NOT NULL,
  CONSTRAINT PK_Class_Inheritance PRIMARY KEY (Class_Cd, Ancestor_Class_Cd),
  CONSTRAINT R_Class_Inheritance_Classes FOREIGN KEY (Class_Cd) REFERENCES Classes (Class_Cd),
  CONSTRAINT R_Class_Inheritance_Ancestors FOREIGN KEY (Ancestor_Class_Cd) REFERENCES Classes (Class_Cd)
)

CREATE TABLE Domains (
  Domain_Cd   varchar(50)  NOT NULL,
  Domain_Name varchar(100) NULL,
  CONSTRAINT PK_Domains PRIMARY KEY (Domain_Cd)
)

CREATE TABLE Domain_Values (
  Domain_Cd         varchar(50)  NOT NULL,
  Domain_Value_Cd   varchar(50)  NOT NULL,
  Domain_Value_Name varchar(100) NOT NULL,
  Domain_Value_Sqk  int          NOT NULL,
  CONSTRAINT PK_Domain_Values PRIMARY KEY (Domain_Cd, Domain_Value_Cd),
  CONSTRAINT R_Domain_Values_Domains FOREIGN KEY (Domain_Cd) REFERENCES Domains (Domain_Cd)
)

-- The stored properties of each class, its inherited ones included. Property_Class_Cd picks the
-- property kind (String, Int32, Int64, Decimal, DateTime, Date, Bool, ObjectRef, Domain, Memo).
CREATE TABLE Properties (
  Class_Cd               varchar(50)  NOT NULL,
  Property_Cd            varchar(50)  NOT NULL,
  Property_Sqk           smallint     NOT NULL,
  Property_Class_Cd      varchar(50)  NOT NULL,
  Property_Group_Cd      varchar(50)  NOT NULL,
  Property_Group_Sqk     int          NOT NULL,
  Property_Desc          varchar(255) NULL,
  Ref_Class_Cd           varchar(50)  NULL,
  Is_Object_Ref          char(1)      NOT NULL,
  Default_Value          varchar(255) NULL,
  Property_Caption       varchar(100) NOT NULL,
  Is_Read_Only           char(1)      NOT NULL,
  Is_Hidden              char(1)      NOT NULL,
  Is_In_Lookup_List      char(1)      NOT NULL,
  Is_Mandatory           char(1)      NOT NULL,
  Is_Calculated          char(1)      NOT NULL,
  Is_Description         char(1)      NOT NULL,
  Is_Long_Text           char(1)      NOT NULL,
  Is_Memo                char(1)      NOT NULL,
  Is_Not_Imported        char(1)      NOT NULL,
  Is_Empty_Value_In_List char(1)      NOT NULL,
  Domain_Cd              varchar(50)  NULL,
  Format_String          varchar(50)  NULL,
  Min_Value              varchar(50)  NULL,
  Max_Value              varchar(50)  NULL,
  Display_Width          int          NULL,
  Value_Length           int          NULL,
  CONSTRAINT PK_Properties PRIMARY KEY (Class_Cd, Property_Cd),
  CONSTRAINT R_Properties_Classes FOREIGN KEY (Class_Cd) REFERENCES Classes (Class_Cd),
  CONSTRAINT R_Properties_Property_Classes FOREIGN KEY (Property_Class_Cd) REFERENCES Property_Classes (Property_Class_Cd),
  CONSTRAINT R_Properties_Ref_Classes FOREIGN KEY (Ref_Class_Cd) REFERENCES Classes (Class_Cd),
  CONSTRAINT R_Properties_Domains FOREIGN KEY (Domain_Cd) REFERENCES Domains (Domain_Cd)
)

-- Where the objects an object reference property may point at are found: from the nearest
-- ancestor of the owner inheriting Scope_Class_Cd (the root when null), through the object that
-- its Scope_Property_Cd references when given, then down the comma-separated class codes of
-- Location_Path.
CREATE TABLE Lookup_Locations (
  Class_Cd            varchar(50)  NOT NULL,
  Property_Cd         varchar(50)  NOT NULL,
  Lookup_Location_Sqk int          NOT NULL,
  Scope_Class_Cd      varchar(50)  NULL,
  Location_Path       varchar(255) NULL,
  Scope_Property_Cd   varchar(50)  NULL,
  Scope_Depth         int          NOT NULL,
  CONSTRAINT PK_Lookup_Locations PRIMARY KEY (Class_Cd, Property_Cd, Lookup_Location_Sqk),
  CONSTRAINT R_Lookup_Locations_Properties FOREIGN KEY (Class_Cd, Property_Cd) REFERENCES Properties (Class_Cd, Property_Cd),
  CONSTRAINT R_Lookup_Locations_Classes FOREIGN KEY (Scope_Class_Cd) REFERENCES Classes (Class_Cd)
)

CREATE TABLE Class_Actions (
  Class_Cd                     varchar(50)  NOT NULL,
  Action_Cd                    varchar(50)  NOT NULL,
  Class_Action_Name            varchar(100) NULL,
  Class_Action_Desc            varchar(255) NULL,
  Is_Action_Hidden             char(1)      NOT NULL,
  Is_Valid_For_Closed_Override char(1)      NULL,
  CONSTRAINT PK_Class_Actions PRIMARY KEY (Class_Cd, Action_Cd),
  CONSTRAINT R_Class_Actions_Classes FOREIGN KEY (Class_Cd) REFERENCES Classes (Class_Cd),
  CONSTRAINT R_Class_Actions_Actions FOREIGN KEY (Action_Cd) REFERENCES Actions (Action_Cd)
)

CREATE TABLE Application_Actions (
  Application_Cd          varchar(50)  NOT NULL,
  Action_Cd               varchar(50)  NOT NULL,
  Application_Action_Name varchar(100) NULL,
  Application_Action_Desc varchar(255) NULL,
  CONSTRAINT PK_Application_Actions PRIMARY KEY (Application_Cd, Action_Cd),
  CONSTRAINT R_Application_Actions_Applications FOREIGN KEY (Application_Cd) REFERENCES Applications (Application_Cd),
  CONSTRAINT R_Application_Actions_Actions FOREIGN KEY (Action_Cd) REFERENCES Actions (Action_Cd)
)

-- A value applies to what its columns name: a class (Class_Cd), an application (Application_Cd
-- alone), an action of a class or of an application (Action_Cd with Class_Cd or Application_Cd),
-- a property (Class_Cd and Property_Cd) or every property of a kind (Property_Class_Cd). A value
-- with none of them is the console's default for its Attr_Type_Cd, and one with Action_Cd alone
-- the default for that action; where several apply, the more specific one wins.
CREATE TABLE Gui_Console_Attr_Values (
  Gui_Console_Attr_Value_Id uniqueidentifier NOT NULL,
  Gui_Console_Cd            varchar(50)      NOT NULL,
  Attr_Type_Cd              varchar(20)      NOT NULL,
  Gui_Console_Attr_Cd       varchar(50)      NOT NULL,
  Application_Cd            varchar(50)      NULL,
  Class_Cd                  varchar(50)      NULL,
  Action_Cd                 varchar(50)      NULL,
  Property_Class_Cd         varchar(50)      NULL,
  Property_Cd               varchar(50)      NULL,
  Attr_Value                varchar(255)     NULL,
  CONSTRAINT PK_Gui_Console_Attr_Values PRIMARY KEY (Gui_Console_Attr_Value_Id),
  CONSTRAINT R_Gui_Console_Attr_Values_Attrs FOREIGN KEY (Gui_Console_Cd, Gui_Console_Attr_Cd) REFERENCES Gui_Console_Attrs (Gui_Console_Cd, Gui_Console_Attr_Cd),
  CONSTRAINT R_Gui_Console_Attr_Values_Applications FOREIGN KEY (Application_Cd) REFERENCES Applications (Application_Cd),
  CONSTRAINT R_Gui_Console_Attr_Values_Classes FOREIGN KEY (Class_Cd) REFERENCES Classes (Class_Cd),
  CONSTRAINT R_Gui_Console_Attr_Values_Actions FOREIGN KEY (Action_Cd) REFERENCES Actions (Action_Cd),
  CONSTRAINT R_Gui_Console_Attr_Values_Property_Classes FOREIGN KEY (Property_Class_Cd) REFERENCES Property_Classes (Property_Class_Cd)
)

-- The stored objects. Property_Values holds the object's property name/value pairs, serialized.
-- Invalid_State: E, W, V or null.
CREATE TABLE Objects (
  Object_Id         uniqueidentifier NOT NULL,
  Class_Cd          varchar(50)      NOT NULL,
  Parent_Id         uniqueidentifier NULL,
  Object_Name       varchar(100)     NULL,
  Object_Sqk        int              NULL,
  Creation_Date     datetime         NULL,
  Modification_Date datetime         NULL,
  Invalid_State     char(1)          NULL,
  Property_Values   image            NULL,
  CONSTRAINT PK_Objects PRIMARY KEY (Object_Id),
  CONSTRAINT R_Objects_Classes FOREIGN KEY (Class_Cd) REFERENCES Classes (Class_Cd),
  CONSTRAINT R_Objects_Objects FOREIGN KEY (Parent_Id) REFERENCES Objects (Object_Id)
)

CREATE INDEX I_Objects_Parent_Id ON Objects (Parent_Id)

-- One row per object reference property of a stored object.
CREATE TABLE Object_References (
  Object_Id     uniqueidentifier NOT NULL,
  Class_Cd      varchar(50)      NOT NULL,
  Property_Cd   varchar(50)      NOT NULL,
  Ref_Object_Id uniqueidentifier NULL,
  CONSTRAINT PK_Object_References PRIMARY KEY (Object_Id, Class_Cd, Property_Cd),
  CONSTRAINT R_Object_References_Objects FOREIGN KEY (Object_Id) REFERENCES Objects (Object_Id),
  CONSTRAINT R_Object_References_Properties FOREIGN KEY (Class_Cd, Property_Cd) REFERENCES Properties (Class_Cd, Property_Cd)
)

-- The locks taken through sp_LockObject. Lock_Level: S (session) or P (process). Lock_Type_Id:
-- one bit, 1 read, 2 write, 4 exclusive. A session lock that is not permanent belongs to the
-- connection (Session_Id); any other lock to the client host and process (Host_Name, Process_Id).
CREATE TABLE Object_Locks (
  Object_Id      uniqueidentifier NOT NULL,
  Lock_Level     char(1)          NOT NULL,
  Lock_Type_Id   int              NOT NULL,
  Lock_Type_Name varchar(20)      NULL,
  Is_Permanent   char(1)          NOT NULL,
  Host_Name      varchar(128)     NOT NULL,
  Process_Id     int              NOT NULL,
  Session_Id     int              NOT NULL,
  Lock_Date      datetime         NOT NULL,
  CONSTRAINT R_Object_Locks_Objects FOREIGN KEY (Object_Id) REFERENCES Objects (Object_Id)
)

CREATE INDEX I_Object_Locks_Object_Id ON Object_Locks (Object_Id)
