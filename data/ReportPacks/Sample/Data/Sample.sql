-- The sample pack's database. The build runs this script through sqlite3 into
-- bin/ReportPacks/Sample/Data/Sample.mdb, the file the Jet connection string names;
-- .ci/run loads it into the PostgreSQL database "Sample" that stands in for SQL Server.
CREATE TABLE Customers (CustomerID INTEGER PRIMARY KEY, Name TEXT NOT NULL, City TEXT);
CREATE TABLE Orders (OrderID INTEGER PRIMARY KEY, CustomerID INTEGER NOT NULL REFERENCES Customers(CustomerID), OrderDate TEXT, Amount REAL);
INSERT INTO Customers VALUES (1, 'Alfreds', 'Berlin');
INSERT INTO Customers VALUES (2, 'Bottom Dollar', 'Tsawassen');
INSERT INTO Customers VALUES (3, 'Comercio Mineiro', 'Sao Paulo');
INSERT INTO Orders VALUES (10, 1, '2024-01-15', 45.5);
INSERT INTO Orders VALUES (11, 2, '2024-02-03', 120.0);
INSERT INTO Orders VALUES (12, 3, '2024-02-20', 310.25);
INSERT INTO Orders VALUES (13, 1, '2024-03-08', 80.0);
