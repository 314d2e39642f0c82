// The start: stands in for the Unity player and its window. It boots the program's first scene, then reads typed
// commands from standard input, one a line (so a file can be piped in), runs the simulated frames they call for
// and prints the log as it goes. The commands are listed in Commands.Help.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") Application.persistentDataPath = Path.GetFullPath(args[i + 1]);
            Debug.Echo = line => Console.WriteLine(line);
            Scenes.Boot();
            Console.WriteLine(Commands.Help);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string output = Commands.Run(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            return 0;
        }
    }
}
