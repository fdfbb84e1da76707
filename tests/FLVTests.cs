/*
 * RoomServer starts the script in the stubs folder on a free local port, waits until it accepts
 * connections, and makes it the default proxy for web requests. The room server collection shares
 * one RoomServer among FLVTests and MainFormTests, so the script starts once and is killed after
 * those tests. FLVTests check what FLV reads for a live room, a room that is not live and an
 * unknown room, and that an unreachable address gives an empty reply.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PandaTVRecorder;
using Xunit;

/// <summary>
/// Starts the site's stand-in of stubs/ on a free port and sends every request through it.
/// </summary>
public class RoomServer : IDisposable
{
    private readonly Process server;

    public RoomServer()
    {
        // Port 0 lets the system choose a free port; the listener is stopped so the script can
        // bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test output folder to the first folder that contains stubs.
        while (!Directory.Exists(Path.Combine(root, "stubs")))
        {
            root = Path.GetDirectoryName(root);
        }
        server = Process.Start(new ProcessStartInfo("python3", "stubs/room_server.py " + port) { WorkingDirectory = root, UseShellExecute = false });
        // Connects until the script answers; the filter stops catching once i reaches 50, so after
        // about 5 seconds the next failure escapes and the fixture fails.
        for (int i = 0; ; i++)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                break;
            }
            catch (SocketException) when (i < 50)
            {
                Thread.Sleep(100);
            }
        }
        // Local addresses bypass it, so a closed local port stays unreachable.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port, true);
    }

    public void Dispose()
    {
        // The script is killed outright.
        server.Kill();
    }
}

[CollectionDefinition("room server")]
public class RoomServerCollection : ICollectionFixture<RoomServer>
{
}

[Collection("room server")]
public class FLVTests
{
    [Fact]
    public void LiveRoomGivesItsNameTitleAndStreamAddresses()
    {
        FLV flv = new FLV("10");
        Assert.Equal("熊猫小主播", flv.GetRoomName());
        Assert.Equal("周末游戏直播", flv.GetRoomTitle());
        Assert.True(flv.isLive());
        // The three addresses share one path and differ only in host, in the order main, first
        // backup, second backup.
        string key = "/live_panda/a1b2c3d4e5f60718293a4b5c6d7e8f90.flv";
        Assert.Equal("http://pl2.live.panda.tv" + key, flv.GetFLVURL());
        Assert.Equal("http://pl3.live.panda.tv" + key, flv.GetFLVURLBak());
        Assert.Equal("http://pl4.live.panda.tv" + key, flv.GetFLVURLBak2());
    }

    [Fact]
    public void RoomThatIsNotLiveIsNotLive()
    {
        Assert.False(new FLV("20").isLive());
    }

    [Fact]
    public void UnknownRoomHasNoNameTitleOrStream()
    {
        FLV flv = new FLV("99");
        // An unknown room gives empty strings, not null or an exception.
        Assert.Equal("", flv.GetRoomName());
        Assert.Equal("", flv.GetRoomTitle());
        Assert.Equal("", flv.GetFLVURL());
        Assert.Equal("", flv.GetFLVURLBak());
        Assert.Equal("", flv.GetFLVURLBak2());
        Assert.False(flv.isLive());
    }

    [Fact]
    public void UnreachableServerGivesAnEmptyReply()
    {
        // Nothing listens on local port 1, and the proxy is bypassed for local addresses, so the
        // request fails and the helper returns an empty string.
        Assert.Equal(string.Empty, Common.HttpGetConnectToServerFor("http://localhost:1/api_room?roomid=10"));
    }
}
