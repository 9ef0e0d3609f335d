// Tests' shared start: the server stand-in in-process, the game started once at "Splash" through the host's scenes, and the helpers every test uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<Game> { }

/// <summary>
/// Starts the game once for the run, offline at first: the loading screen's network message is
/// kept for the start test, then the network comes back and its retry goes on to the board.
/// </summary>
public sealed class Game : IDisposable
{
    sealed class Tee : TextWriter
    {
        readonly StringBuilder line = new StringBuilder();
        public readonly List<string> Lines = new List<string>();
        public override Encoding Encoding { get { return Encoding.UTF8; } }

        public override void Write(char c)
        {
            lock (Lines)
            {
                if (c != '\n')
                    line.Append(c);
                else
                {
                    Lines.Add(line.ToString().TrimEnd('\r'));
                    line.Clear();
                }
            }
        }
    }

    readonly Tee output = new Tee();
    readonly Server server;
    public readonly string OfflineMessage;
    public readonly float LoadingAt;
    public readonly string StartName;
    public readonly int StartLoginType;

    public Game()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.DataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new Server(port);
        server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
        Console.SetOut(output);
        Engine.FrameSleepMilliseconds = 1;
        Scenes.Register();
        Engine.Reachability = NetworkReachability.NotReachable;
        Engine.Start("Splash");
        Wait(() => SceneManager.GetActiveScene().buildIndex == 0, 10);
        LoadingAt = Time.time;
        Wait(() => MessagePopup.Instance.Visible, 5);
        OfflineMessage = MessagePopup.Instance.txtMessage.text;
        Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        MessagePopup.Instance.OnBtnOK();
        Wait(OnBoard, 120);
        StartName = UserData.Current.Name;
        StartLoginType = UserData.Current.LoginType;
        ToBoard();
    }

    public static bool OnBoard()
    {
        return SceneManager.GetActiveScene().buildIndex == 1 && Player.Instance != null && Player.Instance.Room != null;
    }

    static void Wait(Func<bool> done, float seconds)
    {
        if (!Engine.RunUntil(done, seconds))
            throw new TimeoutException("the game did not get there");
    }

    public int Mark
    {
        get { lock (output.Lines) return output.Lines.Count; }
    }

    /// <summary>Lines logged since the mark that hold the text.</summary>
    public List<string> Logged(string text, int from = 0)
    {
        lock (output.Lines)
            return output.Lines.Skip(from).Where(l => l.Contains(text)).ToList();
    }

    /// <summary>Closes whatever a test left open, as the player's close buttons would, and waits until the board is idle.</summary>
    public void ToBoard()
    {
        AndroidInAppPurchaseManager.AnswerPaid = false;
        Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        if (!OnBoard() && MessagePopup.Instance.Visible)
            MessagePopup.Instance.OnBtnOK();
        Wait(OnBoard, 120);
        GamePanel.Instance.btnAuto.isOn = false;
        Wait(() => !UIBuildingItem.IsConstructing && UIDice.Instance.State != UIDice.eDiceState.Roll, 10);
        Engine.RunUntil(() => UIDice.Instance.State == UIDice.eDiceState.Idle, 3);
        foreach (var b in Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
        {
            var visible = b.GetType().GetProperty("Visible");
            if (b is TutorialPopup || visible == null || !(bool)visible.GetValue(b))
                continue;
            (b.GetType().GetMethod("OnBtnCancel") ?? b.GetType().GetMethod("Hide", Type.EmptyTypes)).Invoke(b, null);
        }
        // The building panel earns while it is active: closed, money stays put between a test's steps.
        BuildingPanel.Instance.Hide();
        Engine.Run(0.4f);
    }

    public void Dispose()
    {
        server.Dispose();
        Directory.Delete(Engine.DataPath, true);
    }
}

/// <summary>Every test runs in the one game; it starts from the board and is brought back to it.</summary>
[Collection("Game")]
public abstract class GameTest : IDisposable
{
    protected readonly Game game;

    protected GameTest(Game game)
    {
        this.game = game;
    }

    protected static UserData User { get { return UserData.Current; } }

    protected static void Run(float seconds)
    {
        Engine.Run(seconds);
    }

    protected static void Until(Func<bool> done, float seconds = 60)
    {
        Assert.True(Engine.RunUntil(done, seconds), "timed out");
    }

    protected static string Text(string key, params object[] args)
    {
        return args.Length == 0 ? GoogleDocsLocalization.Instance.Get(key) : GoogleDocsLocalization.Instance.Format(key, args);
    }

    /// <summary>The toast's title and message after the action (blanked first), "title|message".</summary>
    protected static string Toast(Action action)
    {
        UIMessage.Instance.txtTitle.text = UIMessage.Instance.txtMessage.text = "";
        action();
        return UIMessage.Instance.txtTitle.text + "|" + UIMessage.Instance.txtMessage.text;
    }

    /// <summary>Runs a call of the game's that answers through a callback and waits for the answer.</summary>
    protected static T Ask<T>(Action<Action<T>> call) where T : class
    {
        T answer = null;
        call(a => answer = a);
        Until(() => answer != null);
        return answer;
    }

    /// <summary>Moves the token onto the next room of that type, as a die would.</summary>
    protected static UIRoom MoveTo(int type)
    {
        var rooms = GamePanel.Instance.tmRooms.GetComponentsInChildren<UIRoom>();
        int from = Player.Instance.Position;
        var room = Enumerable.Range(1, GamePanel.ROOMS).Select(i => rooms[(from + i) % GamePanel.ROOMS]).First(r => r.Type == type);
        GamePanel.Instance.OnDice((room.Index - from + GamePanel.ROOMS - 1) % GamePanel.ROOMS + 1);
        Until(() => Player.Instance.Room == room);
        return room;
    }

    protected static T Find<T>() where T : Component
    {
        return Engine.Objects().Select(g => g.GetComponent<T>()).First(c => c != null);
    }

    public void Dispose()
    {
        game.ToBoard();
    }
}
