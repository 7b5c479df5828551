-- Field dictionary of the data dictionary (011): table dbo.tOutlookFieldDDC and its rows.
-- Run in the database named by the connection string of IDataDictionaryExternalData.DatabaseConnectionString
-- (e.g. sqlcmd -S <server> -d DataDictionary -i tOutlookFieldDDC.sql).
-- ExchangeType: ExchangeSourceType flags (1 any contact folder, 3 MCR only, 0 no Exchange field).
-- ExchangeId: full MAPI tag of a tagged property; named properties give ExchangePropID/ExchangePropGUID instead.
-- ExchangeValueType: RDOPropType (30 string, 3 long, 20 int64, 11 boolean, 64 time, 4127 multi-string, 258 binary).
-- ActiveDirectoryAttr: attr, attr:[n] (n-th value) or attr:prefix* (values "prefix:…" without the prefix).
-- Ids are fixed, not identity: 001's view vContacts refers to ids 1, 3, 4, 5, 7, 32, 37, 38, 41, 47, 78 and 81.

IF OBJECT_ID(N'dbo.tOutlookFieldDDC', N'U') IS NULL
CREATE TABLE dbo.tOutlookFieldDDC (
    id bigint NOT NULL PRIMARY KEY,
    FieldName nvarchar(100) NOT NULL UNIQUE,
    ExchangeType int NOT NULL,
    ExchangeId bigint NULL,
    ExchangePropID nvarchar(50) NULL,
    ExchangePropGUID nvarchar(50) NULL,
    ExchangeValueType int NOT NULL,
    ActiveDirectoryAttr nvarchar(100) NULL,
    OleAttr nvarchar(100) NULL,
    MapiName nvarchar(100) NULL
);
GO

DELETE FROM dbo.tOutlookFieldDDC;
INSERT INTO dbo.tOutlookFieldDDC (id, FieldName, ExchangeType, ExchangeId, ExchangePropID, ExchangePropGUID, ExchangeValueType, ActiveDirectoryAttr, OleAttr, MapiName) VALUES
    (1, N'businessPhone', 1, 973602847, NULL, NULL, 30, N'telephoneNumber', NULL, NULL),
    (3, N'mobilePhone', 1, 974913567, NULL, NULL, 30, N'mobile', N'MobilePhone', NULL),
    (4, N'otherPhone', 1, 975110175, NULL, NULL, 30, N'otherTelephone:[0]', N'OtherPhone', NULL),
    (5, N'pager', 1, 975241247, NULL, NULL, 30, N'pager', N'Pager', NULL),
    (7, N'homePhone', 1, 973668383, NULL, NULL, 30, N'homePhone', NULL, NULL),
    (32, N'company', 1, 974520351, NULL, NULL, 30, N'company', NULL, NULL),
    (37, N'firstName', 1, 973471775, NULL, NULL, 30, N'givenName', NULL, NULL),
    (38, N'lastName', 1, 974192671, NULL, NULL, 30, N'sn', NULL, NULL),
    (41, N'jobTitle', 1, 974585887, NULL, NULL, 30, N'title', NULL, NULL),
    (47, N'userField1', 1, NULL, N'804F', N'{00062004-0000-0000-C000-000000000046}', 30, NULL, NULL, NULL),
    (78, N'displayName', 1, 805371935, NULL, NULL, 30, N'displayName', NULL, NULL),
    (81, N'lastEditedDate', 1, 805830720, NULL, NULL, 64, N'whenChanged', NULL, NULL),
    (100, N'uniqueID', 1, 268370178, NULL, NULL, 258, N'distinguishedName', NULL, NULL),
    (101, N'email1', 1, NULL, N'8083', N'{00062004-0000-0000-C000-000000000046}', 30, N'mail', NULL, NULL),
    (102, N'email2', 1, NULL, N'8093', N'{00062004-0000-0000-C000-000000000046}', 30, N'otherMailbox:[0]', NULL, NULL),
    (103, N'email3', 1, NULL, N'80A3', N'{00062004-0000-0000-C000-000000000046}', 30, N'otherMailbox:[1]', NULL, NULL),
    (104, N'middleName', 1, 977535007, NULL, NULL, 30, N'middleName', NULL, NULL),
    (105, N'hasPicture', 1, NULL, N'8015', N'{00062004-0000-0000-C000-000000000046}', 11, NULL, NULL, NULL),
    (106, N'radioPhone', 1, 974979103, NULL, NULL, 30, NULL, NULL, NULL),
    (107, N'ssuID', 3, NULL, N'ssuID', N'{00020329-0000-0000-C000-000000000046}', 30, NULL, NULL, NULL),
    (108, N'proxyAddressesSMTP', 0, NULL, NULL, NULL, 30, N'proxyAddresses:smtp*', NULL, NULL),
    (109, N'proxyAddressesODN', 0, NULL, NULL, NULL, 30, N'proxyAddresses:x500*', NULL, NULL),
    (110, N'msExchAddressBookFlags', 0, NULL, NULL, NULL, 3, N'msExchAddressBookFlags', NULL, NULL),
    (111, N'msExchHideFromAddressLists', 0, NULL, NULL, NULL, 11, N'msExchHideFromAddressLists', NULL, NULL),
    (112, N'SSU_ManagerSsuId', 0, NULL, NULL, NULL, 30, N'manager', NULL, NULL);
GO
