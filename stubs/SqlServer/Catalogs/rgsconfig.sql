-- Stand-in for SQL Server: catalog rgsconfig (Response Group configuration) — schema and seed.
-- IDs are uniqueidentifier, stored as upper-case text and compared ignoring case. PrimaryUri and SipAddress carry
-- 'sip:'. A workflow's DefaultAction is the product's XML; TransferToQueue actions name the queue by lower-case GUID.

CREATE TABLE Queues (
    ID uniqueidentifier COLLATE NOCASE PRIMARY KEY,
    Name nvarchar(256) COLLATE NOCASE NOT NULL,
    Description nvarchar(256) COLLATE NOCASE NULL
);

CREATE TABLE Workflows (
    ID uniqueidentifier COLLATE NOCASE PRIMARY KEY,
    Name nvarchar(256) COLLATE NOCASE NOT NULL,
    PrimaryUri nvarchar(256) COLLATE NOCASE NOT NULL,
    DefaultAction ntext COLLATE NOCASE NOT NULL
);

CREATE TABLE Agents (
    ID uniqueidentifier COLLATE NOCASE PRIMARY KEY,
    DisplayName nvarchar(256) COLLATE NOCASE NOT NULL,
    SipAddress nvarchar(256) COLLATE NOCASE NOT NULL
);

CREATE TABLE AgentGroups (
    ID uniqueidentifier COLLATE NOCASE PRIMARY KEY,
    Name nvarchar(256) COLLATE NOCASE NOT NULL
);

CREATE TABLE QueuesToAgentGroupsMap (
    QueueId uniqueidentifier COLLATE NOCASE NOT NULL REFERENCES Queues(ID),
    AgentGroupId uniqueidentifier COLLATE NOCASE NOT NULL REFERENCES AgentGroups(ID),
    Position int NOT NULL,
    PRIMARY KEY (QueueId, AgentGroupId)
);

CREATE TABLE AgentGroupsToAgentsMap (
    AgentGroupId uniqueidentifier COLLATE NOCASE NOT NULL REFERENCES AgentGroups(ID),
    AgentId uniqueidentifier COLLATE NOCASE NOT NULL REFERENCES Agents(ID),
    PRIMARY KEY (AgentGroupId, AgentId)
);

INSERT INTO Queues VALUES
('7A1C2E34-5B6D-4F80-9A1B-2C3D4E5F6071', 'Help Desk Queue', 'First-line IT support'),
('3E9F1B20-8C47-4D5A-B6E2-917C0D2A4B58', 'Sales Queue', 'New and existing customers');

INSERT INTO Workflows VALUES
('0B6E5D4C-3A29-4817-A6F5-E4D3C2B1A098', 'Help Desk', 'sip:helpdesk@example.com',
 '<CallAction xmlns="urn:schema:Rtc.Rgs.Settings" Action="TransferToQueue" QueueID="7a1c2e34-5b6d-4f80-9a1b-2c3d4e5f6071" />'),
('5D2A8F71-6E3B-4C09-8B14-A7F6E5D4C3B2', 'Sales Line', 'sip:sales@example.com',
 '<CallAction xmlns="urn:schema:Rtc.Rgs.Settings" Action="TransferToQueue" QueueID="3e9f1b20-8c47-4d5a-b6e2-917c0d2a4b58" />');

INSERT INTO Agents VALUES
('C3A1F0E2-7B64-4D19-9E85-2A6B4C8D0E13', 'Carla Jensen', 'sip:carla.jensen@example.com'),
('D4B2E1F3-8C75-4E2A-AF96-3B7C5D9E1F24', 'David Okafor', 'sip:david.okafor@example.com'),
('E5C3F2A4-9D86-4F3B-B0A7-4C8D6EAF2035', 'Emma Schulz', 'sip:emma.schulz@example.com'),
('F6D4A3B5-AE97-404C-81B8-5D9E7FB03146', 'Farid Haddad', 'sip:farid.haddad@example.com');

INSERT INTO AgentGroups VALUES
('9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 'Help Desk Agents'),
('2F3E4D5C-6B7A-4988-9766-5544332211AA', 'Sales Agents');

INSERT INTO QueuesToAgentGroupsMap VALUES
('7A1C2E34-5B6D-4F80-9A1B-2C3D4E5F6071', '9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 0),
('3E9F1B20-8C47-4D5A-B6E2-917C0D2A4B58', '2F3E4D5C-6B7A-4988-9766-5544332211AA', 0);

INSERT INTO AgentGroupsToAgentsMap VALUES
('9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 'C3A1F0E2-7B64-4D19-9E85-2A6B4C8D0E13'),
('9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 'D4B2E1F3-8C75-4E2A-AF96-3B7C5D9E1F24'),
('9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 'E5C3F2A4-9D86-4F3B-B0A7-4C8D6EAF2035'),
('2F3E4D5C-6B7A-4988-9766-5544332211AA', 'E5C3F2A4-9D86-4F3B-B0A7-4C8D6EAF2035'),
('2F3E4D5C-6B7A-4988-9766-5544332211AA', 'F6D4A3B5-AE97-404C-81B8-5D9E7FB03146');
