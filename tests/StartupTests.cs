/*
 * Drives the game from a fresh start through the consent screen into play, either through a Play
 * wrapper or through a bare Session whose log lines are collected into a list. The tests cover the
 * tutorial opening, a refused sign-in that is remembered across a restart, a server that cannot be
 * reached, and a server whose time answer is not a number. Parallel runs are turned off for the
 * assembly because session state, the sign-in refusal flag and the web request host map are static
 * and shared by every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartupTests
{
    [Fact]
    public void ANewGameReachesPlayAfterConsentAndTheLarvaeGrow()
    {
        Play play = new Play();
        // A new game opens on the consent screen, with no screen title shown until consent is
        // given.
        Assert.Contains(play.Screen(), l => l.EndsWith("/AgreeButton"));
        Assert.Null(play.Label("ScreenTitleLabel"));

        play.Do("press AgreeButton");
        play.Do("wait 12");

        // Play starts under the tutorial's first dialog.
        Assert.DoesNotContain(play.Screen(), l => l.EndsWith("/AgreeButton"));
        Assert.StartsWith("Welcome, young hive!", play.Label("DialogLabel"));
        double before = (double)play.GS.Larvae.Count;
        play.Do("wait 5");
        // Precision 0 rounds both values to whole numbers, so 5 seconds must add 5 larvae, give or
        // take under half a larva.
        Assert.Equal(5.0, (double)play.GS.Larvae.Count - before, 0);
    }

    [Fact]
    public void ARefusedSignInIsRecordedThePlayGoesOnWithoutTheCloudAndTheNextStartDoesNotAskAgain()
    {
        Play play = new Play();
        // The flag is static and is set before consent, so the sign-in made after the agree press
        // is refused.
        SignInStandIn.Refuse = true;
        play.Do("press AgreeButton");
        play.Do("wait 12");

        Assert.True(play.GS.FailedPlayerAuth);
        Assert.Contains("player authentication failed", play.Log);
        Assert.DoesNotContain("attempting PlayFab login", play.Log);
        Assert.StartsWith("Welcome, young hive!", play.Label("DialogLabel"));

        // The restart keeps what was saved, so the recorded failure stops the sign-in from being
        // asked for again.
        Play again = play.Restart();
        again.Do("wait 12");
        Assert.Contains("player failed social auth previously, don't bug them", again.Log);
        Assert.DoesNotContain("authenticating player", again.Log);
    }

    [Fact]
    public void WithNoServerTheIntroAsksForTheInternetAndRetriesUntilItAnswers()
    {
        List<string> log = new List<string>();
        // A new temporary prefs folder named by a GUID means no earlier save is read, and the
        // server address is one this test expects to fail.
        Session session = new Session(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")), "http://127.0.0.1:9", log.Add);
        session.Start();
        session.Execute("press AgreeButton");
        session.Execute("wait 12");
        // The request fails as with no network; the intro stays up and the game doesn't run.
        Assert.Contains(log, l => l.StartsWith("time request error: "));
        Assert.Contains(UIScreen.Read(), l => l.StartsWith("label  IntroPanelController/TweenAlpha/StatusLabel: "));
        Assert.DoesNotContain("returning to game", log);

        // The network comes back: the next retry passes the version check and play starts.
        UnityEngine.Networking.UnityWebRequest.HostMap["*"] = GameServerStandIn.BaseUrl ?? GameServerStandIn.Start();
        session.Execute("wait 20");
        Assert.Contains("returning to game", log);
        Assert.DoesNotContain(UIScreen.Read(), l => l.StartsWith("label  IntroPanelController/"));
    }

    [Fact]
    public void AServerTimeThatIsNotANumberIsRefusedAndRetriedUntilTheServerAnswersOne()
    {
        // A server that answers every request with the version, the time included.
        var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port, and LocalEndpoint then gives the real address
        // that the session is pointed at.
        server.Start();
        System.Threading.Tasks.Task.Run(() => {
            // Up to 20 connections are answered one after another with the same body, so the time
            // request also gets the version string.
            for (int i = 0; i < 20; i++)
                using (var client = server.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    // The request headers are read up to the blank line that ends them, or to the
                    // end of the stream, before the answer is written.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\nConnection: close\r\n\r\n1.6.5");
                    stream.Write(answer, 0, answer.Length);
                }
        });
        List<string> log = new List<string>();
        Session session = new Session(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")), "http://" + server.LocalEndpoint, log.Add);
        session.Start();
        session.Execute("press AgreeButton");
        session.Execute("wait 12");
        Assert.Contains("invalid unix time stamp: 0", log);
        Assert.DoesNotContain("returning to game", log);

        UnityEngine.Networking.UnityWebRequest.HostMap["*"] = GameServerStandIn.BaseUrl ?? GameServerStandIn.Start();
        session.Execute("wait 20");
        server.Stop();
        Assert.Contains("returning to game", log);
    }
}
