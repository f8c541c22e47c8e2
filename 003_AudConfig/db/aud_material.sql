-- Schema of the "AUD Material" tables that AudConfig reads and writes (no rows).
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
