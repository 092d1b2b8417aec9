/*
 * Keeps a private copy of a string-keyed set of file parsers and hands them out by key. Every read
 * of that dictionary is taken under one shared lock object.
 */
using ServiceLocatorInterfaces;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceLocator
{
    public class StringFileParseServiceList : IStringFileParseServiceList
    {
        readonly Dictionary<string, IStringFileParser> _listStringFileParserService;
        readonly Object _lock = new Object();

        public StringFileParseServiceList(Dictionary<string, IStringFileParser> list)
        {
            // The entries are copied into a new dictionary, so later changes to the caller's
            // dictionary are not seen here. A null list throws when the query is built.
            _listStringFileParserService = new Dictionary<string, IStringFileParser>();
            var query = from s in list
                        select s;
            foreach (var entry in query)
            {
                _listStringFileParserService.Add(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy, so the lock covers only fetching the
        /// reference.
        /// </summary>
        public Dictionary<string, IStringFileParser> Services { get { lock (_lock) return _listStringFileParserService; } }

        public IStringFileParser Select(string key)
        {
            IStringFileParser parser;
            // An unknown key leaves parser null, so callers must check for null.
            lock (_lock) { _listStringFileParserService.TryGetValue(key, out parser); }
            return parser;
        }

        public IEnumerable<string> GetKeys()
        {
            IEnumerable<string> keys;
            // Keys is a live view of the dictionary, so callers enumerate it after the lock is
            // released; GetValues behaves the same way.
            lock (_lock) { keys = _listStringFileParserService.Keys; }
            return keys;
        }

        public IEnumerable<IStringFileParser> GetValues()
        {
            IEnumerable<IStringFileParser> parsers;
            lock (_lock) { parsers = _listStringFileParserService.Values; }
            return parsers;
        }
    }

}
