-- Stand-in for SQL Server: catalog lcsCDR (call detail records) — schema and seed.
-- Types are SQL Server's names (the stand-in reads them back as the result types). Text compares ignoring case
-- (COLLATE NOCASE), as under SQL Server's default collation. Datetimes are UTC text 'yyyy-MM-dd HH:mm:ss.fff';
-- ago(m) is the moment of loading minus m minutes. URIs carry no 'sip:' prefix here (ConferenceUri excepted).

CREATE TABLE Pools (
    PoolId int PRIMARY KEY,
    PoolFQDN nvarchar(256) COLLATE NOCASE NOT NULL
);

CREATE TABLE Users (
    UserId int PRIMARY KEY,
    UserUri nvarchar(450) COLLATE NOCASE NOT NULL
);

-- One row per SIP session; ConferenceUri is set on conference legs and NULL for peer-to-peer sessions.
-- MediaTypes bits: 1 IM, 8 application sharing, 16 audio, 32 video. ResponseCode 200 = success.
CREATE TABLE SessionDetails (
    SessionIdTime datetime NOT NULL,
    SessionIdSeq int NOT NULL,
    InviteTime datetime NOT NULL,
    SessionEndTime datetime NULL,
    User1Id int NOT NULL REFERENCES Users(UserId),
    User2Id int NULL REFERENCES Users(UserId),
    MediaTypes int NOT NULL,
    PoolId int NOT NULL REFERENCES Pools(PoolId),
    ResponseCode int NOT NULL,
    ConferenceUri nvarchar(450) COLLATE NOCASE NULL,
    PRIMARY KEY (SessionIdTime, SessionIdSeq)
);

-- Dialogs of sessions; ExternalId is the SIP dialog id that QoEMetrics.Dialog.DialogID holds.
CREATE TABLE Dialogs (
    SessionIdTime datetime NOT NULL,
    SessionIdSeq int NOT NULL,
    ExternalId nvarchar(775) COLLATE NOCASE NOT NULL,
    PRIMARY KEY (SessionIdTime, SessionIdSeq)
);

-- VoIP call legs (a view in the product, a table here). Response Group calls: the caller-to-workflow leg has
-- ToClientCategory 'RGS'; the workflow-to-agent legs share its CorrelationId and carry ResponseTime when answered.
CREATE TABLE VoipDetailsView (
    SessionIdTime datetime NOT NULL,
    SessionIdSeq int NOT NULL,
    CorrelationId uniqueidentifier COLLATE NOCASE NOT NULL,
    FromUri nvarchar(450) COLLATE NOCASE NULL,
    FromPhone nvarchar(256) COLLATE NOCASE NULL,
    ToUri nvarchar(450) COLLATE NOCASE NULL,
    ToPhone nvarchar(256) COLLATE NOCASE NULL,
    ToClientCategory nvarchar(64) COLLATE NOCASE NULL,
    MediaTypes int NOT NULL,
    ToEndpointId uniqueidentifier COLLATE NOCASE NULL,
    ResponseTime datetime NULL,
    EndTime datetime NULL,
    PRIMARY KEY (SessionIdTime, SessionIdSeq)
);

CREATE TABLE Registration (
    RegisterTime datetime NOT NULL,
    UserId int NOT NULL REFERENCES Users(UserId),
    PoolId int NOT NULL REFERENCES Pools(PoolId),
    IsInternal bit NOT NULL
);

-- Meeting joins through the web app join launcher; DiagnosticId 0 = joined.
CREATE TABLE JoinLauncherEvents (
    EventTime datetime NOT NULL,
    Client nvarchar(128) COLLATE NOCASE NOT NULL,
    DiagnosticId int NOT NULL,
    Description nvarchar(256) COLLATE NOCASE NOT NULL
);

INSERT INTO Pools VALUES (1, 'fepool01.corp.example.com'), (2, 'fepool02.corp.example.com');

INSERT INTO Users VALUES
(1, 'alice.martin@example.com'), (2, 'bob.chen@example.com'), (3, 'carla.jensen@example.com'),
(4, 'david.okafor@example.com'), (5, 'emma.schulz@example.com'), (6, 'farid.haddad@example.com'),
(7, 'grace.liu@example.com'), (8, 'hugo.moreau@example.com');

