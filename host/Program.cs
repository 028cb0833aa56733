// The console start: opens the game (or the scene named on the command line) and runs the typed commands.
using System;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            GameHost.Start(args.Length > 0 ? args[0] : null);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!GameHost.Execute(line))
                {
                    return;
                }
            }
            GameHost.Execute("quit"); // end of input quits as the app would, saving the prefs
        }
    }
}
