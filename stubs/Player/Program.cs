// The console player: loads the first scene and passes each line of standard input to Host.
// Game data (PlayerPrefs.txt) goes to the folder named by GAME_DATA_DIR, else to a "Game"
// folder in the user's local application data.
using System;
using System.IO;
using System.Text;

namespace Player
{
    public static class Program
    {
        public static void Main()
        {
            Console.InputEncoding = Encoding.UTF8;
            Console.OutputEncoding = Encoding.UTF8;
            var dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
            var host = new Host(dataDir);
            Console.Write(host.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Write(host.Run(line));
                if (host.HasQuit) return;
            }
            Console.Write(host.Run("quit"));
        }
    }
}
