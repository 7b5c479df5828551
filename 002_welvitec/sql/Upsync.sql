-- Upsync database of the Upsync service (SQL Server): every table and column that the LINQ to SQL
-- data context of 002 (welvitec.Upsync.SqlDataContext) maps, with the same names and types.
-- Run inside the database:  CREATE DATABASE Upsync;  then  sqlcmd -S <server> -d Upsync -i Upsync.sql
-- Upsync-seed.sql then adds the configuration, the field mappings and the monitored mailboxes.
SET ANSI_NULLS ON;
SET QUOTED_IDENTIFIER ON;
GO

CREATE TABLE [dbo].[Users] (
    [UserId] int IDENTITY(1,1) NOT NULL,
    [MailboxId] varchar(75) NOT NULL,
    [TargetUserId] varchar(150) NULL,
    [DisplayName] nvarchar(150) NULL,
    [DN] varchar(400) NULL,
    [sAMAccountName] varchar(50) NULL,
    [SyncFromEX] bit NOT NULL,
    [SyncToTarget] bit NOT NULL,
    [CanOverwriteTargetData] bit NOT NULL,
    [ReloadContactsEX] bit NOT NULL,
    [LastSyncEX] datetime NULL,
    [LastSyncErrorEX] varchar(300) NULL,
    CONSTRAINT [PK_Users] PRIMARY KEY CLUSTERED ([UserId])
);
GO

CREATE TABLE [dbo].[CaseTypes] (
    [CaseTypeId] int IDENTITY(1,1) NOT NULL,
    [Description] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_CaseTypes] PRIMARY KEY CLUSTERED ([CaseTypeId])
);
GO

CREATE TABLE [dbo].[Cases] (
    [CaseId] int IDENTITY(1,1) NOT NULL,
    [CaseTypeId] int NOT NULL,
    [Resolved] bit NOT NULL,
    [ResolvedDate] datetime NULL,
    [ResolvedBy] nvarchar(50) NULL,
    [CaseComments] varchar(max) NULL,
    CONSTRAINT [PK_Cases] PRIMARY KEY CLUSTERED ([CaseId]),
    CONSTRAINT [FK_Cases_CaseTypes] FOREIGN KEY ([CaseTypeId]) REFERENCES [dbo].[CaseTypes] ([CaseTypeId])
);
GO