-- (SessionIdTime, SessionIdSeq, InviteTime, SessionEndTime, User1Id, User2Id, MediaTypes, PoolId, ResponseCode, ConferenceUri)
INSERT INTO SessionDetails VALUES
(ago(12), 1, ago(12), ago(4), 1, 2, 1, 1, 200, NULL),
(ago(40), 2, ago(40), ago(26), 2, 3, 16, 1, 200, NULL),
(ago(75), 3, ago(75), ago(50), 3, 1, 48, 1, 200, NULL),
(ago(130), 4, ago(130), ago(112), 4, 5, 8, 2, 200, NULL),
(ago(200), 5, ago(200), ago(191), 5, 6, 32, 2, 200, NULL),
(ago(260), 6, ago(260), NULL, 6, 7, 16, 2, 486, NULL),
(ago(330), 7, ago(330), NULL, 7, 8, 1, 1, 480, NULL),
(ago(500), 8, ago(500), NULL, 8, 1, 16, 1, 487, NULL),
(ago(700), 9, ago(700), NULL, 1, 4, 16, 2, 500, NULL),
(ago(900), 10, ago(900), ago(869), 2, 5, 9, 1, 200, NULL),
(ago(1500), 11, ago(1500), ago(1494), 3, 2, 16, 1, 200, NULL),
(ago(2600), 12, ago(2600), ago(2558), 1, 7, 48, 2, 200, NULL),
(ago(4500), 13, ago(4500), NULL, 4, 1, 1, 1, 603, NULL),
(ago(9000), 14, ago(9000), ago(8989), 5, 3, 16, 2, 200, NULL),
(ago(25000), 15, ago(25000), ago(24977), 6, 2, 16, 1, 200, NULL),
(ago(40000), 16, ago(40000), ago(39993), 7, 5, 16, 2, 200, NULL),
(ago(55), 17, ago(55), ago(20), 1, NULL, 16, 1, 200, NULL),
(ago(54), 18, ago(54), ago(21), 2, NULL, 16, 1, 200, NULL),
(ago(53), 19, ago(53), ago(23), 3, NULL, 48, 1, 200, NULL),
(ago(55), 20, ago(55), ago(20), 1, NULL, 1, 1, 200, NULL),
(ago(240), 21, ago(240), ago(190), 4, NULL, 8, 2, 200, NULL),
(ago(239), 22, ago(239), ago(191), 5, NULL, 8, 2, 200, NULL),
(ago(238), 23, ago(238), ago(193), 6, NULL, 16, 2, 200, NULL),
(ago(1450), 24, ago(1450), ago(1430), 5, NULL, 1, 1, 200, NULL),
(ago(1449), 25, ago(1449), ago(1430), 7, NULL, 1, 1, 200, NULL),
(ago(1448), 26, ago(1448), NULL, 8, NULL, 1, 1, 408, NULL),
(ago(5000), 27, ago(5000), ago(4972), 7, NULL, 16, 2, 200, NULL),
(ago(4999), 28, ago(4999), NULL, 8, NULL, 16, 2, 480, NULL);

UPDATE SessionDetails SET ConferenceUri = 'sip:alice.martin@example.com;gruu;opaque=app:conf:focus:id:K7Q2ZP9R' WHERE SessionIdSeq BETWEEN 17 AND 20;
UPDATE SessionDetails SET ConferenceUri = 'sip:david.okafor@example.com;gruu;opaque=app:conf:focus:id:M3X8TB4W' WHERE SessionIdSeq BETWEEN 21 AND 23;
UPDATE SessionDetails SET ConferenceUri = 'sip:emma.schulz@example.com;gruu;opaque=app:conf:focus:id:R5N1VC6J' WHERE SessionIdSeq BETWEEN 24 AND 26;
UPDATE SessionDetails SET ConferenceUri = 'sip:grace.liu@example.com;gruu;opaque=app:conf:focus:id:T9L4HD2S' WHERE SessionIdSeq BETWEEN 27 AND 28;

-- Audio/video sessions with quality reports in QoEMetrics (same dialog ids there).
INSERT INTO Dialogs SELECT SessionIdTime, SessionIdSeq, d.ExternalId FROM SessionDetails s JOIN (
    SELECT 2 AS Seq, '97b750923ceb3ffd;from-tag=8b529b4a;to-tag=21636369' AS ExternalId UNION ALL
    SELECT 3, 'ea7b5bf55eb561a4;from-tag=9a9a80fd;to-tag=795b929e' UNION ALL
    SELECT 5, '94b2b8fda02f34a6;from-tag=10c67fd9;to-tag=9b08923d' UNION ALL
    SELECT 11, 'e8a8529f035efa25;from-tag=d6645fa9;to-tag=781f9c58' UNION ALL
    SELECT 12, '8d0038ec42650644;from-tag=3bfd1d33;to-tag=31162427' UNION ALL
    SELECT 14, 'b7970386fee29476;from-tag=78633074;to-tag=8a7d43b5' UNION ALL
    SELECT 15, '8cb4a0d7d6225675;from-tag=79f248b0;to-tag=65aa9c82' UNION ALL
    SELECT 16, 'dc6bf1e1a399f82a;from-tag=268ecc45;to-tag=3b5f3d86' UNION ALL
    SELECT 17, '26d0b944a2863a7f;from-tag=de383784;to-tag=ed038db4' UNION ALL
    SELECT 18, '63d2e49085ef3430;from-tag=bdc2ae99;to-tag=03e0a813' UNION ALL
    SELECT 19, 'c6f8da3eabe19f58;from-tag=10645d51;to-tag=28ce6f24' UNION ALL
    SELECT 23, 'f51e8722c21b6092;from-tag=97524d6a;to-tag=0af438d2' UNION ALL
    SELECT 27, 'c7b317d94d1fe09f;from-tag=07f062ce;to-tag=d2d58443'
) d ON d.Seq = s.SessionIdSeq;

