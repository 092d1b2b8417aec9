/*
 * Command-line example that registers one resx parser under the name "resx" and looks up the
 * parser named by the first argument. It prints every key, value and comment that parser loads
 * from the input file given as the second argument. When a third argument is present, it writes
 * the same entries to that output file.
 */
using ResourceFileLib;
using ServiceLocator;
using ServiceLocatorInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Example
{
    class Program
    {
        // Usage: Example <parser name> <input file> [<output file>]
        static int Main(string[] args)
        {
            var services = new StringFileParseServiceList(new Dictionary<string, IStringFileParser> { { "resx", new ResourceFileParser() } });
            Console.WriteLine($"parsers: {string.Join(", ", services.GetKeys())}");

            // Select returns null for an unknown name, which ends the run with exit code 1 before
            // any file is read.
            IStringFileParser parser = services.Select(args[0]);
            if (parser == null)
            {
                Console.WriteLine($"no parser is named '{args[0]}'");
                return 1;
            }

            // ToList reads the file once, so the same entries are both printed and passed to
            // SaveFile.
            var entries = parser.LoadFile(args[1]).ToList();
            foreach (var entry in entries)
            {
                Console.WriteLine($"{entry.Item1} = {entry.Item2 ?? "(null)"} // {entry.Item3}");
            }

            if (args.Length > 2)
            {
                Console.WriteLine($"saved {parser.SaveFile(args[2], entries)} entries to {args[2]}");
            }
            return 0;
        }
    }
}
