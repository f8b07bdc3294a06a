-- TalbeRiaLibrary.v2.db: the catalogue of supplies, ribbons, colours, orientations, sensor
-- types, printers and symbols that TalbeRiaDb (src/DataAccess/TalbeRiaDb.cs) maps. Table and
-- column names are the mapping's table ids and Member names; sizes are in inches.
-- The .db beside this file is built from it: sqlite3 TalbeRiaLibrary.v2.db < TalbeRiaLibrary.v2.sql
PRAGMA page_size = 1024;

CREATE TABLE SupplyGraphics (
    Id INTEGER PRIMARY KEY,
    Graphic BLOB NOT NULL);

CREATE TABLE Colors (
    Id INTEGER PRIMARY KEY,
    Code TEXT NOT NULL,
    Name TEXT NOT NULL,
    GraphicId INTEGER NULL REFERENCES SupplyGraphics (Id));

CREATE TABLE SupplyOrientations (
    Id INTEGER PRIMARY KEY,
    Orientation TEXT NOT NULL);

CREATE TABLE SupplySensorTypes (
    Id INTEGER PRIMARY KEY,
    Type TEXT NOT NULL UNIQUE);

CREATE TABLE SupplyOptionTypes (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL);

CREATE TABLE SupplyOptions (
    Id INTEGER PRIMARY KEY,
    TypeID INTEGER NOT NULL REFERENCES SupplyOptionTypes (Id),
    Name TEXT NOT NULL,
    ColorID INTEGER NULL REFERENCES Colors (Id),
    HeaderHeight REAL NULL,
    FooterHeight REAL NULL);

CREATE TABLE SupplyCategories (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL,
    IconID INTEGER NULL REFERENCES SupplyGraphics (Id),
    DefaultOrientationID INTEGER NULL REFERENCES SupplyOrientations (Id),
    AlternateOrientationID INTEGER NULL REFERENCES SupplyOrientations (Id),
    SensorTypeID INTEGER NULL REFERENCES SupplySensorTypes (Id));

CREATE TABLE Supply (
    SKU TEXT NOT NULL UNIQUE,
    BaseSKU TEXT NOT NULL,
    DashCSKU TEXT NULL,
    DashSPSKU TEXT NULL,
    DoubleDashSKU TEXT NULL,
    CategoryID INTEGER NOT NULL REFERENCES SupplyCategories (Id),
    OptionID INTEGER NULL REFERENCES SupplyOptions (Id),
    DefaultOrientationID INTEGER NULL REFERENCES SupplyOrientations (Id),
    AlternateOrientationID INTEGER NULL REFERENCES SupplyOrientations (Id),
    SensorTypeID INTEGER NULL REFERENCES SupplySensorTypes (Id),
    BackgroundColorID INTEGER NOT NULL REFERENCES Colors (Id),
    BackgroundGraphicID INTEGER NULL REFERENCES SupplyGraphics (Id),
    HeaderFooterColorID INTEGER NULL REFERENCES Colors (Id),
    DashCOption INTEGER NOT NULL DEFAULT 0,
    DashCOnly INTEGER NOT NULL DEFAULT 0,
    DashSPOption INTEGER NOT NULL DEFAULT 0,
    LabelWidth REAL NULL,
    LabelLength REAL NULL,
    RollWidth REAL NULL);

CREATE INDEX IX_SUPPLY_CATEGORY ON Supply (CategoryID);

CREATE TABLE Ribbon (
    SKU TEXT PRIMARY KEY,
    ColorID INTEGER NOT NULL REFERENCES Colors (Id),
    Width REAL NOT NULL);

CREATE TABLE PrinterSeries (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL);

CREATE TABLE Printers (
    Id INTEGER PRIMARY KEY,
    SeriesID INTEGER NOT NULL REFERENCES PrinterSeries (Id),
    Driver TEXT NOT NULL UNIQUE COLLATE NOCASE,
    DisplayName TEXT NOT NULL,
    MinPageMediaWidth REAL NOT NULL,
    MaxPageMediaWidth REAL NOT NULL,
    MinPageMediaLength REAL NOT NULL,
    MaxPageMediaLength REAL NOT NULL,
    DefaultPageMediaWidth REAL NOT NULL,
    DefaultPageMediaLength REAL NOT NULL);

CREATE TABLE SymbolCategories (
    Id INTEGER PRIMARY KEY,
    Name TEXT NOT NULL);

CREATE TABLE Symbols (
    Id INTEGER PRIMARY KEY,
    Symbol TEXT NOT NULL,
    Name TEXT NOT NULL,
    CategoryId INTEGER NOT NULL REFERENCES SymbolCategories (Id));

-- A blank 1x1 PNG: the category icon placeholder.
INSERT INTO SupplyGraphics (Id, Graphic) VALUES
    (1, X'89504E470D0A1A0A0000000D4948445200000001000000010802000000907753DE0000000C49444154789C63F8FFFF3F0005FE02FE0DEF46B80000000049454E44AE426082');

