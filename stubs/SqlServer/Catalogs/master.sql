-- Stand-in for SQL Server: catalog master — the databases of this server (information_schema.tables lists this table).

CREATE TABLE sysdatabases (
    name nvarchar(128) COLLATE NOCASE PRIMARY KEY,
    dbid int NOT NULL
);

INSERT INTO sysdatabases VALUES
('master', 1), ('lcsCDR', 5), ('QoEMetrics', 6), ('LcsLog', 7), ('rgsconfig', 8), ('rgsdyn', 9), ('cpsdyn', 10), ('rtcab', 11), ('mgc', 12);
