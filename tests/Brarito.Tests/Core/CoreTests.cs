/*
 * Exercises small parts of Brarito.Core one at a time. The tests cover the service locator's null
 * for an unregistered type, a singleton built only once under concurrent access, and
 * case-insensitive enum parsing with a fallback. They also check byte-size formatting, JSON round
 * trips and untyped JSON parsing, and the regex file editor with its backup file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Xunit;

namespace Brarito.Tests.Core
{
    public class CoreTests
    {
        /// <summary>
        /// Private to the tests and never registered anywhere, so the locator cannot hold a service
        /// for it.
        /// </summary>
        private interface INeverAdded
        {
        }

        /// <summary>
        /// The only constructor is private, so Singleton&lt;Counted&gt; must call it itself. It
        /// counts its runs in a static field and sleeps 50 ms so that concurrent first accesses
        /// overlap.
        /// </summary>
        private class Counted
        {
            public static int Created;

            private Counted()
            {
                Interlocked.Increment(ref Created);
                Thread.Sleep(50);
            }
        }

        public class Sample
        {
            public string Name { get; set; }
            public int[] Values { get; set; }
            public CardType Card { get; set; }
        }

        [Fact]
        public void GetServiceOfTypeNeverAddedIsNull()
        {
            Assert.Null(ServiceLocator.Instance.GetService<INeverAdded>());
        }

        [Fact]
        public void SingletonYieldsOneInstanceAcrossThreads()
        {
            // Eight tasks read Instance at about the same time, and each Result waits for its task
            // to finish.
            var instances = Enumerable.Range(0, 8).Select(i => Task.Run(() => Singleton<Counted>.Instance)).Select(t => t.Result).ToList();

            Assert.All(instances, instance => Assert.Same(instances[0], instance));
            // A single construction despite eight racing readers shows that the instance is
            // created once.
            Assert.Equal(1, Counted.Created);
        }

        [Fact]
        public void ParseIgnoringCaseIgnoresCaseAndFallsBackToDefault()
        {
            Assert.Equal(CardType.GiftCard, Enum<CardType>.ParseIgnoringCase("gIFTcard", CardType.None));
            // A name that matches no member, and null, both give the default that is passed in.
            Assert.Equal(CardType.GiftCard, Enum<CardType>.ParseIgnoringCase("debit", CardType.GiftCard));
            Assert.Equal(CardType.GiftCard, Enum<CardType>.ParseIgnoringCase(null, CardType.GiftCard));
        }

        [Fact]
        public void FormatAsByteSizePicksItsUnits()
        {
            // 1023 stays in bytes; 1536 is 1.5 × 1024, so it shows one decimal; exact multiples
            // such as 5 MB and 2 GB print without decimals.
            Assert.Equal("1023 bytes", Int32Extensions.FormatAsByteSize(1023));
            Assert.Equal("1.5 KB", Int32Extensions.FormatAsByteSize(1536));
            Assert.Equal("5 MB", Int32Extensions.FormatAsByteSize(5L * 1024 * 1024));
            Assert.Equal("2 GB", Int32Extensions.FormatAsByteSize(2L * 1024 * 1024 * 1024));
        }

        [Fact]
        public void JsonRoundTrip()
        {
            var copy = new Sample { Name = "kiosk", Values = new[] { 1, 2 }, Card = CardType.GiftCard }.ToJson().ToObject<Sample>();

            Assert.Equal("kiosk", copy.Name);
            Assert.Equal(new[] { 1, 2 }, copy.Values);
            Assert.Equal(CardType.GiftCard, copy.Card);
        }

        [Fact]
        public void JsonObjectsAndArraysComeBackAsDictionaryAndArrayList()
        {
            // Nested JSON objects come back as Dictionary<string, object> and arrays as ArrayList,
            // so callers cast at each level, as here.
            var response = "{\"Errors\":[{\"Code\":\"E1\"}],\"CustomerProfile\":{\"Number\":\"7\"}}".ToDictionary();

            Assert.Equal("E1", ((Dictionary<string, object>)((ArrayList)response["Errors"])[0])["Code"]);
            Assert.Equal("7", ((Dictionary<string, object>)response["CustomerProfile"])["Number"]);
        }

        [Fact]
        public void RegExFileEditorReplacesOnlyTheNamedGroupAndKeepsABackup()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            File.WriteAllText(path, "User_Name   old.id\nServer_Name host\n");

            // Only the text of the named group changes, and the spacing from the rest of the match
            // stays. With true and "saved", the original content is kept in a copy at path +
            // ".saved".
            new RegExFileEditor(path, true, "saved").Replace(@"User_Name\s+(?<KaseyaId>[\w|\-|\.]+)", "KaseyaId", "Brarito-1234East");

            Assert.Equal("User_Name   Brarito-1234East\nServer_Name host\n", File.ReadAllText(path));
            Assert.Equal("User_Name   old.id\nServer_Name host\n", File.ReadAllText(path + ".saved"));
            File.Delete(path);
            File.Delete(path + ".saved");
        }
    }
}
