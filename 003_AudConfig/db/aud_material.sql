-- Schema of the "AUD Material" tables that AudConfig reads and writes, with sample rows.
-- AUDMaterialCategory is created by the code itself.
CREATE TABLE IF NOT EXISTS UDSMAT (
  FIELD_1 VARCHAR(50),
  FIELD_2 VARCHAR(255),
  FIELD_3 VARCHAR(50),
  FIELD_4 VARCHAR(50),
  FIELD_5 VARCHAR(50)
);
CREATE TABLE IF NOT EXISTS UDSAssemblies (
  Assembly VARCHAR(50)
);
CREATE TABLE IF NOT EXISTS UDSAssemblyRelation (
  Parent VARCHAR(50),
  Child VARCHAR(50),
  Quantity INT
);
-- Sample rows, loaded only into empty tables: parts of three categories and one assembly of them.
INSERT INTO UDSMAT SELECT * FROM (
  SELECT 'CBL-1/0' AS FIELD_1, 'Cable 1/0 copper' AS FIELD_2, 'Cable' AS FIELD_3, 'FT' AS FIELD_4, '2.10' AS FIELD_5
  UNION ALL SELECT 'XF-25', 'Transformer 25 kVA', 'Transformer', 'EA', '1200.00'
  UNION ALL SELECT 'POLE-40', 'Wood pole 40 ft', 'Pole', 'EA', '450.00'
  UNION ALL SELECT 'ASM-XF', 'Pole transformer assembly', 'Transformer', 'EA', '0') s
  WHERE NOT EXISTS (SELECT 1 FROM UDSMAT);
INSERT INTO UDSAssemblies SELECT 'ASM-XF' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM UDSAssemblies);
INSERT INTO UDSAssemblyRelation SELECT * FROM (
  SELECT 'ASM-XF' AS Parent, 'XF-25' AS Child, 1 AS Quantity
  UNION ALL SELECT 'ASM-XF', 'POLE-40', 1) s
  WHERE NOT EXISTS (SELECT 1 FROM UDSAssemblyRelation);
