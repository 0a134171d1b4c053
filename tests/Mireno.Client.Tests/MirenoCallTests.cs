using System;
using System.Diagnostics;
using System.Net.Sockets;
using MirenoClient;
using Xunit;

public class MirenoCallTests
{
    [Fact]
    public void ImportToHybris_with_nothing_listening_throws()
    {
        // MirenoClient.dll.config beside the assembly points at net.tcp://localhost:8523/MirenoService.
        // .NET Framework's WCF wraps the refused connection in EndpointNotFoundException; Mono's
        // net.tcp channel lets the bare SocketException (ConnectionRefused) through, unwrapped.
        var ex = Assert.Throws<SocketException>(() => new MirenoCall().ImportToHybris("P1"));
        Assert.Equal(SocketError.ConnectionRefused, ex.SocketErrorCode);
    }

    [Fact]
    public void IsProcessOpen_finds_this_process_only()
    {
        var call = new MirenoCall();
        Assert.True(call.IsProcessOpen(Process.GetCurrentProcess().ProcessName));
        Assert.False(call.IsProcessOpen("no_such_process_" + Guid.NewGuid().ToString("N")));
    }
}
