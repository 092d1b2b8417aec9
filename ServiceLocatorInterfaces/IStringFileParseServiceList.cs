/*
 * Contract for a keyed registry of string-file parsers: the whole dictionary, a lookup by key, and
 * the keys and parsers as separate sequences.
 */
using System.Collections.Generic;

namespace ServiceLocatorInterfaces
{
    public interface IStringFileParseServiceList
    {
        Dictionary<string, IStringFileParser> Services { get; }
        IStringFileParser Select(string key);
        IEnumerable<string> GetKeys();
        IEnumerable<IStringFileParser> GetValues();
    }
}
