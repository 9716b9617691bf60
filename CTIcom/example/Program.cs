using System;
using CTIcom;

namespace DialExample
{
    /// <summary>
    /// Asks the running tray program to dial the number given as the first argument.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            bool dialled = new DialCom().Dial(args[0]);
            Console.WriteLine(dialled);
            return dialled ? 0 : 1;
        }
    }
}
