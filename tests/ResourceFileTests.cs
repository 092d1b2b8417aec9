/*
 * Exercises the resx parser and the name-keyed parser list against real files in a per-test
 * temporary directory. Each test writes or saves a file, then reads it back with LoadFile and
 * compares the key, value and comment tuples in file order. The cases cover which entries keep
 * their text, how a null comment round-trips, how a bad entry or a cancelled token is reported,
 * and that the list keeps its own copy of the dictionary it is given.
 */
using ResourceFileLib;
using ServiceLocator;
using ServiceLocatorInterfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    public class ResourceFileTests : IDisposable
    {
        const string Header = "<?xml version=\"1.0\" encoding=\"utf-8\"?><root>"
            + "<resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>"
            + "<resheader name=\"version\"><value>2.0</value></resheader>"
            + "<resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>"
            + "<resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random directory,
        /// and Dispose removes it recursively with its files.
        /// </summary>
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly ResourceFileParser _parser = new ResourceFileParser();

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// Wraps the given data elements between the fixed header and the closing root tag, under a
        /// random name so several files can share the directory.
        /// </summary>
        string WriteResx(string data)
        {
            string path = Path.Combine(_dir, Path.GetRandomFileName() + ".resx");
            File.WriteAllText(path, Header + data + "</root>");
            return path;
        }

        static Tuple<string, string, string> Entry(string key, string value, string comment) => Tuple.Create(key, value, comment);

        [Fact]
        public void LoadFile_ReadsStringsAndReportsOtherEntriesWithNullValue()
        {
            string path = WriteResx(
                "<data name=\"greeting\" xml:space=\"preserve\"><value>Hello</value><comment>a string</comment></data>"
                + "<data name=\"count\" type=\"System.Int32, mscorlib\"><value>42</value><comment>a number</comment></data>"
                + "<data name=\"blob\" mimetype=\"application/x-microsoft.net.object.binary.base64\"><value>AAAA</value><comment>an object</comment></data>");

            // Only the plain string entry keeps its text; the Int32 entry and the base64 object
            // entry come back with a null value but still carry their comments.
            Assert.Equal(new[] { Entry("greeting", "Hello", "a string"), Entry("count", null, "a number"), Entry("blob", null, "an object") },
                _parser.LoadFile(path).ToList());
        }

        [Fact]
        public void SaveFile_ThroughSelectedParser_WritesEntriesThatLoadBack()
        {
            var list = new StringFileParseServiceList(new Dictionary<string, IStringFileParser> { { "resx", _parser } });
            string path = Path.Combine(_dir, "saved.resx");

            int count = list.Select("resx").SaveFile(path, new[] { Entry("a", "one", "first"), Entry("b", "two", null) });

            Assert.Equal(2, count);
            // The null comment saved for "b" loads back as an empty string, so the expected tuple
            // differs from the one passed to SaveFile.
            Assert.Equal(new[] { Entry("a", "one", "first"), Entry("b", "two", "") }, _parser.LoadFile(path).ToList());
        }

        [Fact]
        public void SaveFile_BadEntryOrUnwritablePath_Throws()
        {
            string path = Path.Combine(_dir, "bad.resx");

            // The second entry has an empty key, so the parser wraps the ArgumentException in a
            // plain Exception whose message names that entry, while the first entry stays on disk,
            // as the load below shows.
            var ex = Assert.Throws<Exception>(() => _parser.SaveFile(path, new[] { Entry("good", "g", "c1"), Entry("", "bad", "c2") }));

            Assert.Equal("key: '', value: 'bad', comment 'c2'", ex.Message);
            Assert.IsType<ArgumentException>(ex.InnerException);
            Assert.Equal(new[] { Entry("good", "g", "c1") }, _parser.LoadFile(path).ToList());
            // With no entries Generate is the first call that writes the file, so the error thrown here is its own.
            Assert.ThrowsAny<Exception>(() => _parser.SaveFile(Path.Combine(_dir, "missing", "empty.resx"), new Tuple<string, string, string>[0]));
        }

        [Fact]
        public void CancelledToken_StopsLoadAndSave()
        {
            var cts = new CancellationTokenSource();
            cts.Cancel();
            string path = WriteResx("<data name=\"greeting\"><value>Hello</value></data>");

            // ToList forces enumeration, so the assertion holds whether LoadFile throws on the
            // call or while yielding entries.
            Assert.Throws<OperationCanceledException>(() => _parser.LoadFile(path, cts).ToList());
            // Unlike LoadFile, SaveFile reports cancellation wrapped in a plain Exception.
            var ex = Assert.Throws<Exception>(() => _parser.SaveFile(Path.Combine(_dir, "cancelled.resx"), new[] { Entry("a", "one", null) }, cts));
            Assert.IsType<OperationCanceledException>(ex.InnerException);
        }

        [Fact]
        public void ServiceList_SelectsByNameFromItsOwnCopy()
        {
            var parsers = new Dictionary<string, IStringFileParser> { { "resx", _parser } };
            var list = new StringFileParseServiceList(parsers);
            // Adding to the dictionary after construction does not reach the list, so "later" is
            // not found and GetKeys still returns only "resx".
            parsers.Add("later", new ResourceFileParser());

            Assert.Same(_parser, list.Select("resx"));
            Assert.Null(list.Select("later"));
            Assert.Equal(new[] { "resx" }, list.GetKeys());
        }
    }
}
