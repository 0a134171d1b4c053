/*
 * Checks the quote-mapping calls of MIRENO.Service against the SQLite file at Db. It covers a
 * mapping for an NgEcat project id being inserted and then replaced, a legacy mapping found and
 * removed by project name, and the exception raised when the database file is absent. xUnit builds
 * a new instance for each test, so Dispose runs after every test and deletes the QuoteMapper rows
 * of both test project ids. This keeps runs independent of one another.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Mireno.Common;
using Xunit;

public class MappingTests : IDisposable
{
    // The file MirenoDBCls opens: under Mono a file in /usr named "share\DB\PMTDB.db".
    static readonly string Db = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\DB\\PMTDB.db";
    const string NgProject = "mireno-tests-ng-project", LegacyName = "mireno-tests legacy project";
    /// <summary>
    /// The legacy test stores its row under this id, derived from the project name, and Dispose
    /// deletes by it.
    /// </summary>
    static readonly string LegacyProject = Utility.GetGuid(LegacyName).ToString();

    public void Dispose()
    {
        // FailIfMissing=True makes Open throw instead of creating an empty database when the file
        // is gone.
        using (var con = new SQLiteConnection("Data Source=" + Db + ";FailIfMissing=True"))
        using (var com = new SQLiteCommand("delete from QuoteMapper where ProjectId in (@a, @b)", con))
        {
            con.Open();
            com.Parameters.AddWithValue("@a", NgProject);
            com.Parameters.AddWithValue("@b", LegacyProject);
            com.ExecuteNonQuery();
        }
    }

    [Fact]
    public void QuoteMappingUpdate_inserts_then_replaces_the_project_row()
    {
        var service = new MIRENO.Service(true);
        service.QuoteMappingUpdate("HP-1", "mireno-tests-q1", NgProject, true, "Quote 1", "Project");
        // A second call for the same project with another quote leaves one row, now holding q2, so
        // q1 no longer counts as mapped.
        service.QuoteMappingUpdate("HP-1", "mireno-tests-q2", NgProject, true, "Quote 2", "Project");

        // With Service(true) the lookup goes by project id, so the name argument does not matter.
        // The legacy test below passes "ignored" for the id and looks up by name instead.
        var mapping = service.GetQuoteMappingByProjectId(NgProject, "ignored");
        Assert.Equal(("HP-1", "mireno-tests-q2", "Quote 2", false), (mapping.HybrisProjectId, mapping.HybrisQuoteId, mapping.QuoteName, mapping.IsLegacyEcat));
        Assert.True(service.IsProjectMappedQ(NgProject, "ignored"));
        Assert.True(service.IsQuoteMappedQ("mireno-tests-q2"));
        Assert.False(service.IsQuoteMappedQ("mireno-tests-q1"));
    }

    [Fact]
    public void Legacy_mapping_is_found_and_removed_by_project_name()
    {
        var service = new MIRENO.Service(false);
        service.QuoteMappingUpdate("HP-2", "mireno-tests-q3", LegacyProject, true, "Quote 3", LegacyName);
        Assert.Equal("mireno-tests-q3", service.GetQuoteMappingByProjectId("ignored", LegacyName).HybrisQuoteId);

        service.RemoveQuoteMapping("mireno-tests-q3", "ignored", LegacyName);
        Assert.False(service.IsProjectMappedQ("ignored", LegacyName));
        Assert.False(service.IsQuoteMappedQ("mireno-tests-q3"));
        Assert.Null(service.GetQuoteMappingByProjectId("ignored", LegacyName).ProjectId);
    }

    [Fact]
    public void Missing_database_ends_in_MirenoDbException()
    {
        var aside = Db + ".mireno-tests";
        // File.Move throws if the database is not there. This assembly disables test
        // parallelization, so no other test sees the file missing while it is moved aside, and
        // finally puts it back.
        File.Move(Db, aside);
        try
        {
            var ex = Assert.Throws<MirenoDbException>(() => new MIRENO.Service(true).IsQuoteMappedQ("mireno-tests-q1"));
            // StartsWith, since the message may carry more text after this prefix.
            Assert.StartsWith("Error in making MIRENO DB Call for IsQuoteMapped() method.", ex.Message);
        }
        finally
        {
            File.Move(aside, Db);
        }
    }
}
