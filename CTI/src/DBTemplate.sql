-- The empty contact database, copied to ctidb.mdb on first use. Make DBTemplate.tpl again with:
--   rm -f DBTemplate.tpl && sqlite3 DBTemplate.tpl < DBTemplate.sql
CREATE TABLE Contacts (
    UniqueId GUID NOT NULL PRIMARY KEY,
    Name TEXT NOT NULL,
    Street TEXT,
    City TEXT,
    ZipCode TEXT,
    Country TEXT,
    -- In +international form, e.g. +420603123456.
    PhoneNumber TEXT NOT NULL
);

-- Saved queries, as Access keeps them.
CREATE TABLE MSysQueries (
    Name TEXT NOT NULL PRIMARY KEY,
    SQL TEXT NOT NULL
);
INSERT INTO MSysQueries (Name, SQL) VALUES ('ListContactsForPhoneNumber',
    'SELECT UniqueId, Name, Street, City, ZipCode, Country FROM Contacts WHERE PhoneNumber = ?');
