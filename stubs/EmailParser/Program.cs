// Stand-in for the Email Parser program, which is not in this repository: it reads the
// configuration folder that the service hands it and prints a line for each file in it.
using System;
using System.IO;

namespace EmailParser
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (!Directory.Exists(args[0]))
            {
                Console.WriteLine("Configuration folder not found: " + args[0]);
                return 1;
            }

            string[] files = Directory.GetFiles(args[0]);
            Array.Sort(files);
            foreach (string file in files)
            {
                Console.WriteLine(Path.GetFileName(file) + ": " + File.ReadAllLines(file).Length + " lines");
            }
            Console.WriteLine(files.Length + " files");
            return 0;
        }
    }
}
