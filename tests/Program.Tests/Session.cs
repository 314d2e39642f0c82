using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Starts the program as the Player does, with its own data folder and a server address of its own
    /// on a free loopback port, and drives it with the Player's commands.</summary>
    public class Session : IDisposable
    {
        /// <summary>
        /// A fresh folder per session keeps tests from sharing files.
        /// </summary>
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "vt-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>What the program logged during the test.</summary>
        public readonly System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();

        /// <summary>The training server of this test (null when the test runs without one).</summary>
        public readonly TrainServer.Server Server;

        /// <summary>
        /// Clears the program's static state for each session. This is why the tests run one at a
        /// time.
        /// </summary>
        public Session(bool withServer = false)
        {
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
            // Without a server, requests go to a port just found free, so they fail to connect
            // instead of reaching another service.
            Globe.Constans.ServerUrl = "http://127.0.0.1:" + FreePort() + "/";
            Globe.Constans._userinfo = new UserInfo();
            Globe.Constans.isloged = false;
            RalneNex.UserManager.ClearCache();
            Debug.Echo = Log.Add;
            // A fixed seed makes random placements repeat from run to run.
            UnityEngine.Random.InitState(7);
            if (!withServer) return;
            Server = new TrainServer.Server(FreePort(), Path.Combine(DataPath, "server.json"));
            Server.Start();
            Globe.Constans.ServerUrl = Server.Url;
        }

        /// <summary>Boots and logs in as the server's default account, as a user does at the login screen.</summary>
        public void LogIn(string permissions = "")
        {
            // Permissions are granted before booting so the login returns them.
            Server.Grant("doctor", permissions);
            Boot();
            Do("wait 3");
            Do("type Account doctor");
            Do("type Password Train@2026");
            Do("click LoginBth");
            Do("wait 2");
        }

        /// <summary>A trainee of the account on the server, selected as the current one.</summary>
        public void SelectTrainee(string name)
        {
            // Id 7 matches SelectedUserId and the UsersSubId checks; the birth date is the one the
            // list test expects.
            Server.Data.Trainees.Add(new TrainServer.Trainee { Id = 7, Name = name, Sex = "男", BirthDate = "2015-03-02", Creator = 1001 });
            RalneNex.UserManager.SelectedUserId = "7";
        }

        public static int FreePort()
        {
            // Port 0 lets the OS choose a free port. The listener is stopped so the caller can
            // bind it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Boot() { Scenes.Boot(); }

        /// <summary>Runs a Player command and fails the test when the command itself is refused.</summary>
        public void Do(string command)
        {
            string output = Commands.Run(command);
            // "show" commands answer with text, so only output from other commands counts as a
            // refusal.
            Assert.True(output.Length == 0 || command.StartsWith("show"), command + ": " + output);
        }

        public GameObject Shown(string path) { return Commands.Find(path); }

        public bool IsShown(string path)
        {
            // Find throws InvalidOperationException when the object is not found or not shown.
            try { Commands.Find(path); return true; }
            catch (InvalidOperationException) { return false; }
        }

        /// <summary>The path of the control beside a settings-panel row's title ("Slider" beside "难度").</summary>
        public string Control(string title, string control)
        {
            return Commands.PathOf(Shown("@" + title).transform.parent.Find(control).gameObject);
        }

        /// <summary>A component's object as a command names it, quoted.</summary>
        public static string PathOf(Component c) { return "\"" + Commands.PathOf(c.gameObject) + "\""; }

        /// <summary>A field the program keeps to itself: what a user reads off a picture that is blank here.</summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public string Text(string path) { return Shown(path).GetComponent<UILabel>().text; }

        /// <summary>Every text shown under that object, in order.</summary>
        public System.Collections.Generic.List<string> Texts(string path)
        {
            System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
            foreach (UILabel l in Shown(path).GetComponentsInChildren<UILabel>())
                if (!UICamera.IsClipped(l.gameObject)) texts.Add(l.text);
            return texts;
        }

        public void Dispose()
        {
            Engine.Reset();
            Debug.Echo = null;
            if (Server != null) Server.Dispose();
            // A folder that can't be deleted never fails the test.
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
