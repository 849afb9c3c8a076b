-- Directory database MproDirectory: the list of project databases (OpenDirectory, CreateDatabase,
-- AddDirectoryEntry, DirectoryConnection). Restored by CreateDirectory on the first start.
CREATE TABLE Databases (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    name varchar(255) NULL,
    description text NULL,
    dbo varchar(255) NULL,
    dbopass varchar(255) NULL,
    dbname varchar(255) NULL,
    server varchar(255) NULL,
    remote bit NULL
)
GO
