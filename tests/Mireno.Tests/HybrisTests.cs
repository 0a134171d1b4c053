using System;
using System.IO;
using System.Threading.Tasks;
using HybrisConnect.Component;
using HybrisConnect.Model;
using Mireno.Common;
using Xunit;

// The services keep their settings, token and back-end flag in static fields, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HybrisTests : IDisposable
{
    // Token.HybrisToken is shared; clearing it makes the next HybrisService fetch a fresh token.
    public void Dispose() => Token.HybrisToken = null;

    [Fact]
    public void Deserialize_reads_xml_and_json()
    {
        var xml = Utility.Deserialize<errorList>(" <errorList><errors><type>InvalidTokenError</type><message>bad</message></errors></errorList>");
        Assert.Equal("InvalidTokenError", xml.errors.type);
        Assert.Equal("bad", xml.errors.message);
        var json = Utility.Deserialize<ForbiddenError>("{\"errors\":[{\"message\":\"no user\"}]}");
        Assert.Equal("no user", Assert.Single(json.errors).message);
    }

    [Fact]
    public void Wrong_client_secret_ends_in_401()
    {
        // The settings are read-only, so the constructor runs in an app domain whose config has another secret.
        var config = Path.GetTempFileName();
        File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
            .Replace("\"mireno-secret\"", "\"wrong-secret\""));
        var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
        var domain = AppDomain.CreateDomain("wrong-secret", null, setup);
        try
        {
            domain.DoCallBack(NewService);
            Assert.Equal(401, domain.GetData("ErrorCode"));
        }
        finally
        {
            AppDomain.Unload(domain);
            File.Delete(config);
        }
    }

    static void NewService()
    {
        try { new HybrisService("mireno-user", "mireno-pass"); }
        catch (HybrisException ex) { AppDomain.CurrentDomain.SetData("ErrorCode", ex.ErrorCode); }
    }

    [Fact]
    public async Task Missing_user_header_ends_in_403()
    {
        var ex = await Assert.ThrowsAsync<HybrisException>(() => new HybrisService("", "mireno-pass").GetQuotes("PRJ-1001"));
        Assert.Equal(403, ex.ErrorCode);
    }

    [Fact]
    public async Task Invalid_token_is_renewed_and_the_call_retried()
    {
        var service = new HybrisService("mireno-user", "mireno-pass");
        Token.HybrisToken = "expired-1";
        Assert.Equal(2, (await service.GetQuotes("PRJ-1001")).quote.Length);
        Assert.NotEqual("expired-1", Token.HybrisToken);
        // A token that expires later in the same process is renewed again.
        Token.HybrisToken = "expired-2";
        Assert.Equal(2, (await service.GetQuotes("PRJ-1001")).quote.Length);
    }
}
