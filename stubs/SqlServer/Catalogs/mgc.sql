-- Stand-in for SQL Server: catalog mgc (persistent chat) — schema and seed.
-- prinUri carries 'sip:' for users; service and channel principals have no display name.

CREATE TABLE tblPrincipal (
    prinID int PRIMARY KEY,
    prinUri nvarchar(256) COLLATE NOCASE NOT NULL,
    prinName nvarchar(256) COLLATE NOCASE NOT NULL,
    prinDisplayName nvarchar(256) COLLATE NOCASE NULL
);

CREATE TABLE tblChat (
    chatId int PRIMARY KEY,
    channelId int NOT NULL,
    userId int NOT NULL REFERENCES tblPrincipal(prinID),
    chatDate datetime NOT NULL,
    content nvarchar(4000) COLLATE NOCASE NOT NULL
);

INSERT INTO tblPrincipal VALUES
(1, 'sip:alice.martin@example.com', 'alice.martin', 'Alice Martin'), (2, 'sip:bob.chen@example.com', 'bob.chen', 'Bob Chen'),
(3, 'sip:carla.jensen@example.com', 'carla.jensen', 'Carla Jensen'), (4, 'sip:david.okafor@example.com', 'david.okafor', 'David Okafor'),
(5, 'sip:emma.schulz@example.com', 'emma.schulz', 'Emma Schulz'), (6, 'sip:farid.haddad@example.com', 'farid.haddad', 'Farid Haddad'),
(7, 'sip:grace.liu@example.com', 'grace.liu', 'Grace Liu'), (8, 'sip:hugo.moreau@example.com', 'hugo.moreau', 'Hugo Moreau'),
(9, 'sip:pchat-service@example.com', 'pchat-service', NULL),
(10, 'ma-chan://example.com/4f1c2d7e-0b9a-4e38-9d61-5a7b3c2e8f10', 'IT Announcements', NULL);

-- channel 1 = IT Announcements, 2 = Sales Team
INSERT INTO tblChat VALUES
(1, 1, 3, ago(15), 'Mail server maintenance tonight at 22:00.'),
(2, 1, 1, ago(14), 'Thanks, will the VPN be affected?'),
(3, 1, 3, ago(13), 'No, only mail.'),
(4, 2, 5, ago(240), 'Quarterly numbers are in the shared folder.'),
(5, 2, 6, ago(238), 'Great, reviewing now.'),
(6, 2, 5, ago(200), 'Call with the new distributor moved to Thursday.'),
(7, 1, 4, ago(1400), 'New laptops arrive next week.'),
(8, 1, 3, ago(1390), 'Please return old ones to the help desk.'),
(9, 2, 7, ago(3000), 'Who owns the Lyon account now?'),
(10, 2, 5, ago(2990), 'Farid does.'),
(11, 1, 3, ago(6000), 'Password expiry reminder: change by Friday.'),
(12, 2, 2, ago(9000), 'Price list updated.'),
(13, 1, 8, ago(12000), 'Printer on floor 3 is fixed.');
