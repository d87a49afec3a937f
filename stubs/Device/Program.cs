// Stand-in for the Android phone: starts MainActivity, then reads inputs (tap/type/pick/pan/quit) and prints the screen after each.
using System;

namespace DeviceHost
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                var error = phone.Do(line);
                Console.WriteLine(error ?? phone.Screen());
            }
        }
    }
}