-- (SessionIdTime, SessionIdSeq, CorrelationId, FromUri, FromPhone, ToUri, ToPhone, ToClientCategory, MediaTypes,
--  ToEndpointId, ResponseTime, EndTime)
INSERT INTO VoipDetailsView VALUES
(ago(6), 101, 'DB5B5FAB-8F4D-4E27-9DA1-494C73CF256D', '+14255550123@example.com;user=phone', '+14255550123', 'helpdesk@example.com', NULL, 'RGS', 16, '73AB4876-7734-47C1-87FD-E805EC99108D', NULL, ago(2)),
(ago(5.7), 102, 'DB5B5FAB-8F4D-4E27-9DA1-494C73CF256D', 'helpdesk@example.com', NULL, 'carla.jensen@example.com', NULL, 'Lync', 16, '309D6B79-965E-4A32-9AE4-45508201E2BD', ago(5.5), ago(2)),
(ago(22), 103, '79CB9E86-830C-41C2-8DCC-69292F45E678', '+442079460958@example.com;user=phone', '+442079460958', 'helpdesk@example.com', NULL, 'RGS', 16, '2FA91425-CB00-4853-9D2C-67EDA13FFE79', NULL, ago(13)),
(ago(21.7), 104, '79CB9E86-830C-41C2-8DCC-69292F45E678', 'helpdesk@example.com', NULL, 'david.okafor@example.com', NULL, 'Lync', 16, NULL, NULL, ago(21.3)),
(ago(21.2), 105, '79CB9E86-830C-41C2-8DCC-69292F45E678', 'helpdesk@example.com', NULL, 'carla.jensen@example.com', NULL, 'Lync', 16, '244CAF9C-4DAB-4481-B253-EDC618187993', ago(21), ago(13)),
(ago(48), 106, 'E3EFF9C0-CF44-4D3F-89E7-D15F17362F25', '+493023125017@example.com;user=phone', '+493023125017', 'sales@example.com', NULL, 'RGS', 16, '986E86CB-0AB8-4B67-A26B-7F62B1852F27', NULL, ago(42)),
(ago(47.7), 107, 'E3EFF9C0-CF44-4D3F-89E7-D15F17362F25', 'sales@example.com', NULL, 'emma.schulz@example.com', NULL, 'Lync', 16, '73F778AA-F6FA-4DB8-A56A-BD72FB710734', ago(47.5), ago(42)),
(ago(95), 108, 'A66B0D38-9D95-447E-BD29-9753A7677796', '+33199001234@example.com;user=phone', '+33199001234', 'helpdesk@example.com', NULL, 'RGS', 16, 'D4EA65D0-03D7-4684-9F85-58A628518867', NULL, ago(92)),
(ago(94.7), 109, 'A66B0D38-9D95-447E-BD29-9753A7677796', 'helpdesk@example.com', NULL, 'david.okafor@example.com', NULL, 'Lync', 16, NULL, NULL, ago(94.3)),
(ago(94.2), 110, 'A66B0D38-9D95-447E-BD29-9753A7677796', 'helpdesk@example.com', NULL, 'carla.jensen@example.com', NULL, 'Lync', 16, NULL, NULL, ago(93.8)),
(ago(180), 111, '09208A65-0F3E-4DD3-902B-938B8743FEB6', '+14255550188@example.com;user=phone', '+14255550188', 'sales@example.com', NULL, 'RGS', 16, '99809225-3DEF-4A38-A12B-2B8F30B17D0B', NULL, ago(178.5)),
(ago(420), 112, '5387F613-76C4-48AE-8732-1CC007B37E14', '+441632960123@example.com;user=phone', '+441632960123', 'helpdesk@example.com', NULL, 'RGS', 16, '320094EA-D7A9-4DED-9749-1E2370C6A5B8', NULL, ago(413)),
(ago(419.7), 113, '5387F613-76C4-48AE-8732-1CC007B37E14', 'helpdesk@example.com', NULL, 'emma.schulz@example.com', NULL, 'Lync', 16, '4B4D8474-A3EA-484D-BBD0-334684E55160', ago(419.5), ago(413)),
(ago(1500), 114, '15C1D2DF-A996-4AEF-812D-0EA67FF12229', '+12065550142@example.com;user=phone', '+12065550142', 'sales@example.com', NULL, 'RGS', 16, '6822A6B2-4735-4F1C-A7A1-149075139237', NULL, ago(1488)),
(ago(1499.7), 115, '15C1D2DF-A996-4AEF-812D-0EA67FF12229', 'sales@example.com', NULL, 'farid.haddad@example.com', NULL, 'Lync', 16, NULL, NULL, ago(1499.3)),
(ago(1499.2), 116, '15C1D2DF-A996-4AEF-812D-0EA67FF12229', 'sales@example.com', NULL, 'emma.schulz@example.com', NULL, 'Lync', 16, 'EE82EC3F-FEE5-45B2-8D1F-E1DAFF666589', ago(1499), ago(1488)),
(ago(2900), 117, '4105CCA7-B533-42FC-954C-D2AAD7185DDA', '+493023125088@example.com;user=phone', '+493023125088', 'helpdesk@example.com', NULL, 'RGS', 16, '834C687A-3ACB-4266-820B-A2C250B601FC', NULL, ago(2895)),
(ago(2899.7), 118, '4105CCA7-B533-42FC-954C-D2AAD7185DDA', 'helpdesk@example.com', NULL, 'carla.jensen@example.com', NULL, 'Lync', 16, '902A174F-11FA-4AC0-879D-D25A49FE85B0', ago(2899.5), ago(2895)),
(ago(8000), 119, '1B98FBE4-6680-4A11-9BA1-192EC42B7170', '+33199004567@example.com;user=phone', '+33199004567', 'helpdesk@example.com', NULL, 'RGS', 16, '111B8AAA-62F2-4D1A-8A78-9CB3D8B9B45C', NULL, ago(7998)),
(ago(20000), 120, 'AF5570EE-D8E9-4B15-8452-EF05F542441D', '+442079460231@example.com;user=phone', '+442079460231', 'sales@example.com', NULL, 'RGS', 16, 'ED52A241-35B0-4A54-B6A8-0BDF0023B682', NULL, ago(19992)),
(ago(19999.7), 121, 'AF5570EE-D8E9-4B15-8452-EF05F542441D', 'sales@example.com', NULL, 'emma.schulz@example.com', NULL, 'Lync', 16, '601E5B45-7851-4608-8D65-0372E90794DF', ago(19999.5), ago(19992)),
(ago(35), 122, '6B77730F-65BD-4ACB-B57A-6A1DFAF8CDA9', 'alice.martin@example.com', NULL, 'bob.chen@example.com', NULL, 'Lync', 16, '32D03FDD-A123-4501-90F5-380E12B2A414', ago(34.9), ago(26)),
(ago(160), 123, '563E9BED-4510-4358-ACC6-D8F2C74C7CCF', 'grace.liu@example.com', NULL, '+33199007788@example.com;user=phone', '+33199007788', 'MediationServer', 16, '03E0D681-5524-44F1-8FAB-6F3E164F1513', ago(159.9), ago(156)),
(ago(3000), 124, 'EC3FBF4D-C20E-4164-A8F9-18D8F6CDB2F8', 'hugo.moreau@example.com', NULL, 'alice.martin@example.com', NULL, 'Lync', 16, 'B4FF00AE-3F13-47DE-A274-EA181E34B3F1', ago(2999.9), ago(2997));

