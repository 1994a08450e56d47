// Host stand-in: the start. Runs the app until standard input ends.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            using (Phone.Start(Console.Out))
            {
                while (Console.ReadLine() != null)
                {
                }
            }
        }
    }
}
