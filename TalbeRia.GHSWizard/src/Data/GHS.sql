-- GHS.db: the stock GHS reference data that GhsDb (src/DataAccess/GhsDb.cs) maps: languages,
-- hazard classes and categories, signal words, hazard and precautionary statements with their
-- texts, pictograms, stock suppliers and products, and the label templates per supply.
-- Table and column names are the mapping's table ids and Member names. Stock ids stay below
-- 10000; the user's own products and suppliers live in the My Chemicals database.
-- The .db beside this file is built from it: sqlite3 GHS.db < GHS.sql
PRAGMA page_size = 1024;

CREATE TABLE Languages (
    Id INTEGER PRIMARY KEY,
    Code TEXT NOT NULL UNIQUE,
    Name TEXT NOT NULL);

CREATE TABLE HazardClasses (
    Id INTEGER PRIMARY KEY,
    HazardClassCode TEXT NOT NULL);

CREATE TABLE HazardClassTexts (
    Id INTEGER PRIMARY KEY,
    HazardClassId INTEGER NOT NULL REFERENCES HazardClasses (Id),
    LanguageId INTEGER NOT NULL REFERENCES Languages (Id),
    HazardClassName TEXT NOT NULL,
    HazardClassFamily TEXT NULL,
    UNIQUE (HazardClassId, LanguageId));

CREATE TABLE SignalWords (
    Id INTEGER PRIMARY KEY,
    Precedence INTEGER NOT NULL);

CREATE TABLE SignalWordTexts (
    Id INTEGER PRIMARY KEY,
    SignalWordId INTEGER NOT NULL REFERENCES SignalWords (Id),
    LanguageId INTEGER NOT NULL REFERENCES Languages (Id),
    SignalWord TEXT NOT NULL,
    UNIQUE (SignalWordId, LanguageId));

CREATE TABLE HazardStatements (
    Id INTEGER PRIMARY KEY,
    Code TEXT NOT NULL UNIQUE);

CREATE TABLE HazardStatementTexts (
    Id INTEGER PRIMARY KEY,
    HazardStatementID INTEGER NOT NULL REFERENCES HazardStatements (Id),
    LanguageId INTEGER NOT NULL REFERENCES Languages (Id),
    Text TEXT NOT NULL,
    UNIQUE (HazardStatementID, LanguageId));

-- NeedsAdditionalText 1: the text holds "<!>" placeholders (Strings.BlankSpace) that each
-- product fills in (ProductPrecautionaryStatementText).
CREATE TABLE PrecautionaryStatements (
    Id INTEGER PRIMARY KEY,
    Code TEXT NOT NULL UNIQUE,
    NeedsAdditionalText INTEGER NOT NULL DEFAULT 0);

CREATE TABLE PrecautionaryStatementTexts (
    Id INTEGER PRIMARY KEY,
    PrecautionaryStatementID INTEGER NOT NULL REFERENCES PrecautionaryStatements (Id),
    LanguageId INTEGER NOT NULL REFERENCES Languages (Id),
    Text TEXT NOT NULL,
    UNIQUE (PrecautionaryStatementID, LanguageId));

-- SymbolId is the id of the pictogram's symbol in the supplies database (TalbeRiaLibrary.v2.db,
-- symbols 1 to 9 are GHS01 to GHS09). DisplaySymbol (SVG) is left empty: the label and the
-- views use that symbol. The preferred size scales the supply's pictogram size; the position
-- (0.5, 0.5) is the centre of the slot.
CREATE TABLE Pictograms (
    Id INTEGER PRIMARY KEY,
    SymbolId INTEGER NOT NULL,
    DisplaySymbol TEXT NULL,
    PreferredWidth REAL NULL,
    PreferredHeight REAL NULL,
    PreferredPositionX REAL NULL,
    PreferredPositionY REAL NULL);