-- Each user registers a few times (users 1-4 on pool 1, 5-8 on pool 2); some registrations come from outside.
INSERT INTO Registration
SELECT ago(o.Minutes + u.UserId * 7), u.UserId, CASE WHEN u.UserId <= 4 THEN 1 ELSE 2 END, CASE WHEN (u.UserId + o.K) % 3 = 0 THEN 0 ELSE 1 END
FROM Users u, (SELECT 10 AS Minutes, 1 AS K UNION ALL SELECT 190, 2 UNION ALL SELECT 730, 3 UNION ALL SELECT 1300, 4 UNION ALL SELECT 4300, 5) o;

INSERT INTO JoinLauncherEvents VALUES
(ago(30), 'Lync Web App', 0, 'Joined'), (ago(75), 'Skype for Business', 0, 'Joined'), (ago(300), 'Lync Web App', 0, 'Joined'),
(ago(310), 'Lync Web App', 3, 'Plug-in not installed'), (ago(1440), 'Skype for Business', 0, 'Joined'),
(ago(2900), 'Lync Web App', 5, 'Meeting not found'), (ago(6000), 'Lync Web App', 0, 'Joined'),
(ago(12000), 'Skype for Business', 3, 'Plug-in not installed');

-- RP_UsageSummary, RP_FailureSummary, RP_P2PFailureSumary and their _Range pages: a failed peer-to-peer application
-- sharing session, and a conference whose IM, audio/video and application sharing legs failed beside an audio leg.
INSERT INTO SessionDetails VALUES
(ago(150), 601, ago(150), NULL, 3, 6, 8, 2, 500, NULL),
(ago(600), 602, ago(600), ago(555), 2, NULL, 16, 1, 200, 'sip:bob.chen@example.com;gruu;opaque=app:conf:focus:id:W2K7PD5Q'),
(ago(600), 603, ago(600), NULL, 4, NULL, 1, 1, 487, 'sip:bob.chen@example.com;gruu;opaque=app:conf:focus:id:W2K7PD5Q'),
(ago(600), 604, ago(600), NULL, 5, NULL, 48, 1, 480, 'sip:bob.chen@example.com;gruu;opaque=app:conf:focus:id:W2K7PD5Q'),
(ago(600), 605, ago(600), NULL, 6, NULL, 8, 1, 500, 'sip:bob.chen@example.com;gruu;opaque=app:conf:focus:id:W2K7PD5Q');

