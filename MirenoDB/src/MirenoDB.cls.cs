/*
 * Reads and writes rows of a QuoteMapper table in one SQLite file, linking a project id to a
 * Hybris project id and quote id. Each public method opens its own connection from the shared
 * connection string, runs one parameterized statement from Query, then closes it, so calls share
 * no open state and need no order. Any exception, including a missing database file, is rethrown
 * as MirenoDbException. Lookups and checks see only rows with IsActive = 1; removal clears that
 * flag instead of deleting the row.
 */
using System.Data.SQLite;
using Mireno.Common;

namespace MirenoDB
{
    public class MirenoDBCls
    {
        /// <summary>
        /// Set once in the constructor and read by every method to open a fresh connection.
        /// </summary>
        private string ConnStr;

        /// <summary>
        /// Static, so every instance uses the same file. It is built with backslash separators,
        /// e.g. a CommonApplicationData of C:\ProgramData gives C:\ProgramData\DB\PMTDB.db.
        /// </summary>
        private static string dbPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\DB\\PMTDB.db";

        public MirenoDBCls()
        {
            // FailIfMissing makes Open throw instead of creating an empty database, so a missing
            // file surfaces as a MirenoDbException from every method rather than as "no rows".
            this.ConnStr = "Data Source=" + dbPath + ";Version=3;FailIfMissing=True; Foreign Keys=True;Enlist=False;";
        }

        /// <summary>
        /// Returns one active mapping for the project, or a new QuoteMapper left at its defaults
        /// when no active row matches. Columns are read by position 0 to 6 from select *, so the
        /// table's column order must match the order assigned below.
        /// </summary>
        public Mireno.Common.QuoteMapper GetQuoteMappingByProjectId(string ProjectID)
        {
            QuoteMapper mapper = new QuoteMapper();

            try
            {
                using (var con = new SQLiteConnection(ConnStr))
                {
                    con.Open();

                    using (var com = new SQLiteCommand(Query.GetQuoteMappingByProjectId, con))
                    {
                        com.Parameters.AddWithValue("@ProjectId", ProjectID);

                        using (SQLiteDataReader rd = com.ExecuteReader())
                        {
                            while (rd.Read())
                            {
                                // GetString on columns 0 to 2 throws on NULL, which is rethrown as
                                // MirenoDbException; only QuoteName and ProjectName are null-checked.
                                mapper.ProjectId = rd.GetString(0);
                                mapper.HybrisProjectId = rd.GetString(1);
                                mapper.HybrisQuoteId = rd.GetString(2);
                                mapper.IsActive = rd.GetBoolean(3);
                                mapper.IsLegacyEcat = rd.GetBoolean(4);
                                // The null test uses the column name while the read uses index 5,
                                // so both must refer to the same column; a NULL becomes an empty
                                // string.
                                if(rd["QuoteName"] != System.DBNull.Value)
                                {
                                    mapper.QuoteName = rd.GetString(5);
                                } 
                                else
                                {
                                    mapper.QuoteName = "";
                                }
                                if(rd["ProjectName"] != System.DBNull.Value)
                                {
                                    mapper.ProjectName = rd.GetString(6);
                                }
                                else
                                {
                                    mapper.ProjectName = "";
                                }
                            }
                        }
                    }
                    con.Close();
                }

                // Also reached with zero rows, so callers cannot tell a missing mapping from this
                // default object except by its field values.
                return mapper;
            }
            catch (System.Exception ex)
            {
                // Only the original exception's message text is carried into the new exception.
                throw new MirenoDbException("Error in making MIRENO DB Call for GetQuoteMappingByProjectId() method. " + ex.Message);
            }
        }