-- Codes are read by WPF's ColorConverter. "Black" is the ribbon preselected for a new label,
-- "RESIN" the one preselected when an old template is converted.
INSERT INTO Colors (Id, Code, Name, GraphicId) VALUES
    (1, '#FFFFFFFF', 'White', NULL),
    (2, '#FF000000', 'Black', NULL),
    (3, '#FFC8102E', 'Red', NULL),
    (4, '#FFFF8200', 'Orange', NULL),
    (5, '#FFFFD100', 'Yellow', NULL),
    (6, '#FF009A44', 'Green', NULL),
    (7, '#FF0033A0', 'Blue', NULL),
    (8, '#FF7B4931', 'Brown', NULL),
    (9, '#FF000000', 'RESIN', NULL);

-- Names of System.Printing.PageOrientation; 1 and 2 are the ids the label index writes.
INSERT INTO SupplyOrientations (Id, Orientation) VALUES
    (1, 'Portrait'),
    (2, 'Landscape'),
    (3, 'ReversePortrait'),
    (4, 'ReverseLandscape');

-- C continuous, G gap, M black mark.
INSERT INTO SupplySensorTypes (Id, Type) VALUES
    (1, 'C'),
    (2, 'G'),
    (3, 'M');

INSERT INTO SupplyOptionTypes (Id, Name) VALUES
    (1, 'Header');

INSERT INTO SupplyOptions (Id, TypeID, Name, ColorID, HeaderHeight, FooterHeight) VALUES
    (1, 1, 'Red Header', 3, 0.5, NULL);

-- The pipe wizard takes the one category named 'Pipe'.
INSERT INTO SupplyCategories (Id, Name, IconID, DefaultOrientationID, AlternateOrientationID, SensorTypeID) VALUES
    (1, 'Continuous', 1, 1, 2, 1),
    (2, 'Die-Cut Labels', 1, 1, 2, 2),
    (3, 'Pipe', 1, 2, NULL, 1);

INSERT INTO Supply (SKU, BaseSKU, CategoryID, OptionID, BackgroundColorID, HeaderFooterColorID, LabelWidth, LabelLength) VALUES
    ('C-1000-WH', 'C-1000-WH', 1, NULL, 1, NULL, 1.0, NULL),
    ('C-2000-WH', 'C-2000-WH', 1, NULL, 1, NULL, 2.0, NULL),
    ('C-2000-YL', 'C-2000-YL', 1, NULL, 5, NULL, 2.0, NULL),
    ('C-4000-WH', 'C-4000-WH', 1, NULL, 1, NULL, 4.0, NULL),
    ('D-2010-WH', 'D-2010-WH', 2, NULL, 1, NULL, 2.0, 1.0),
    ('D-4030-WH', 'D-4030-WH', 2, NULL, 1, NULL, 4.0, 3.0),
    ('D-4030-RH', 'D-4030-RH', 2, 1, 1, 3, 4.0, 3.0);

-- Pipe markers: one continuous supply per background colour of the pipe materials and width.
INSERT INTO Supply (SKU, BaseSKU, CategoryID, BackgroundColorID, LabelWidth, LabelLength) VALUES
    ('P-1000-RD', 'P-1000-RD', 3, 3, 1.0, NULL),
    ('P-2000-RD', 'P-2000-RD', 3, 3, 2.0, NULL),
    ('P-4000-RD', 'P-4000-RD', 3, 3, 4.0, NULL),
    ('P-1000-OR', 'P-1000-OR', 3, 4, 1.0, NULL),
    ('P-2000-OR', 'P-2000-OR', 3, 4, 2.0, NULL),
    ('P-4000-OR', 'P-4000-OR', 3, 4, 4.0, NULL),
    ('P-1000-YL', 'P-1000-YL', 3, 5, 1.0, NULL),
    ('P-2000-YL', 'P-2000-YL', 3, 5, 2.0, NULL),
    ('P-4000-YL', 'P-4000-YL', 3, 5, 4.0, NULL),
    ('P-1000-GN', 'P-1000-GN', 3, 6, 1.0, NULL),
    ('P-2000-GN', 'P-2000-GN', 3, 6, 2.0, NULL),
    ('P-4000-GN', 'P-4000-GN', 3, 6, 4.0, NULL),
    ('P-1000-BU', 'P-1000-BU', 3, 7, 1.0, NULL),
    ('P-2000-BU', 'P-2000-BU', 3, 7, 2.0, NULL),
    ('P-4000-BU', 'P-4000-BU', 3, 7, 4.0, NULL),
    ('P-1000-BR', 'P-1000-BR', 3, 8, 1.0, NULL),
    ('P-2000-BR', 'P-2000-BR', 3, 8, 2.0, NULL),
    ('P-4000-BR', 'P-4000-BR', 3, 8, 4.0, NULL);

