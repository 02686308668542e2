// The stand-in phone's start: `dotnet run --project stubs/Phone [-- [--ios] key=value ...]`, then one
// command a line on standard input.
using System;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new PhoneHost(args);
            Console.Write(phone.Start());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(phone.Execute(line));
            }
            return 0;
        }
    }
}
