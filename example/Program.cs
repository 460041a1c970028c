// Starts the game in the main scene, then reads the host's commands until "quit" or the end of input.
using System;
Host.Start();
for (string line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
{
    Host.Execute(line);
}
