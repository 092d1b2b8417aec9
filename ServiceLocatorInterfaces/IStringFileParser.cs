/*
 * Contract for parsers that load a string file into three-string tuples and save such tuples to a
 * path. Each method takes an optional cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ServiceLocatorInterfaces
{ 
    public interface IStringFileParser
    {
        IEnumerable<Tuple<string, string, string>>LoadFile(string stringFile, CancellationTokenSource cts = null);
        int SaveFile(string pathFileName, IEnumerable<Tuple<string, string, string>> saveList, CancellationTokenSource cts = null);
    }
}
