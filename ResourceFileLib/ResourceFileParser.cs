/*
 * Reads and writes .resx resource files as (name, value, comment) triples. Loading first scans the
 * raw XML for data or metadata elements with a non-empty mimetype attribute. It then walks the
 * file with ResXResourceReader and yields one triple per entry, with a value only for string-typed
 * entries outside that set. Saving writes each triple as a string node and returns how many were
 * added, and both directions check the optional cancellation source before each entry.
 */
using ServiceLocatorInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Resources;
using System.Threading;
using System.Xml;

namespace ResourceFileLib
{
    public class ResourceFileParser : IStringFileParser
    {
        /// <summary>
        /// Being an iterator, nothing runs until enumeration starts, so both the mimetype scan and
        /// the reader open the file only then.
        /// </summary>
        public IEnumerable<Tuple<string, string, string>> LoadFile(string pathFileName, CancellationTokenSource cts = null)
        {
            HashSet<string> mimeTypeNames = ReadMimeTypeEntryNames(pathFileName);

            using (ResXResourceReader resxr = new ResXResourceReader(pathFileName))
            {
                // Node mode hands back entries without deserializing them, so names and comments
                // of non-string entries are still available.
                resxr.UseResXDataNodes = true;

                foreach (System.Collections.DictionaryEntry kvp in resxr)
                {
                    cts?.Token.ThrowIfCancellationRequested();

                    ITypeResolutionService typeres = null;
                    ResXDataNode node = kvp.Value as ResXDataNode;
                    string value = null;
                    // A null name is mapped to "" to match how the scan records nameless mimetype
                    // entries; those entries keep a null value.
                    if (!mimeTypeNames.Contains(node.Name ?? ""))
                    {
                        string typeName = node.GetValueTypeName(typeres);
                        // The type name is assembly-qualified, e.g. "System.String, mscorlib, ..."
                        // splits to "System.String", which matches.
                        if (typeName != null && typeName.Split(',')[0].Trim() == typeof(string).FullName)
                        {
                            value = node.GetValue(typeres) as string;
                        }
                    }
                    yield return new Tuple<string, string, string>(node.Name, value, node.Comment);
                }
            }
        }

        private static HashSet<string> ReadMimeTypeEntryNames(string pathFileName)
        {
            var names = new HashSet<string>();
            // The DTD is ignored and no resolver is set, so the scan fetches no external entities.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(pathFileName, settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element
                        && (reader.LocalName == "data" || reader.LocalName == "metadata")
                        && !string.IsNullOrEmpty(reader.GetAttribute("mimetype")))
                    {
                        names.Add(reader.GetAttribute("name") ?? "");
                    }
                }
            }
            return names;
        }

        public int SaveFile(string pathFileName, IEnumerable<Tuple<string, string, string>> saveList, CancellationTokenSource cts = null)
        {
            string key = "";
            string text = "";
            string comment = "";
            int result = 0;
            bool failed = false;

            ResXResourceWriter resxw = null;
            try
            {
                resxw = new ResXResourceWriter(pathFileName);

                try
                {
                    foreach (var item in saveList)
                    {
                        cts?.Token.ThrowIfCancellationRequested();

                        key = item.Item1;
                        text = item.Item2;
                        comment = item.Item3;
                        ResXDataNode node = new ResXDataNode(key, text);
                        node.Comment = comment;
                        resxw.AddResource(node);
                        result += 1;
                    }
                }
                catch (Exception ex)
                {
                    failed = true;
                    // The message carries the last key, value and comment assigned, which are
                    // still empty strings if the failure comes before the first entry.
                    throw new Exception($"key: '{key}', value: '{text}', comment '{comment}'", ex);
                }
                finally
                {
                    try
                    {
                        // Generate runs even after a failure or cancellation, so entries added
                        // before it are still written; its own errors are discarded only then, so
                        // they don't hide that failure.
                        resxw.Generate();
                    }
                    catch when (failed)
                    {
                    }
                }
            }
            finally
            {                
                // The writer is null here if its constructor threw.
                resxw?.Close();
            }

            return result;
        }
    }
}
