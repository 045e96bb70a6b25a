-- 006's example exports: the index records whose full text UpdateText fills in, and the child
-- table that ExportTableRows writes a Table field's rows into.
CREATE TABLE IF NOT EXISTS documents (image VARCHAR(255) PRIMARY KEY, full_text TEXT, pages INT);
CREATE TABLE IF NOT EXISTS invoice_lines (id INT AUTO_INCREMENT PRIMARY KEY, qty VARCHAR(20), item VARCHAR(100), invoice_file VARCHAR(255));
INSERT IGNORE INTO documents (image) VALUES ('sample.tif');
