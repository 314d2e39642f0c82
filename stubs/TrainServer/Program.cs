// Stand-in for the training server: the command line. Starts the server on 127.0.0.1 and serves until killed.
//   dotnet run --project stubs/TrainServer -- [--port N] [--data FILE]
using System;
using System.IO;
using System.Threading;

namespace TrainServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            int port = 8090;
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VisionTraining", "trainserver.json");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
            }
            Server server = new Server(port, data);
            server.Start();
            Console.WriteLine("TrainServer listening on " + server.Url);
            Console.WriteLine("data: " + data);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
