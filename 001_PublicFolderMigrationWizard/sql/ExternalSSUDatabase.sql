-- External SSU database of the Public Folder Migration Wizard (001), schema version 3: what
-- DatabaseManagerExternal's steps UpdateTo_1, UpdateTo_2 and UpdateTo_3 build, in one script.
-- The wizard runs those steps itself (Step 1 "Create" or "Update"); this script is for reading and
-- for setting up a database by hand:  CREATE DATABASE <name>;  then  sqlcmd -S <server> -d <name> -i ExternalSSUDatabase.sql
-- tConfigs row 1 (ConfigKeyType.DatabaseVersion) holds the schema version as text.

-- version 1
CREATE TABLE tGroups(id INT IDENTITY CONSTRAINT pkGroupId PRIMARY KEY
    , entryId NVARCHAR(100) NOT NULL
    , name NVARCHAR(50) NOT NULL
    , originalPath NVARCHAR(255) NOT NULL
    , owner NVARCHAR(100) NOT NULL);
CREATE TABLE tContacts(id INT IDENTITY CONSTRAINT pkContactId PRIMARY KEY
    , ssuid NVARCHAR(50) NOT NULL
    , lastRequestDate DATETIME
    , lastUpdateDate DATETIME
    , isEnabled BIT NOT NULL
    , email1 NVARCHAR(100) NOT NULL
    , requestNow BIT NOT NULL);
CREATE TABLE tContactsInGroups(id INT IDENTITY CONSTRAINT pkContactInGroupId PRIMARY KEY
    , groupId INT FOREIGN KEY REFERENCES tGroups(id)
    , contactId INT FOREIGN KEY REFERENCES tContacts(id));
CREATE TABLE tFieldValues(id INT IDENTITY CONSTRAINT pkFieldValueId PRIMARY KEY
    , contactId INT FOREIGN KEY REFERENCES tContacts(id)
    , welvitecFieldId INT NOT NULL
    , value NVARCHAR(MAX)
    , isPrivate BIT NOT NULL);
CREATE TABLE tConfigs (id INT CONSTRAINT pkConfigId PRIMARY KEY
    , value NVARCHAR(50) NOT NULL);
GO

-- version 2: one row per contact with field values; the numbers are tOutlookFieldDDC ids of the
-- data dictionary (011), stored in tFieldValues.welvitecFieldId.
CREATE VIEW vContacts AS
SELECT 
(SELECT Email1 FROM tContacts AS tc WHERE tc.id = tfv.contactId) AS Email,
(SELECT ssuid FROM tContacts AS tc WHERE tc.id = tfv.contactId) AS UniqueId,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 38) AND (contactId = tfv.contactId)) AS LastName,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 37) AND (contactId = tfv.contactId)) AS FirstName,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 78) AND (contactId = tfv.contactId)) AS DisplayName,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 1) AND (contactId = tfv.contactId)) AS BusinessPhone,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 3) AND (contactId = tfv.contactId)) AS MobilePhone,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 4) AND (contactId = tfv.contactId)) AS OtherPhone,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 5) AND (contactId = tfv.contactId)) AS Pager, 
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 7) AND (contactId = tfv.contactId)) AS HomePhone,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 41) AND (contactId = tfv.contactId)) AS JobTitle,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 32) AND (contactId = tfv.contactId)) AS Company,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 47) AND (contactId = tfv.contactId)) AS UserField1,
(SELECT value FROM tFieldValues AS tfv1 WHERE (welvitecFieldId = 81) AND (contactId = tfv.contactId)) AS LastModified
FROM tFieldValues AS tfv
INNER JOIN tContacts ON tfv.contactId = tContacts.Id
GROUP BY tfv.contactId;
GO

-- version 3
ALTER TABLE tContacts ADD [UserProfileDisplay] int null;
GO

INSERT INTO tConfigs (id, value) VALUES (1, '3');
GO
