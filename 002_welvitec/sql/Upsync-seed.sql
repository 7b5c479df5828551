-- Seed of the Upsync database, after Upsync.sql: the service's configuration, the contact fields it
-- copies to Salesforce and the mailboxes it monitors. The Salesforce account comes in as sqlcmd
-- variables:
--   sqlcmd -S <server> -d Upsync -i Upsync-seed.sql -v SfLogon="user@example.com" SfPassword="..." SfToken="..."
-- The mailbox aliases are those of the Exchange stand-in (tests/data/exchange): the service logs on
-- as "agent" and monitors the Contacts folder of "jdoe".
SET NOCOUNT ON;
GO

INSERT INTO [dbo].[Configurations]
    ([ExMbx], [ExProfile], [ExServer], [MinimumScore], [SubfolderName], [SyncInterval], [MaxExThreads],
     [TargetLogon], [TargetPwd], [TargetToken], [ExAlwaysWins])
VALUES
    ('agent', NULL, 'exchange.example.test', 0, NULL, 300, 2,
     N'$(SfLogon)', N'$(SfPassword)', N'$(SfToken)', 0);
GO

-- ExchangeContact property -> Salesforce Contact field. Id and LastModifiedDate are always read
-- and must not be mapped; every target must be a Contact field.
INSERT INTO [dbo].[MappedFields] ([SourceFieldName], [TargetFieldName], [EnabledForSync])
VALUES
    ('FirstName', 'FirstName', 1),
    ('LastName', 'LastName', 1),
    ('Email1Address', 'Email', 1),
    ('BusinessTelephoneNumber', 'Phone', 1),
    ('MobileTelephoneNumber', 'MobilePhone', 1),
    ('JobTitle', 'Title', 1),
    ('Department', 'Department', 1),
    ('BusinessAddressStreet', 'MailingStreet', 1),
    ('BusinessAddressCity', 'MailingCity', 1),
    ('BusinessAddressPostalCode', 'MailingPostalCode', 1);
GO

-- One row per monitored mailbox; ReloadContactsEX makes the first scan read the whole folder.
INSERT INTO [dbo].[Users]
    ([MailboxId], [DisplayName], [SyncFromEX], [SyncToTarget], [CanOverwriteTargetData], [ReloadContactsEX])
VALUES
    ('jdoe', N'John Doe', 1, 1, 0, 1);
GO
