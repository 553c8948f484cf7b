-- Stand-in for SQL Server: catalog cpsdyn (Call Park live state) — schema and seed.
-- OrbitState 1 = a call is parked on the orbit; LastUpdate is UTC.

CREATE TABLE Orbits (
    Orbit nvarchar(32) COLLATE NOCASE PRIMARY KEY,
    ParkerID nvarchar(256) COLLATE NOCASE NULL,
    OrbitState int NOT NULL,
    LastUpdate datetime NOT NULL
);

INSERT INTO Orbits VALUES
('*7001', 'alice.martin@example.com', 1, ago(3)),
('*7002', 'david.okafor@example.com', 1, ago(1)),
('*7003', NULL, 0, ago(47)),
('*7004', 'grace.liu@example.com', 1, ago(6)),
('*7005', NULL, 0, ago(130));
