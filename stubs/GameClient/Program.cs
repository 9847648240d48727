// Stand-in for the game client, which is not part of this project: the launcher starts it as
// ClientFileName from its own folder. It holds no game; it runs until it is closed.
using System;
using System.Threading;

Console.WriteLine("Game client stand-in: running until closed.");
Thread.Sleep(Timeout.Infinite);
