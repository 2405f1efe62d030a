/*
 * Runs the registry wrapper against real keys under the current user, covering key creation, typed
 * reads with defaults and text conversion, the kind each type is stored as, deletion, listing and
 * use after Close. Each test opens its own sub-path of Root and never depends on values left by
 * another.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace EvvaRo.Utilities.EasyRegistry.Tests
{
    // Each test works under a key of its own, removed afterwards, so the suite passes on every run.
    public class EasyRegistryTests : IDisposable
    {
        const string Root = @"Software\EvvaRo\EasyRegistryTests";

        public void Dispose()
        {
            // The false argument stops this from throwing when a test never created Root, as in
            // the missing top-level key test.
            Registry.CurrentUser.DeleteSubKeyTree(Root, false);
        }

        [Fact]
        public void OpenCreatesMissingAncestorsAndIsReadOnlyUnlessWritable()
        {
            // Neither Open nor Child exists yet, so one constructor call is expected to create
            // both; without the true flag the key is read-only and writing throws.
            using (var reg = new EasyRegistry(Root + @"\Open\Child"))
            {
                Assert.Equal(0, reg.Length);
                Assert.Throws<UnauthorizedAccessException>(() => reg.SetValue("v", "x"));
            }
            using (var parent = new EasyRegistry(Registry.CurrentUser, Root + @"\Open", true))
            {
                // Sub-key names are lower-cased first so the comparison does not rely on the
                // casing the registry reports.
                Assert.Equal(new[] { "child" }, Array.ConvertAll(parent.SubKeys, s => s.ToLowerInvariant()));
                parent.SetValue("v", "x");
            }
        }

        [Fact]
        public void OpenMissingTopLevelKeyThrows()
        {
            // Unlike the nested paths above, this single-segment path is expected to fail with
            // ArgumentException instead of being created.
            Assert.Throws<ArgumentException>(() => new EasyRegistry("EasyRegistryNoSuchTopLevelKey"));
        }

        [Fact]
        public void GetValueFallsBackToDefaultAndConvertsStoredText()
        {
            using (var reg = new EasyRegistry(Root + @"\Read", true))
            {
                Assert.False(reg.Exists("n"));
                // The default's type sets the return type, so with the value missing each call
                // hands back its own default.
                Assert.Equal("d", reg.GetValue("n", "d"));
                Assert.Equal(7L, reg.GetValue("n", 7L));
                Assert.True(reg.GetValue("n", true));
                reg.SetValue("n", "42");
                Assert.True(reg.Exists("n"));
                Assert.Equal(RegistryValueKind.String, reg.GetValueKind("n"));
                // The value is stored as the text "42" with kind String, yet a long default makes
                // the wrapper parse it to 42, while text like "abc" surfaces as FormatException.
                Assert.Equal(42L, reg.GetValue("n", 0L));
                reg.SetValue("n", "abc");
                Assert.Throws<FormatException>(() => reg.GetValue("n", 0L));
            }
        }

        [Fact]
        public void SetValueStoresEachTypeUnderItsKind()
        {
            using (var reg = new EasyRegistry(Root + @"\Write", true))
            {
                reg.SetValue("s", "text");
                reg.SetValue("l", -5L);
                reg.SetValue("t", true);
                reg.SetValue("f", false);
                reg.SetValue("o", new byte[] { 1, 2 });
                Assert.Equal(RegistryValueKind.String, reg.GetValueKind("s"));
                // Longs and bools are both expected as DWord, so -5 must keep its sign and true
                // and false must come back as bools.
                Assert.Equal(RegistryValueKind.DWord, reg.GetValueKind("l"));
                Assert.Equal(RegistryValueKind.DWord, reg.GetValueKind("t"));
                Assert.Equal(RegistryValueKind.Binary, reg.GetValueKind("o"));
                Assert.Equal("text", reg.GetValue("s", ""));
                Assert.Equal(-5L, reg.GetValue("l", 0L));
                Assert.True(reg.GetValue("t", false));
                Assert.False(reg.GetValue("f", true));
                // The null default is cast to object so the call has a concrete type, and the byte
                // array is expected back as written.
                Assert.Equal(new byte[] { 1, 2 }, reg.GetValue("o", (object)null));
                // One past int.MaxValue cannot fit a DWord, so the write must fail with
                // ArgumentException or any subclass of it.
                Assert.ThrowsAny<ArgumentException>(() => reg.SetValue("big", (long)int.MaxValue + 1));
            }
        }

        [Fact]
        public void DeleteValueRemovesItAndThrowsWhenMissing()
        {
            using (var reg = new EasyRegistry(Root + @"\Delete", true))
            {
                reg.SetValue("v", "x");
                reg.DeleteValue("v");
                Assert.False(reg.Exists("v"));
                Assert.Throws<ArgumentException>(() => reg.DeleteValue("v"));
            }
        }

        [Fact]
        public void ListsSubKeysNamesAndValuesInTheSameOrder()
        {
            // Creating and closing Sub first gives the listed key exactly one sub-key before any
            // value is written.
            new EasyRegistry(Root + @"\List\Sub").Close();
            using (var reg = new EasyRegistry(Root + @"\List", true))
            {
                reg.SetValue("a", "1");
                reg.SetValue("b", 2L);
                Assert.Equal(1, reg.SubKeysLength);
                Assert.Equal("sub", reg.SubKeys[0].ToLowerInvariant());
                Assert.Equal(2, reg.Length);
                object[] names = reg.Names, values = reg.Values;
                Assert.Equal(2, names.Length);
                // Name order is not fixed, so each value is checked against its own name; b was
                // written as the long 2 but is expected back as the int 2 a DWord holds.
                for (int i = 0; i < names.Length; ++i)
                    Assert.Equal((string)names[i] == "a" ? (object)"1" : 2, values[i]);
            }
        }

        [Fact]
        public void CallsAfterCloseThrow()
        {
            var reg = new EasyRegistry(Root + @"\Close", true);
            reg.Close();
            Assert.Throws<ArgumentNullException>(() => reg.GetValue("v", ""));
            Assert.Throws<ArgumentNullException>(() => reg.SetValue("v", ""));
            Assert.Throws<ArgumentNullException>(() => reg.DeleteValue("v"));
            // The using block disposes this new instance, so Exists must then throw just like the
            // calls after Close.
            using (reg = new EasyRegistry(Root + @"\Close")) { }
            Assert.Throws<ArgumentNullException>(() => reg.Exists("v"));
        }
    }
}
