using System;
using Example;

// Reads commands from standard input, one per line, until "quit" or the end of input.
Host host = Host.Start();
Console.WriteLine("Office game started. Commands: " + Host.Commands);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        Console.Write(host.Execute(line));
    }
    catch (ArgumentException e)
    {
        Console.WriteLine(e.Message);
    }
}
