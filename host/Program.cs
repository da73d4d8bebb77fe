// Starts the game as the Unity player would, then reads one command a line from standard input:
// tap [x y], click NAME, type NAME TEXT, wait SECONDS, screen, quit.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args) {
            GameHost host = new GameHost();
            host.Start();
            string line;
            while ((line = Console.In.ReadLine()) != null) {
                if (!host.Run(line, Console.Out)) return 0;
                Console.Out.Flush();
            }
            UnityEngine.Engine.Pause(true);
            return 0;
        }
    }
}
