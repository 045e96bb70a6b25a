-- Example data for the coversheet binding source: database coversheet on the local MariaDB.
CREATE TABLE IF NOT EXISTS customers (Id INT PRIMARY KEY, Name VARCHAR(50), City VARCHAR(50));
REPLACE INTO customers VALUES (1, 'Ada Lovelace', 'London'), (2, 'Grace Hopper', 'Arlington'), (3, 'Alan Turing', 'London');