CREATE TABLE HazardCategories (
    Id INTEGER PRIMARY KEY,
    HazardClassId INTEGER NOT NULL REFERENCES HazardClasses (Id),
    SignalWordId INTEGER NULL REFERENCES SignalWords (Id),
    HazardStatementId INTEGER NULL REFERENCES HazardStatements (Id));

CREATE TABLE HazardCategoryTexts (
    Id INTEGER PRIMARY KEY,
    HazardCategoryId INTEGER NOT NULL REFERENCES HazardCategories (Id),
    LanguageId INTEGER NOT NULL REFERENCES Languages (Id),
    HazardCategoryName TEXT NOT NULL,
    UNIQUE (HazardCategoryId, LanguageId));

-- HazardSymbolId is a Pictograms.Id.
CREATE TABLE HazardCategorySymbols (
    Id INTEGER PRIMARY KEY,
    HazardCategoryId INTEGER NOT NULL REFERENCES HazardCategories (Id),
    HazardSymbolId INTEGER NOT NULL REFERENCES Pictograms (Id));

CREATE TABLE Suppliers (
    Id INTEGER PRIMARY KEY,
    Name TEXT NULL,
    Address TEXT NULL,
    Telephone TEXT NULL,
    EmergencyContact TEXT NULL,
    EmergencyTelephone TEXT NULL);

-- CASNumber is written "a-b-c". SDS dates are FILETIME values (DateTime.ToFileTime).
CREATE TABLE Products (
    Id INTEGER PRIMARY KEY,
    CASNumber TEXT NULL,
    Identifier TEXT NULL,
    Name TEXT NULL,
    SupplierId INTEGER NULL REFERENCES Suppliers (Id),
    SDSRevisionNumber REAL NULL,
    SDSRevisionDate INTEGER NULL,
    SDSCreationDate INTEGER NULL,
    SDSDocument TEXT NULL);

CREATE TABLE ProductHazardCategories (
    ProductID INTEGER NOT NULL REFERENCES Products (Id),
    HazardCategoryID INTEGER NOT NULL REFERENCES HazardCategories (Id));

CREATE TABLE ProductHazardStatement (
    ProductID INTEGER NOT NULL REFERENCES Products (Id),
    HazardStatementID INTEGER NOT NULL REFERENCES HazardStatements (Id));

CREATE TABLE ProductPrecautionaryStatement (
    ProductID INTEGER NOT NULL REFERENCES Products (Id),
    PrecautionaryStatementID INTEGER NOT NULL REFERENCES PrecautionaryStatements (Id));

-- LanguageID NULL: the text is used for every language. PlaceholderIndex counts the statement's
-- placeholders from 0.
CREATE TABLE ProductPrecautionaryStatementText (
    ProductID INTEGER NOT NULL REFERENCES Products (Id),
    PrecautionaryStatementID INTEGER NOT NULL REFERENCES PrecautionaryStatements (Id),
    LanguageID INTEGER NULL REFERENCES Languages (Id),
    PlaceholderIndex INTEGER NOT NULL,
    Text TEXT NULL);

-- Template is a saved label (the format LabelManagementService.CreateFromText reads): the root
-- names the ribbon, the label length and the title; text items bound to the fields
-- substance_name, product_id, signal_word, cas_number, hazard_statements,
-- precautionary_statements, supplier_name, supplier_phone and supplier_address get the product's
-- values (LabelLinker).
CREATE TABLE GhsTemplates (
    Id INTEGER PRIMARY KEY,
    Template TEXT NOT NULL);

-- One row per supply and orientation that a template fits. SupplySKU and SupplyOrientationId
-- refer to the supplies database. Sizes and centres ("x,y") are in inches on the label.
-- TemplateDiamondCount is the number of pictogram slots of a roll.
CREATE TABLE GhsSupplyTemplates (
    Id INTEGER PRIMARY KEY,
    SupplySKU TEXT NOT NULL,
    SupplyOrientationId INTEGER NOT NULL,
    TemplateId INTEGER NOT NULL REFERENCES GhsTemplates (Id),
    TemplateDiamondCount INTEGER NULL,
    PictogramBorder INTEGER NULL,
    PictogramSize REAL NULL,
    Pictogram1Center TEXT NULL,
    Pictogram2Center TEXT NULL,
    Pictogram3Center TEXT NULL,
    Pictogram4Center TEXT NULL,
    Pictogram5Center TEXT NULL);

