-- Stand-in for SQL Server: catalog QoEMetrics (quality of experience reports and call-quality feedback) — schema and seed.
-- Sessions are keyed by (ConferenceDateTime, SessionSeq); Dialog.DialogID matches lcsCDR Dialogs.ExternalId.
-- [User].URI carries the 'sip:' prefix. TokenId < 20 are audio tokens, > 20 video tokens; each feedback has one
-- token row per token of its media (5 audio, 5 video). DegradationAvg (MOS degradation) is NULL when not measured.

CREATE TABLE [User] (
    UserKey int PRIMARY KEY,
    URI nvarchar(256) COLLATE NOCASE NOT NULL
);

CREATE TABLE [Session] (
    ConferenceDateTime datetime NOT NULL,
    SessionSeq int NOT NULL,
    StartTime datetime NOT NULL,
    EndTime datetime NOT NULL,
    CallerURI int NOT NULL REFERENCES [User](UserKey),
    CalleeURI int NULL REFERENCES [User](UserKey),
    PRIMARY KEY (ConferenceDateTime, SessionSeq)
);

CREATE TABLE Dialog (
    ConferenceDateTime datetime NOT NULL,
    SessionSeq int NOT NULL,
    DialogID nvarchar(775) COLLATE NOCASE NOT NULL,
    PRIMARY KEY (ConferenceDateTime, SessionSeq)
);

-- MediaLineLabel 0 = main audio, 1 = main video.
CREATE TABLE MediaLine (
    ConferenceDateTime datetime NOT NULL,
    SessionSeq int NOT NULL,
    MediaLineLabel int NOT NULL,
    PRIMARY KEY (ConferenceDateTime, SessionSeq, MediaLineLabel)
);

CREATE TABLE AudioStream (
    ConferenceDateTime datetime NOT NULL,
    SessionSeq int NOT NULL,
    MediaLineLabel int NOT NULL,
    StreamId int NOT NULL,
    SenderIsCallerPAI bit NOT NULL,
    DegradationAvg float NULL,
    PRIMARY KEY (ConferenceDateTime, SessionSeq, MediaLineLabel, StreamId)
);

CREATE TABLE VideoStream (
    ConferenceDateTime datetime NOT NULL,
    SessionSeq int NOT NULL,
    MediaLineLabel int NOT NULL,
    StreamId int NOT NULL,
    SenderIsCallerPAI bit NOT NULL,
    PRIMARY KEY (ConferenceDateTime, SessionSeq, MediaLineLabel, StreamId)
);

-- FromURI is the UserKey of the user who rated the call.
CREATE TABLE CallQualityFeedback (
    ConferenceDateTime datetime NOT NULL,
    SessionSeq int NOT NULL,
    FromURI int NOT NULL REFERENCES [User](UserKey),
    Rating int NOT NULL,
    FeedbackText nvarchar(2048) COLLATE NOCASE NULL,
    PRIMARY KEY (ConferenceDateTime, SessionSeq, FromURI)
);

CREATE TABLE CallQualityFeedbackTokenDef (
    TokenId int PRIMARY KEY,
    TokenDescription nvarchar(256) COLLATE NOCASE NOT NULL
);

CREATE TABLE CallQualityFeedbackToken (
    ConferenceDateTime datetime NOT NULL,
    SessionSeq int NOT NULL,
    FromURI int NOT NULL,
    TokenId int NOT NULL REFERENCES CallQualityFeedbackTokenDef(TokenId),
    TokenValue int NOT NULL,
    PRIMARY KEY (ConferenceDateTime, SessionSeq, FromURI, TokenId)
);

INSERT INTO [User] VALUES
(1, 'sip:alice.martin@example.com'), (2, 'sip:bob.chen@example.com'), (3, 'sip:carla.jensen@example.com'),
(4, 'sip:david.okafor@example.com'), (5, 'sip:emma.schulz@example.com'), (6, 'sip:farid.haddad@example.com'),
(7, 'sip:grace.liu@example.com'), (8, 'sip:hugo.moreau@example.com');

INSERT INTO CallQualityFeedbackTokenDef VALUES
(1, 'Distorted speech'), (2, 'Electronic feedback'), (3, 'Background noise'), (4, 'Muffled speech'), (5, 'Echo'),
(21, 'Frozen video'), (22, 'Pixelated video'), (23, 'Blurry image'), (24, 'Poor color'), (25, 'Dark video');

