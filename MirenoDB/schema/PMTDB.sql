-- Schema of PMTDB.db: the mapping of a catalogue project to its commerce quote (MirenoDBCls).
CREATE TABLE IF NOT EXISTS QuoteMapper (
    ProjectId TEXT NOT NULL PRIMARY KEY,
    HybrisProjectId TEXT NOT NULL,
    HybrisQuoteId TEXT NOT NULL,
    IsActive BOOLEAN NOT NULL,
    IsLegacyEcat BOOLEAN NOT NULL,
    QuoteName TEXT,
    ProjectName TEXT
);