-- Exactly one language with the code "EN" (the default language).
INSERT INTO Languages (Id, Code, Name) VALUES
    (1, 'EN', 'English');

INSERT INTO HazardClasses (Id, HazardClassCode) VALUES
    (1, 'Flam. Liq.'),
    (2, 'Acute Tox.'),
    (3, 'Skin Corr.'),
    (4, 'Eye Dam.'),
    (5, 'STOT SE'),
    (6, 'Aquatic Acute'),
    (7, 'Aquatic Chronic'),
    (8, 'Press. Gas'),
    (9, 'Carc.');

INSERT INTO HazardClassTexts (Id, HazardClassId, LanguageId, HazardClassName, HazardClassFamily) VALUES
    (1, 1, 1, 'Flammable liquids', 'Physical hazards'),
    (2, 2, 1, 'Acute toxicity (oral)', 'Health hazards'),
    (3, 3, 1, 'Skin corrosion/irritation', 'Health hazards'),
    (4, 4, 1, 'Serious eye damage/eye irritation', 'Health hazards'),
    (5, 5, 1, 'Specific target organ toxicity, single exposure', 'Health hazards'),
    (6, 6, 1, 'Hazardous to the aquatic environment, acute', 'Environmental hazards'),
    (7, 7, 1, 'Hazardous to the aquatic environment, long-term', 'Environmental hazards'),
    (8, 8, 1, 'Gases under pressure', 'Physical hazards'),
    (9, 9, 1, 'Carcinogenicity', 'Health hazards');

-- The signal word of highest precedence goes on the label.
INSERT INTO SignalWords (Id, Precedence) VALUES
    (1, 2),
    (2, 1);

INSERT INTO SignalWordTexts (Id, SignalWordId, LanguageId, SignalWord) VALUES
    (1, 1, 1, 'Danger'),
    (2, 2, 1, 'Warning');

INSERT INTO HazardStatements (Id, Code) VALUES
    (1, 'H225'),
    (2, 'H226'),
    (3, 'H280'),
    (4, 'H301'),
    (5, 'H302'),
    (6, 'H314'),
    (7, 'H315'),
    (8, 'H318'),
    (9, 'H319'),
    (10, 'H336'),
    (11, 'H350'),
    (12, 'H370'),
    (13, 'H400'),
    (14, 'H411');

INSERT INTO HazardStatementTexts (Id, HazardStatementID, LanguageId, Text) VALUES
    (1, 1, 1, 'Highly flammable liquid and vapour.'),
    (2, 2, 1, 'Flammable liquid and vapour.'),
    (3, 3, 1, 'Contains gas under pressure; may explode if heated.'),
    (4, 4, 1, 'Toxic if swallowed.'),
    (5, 5, 1, 'Harmful if swallowed.'),
    (6, 6, 1, 'Causes severe skin burns and eye damage.'),
    (7, 7, 1, 'Causes skin irritation.'),
    (8, 8, 1, 'Causes serious eye damage.'),
    (9, 9, 1, 'Causes serious eye irritation.'),
    (10, 10, 1, 'May cause drowsiness or dizziness.'),
    (11, 11, 1, 'May cause cancer.'),
    (12, 12, 1, 'Causes damage to organs.'),
    (13, 13, 1, 'Very toxic to aquatic life.'),
    (14, 14, 1, 'Toxic to aquatic life with long lasting effects.');