-- Top-20 queues and users (RP_QueueTop20(_Range), RP_UsersTop20(_Range)): users' calls to the
-- Response Group workflows (rgsconfig Workflows' PrimaryUri without 'sip:'), one of them days old.
INSERT INTO Users VALUES (41, 'helpdesk@example.com'), (42, 'sales@example.com');
INSERT INTO SessionDetails VALUES
(ago(30), 301, ago(30), ago(24), 1, 41, 16, 1, 200, NULL),
(ago(150), 302, ago(150), ago(146), 2, 41, 16, 1, 200, NULL),
(ago(600), 303, ago(600), ago(588), 8, 41, 48, 1, 200, NULL),
(ago(6000), 304, ago(6000), ago(5997), 7, 41, 16, 1, 200, NULL),
(ago(45), 305, ago(45), ago(36), 4, 42, 16, 2, 200, NULL),
(ago(2000), 306, ago(2000), ago(1998), 6, 42, 16, 2, 200, NULL);

-- Response Group pages (Default2, Wallboard1, LD_ParkedCalls, RP_RGSUsage_Trend, RP_RGSUsage_Trend_Range,
-- RP_RGS_MissedCalls_Range): Help Desk calls of the last minutes, one answered and one that David missed and the caller
-- abandoned, so today has both once its first minutes are past; and one answered two days ago, ten minutes after this
-- time of day, for the wallboard's same-hour chart.
INSERT INTO VoipDetailsView VALUES
(ago(2), 201, '82D4D79E-BD00-4D30-811F-8750033C6615', '+31205550147@example.com;user=phone', '+31205550147', 'helpdesk@example.com', NULL, 'RGS', 16, NULL, NULL, ago(0.5)),
(ago(1.8), 202, '82D4D79E-BD00-4D30-811F-8750033C6615', 'helpdesk@example.com', NULL, 'emma.schulz@example.com', NULL, 'Lync', 16, NULL, ago(1.6), ago(0.5)),
(ago(3), 203, 'C13E6173-304B-41C8-AD2C-3C3BF87034F8', '+61290001234@example.com;user=phone', '+61290001234', 'helpdesk@example.com', NULL, 'RGS', 16, NULL, NULL, ago(2.2)),
(ago(2.8), 204, 'C13E6173-304B-41C8-AD2C-3C3BF87034F8', 'helpdesk@example.com', NULL, 'david.okafor@example.com', NULL, 'Lync', 16, NULL, NULL, ago(2.5)),
(ago(2870), 205, 'ACB3494B-E10A-4309-ACE2-BF016181D66A', '+81355501234@example.com;user=phone', '+81355501234', 'helpdesk@example.com', NULL, 'RGS', 16, NULL, NULL, ago(2866)),
(ago(2869.8), 206, 'ACB3494B-E10A-4309-ACE2-BF016181D66A', 'helpdesk@example.com', NULL, 'carla.jensen@example.com', NULL, 'Lync', 16, NULL, ago(2869.5), ago(2866));
