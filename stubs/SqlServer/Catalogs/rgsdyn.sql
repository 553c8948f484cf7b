-- Stand-in for SQL Server: catalog rgsdyn (Response Group live state) — schema and seed.
-- Queue and agent IDs are the rgsconfig GUIDs (upper-case text, compared ignoring case). State 1 = signed in.

CREATE TABLE QueueStatistics (
    QueueId uniqueidentifier COLLATE NOCASE PRIMARY KEY,
    NumberOfCalls int NOT NULL,
    MaxWaitingTime int NOT NULL
);

CREATE TABLE AgentGroupSignInStates (
    AgentId uniqueidentifier COLLATE NOCASE NOT NULL,
    GroupId uniqueidentifier COLLATE NOCASE NOT NULL,
    State int NOT NULL,
    PRIMARY KEY (AgentId, GroupId)
);

-- Calls waiting now and the longest wait in seconds.
INSERT INTO QueueStatistics VALUES
('7A1C2E34-5B6D-4F80-9A1B-2C3D4E5F6071', 3, 95),
('3E9F1B20-8C47-4D5A-B6E2-917C0D2A4B58', 1, 20);

INSERT INTO AgentGroupSignInStates VALUES
('C3A1F0E2-7B64-4D19-9E85-2A6B4C8D0E13', '9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 1),
('D4B2E1F3-8C75-4E2A-AF96-3B7C5D9E1F24', '9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 0),
('E5C3F2A4-9D86-4F3B-B0A7-4C8D6EAF2035', '9C8B7A65-4D3E-4F21-8A0B-1C2D3E4F5A6B', 1),
('E5C3F2A4-9D86-4F3B-B0A7-4C8D6EAF2035', '2F3E4D5C-6B7A-4988-9766-5544332211AA', 1),
('F6D4A3B5-AE97-404C-81B8-5D9E7FB03146', '2F3E4D5C-6B7A-4988-9766-5544332211AA', 0);