CREATE TABLE [dbo].[ExchangeContacts] (
    [ChangeId] int IDENTITY(1,1) NOT NULL,
    [FolderId] nchar(75) NOT NULL,
    [ItemId] nchar(75) NOT NULL,
    [UserId] int NOT NULL,
    [TargetId] varchar(200) NULL,
    [Status] int NOT NULL,
    [ComputedScore] int NOT NULL,
    [IgnoredFieldMask] int NOT NULL,
    [Anniversary] datetime NULL,
    [AssistantName] nvarchar(200) NULL,
    [AssistantTelephoneNumber] nvarchar(100) NULL,
    [BillingInformation] nvarchar(500) NULL,
    [Birthday] datetime NULL,
    [Body] nvarchar(max) NULL,
    [Business2TelephoneNumber] nvarchar(100) NULL,
    [BusinessAddress] nvarchar(500) NULL,
    [BusinessAddressCity] nvarchar(500) NULL,
    [BusinessAddressCountry] nvarchar(250) NULL,
    [BusinessAddressPostalCode] nvarchar(250) NULL,
    [BusinessAddressPostOfficeBox] nvarchar(250) NULL,
    [BusinessAddressState] nvarchar(500) NULL,
    [BusinessAddressStreet] nvarchar(500) NULL,
    [BusinessFaxNumber] nvarchar(100) NULL,
    [BusinessHomePage] nvarchar(400) NULL,
    [BusinessTelephoneNumber] nvarchar(100) NULL,
    [CallbackTelephoneNumber] nvarchar(100) NULL,
    [CarTelephoneNumber] nvarchar(100) NULL,
    [Categories] nvarchar(500) NULL,
    [Children] nvarchar(250) NULL,
    [CompanyMainTelephoneNumber] nvarchar(100) NULL,
    [CompanyName] nvarchar(500) NULL,
    [ComputerNetworkName] nvarchar(150) NULL,
    [CreationTime] datetime NOT NULL,
    [CustomerID] varchar(250) NULL,
    [Department] nvarchar(500) NULL,
    [Email1Address] varchar(250) NULL,
    [Email1AddressType] char(10) NULL,
    [Email1DisplayName] nvarchar(500) NULL,
    [Email2Address] varchar(250) NULL,
    [Email2AddressType] char(10) NULL,
    [Email2DisplayName] nvarchar(500) NULL,
    [Email3Address] varchar(250) NULL,
    [Email3AddressType] char(10) NULL,
    [Email3DisplayName] nvarchar(500) NULL,
    [FileAs] nvarchar(500) NULL,
    [FirstName] nvarchar(500) NULL,
    [FTPSite] nvarchar(50) NULL,
    [FullName] nvarchar(500) NULL,
    [GovernmentIDNumber] varchar(250) NULL,
    [HasPicture] bit NOT NULL,
    [Hobby] nvarchar(250) NULL,
    [Home2TelephoneNumber] nvarchar(100) NULL,
    [HomeAddress] nvarchar(500) NULL,
    [HomeAddressCity] nvarchar(500) NULL,
    [HomeAddressCountry] nvarchar(250) NULL,
    [HomeAddressPostalCode] nvarchar(250) NULL,
    [HomeAddressPostOfficeBox] nvarchar(250) NULL,
    [HomeAddressState] nvarchar(500) NULL,
    [HomeAddressStreet] nvarchar(500) NULL,
    [HomeFaxNumber] varchar(30) NULL,
    [HomeTelephoneNumber] nvarchar(100) NULL,
    [IMAddress] nvarchar(250) NULL,
    [Importance] int NULL,
    [Initials] nchar(10) NULL,
    [InternetFreeBusyAddress] nvarchar(250) NULL,
    [ISDNNumber] nvarchar(100) NULL,
    [JobTitle] nvarchar(500) NULL,
    [Language] nvarchar(50) NULL,
    [LastModificationTime] datetime NOT NULL,
    [LastName] nvarchar(500) NULL,
    [MailingAddress] nvarchar(500) NULL,
    [MailingAddressCity] nvarchar(500) NULL,
    [MailingAddressCountry] nvarchar(250) NULL,
    [MailingAddressPostalCode] nvarchar(250) NULL,
    [MailingAddressPostOfficeBox] nvarchar(250) NULL,
    [MailingAddressState] nvarchar(500) NULL,
    [MailingAddressStreet] nvarchar(500) NULL,
    [ManagerName] nvarchar(500) NULL,
    [MessageClass] nvarchar(150) NULL,
    [MiddleName] nvarchar(150) NULL,
    [Mileage] nvarchar(500) NULL,
    [MobileTelephoneNumber] nvarchar(100) NULL,
    [NickName] nvarchar(150) NULL,
    [OfficeLocation] nvarchar(500) NULL,
    [OrganizationalIDNumber] nvarchar(250) NULL,
    [OtherAddress] nvarchar(500) NULL,
    [OtherAddressCity] nvarchar(500) NULL,
    [OtherAddressCountry] nvarchar(250) NULL,
    [OtherAddressPostalCode] nvarchar(250) NULL,
    [OtherAddressPostOfficeBox] nvarchar(250) NULL,
    [OtherAddressState] nvarchar(500) NULL,
    [OtherAddressStreet] nvarchar(500) NULL,
    [OtherFaxNumber] nvarchar(100) NULL,
    [OtherTelephoneNumber] nvarchar(100) NULL,
    [PagerNumber] nvarchar(100) NULL,
    [PersonalHomePage] nvarchar(50) NULL,
    [PrimaryTelephoneNumber] nvarchar(100) NULL,
    [Profession] nvarchar(500) NULL,
    [RadioTelephoneNumber] nvarchar(100) NULL,
    [Sensitivity] int NULL,
    [Size] int NULL,
    [Spouse] nvarchar(500) NULL,
    [Subject] nvarchar(500) NULL,
    [Suffix] nvarchar(500) NULL,
    [TelexNumber] nchar(30) NULL,
    [Title] nvarchar(500) NULL,
    [TTYTDDTelephoneNumber] nchar(30) NULL,
    [User1] nvarchar(500) NULL,
    [User2] nvarchar(500) NULL,
    [User3] nvarchar(500) NULL,
    [User4] nvarchar(500) NULL,
    [UserCertificate] nchar(500) NULL,
    [WebPage] nvarchar(500) NULL,
    [TargetParentId] varchar(200) NULL,
    CONSTRAINT [PK_ExchangeContacts] PRIMARY KEY CLUSTERED ([ChangeId]),
    CONSTRAINT [FK_ExchangeContacts_Users] FOREIGN KEY ([UserId]) REFERENCES [dbo].[Users] ([UserId])
);
GO

