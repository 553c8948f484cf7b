-- Stand-in for SQL Server: catalog rtcab (address book) — schema and seed.

CREATE TABLE AbDnMapping (
    AbUserId int PRIMARY KEY,
    Dn nvarchar(512) COLLATE NOCASE NOT NULL
);

INSERT INTO AbDnMapping VALUES
(1, 'CN=Alice Martin,OU=Users,DC=corp,DC=example,DC=com'), (2, 'CN=Bob Chen,OU=Users,DC=corp,DC=example,DC=com'),
(3, 'CN=Carla Jensen,OU=Users,DC=corp,DC=example,DC=com'), (4, 'CN=David Okafor,OU=Users,DC=corp,DC=example,DC=com'),
(5, 'CN=Emma Schulz,OU=Users,DC=corp,DC=example,DC=com'), (6, 'CN=Farid Haddad,OU=Users,DC=corp,DC=example,DC=com'),
(7, 'CN=Grace Liu,OU=Users,DC=corp,DC=example,DC=com'), (8, 'CN=Hugo Moreau,OU=Users,DC=corp,DC=example,DC=com'),
(9, 'CN=Help Desk,OU=Response Groups,DC=corp,DC=example,DC=com'), (10, 'CN=Sales Line,OU=Response Groups,DC=corp,DC=example,DC=com');
