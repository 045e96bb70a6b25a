-- Example input of 009_ColumnsToRows (./run.sh start ColumnsToRows loads it after schema.sql):
-- 1001 gives two rows (groups 1 and 2), 1002 one row whose Info {..} fills Color and Size,
-- 1003 is flagged already and is left alone.
DELETE FROM LPS_RowTable;
DELETE FROM LPS_ColumnTable;
INSERT INTO LPS_ColumnTable (OrderNo, Customer, Info, `Name 1`, `Qty 1`, `Name 2`, `Qty 2`, Flag) VALUES
  (1001, 'Smith', NULL, 'Paper', 5, 'Toner', 2, '0'),
  (1002, 'Jones', '{"Color": "red", "Size": "L"}', 'Stapler', 1, NULL, NULL, '0'),
  (1003, 'Brown', NULL, 'Folder', 9, NULL, NULL, '1');
