using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "vt-test-" + Guid.NewGuid().ToString("N"));

        public Session()
        {
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
            Globe.Constans.ServerUrl = "http://127.0.0.1:" + FreePort() + "/";
            Globe.Constans._userinfo = new UserInfo();
            Globe.Constans.isloged = false;
            UnityEngine.Random.InitState(7);
        }

        public static int FreePort()
        {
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
            Assert.True(output.Length == 0 || command.StartsWith("show"), command + ": " + output);
        }

        public GameObject Shown(string path) { return Commands.Find(path); }

        public bool IsShown(string path)
        {
            try { Commands.Find(path); return true; }
            catch (InvalidOperationException) { return false; }
        }

        public string Text(string path) { return Shown(path).GetComponent<UILabel>().text; }

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
