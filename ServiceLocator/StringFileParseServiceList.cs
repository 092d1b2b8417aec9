using ServiceLocatorInterfaces;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceLocator
{
    /// <summary>
    /// Holds a private copy of the parsers passed in, so later changes to the caller's dictionary
    /// do not reach this list.
    /// </summary>
    public class StringFileParseServiceList : IStringFileParseServiceList
    {
        readonly Dictionary<string, IStringFileParser> _listStringFileParserService;
        readonly Object _lock = new Object();

        public StringFileParseServiceList(Dictionary<string, IStringFileParser> list)
        {
            // A duplicate key cannot occur here because the source is itself a dictionary; a null
            // list throws when enumerated.
            _listStringFileParserService = new Dictionary<string, IStringFileParser>();
            var query = from s in list
                        select s;
            foreach (var val in query)
            {
                _listStringFileParserService.Add(val.Key, val.Value);
            }
        }

        /// <summary>
        /// Only reading the field is locked; callers get the live dictionary and use it outside the
        /// lock.
        /// </summary>
        public Dictionary<string, IStringFileParser> Services { get { lock (_lock) return _listStringFileParserService; } }

        public IStringFileParser Select(string key)
        {
            IStringFileParser ss;
            // An unknown key leaves ss null, so callers must check for null.
            lock (_lock) { _listStringFileParserService.TryGetValue(key, out ss); }
            return ss;
        }

        public IEnumerable<string> GetKeys()
        {
            IEnumerable<string> ss;
            // Keys and Values are live views, not snapshots; enumeration happens after the lock is
            // released.
            lock (_lock) { ss = _listStringFileParserService.Keys; }
            return ss;
        }

        public IEnumerable<IStringFileParser> GetValues()
        {
            IEnumerable<IStringFileParser> ss;
            lock (_lock) { ss = _listStringFileParserService.Values; }
            return ss;
        }
    }

}