-- Combined codes (P301+P310) hold the text of each part, so the label can set the parts apart.
INSERT INTO PrecautionaryStatements (Id, Code, NeedsAdditionalText) VALUES
    (1, 'P210', 0),
    (2, 'P233', 0),
    (3, 'P260', 0),
    (4, 'P261', 0),
    (5, 'P264', 0),
    (6, 'P270', 0),
    (7, 'P271', 0),
    (8, 'P273', 0),
    (9, 'P280', 0),
    (10, 'P301+P310', 0),
    (11, 'P305+P351+P338', 0),
    (12, 'P310', 0),
    (13, 'P312', 0),
    (14, 'P403+P233', 0),
    (15, 'P405', 0),
    (16, 'P501', 1),
    (17, 'P370+P378', 1);

INSERT INTO PrecautionaryStatementTexts (Id, PrecautionaryStatementID, LanguageId, Text) VALUES
    (1, 1, 1, 'Keep away from heat, hot surfaces, sparks, open flames and other ignition sources. No smoking.'),
    (2, 2, 1, 'Keep container tightly closed.'),
    (3, 3, 1, 'Do not breathe dust/fume/gas/mist/vapours/spray.'),
    (4, 4, 1, 'Avoid breathing dust/fume/gas/mist/vapours/spray.'),
    (5, 5, 1, 'Wash hands thoroughly after handling.'),
    (6, 6, 1, 'Do not eat, drink or smoke when using this product.'),
    (7, 7, 1, 'Use only outdoors or in a well-ventilated area.'),
    (8, 8, 1, 'Avoid release to the environment.'),
    (9, 9, 1, 'Wear protective gloves/protective clothing/eye protection/face protection.'),
    (10, 10, 1, 'IF SWALLOWED: Immediately call a POISON CENTER or doctor.'),
    (11, 11, 1, 'IF IN EYES: Rinse cautiously with water for several minutes. Remove contact lenses, if present and easy to do. Continue rinsing.'),
    (12, 12, 1, 'Immediately call a POISON CENTER or doctor.'),
    (13, 13, 1, 'Call a POISON CENTER or doctor if you feel unwell.'),
    (14, 14, 1, 'Store in a well-ventilated place. Keep container tightly closed.'),
    (15, 15, 1, 'Store locked up.'),
    (16, 16, 1, 'Dispose of contents/container to <!>.'),
    (17, 17, 1, 'In case of fire: Use <!> to extinguish.');

INSERT INTO Pictograms (Id, SymbolId, DisplaySymbol, PreferredWidth, PreferredHeight, PreferredPositionX, PreferredPositionY) VALUES
    (1, 1, NULL, 1.0, 1.0, 0.5, 0.5),
    (2, 2, NULL, 1.0, 1.0, 0.5, 0.5),
    (3, 3, NULL, 1.0, 1.0, 0.5, 0.5),
    (4, 4, NULL, 1.0, 1.0, 0.5, 0.5),
    (5, 5, NULL, 1.0, 1.0, 0.5, 0.5),
    (6, 6, NULL, 1.0, 1.0, 0.5, 0.5),
    (7, 7, NULL, 1.0, 1.0, 0.5, 0.5),
    (8, 8, NULL, 1.0, 1.0, 0.5, 0.5),
    (9, 9, NULL, 1.0, 1.0, 0.5, 0.5);

INSERT INTO HazardCategories (Id, HazardClassId, SignalWordId, HazardStatementId) VALUES
    (1, 1, 1, 1),
    (2, 1, 2, 2),
    (3, 2, 1, 4),
    (4, 2, 2, 5),
    (5, 3, 1, 6),
    (6, 3, 2, 7),
    (7, 4, 1, 8),
    (8, 4, 2, 9),
    (9, 5, 2, 10),
    (10, 5, 1, 12),
    (11, 6, 2, 13),
    (12, 7, NULL, 14),
    (13, 8, 2, 3),
    (14, 9, 1, 11);

