-- Stand-in for SQL Server: catalog LcsLog (IM archive) — schema and seed.
-- UserUri carries no 'sip:'. ContentTypeId 1 = HTML, 3 = plain text. MessageIdTime is UTC.

CREATE TABLE Users (
    UserId int PRIMARY KEY,
    UserUri nvarchar(450) COLLATE NOCASE NOT NULL
);

CREATE TABLE ContentTypes (
    ContentTypeId int PRIMARY KEY,
    ContentType nvarchar(256) COLLATE NOCASE NOT NULL
);

CREATE TABLE [Messages] (
    MessageIdTime datetime NOT NULL,
    MessageIdSeq int NOT NULL,
    FromId int NOT NULL REFERENCES Users(UserId),
    ToId int NOT NULL REFERENCES Users(UserId),
    ContentTypeId int NOT NULL REFERENCES ContentTypes(ContentTypeId),
    Body ntext COLLATE NOCASE NOT NULL,
    PRIMARY KEY (MessageIdTime, MessageIdSeq)
);

INSERT INTO Users VALUES
(1, 'alice.martin@example.com'), (2, 'bob.chen@example.com'), (3, 'carla.jensen@example.com'),
(4, 'david.okafor@example.com'), (5, 'emma.schulz@example.com'), (6, 'farid.haddad@example.com'),
(7, 'grace.liu@example.com'), (8, 'hugo.moreau@example.com');

INSERT INTO ContentTypes VALUES (1, 'text/html'), (2, 'text/rtf'), (3, 'text/plain');

INSERT INTO [Messages] VALUES
(ago(4), 1, 1, 2, 3, 'Are you joining the 3 pm review?'),
(ago(3), 2, 2, 1, 1, '<span style="font-family:Segoe UI;">Yes, I''ll dial in from the train.</span>'),
(ago(25), 3, 3, 4, 3, 'Ticket 4711 is yours, printer in room 2.14.'),
(ago(24), 4, 4, 3, 3, 'On it.'),
(ago(90), 5, 5, 6, 1, '<div style="font-family:Segoe UI;">Can you send me the <b>Lyon</b> quote?</div>'),
(ago(88), 6, 6, 5, 3, 'Sent, check your inbox.'),
(ago(400), 7, 7, 8, 3, 'Lunch at 12:30?'),
(ago(399), 8, 8, 7, 3, 'Sure, usual place.'),
(ago(1500), 9, 1, 5, 1, '<span style="font-family:Segoe UI;">Happy birthday, Emma!</span>'),
(ago(3100), 10, 2, 3, 3, 'VPN keeps dropping on my laptop.'),
(ago(3095), 11, 3, 2, 3, 'Reinstall the client from the portal, that fixes it.'),
(ago(9000), 12, 4, 1, 3, 'Budget sheet approved.');
