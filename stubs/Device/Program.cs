// The device's console: starts the app and reads one input a line from standard input, printing
// the screen after each (see Phone). MOBILESCAN_DEVICE_DATA names the data folder (default .device).
using System;
using System.IO;

namespace MobileScan.Device
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = Environment.GetEnvironmentVariable("MOBILESCAN_DEVICE_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), ".device");
            var phone = new Phone(Path.GetFullPath(dataFolder));
            Console.WriteLine(phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Input(line));
            }
        }
    }
}