INSERT INTO HazardCategoryTexts (Id, HazardCategoryId, LanguageId, HazardCategoryName) VALUES
    (1, 1, 1, 'Flammable liquid, category 2'),
    (2, 2, 1, 'Flammable liquid, category 3'),
    (3, 3, 1, 'Acute toxicity (oral), category 3'),
    (4, 4, 1, 'Acute toxicity (oral), category 4'),
    (5, 5, 1, 'Skin corrosion, category 1'),
    (6, 6, 1, 'Skin irritation, category 2'),
    (7, 7, 1, 'Serious eye damage, category 1'),
    (8, 8, 1, 'Eye irritation, category 2'),
    (9, 9, 1, 'Specific target organ toxicity (single exposure), category 3'),
    (10, 10, 1, 'Specific target organ toxicity (single exposure), category 1'),
    (11, 11, 1, 'Aquatic acute, category 1'),
    (12, 12, 1, 'Aquatic chronic, category 2'),
    (13, 13, 1, 'Compressed gas'),
    (14, 14, 1, 'Carcinogenicity, category 1A');

-- Pictograms: 1 GHS01 explosive, 2 GHS02 flame, 3 GHS03 flame over circle, 4 GHS04 gas cylinder,
-- 5 GHS05 corrosion, 6 GHS06 skull, 7 GHS07 exclamation mark, 8 GHS08 health hazard,
-- 9 GHS09 environment.
INSERT INTO HazardCategorySymbols (Id, HazardCategoryId, HazardSymbolId) VALUES
    (1, 1, 2),
    (2, 2, 2),
    (3, 3, 6),
    (4, 4, 7),
    (5, 5, 5),
    (6, 6, 7),
    (7, 7, 5),
    (8, 8, 7),
    (9, 9, 7),
    (10, 10, 8),
    (11, 11, 9),
    (12, 12, 9),
    (13, 13, 4),
    (14, 14, 8);

INSERT INTO Suppliers (Id, Name, Address, Telephone, EmergencyContact, EmergencyTelephone) VALUES
    (1, 'Northfield Chemicals Ltd', '12 Mill Lane, Leeds LS1 4AB, United Kingdom', '+44 113 496 0000', 'Emergency desk (24 h)', '+44 113 496 0999'),
    (2, 'Riverside Laboratory Supplies', '400 Harbor Road, Springfield, USA', '+1 555 0100', 'Product safety', '+1 555 0199');

INSERT INTO Products (Id, CASNumber, Identifier, Name, SupplierId, SDSRevisionNumber, SDSRevisionDate, SDSCreationDate, SDSDocument) VALUES
    (1, '67-64-1', 'ACE-100', 'Acetone', 1, NULL, NULL, NULL, NULL),
    (2, '64-17-5', 'ETH-200', 'Ethanol', 1, NULL, NULL, NULL, NULL),
    (3, '1310-73-2', 'SOD-300', 'Sodium hydroxide', 2, NULL, NULL, NULL, NULL),
    (4, '67-56-1', 'MET-400', 'Methanol', 2, NULL, NULL, NULL, NULL),
    (5, '7727-37-9', 'NIT-500', 'Nitrogen, compressed', 1, NULL, NULL, NULL, NULL);

INSERT INTO ProductHazardCategories (ProductID, HazardCategoryID) VALUES
    (1, 1), (1, 8), (1, 9),
    (2, 1), (2, 8),
    (3, 5),
    (4, 1), (4, 3), (4, 10),
    (5, 13);

INSERT INTO ProductHazardStatement (ProductID, HazardStatementID) VALUES
    (1, 1), (1, 9), (1, 10),
    (2, 1), (2, 9),
    (3, 6),
    (4, 1), (4, 4), (4, 12),
    (5, 3);

