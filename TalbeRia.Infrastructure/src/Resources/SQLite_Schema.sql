-- The custom supplies database (Properties.Resources.SQLite_Schema): the tables CustomSuppliesDB
-- (src/DataAccess/CustomSuppliesDB.cs) maps. CustomSuppliesSQLiteManager runs this script once,
-- when it creates the file. Colour, orientation and sensor type ids refer to the catalogue
-- (TalbeRiaLibrary.v2.db); graphic ids of custom supplies start at 10000.
CREATE TABLE SupplyGraphics (
    Id INTEGER PRIMARY KEY,
    Graphic BLOB NOT NULL);

CREATE TABLE Colors (
    Id INTEGER PRIMARY KEY,
    Name TEXT NULL,
    Code TEXT NULL,
    GraphicId INTEGER NULL REFERENCES SupplyGraphics (Id));

CREATE TABLE Supply (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SKU TEXT NOT NULL,
    BaseSKU TEXT NULL,
    Name TEXT NULL,
    CategoryID INTEGER NOT NULL,
    OptionID INTEGER NULL,
    BackgroundColorID INTEGER NOT NULL,
    BackgroundGraphicID INTEGER NULL REFERENCES SupplyGraphics (Id),
    SensorTypeID INTEGER NULL,
    DefaultOrientationID INTEGER NULL,
    AlternateOrientationID INTEGER NULL,
    LabelWidth REAL NULL,
    RollWidth REAL NULL,
    LabelLength REAL NULL,
    DashSPOption INTEGER NOT NULL DEFAULT 0,
    DashSPSKU TEXT NULL,
    DashCOption INTEGER NOT NULL DEFAULT 0,
    DashCOnly INTEGER NOT NULL DEFAULT 0,
    DashCSKU TEXT NULL,
    DoubleDashSKU TEXT NULL,
    HeaderFooterColorID INTEGER NULL);
