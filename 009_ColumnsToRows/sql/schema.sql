-- The two tables of 009_ColumnsToRows (MariaDB; ./run.sh start ColumnsToRows loads it into the
-- database `columnstorows`). The column table holds one order per row, its items in numbered
-- column groups ("Name 1", "Qty 1", "Name 2", ...); unnumbered columns go into every row made.
-- It needs a primary key, so the command builder can make the update that sets Flag.
CREATE TABLE IF NOT EXISTS LPS_ColumnTable (
  OrderNo INT NOT NULL PRIMARY KEY,
  Customer VARCHAR(50),
  Info VARCHAR(200),
  `Name 1` VARCHAR(50), `Qty 1` INT,
  `Name 2` VARCHAR(50), `Qty 2` INT,
  `Name 3` VARCHAR(50), `Qty 3` INT,
  Flag VARCHAR(1) NOT NULL DEFAULT '0'
);

-- One row per item; RowId is left to the database.
CREATE TABLE IF NOT EXISTS LPS_RowTable (
  RowId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  OrderNo INT,
  Customer VARCHAR(50),
  Info VARCHAR(200),
  Color VARCHAR(20),
  Size VARCHAR(20),
  Name VARCHAR(50),
  Qty INT,
  Flag VARCHAR(1)
);