INSERT INTO ProductPrecautionaryStatement (ProductID, PrecautionaryStatementID) VALUES
    (1, 1), (1, 2), (1, 4), (1, 11), (1, 14), (1, 16),
    (2, 1), (2, 2), (2, 9), (2, 11), (2, 14),
    (3, 3), (3, 9), (3, 10), (3, 11), (3, 15), (3, 16),
    (4, 1), (4, 3), (4, 6), (4, 9), (4, 10), (4, 17);

INSERT INTO ProductPrecautionaryStatementText (ProductID, PrecautionaryStatementID, LanguageID, PlaceholderIndex, Text) VALUES
    (1, 16, NULL, 0, 'an approved waste disposal plant'),
    (3, 16, NULL, 0, 'a licensed chemical waste contractor'),
    (4, 17, NULL, 0, 'alcohol-resistant foam');

-- Signal word and name, product id and CAS number, the statements, and the supplier below the
-- four pictogram slots; text follows the ribbon's colour (written as the label writer writes it).
INSERT INTO GhsTemplates (Id, Template) VALUES
    (1, '<StudioGraph Ribbon="12001" LabelLength="3" MetadataTitle="GHS">
  <StudioLayer name="0">
    <scalableText Position="0.15,1.1" Size="1.6,0.3" ZIndex="0" Text="%signal_word" TextColor="%RIBBON" FontFamily="Arial" />
    <scalableText Position="1.8,1.1" Size="2.05,0.3" ZIndex="1" Text="%substance_name" TextColor="%RIBBON" FontFamily="Arial" />
    <scalableText Position="0.15,1.4" Size="1.6,0.2" ZIndex="2" Text="%product_id" TextColor="%RIBBON" FontFamily="Arial" />
    <scalableText Position="1.8,1.4" Size="2.05,0.2" ZIndex="3" Text="%cas_number" TextColor="%RIBBON" FontFamily="Arial" />
    <paragraph Position="0.15,1.65" Size="3.7,0.45" ZIndex="4" IsTemplate="True">
      <fd>
        <Paragraph TextColor="%RIBBON">
          <Run Text="%hazard_statements" />
        </Paragraph>
      </fd>
    </paragraph>
    <paragraph Position="0.15,2.1" Size="3.7,0.5" ZIndex="5" IsTemplate="True">
      <fd>
        <Paragraph TextColor="%RIBBON">
          <Run Text="%precautionary_statements" />
        </Paragraph>
      </fd>
    </paragraph>
    <scalableText Position="0.15,2.62" Size="1.2,0.2" ZIndex="6" Text="%supplier_name" TextColor="%RIBBON" FontFamily="Arial" />
    <scalableText Position="1.4,2.62" Size="1.5,0.2" ZIndex="7" Text="%supplier_address" TextColor="%RIBBON" FontFamily="Arial" />
    <scalableText Position="2.95,2.62" Size="0.9,0.2" ZIndex="8" Text="%supplier_phone" TextColor="%RIBBON" FontFamily="Arial" />
  </StudioLayer>
</StudioGraph>');

-- The GHS supplies of the catalogue, each with four diamonds across the top of a 4 x 3 inch
-- label: a die-cut label whose diamonds are pre-printed (its option is named "GHS 4 Rauten";
-- GhsSupply reads the diamond count from that name) and a blank 4 inch roll on which the
-- template's diamonds (TemplateDiamondCount) are printed in the ribbon's colour.
INSERT INTO GhsSupplyTemplates (Id, SupplySKU, SupplyOrientationId, TemplateId, TemplateDiamondCount, PictogramBorder, PictogramSize, Pictogram1Center, Pictogram2Center, Pictogram3Center, Pictogram4Center, Pictogram5Center) VALUES
    (1, 'D-4030-GHS4', 1, 1, 4, 2, 0.9, '0.55,0.6', '1.5,0.6', '2.5,0.6', '3.45,0.6', NULL),
    (2, 'C-4000-GHS4', 1, 1, 4, 2, 0.9, '0.55,0.6', '1.5,0.6', '2.5,0.6', '3.45,0.6', NULL);
