// Stand-in for the game's server: starts it on the port given as the first argument.
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        Server server = new Server(port);
        server.Start();
        Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
        // Runs until Ctrl+C or SIGTERM ends the process.
        Thread.Sleep(Timeout.Infinite);
    }
}
