/*
 * Prints one fixed line to the console and exits, ignoring any arguments.
 */
using System;

namespace DummyExe
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("This is a dummy executable used by the WIX template.");
        }
    }
}
