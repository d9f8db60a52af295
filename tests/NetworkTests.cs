/*
 * Tests HTTP requests against a local GameServerApp on a free loopback port, and the message box
 * shown when no server listens. The home scene is started with the server address pointed at that
 * port.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Binding port 0 lets the OS choose an unused port, which is read back and released for the
    /// server.
    /// </summary>
    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static void StartHome(int port)
    {
        // Restored after Start so the swapped address does not carry into other tests.
        string uri = Scenes.ServerUri;
        Scenes.ServerUri = "http://127.0.0.1:" + port + "/";
        Play.Start("scene_home");
        Scenes.ServerUri = uri;
    }

    [Fact]
    public void RequestsSendTheirFieldsAndHandBackTheParsedReply()
    {
        int port = FreePort();
        var server = GameServerApp.Start(port);
        var errors = new List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        try
        {
            StartHome(port);
            string output = Play.Run("post login guid=g1 nickname=Ann", "get join-game gameType=2");
            Assert.Contains("\"userInfor\":{\"guid\":\"g1\",\"nickname\":\"Ann\"}", output);
            Assert.Contains("\"gameType\":\"2\"", output);

            bool answered = false;
            Application.logMessageReceived += log;
            // A null field is reported through an error log, and the callback is not expected to
            // run.
            NetworkManager.Instance.DoPostConnect<BaseHTTPHandler<LoginResponse>>(HttpConstant.LoginPath,
                new Dictionary<string, object> { { "guid", "g1" }, { "nickname", null } }, r => answered = true);
            Assert.Equal(new[] { "param null : nickname" }, errors);
            // This later round trip gives any reply to the null-field request time to arrive
            // before answered is checked.
            Assert.Contains("\"status\":1", Play.Run("post leave-game guid=g1"));
            Assert.False(answered);
        }
        finally
        {
            Application.logMessageReceived -= log;
            server.Stop();
        }
    }

    [Fact]
    public void NoServerOpensTheMessageBoxWhoseOkHidesIt()
    {
        StartHome(FreePort());
        NetworkManager.Instance.DoGetConnect<BaseHTTPHandler<LoginResponse>>(HttpConstant.LoginPath, null, r => { });
        // Steps frames up to 500 times with 10 ms sleeps, about five seconds, until the box
        // appears.
        for (int i = 0; i < 500 && Play.Find<UIMessageBox>() == null; i++)
        {
            Host.RunFrame(Commands.Step);
            Thread.Sleep(10);
        }
        Assert.Contains("txtContent: Ops! Could not connect to server!", Play.Run("screen"));
        Play.Run("button UIMessageBox.OnbtnOkClicked");
        Assert.Null(Play.Find<UIMessageBox>());
    }
}