CREATE TABLE [dbo].[SyncAnchors] (
    [FolderId] varchar(50) NOT NULL,
    [UserId] int NOT NULL,
    [SyncData] varchar(max) NULL,
    CONSTRAINT [PK_SyncAnchors] PRIMARY KEY CLUSTERED ([FolderId], [UserId]),
    CONSTRAINT [FK_SyncAnchors_Users] FOREIGN KEY ([UserId]) REFERENCES [dbo].[Users] ([UserId])
);
GO

CREATE TABLE [dbo].[CommittedChanges] (
    [CommittedId] int IDENTITY(1,1) NOT NULL,
    [ChangeId] int NOT NULL,
    [TargetId] varchar(200) NOT NULL,
    [SourceColumnName] varchar(50) NOT NULL,
    [TargetColumnName] varchar(50) NOT NULL,
    [OriginalValue] nvarchar(max) NULL,
    [NewValue] nvarchar(max) NULL,
    [CommitDate] datetime NOT NULL,
    CONSTRAINT [PK_CommittedChanges] PRIMARY KEY CLUSTERED ([CommittedId]),
    CONSTRAINT [FK_CommittedChanges_ExchangeContacts] FOREIGN KEY ([ChangeId]) REFERENCES [dbo].[ExchangeContacts] ([ChangeId])
);
GO

CREATE TABLE [dbo].[CaseMembers] (
    [CaseId] int NOT NULL,
    [ChangeId] int NOT NULL,
    CONSTRAINT [PK_CaseMembers] PRIMARY KEY CLUSTERED ([CaseId], [ChangeId]),
    CONSTRAINT [FK_CaseMembers_Cases] FOREIGN KEY ([CaseId]) REFERENCES [dbo].[Cases] ([CaseId]),
    CONSTRAINT [FK_CaseMembers_ExchangeContacts] FOREIGN KEY ([ChangeId]) REFERENCES [dbo].[ExchangeContacts] ([ChangeId])
);
GO

CREATE TABLE [dbo].[MappedFields] (
    [MappedFieldId] int IDENTITY(1,1) NOT NULL,
    [SourceFieldName] varchar(50) NOT NULL,
    [TargetFieldName] varchar(50) NOT NULL,
    [EnabledForSync] bit NOT NULL,
    CONSTRAINT [PK_MappedFields] PRIMARY KEY CLUSTERED ([MappedFieldId])
);
GO

CREATE TABLE [dbo].[Configurations] (
    [ConfigId] int IDENTITY(1,1) NOT NULL,
    [ExMbx] varchar(75) NULL,
    [ExProfile] nvarchar(150) NULL,
    [ExServer] varchar(150) NULL,
    [MinimumScore] int NOT NULL,
    [SubfolderName] nvarchar(150) NULL,
    [SyncInterval] int NOT NULL,
    [MaxExThreads] int NOT NULL,
    [TargetLogon] nvarchar(150) NULL,
    [TargetPwd] nvarchar(150) NULL,
    [TargetToken] nvarchar(150) NULL,
    [ExAlwaysWins] bit NOT NULL,
    CONSTRAINT [PK_Configurations] PRIMARY KEY CLUSTERED ([ConfigId])
);
GO

CREATE TABLE [dbo].[Alerts] (
    [AlertId] int IDENTITY(1,1) NOT NULL,
    [Source] nvarchar(50) NULL,
    [Category] nvarchar(50) NULL,
    [Code] nvarchar(50) NULL,
    [Description] nvarchar(max) NULL,
    [AlertDate] datetime NOT NULL,
    CONSTRAINT [PK_Alerts] PRIMARY KEY CLUSTERED ([AlertId])
);
GO

CREATE TABLE [dbo].[UpsertErrors] (
    [UpsertErrorId] int IDENTITY(1,1) NOT NULL,
    [ChangeId] int NOT NULL,
    [Message] nvarchar(max) NULL,
    [Code] varchar(100) NULL,
    [Fields] nvarchar(max) NULL,
    [UpsertDate] datetime NOT NULL,
    CONSTRAINT [PK_UpsertErrors] PRIMARY KEY CLUSTERED ([UpsertErrorId]),
    CONSTRAINT [FK_UpsertErrors_ExchangeContacts] FOREIGN KEY ([ChangeId]) REFERENCES [dbo].[ExchangeContacts] ([ChangeId])
);
GO