-- Ammonia pipe markers: die-cut yellow labels whose length the ammonia pipe wizard lays out.
INSERT INTO Supply (SKU, BaseSKU, CategoryID, BackgroundColorID, LabelWidth, LabelLength) VALUES
    ('A-2080-YL', 'A-2080-YL', 2, 5, 2.0, 8.0),
    ('A-4160-YL', 'A-4160-YL', 2, 5, 4.0, 16.0);

-- GHS labels (the GHS wizard's GHS.db names them): die-cut labels with four pre-printed
-- diamonds, whose count the wizard reads from the option name, and a blank roll on which the
-- diamonds are printed.
INSERT INTO SupplyOptionTypes (Id, Name) VALUES
    (2, 'GHS');

INSERT INTO SupplyOptions (Id, TypeID, Name, ColorID, HeaderHeight, FooterHeight) VALUES
    (2, 2, 'GHS 4 Rauten', 3, NULL, NULL),
    (3, 2, 'GHS', NULL, NULL, NULL);

INSERT INTO Supply (SKU, BaseSKU, CategoryID, OptionID, BackgroundColorID, LabelWidth, LabelLength) VALUES
    ('D-4030-GHS4', 'D-4030-GHS4', 2, 2, 1, 4.0, 3.0),
    ('C-4000-GHS4', 'C-4000-GHS4', 1, 3, 1, 4.0, NULL);

-- The generic label assistant starts from supply CD031 and moves between the Gap category
-- 'Universal' and the first Continuous category whose name starts with 'CBL'; every supply
-- there has an option, and 'Label Number' adds the blank header text.
INSERT INTO SupplyOptions (Id, TypeID, Name, ColorID, HeaderHeight, FooterHeight) VALUES
    (4, 1, 'Label Number', NULL, NULL, NULL);

INSERT INTO SupplyCategories (Id, Name, IconID, DefaultOrientationID, AlternateOrientationID, SensorTypeID) VALUES
    (4, 'Universal', 1, 1, 2, 2),
    (5, 'CBL', 1, 1, 2, 1);

INSERT INTO Supply (SKU, BaseSKU, CategoryID, OptionID, BackgroundColorID, LabelWidth, LabelLength) VALUES
    ('CD031', 'CD031', 5, 4, 1, 4.0, NULL),
    ('U-4030-LN', 'U-4030-LN', 4, 4, 1, 4.0, 3.0);

-- 12001 is the ribbon the ammonia pipe wizard asks for by SKU.
INSERT INTO Ribbon (SKU, ColorID, Width) VALUES
    ('12001', 2, 4.33),
    ('12002', 1, 4.33),
    ('12003', 9, 4.33);

-- Driver is the exact Windows driver name of a print queue. Series 1 to 3 are Zebra printers.
INSERT INTO PrinterSeries (Id, Name) VALUES
    (1, 'Zebra'),
    (4, 'Brother International'),
    (5, 'Microsoft');

INSERT INTO Printers (Id, SeriesID, Driver, DisplayName, MinPageMediaWidth, MaxPageMediaWidth, MinPageMediaLength, MaxPageMediaLength, DefaultPageMediaWidth, DefaultPageMediaLength) VALUES
    (1, 1, 'ZDesigner ZD420-203dpi ZPL', 'Zebra ZD420', 0.75, 4.09, 0.25, 39.0, 4.0, 6.0),
    (2, 4, 'Brother QL-820NWB', 'Brother QL-820NWB', 0.47, 2.44, 1.0, 39.0, 2.44, 4.0),
    (3, 5, 'Microsoft Print To PDF', 'Microsoft Print to PDF', 1.0, 17.0, 1.0, 17.0, 8.5, 11.0);

-- Symbols are SVG. The GHS pictograms are blank diamond placeholders under their names.
INSERT INTO SymbolCategories (Id, Name) VALUES
    (1, 'GHS'),
    (2, 'General');

INSERT INTO Symbols (Id, Symbol, Name, CategoryId) VALUES
    (1, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS01', 1),
    (2, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS02', 1),
    (3, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS03', 1),
    (4, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS04', 1),
    (5, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS05', 1),
    (6, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS06', 1),
    (7, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS07', 1),
    (8, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS08', 1),
    (9, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="100" viewBox="0 0 100 100"><path d="M50 3L97 50L50 97L3 50Z" fill="#FFFFFF" stroke="#E00000" stroke-width="6"/></svg>', 'GHS09', 1),
    (10, '<svg xmlns="http://www.w3.org/2000/svg" width="100" height="60" viewBox="0 0 100 60"><path d="M0 20H60V0L100 30L60 60V40H0Z" fill="#000000"/></svg>', 'Arrow', 2);
