-- The My Chemicals database (Properties.Resources.MyChemicalsSQLiteSchema): the user's own
-- substances and suppliers, the tables MyChemicalsDb (src/DataAccess/MyChemicalsDb.cs) maps.
-- MyChemicalsSQLiteManager runs this script once, when it creates the file. Product and supplier
-- ids start at 10000; hazard category, statement and language ids refer to GHS.db.
CREATE TABLE Suppliers (
    Id INTEGER PRIMARY KEY,
    Name TEXT NULL,
    Address TEXT NULL,
    Telephone TEXT NULL,
    EmergencyContact TEXT NULL,
    EmergencyTelephone TEXT NULL);

CREATE TABLE Products (
    Id INTEGER PRIMARY KEY,
    CASNumber TEXT NULL,
    Identifier TEXT NULL,
    Name TEXT NULL,
    SupplierId INTEGER NULL,
    SDSRevisionNumber REAL NULL,
    SDSRevisionDate INTEGER NULL,
    SDSCreationDate INTEGER NULL,
    SDSDocument TEXT NULL);

CREATE TABLE ProductHazardCategories (
    ProductID INTEGER NOT NULL,
    HazardCategoryID INTEGER NOT NULL);

CREATE TABLE ProductHazardStatements (
    ProductID INTEGER NOT NULL,
    HazardStatementID INTEGER NOT NULL);

CREATE TABLE ProductPrecautionaryStatements (
    ProductID INTEGER NOT NULL,
    PrecautionaryStatementID INTEGER NOT NULL);

-- LanguageID NULL: the text is used for every language.
CREATE TABLE ProductPrecautionaryStatementTexts (
    ProductID INTEGER NOT NULL,
    PrecautionaryStatementID INTEGER NOT NULL,
    LanguageID INTEGER NULL,
    PlaceholderIndex INTEGER NOT NULL,
    Text TEXT NULL);
