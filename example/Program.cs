using System;
using System.IO;

// Starts LANTELIN Jalterio on the stand-ins and runs the commands typed on standard input.
var dataPath = Path.Combine(Environment.CurrentDirectory, "jalterio-data");
Host.Start(dataPath);
Console.WriteLine("LANTELIN Jalterio: data in " + dataPath);
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        // A false result ends the session just as end of input does; the listed exceptions only
        // print "?" and reading goes on.
        if (!Host.Execute(line, Console.Out))
            break;
    }
    catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException || ex is OverflowException)
    {
        Console.WriteLine("? " + ex.Message);
    }
}