-- One line per reported call (the same calls as lcsCDR sessions 2, 3, 5, 11, 12, 14, 15, 16, 17, 18, 19, 23, 27);
-- the degradations give one call in each quality bucket of the call-quality report.
CREATE TEMP TABLE Seed (Seq int, Minutes int, Duration int, Caller int, Callee int, DialogID text, Audio int, Video int, Degradation float, Rating int);
INSERT INTO Seed VALUES
(1, 40, 14, 2, 3, '97b750923ceb3ffd;from-tag=8b529b4a;to-tag=21636369', 1, 0, 0.0, 5),
(2, 75, 25, 3, 1, 'ea7b5bf55eb561a4;from-tag=9a9a80fd;to-tag=795b929e', 1, 1, 0.05, 4),
(3, 200, 9, 5, 6, '94b2b8fda02f34a6;from-tag=10c67fd9;to-tag=9b08923d', 0, 1, NULL, 5),
(4, 1500, 6, 3, 2, 'e8a8529f035efa25;from-tag=d6645fa9;to-tag=781f9c58', 1, 0, 0.2, 3),
(5, 2600, 42, 1, 7, '8d0038ec42650644;from-tag=3bfd1d33;to-tag=31162427', 1, 1, 0.35, 2),
(6, 9000, 11, 5, 3, 'b7970386fee29476;from-tag=78633074;to-tag=8a7d43b5', 1, 0, 0.6, 4),
(7, 25000, 23, 6, 2, '8cb4a0d7d6225675;from-tag=79f248b0;to-tag=65aa9c82', 1, 0, 0.9, 1),
(8, 40000, 7, 7, 5, 'dc6bf1e1a399f82a;from-tag=268ecc45;to-tag=3b5f3d86', 1, 0, 1.2, 3),
(9, 55, 35, 1, NULL, '26d0b944a2863a7f;from-tag=de383784;to-tag=ed038db4', 1, 0, 1.6, 2),
(10, 54, 33, 2, NULL, '63d2e49085ef3430;from-tag=bdc2ae99;to-tag=03e0a813', 1, 0, 2.2, 1),
(11, 53, 30, 3, NULL, 'c6f8da3eabe19f58;from-tag=10645d51;to-tag=28ce6f24', 1, 1, 2.8, 3),
(12, 238, 45, 6, NULL, 'f51e8722c21b6092;from-tag=97524d6a;to-tag=0af438d2', 1, 0, 3.5, NULL),
(13, 5000, 28, 7, NULL, 'c7b317d94d1fe09f;from-tag=07f062ce;to-tag=d2d58443', 1, 0, NULL, 4);

INSERT INTO [Session] SELECT ago(Minutes), Seq, ago(Minutes), ago(Minutes - Duration), Caller, Callee FROM Seed;
INSERT INTO Dialog SELECT ago(Minutes), Seq, DialogID FROM Seed;
INSERT INTO MediaLine SELECT ago(Minutes), Seq, 0 FROM Seed WHERE Audio = 1 UNION ALL SELECT ago(Minutes), Seq, 1 FROM Seed WHERE Video = 1;
-- Stream 1 is sent by the caller, stream 2 by the callee (slightly worse).
INSERT INTO AudioStream SELECT ago(Minutes), Seq, 0, 1, 1, Degradation FROM Seed WHERE Audio = 1
    UNION ALL SELECT ago(Minutes), Seq, 0, 2, 0, Degradation + 0.1 FROM Seed WHERE Audio = 1;
INSERT INTO VideoStream SELECT ago(Minutes), Seq, 1, 1, 1 FROM Seed WHERE Video = 1
    UNION ALL SELECT ago(Minutes), Seq, 1, 2, 0 FROM Seed WHERE Video = 1;
INSERT INTO CallQualityFeedback SELECT ago(Minutes), Seq, Caller, Rating,
    CASE Rating WHEN 5 THEN 'Crystal clear call.' WHEN 4 THEN 'Good call, slight delay.' WHEN 3 THEN 'Some background noise.'
        WHEN 2 THEN 'Choppy audio at times.' ELSE 'Could barely hear the other side.' END
    FROM Seed WHERE Rating IS NOT NULL;
-- TokenValue 1 = the user ticked that problem.
INSERT INTO CallQualityFeedbackToken
SELECT f.ConferenceDateTime, f.SessionSeq, f.FromURI, d.TokenId,
       CASE WHEN (f.Rating <= 3 AND (f.SessionSeq + d.TokenId) % 2 = 0) OR (f.Rating = 4 AND (f.SessionSeq + d.TokenId) % 4 = 0) THEN 1 ELSE 0 END
FROM CallQualityFeedback f JOIN Seed s ON s.Seq = f.SessionSeq, CallQualityFeedbackTokenDef d
WHERE (d.TokenId < 20 AND s.Audio = 1) OR (d.TokenId > 20 AND s.Video = 1);

-- RP_RatingByVideo, RP_RatingByVideo_Range: an older video-only call (12 days ago, outside the default last 7 days)
-- that Hugo Moreau rated "really bad", ticking frozen video and poor color.
INSERT INTO [Session] VALUES (ago(17280), 14, ago(17280), ago(17262), 8, 4);
INSERT INTO Dialog VALUES (ago(17280), 14, '5f3e9a0c71d2b846;from-tag=4c2e7a19;to-tag=b83d5e02');
INSERT INTO MediaLine VALUES (ago(17280), 14, 1);
INSERT INTO VideoStream VALUES (ago(17280), 14, 1, 1, 1), (ago(17280), 14, 1, 2, 0);
INSERT INTO CallQualityFeedback VALUES (ago(17280), 14, 8, 1, 'The picture kept freezing.');
INSERT INTO CallQualityFeedbackToken SELECT ago(17280), 14, 8, TokenId, CASE WHEN TokenId IN (21, 24) THEN 1 ELSE 0 END
FROM CallQualityFeedbackTokenDef WHERE TokenId > 20;