        /// <summary>
        /// True when at least one active row has this project id. For example, a count of 2 returns
        /// true, and a count of 0 returns false.
        /// </summary>
        public bool IsProjectMappedQ(string ProjectID)
        {
            int count = 0;
            try
            {
                using (var con = new SQLiteConnection(ConnStr))
                {
                    con.Open();

                    using (var com = new SQLiteCommand(Query.IsProjectMappedQ, con))
                    {
                        com.Parameters.AddWithValue("@ProjectId", ProjectID);

                        // SQLite returns count() as a 64-bit integer, so Convert.ToInt32 narrows
                        // it for the comparison below.
                        count = System.Convert.ToInt32(com.ExecuteScalar());
                    }

                    con.Close();
                }

                if (count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                throw new MirenoDbException("Error in making MIRENO DB Call for IsProjectMapped() method. " + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as IsProjectMappedQ, matching on the Hybris quote id among active rows
        /// only.
        /// </summary>
        public bool IsQuoteMappedQ(string HybrisQuoteId)
        {
            int count = 0;

            try
            {
                using (var con = new SQLiteConnection(ConnStr))
                {
                    con.Open();

                    using (var com = new SQLiteCommand(Query.IsQuoteMappedQ, con))
                    {
                        com.Parameters.AddWithValue("@HybrisQuoteId", HybrisQuoteId);

                        count = System.Convert.ToInt32(com.ExecuteScalar());
                    }

                    con.Close();
                }

                if (count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                throw new MirenoDbException("Error in making MIRENO DB Call for IsQuoteMapped() method. " + ex.Message);
            }
        }

        /// <summary>
        /// Marks the pair inactive rather than deleting it. Rows must match both ids and still be
        /// active; when nothing matches, the update changes no rows and raises no error, because
        /// the affected-row count is ignored.
        /// </summary>
        public void RemoveQuoteMapping(string HybrisQuoteId, string ProjectId)
        {
            try
            {
                using (var con = new SQLiteConnection(ConnStr))
                {
                    con.Open();

                    using (var com = new SQLiteCommand(Query.RemoveQuoteMapping, con))
                    {
                        com.Parameters.AddWithValue("@HybrisQuoteId", HybrisQuoteId);
                        com.Parameters.AddWithValue("@ProjectId", ProjectId);
                        com.ExecuteNonQuery();
                    }

                    con.Close();
                }
            }
            catch (System.Exception ex)
            {
                throw new MirenoDbException("Error in making MIRENO DB Call for RemoveQuoteMapping() method. " + ex.Message);
            }
        }

        /// <summary>
        /// Writes a whole row through insert or replace. SQLite replaces an existing row only when
        /// the insert conflicts with a unique or primary key constraint, so whether this updates or
        /// adds depends on the table's keys. Passing IsActive false stores a row that the lookups
        /// above ignore.
        /// </summary>
        public void QuoteMappingUpdate(string HybrisProjectId, string HybrisQuoteId, string ProjectId, bool IsActive, bool IsLegacyEcat, string QuoteName, string ProjectName)
        {
            try
            {
                using (var con = new SQLiteConnection(ConnStr))
                {
                    con.Open();

                    using (var com = new SQLiteCommand(con))
                    {
                        com.CommandText = Query.QuoteMappingUpdate;

                        // Parameters bind by name, so the order of these calls does not have to
                        // follow the column order in the SQL.
                        com.Parameters.AddWithValue("@ProjectId", ProjectId);
                        com.Parameters.AddWithValue("@HybrisProjectId", HybrisProjectId);
                        com.Parameters.AddWithValue("@HybrisQuoteId", HybrisQuoteId);
                        com.Parameters.AddWithValue("@IsActive", IsActive);
                        com.Parameters.AddWithValue("@IsLegacyEcat", IsLegacyEcat);
                        com.Parameters.AddWithValue("@QuoteName", QuoteName);
                        com.Parameters.AddWithValue("@ProjectName", ProjectName);

                        com.ExecuteNonQuery();
                    }
                    con.Close();
                }
            }
            catch (System.Exception ex)
            {
                throw new MirenoDbException("Error in making MIRENO DB Call for QuoteMappingUpdate() method. " + ex.Message);
            }
        }
    }

    internal static class Query
    {
        /// <summary>
        /// With no ORDER BY, SQLite does not define which row is returned when several active rows
        /// share a project id.
        /// </summary>
        internal const string GetQuoteMappingByProjectId = "select * from  QuoteMapper where ProjectId=@ProjectId And IsActive=1 LIMIT 1";

        internal const string IsProjectMappedQ = "select count(ProjectID) from QuoteMapper where ProjectId=@ProjectId And IsActive=1";

        internal const string IsQuoteMappedQ = "select count(HybrisQuoteId) from  QuoteMapper where HybrisQuoteId=@HybrisQuoteId And IsActive=1";

        /// <summary>
        /// The IsActive=1 condition leaves already inactive rows untouched.
        /// </summary>
        internal const string RemoveQuoteMapping = "Update QuoteMapper set IsActive =0  where HybrisQuoteId=@HybrisQuoteId  And ProjectId=@ProjectId And IsActive=1";

        internal const string QuoteMappingUpdate = @"insert or replace into QuoteMapper(ProjectId, HybrisProjectId, HybrisQuoteId, IsActive, IsLegacyEcat ,QuoteName, ProjectName)values(@ProjectId,@HybrisProjectId,@HybrisQuoteId ,@IsActive ,@IsLegacyEcat,@QuoteName,@ProjectName);";
    }
}
