/*
 * Exercises shared helper code through its public entry points: a string cipher with its digit
 * encoding and parameter packing, a file-backed memory cache, embedded resource lookup,
 * connection-string conversion, caption wrapping for a layout item and a permission check. Each
 * test builds its own inputs, so none depends on another's state.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Sage.PL.Manufacturing.Common;
using Sage.PL.Manufacturing.Common.Services.AdditionalField;
using Sage.PL.Manufacturing.Common.Services.Permissions;
using DevExpress.XtraLayout;
using Xunit;

namespace Lorvomex.MF.Reports.Tests.Common
{
    public class StringCipherTests
    {
        [Fact]
        public void EncryptedText_DecryptsWithItsPassword_AndNotWithAnother()
        {
            string secret = StringCipher.EncryptString("Hasło pracownika", "klucz");
            Assert.Equal("Hasło pracownika", StringCipher.DecryptString(secret, "klucz"));
            // Decrypting with a different password is expected to give an empty string rather than
            // throw, so callers must treat "" as failure.
            Assert.Equal("", StringCipher.DecryptString(secret, "inny klucz"));
        }

        [Fact]
        public void EncodeDecode_GoesBothWays_AndGivesMinusOneOnBadInput()
        {
            // Each character becomes its three-digit character code, so "AB" gives "065" then
            // "066"; a non-digit in the input makes decoding return "-1".
            Assert.Equal("065066", StringCipher.EncodeDecode("AB", true));
            Assert.Equal("AB", StringCipher.EncodeDecode("065066", false));
            Assert.Equal("-1", StringCipher.EncodeDecode("06x", false));
        }

        [Fact]
        public void WriteParams_PrefixesLengths_AndEncodesTheLast()
        {
            // Traced: "S" as it is, then "03" and "abc", then "06" and the six encoded digits of
            // "AB"; here the later items get a two-digit length prefix and only the last is
            // encoded. An empty list gives "-1".
            Assert.Equal("S03abc06065066", StringCipher.WriteParams(new List<string> { "S", "abc", "AB" }));
            Assert.Equal("-1", StringCipher.WriteParams(new List<string>()));
        }
    }

    public class CommonLibraryTests
    {
        [Fact]
        public void MemoryCache_SavedToFile_LoadsIntoANewInstance()
        {
            string path = Path.GetTempFileName();
            // TestCache exists only to put an entry into the inherited store before saving; the
            // reading side is a plain MemoryCache on the same file.
            var cache = new TestCache(path);
            cache.Put("a", 5);
            Assert.True(cache.SaveToFile());

            var loaded = new Sage.PL.Manufacturing.Common.Cache.MemoryCache<int>(path);
            loaded.LoadCache();
            Assert.True(loaded.TryGetValue("a", out int value));
            Assert.Equal(5, value);

            // Overwriting the file with text that is not a cache and reloading must not throw, and
            // must leave the earlier "a" entry gone, so a failed load keeps no stale contents.
            File.WriteAllText(path, "not a cache");
            loaded.LoadCache();
            Assert.False(loaded.TryGetValue("a", out _));
        }

        [Fact]
        public void EmbeddedResource_IsFoundByTheEndOfItsName()
        {
            // Only the end of the manifest name is given; Trim drops any line break the resource
            // file ends with.
            Assert.Equal("zasób testowy", EmbeddedResource.GetString(typeof(CommonLibraryTests).Assembly, "Resource.txt").Trim());
        }

        [Fact]
        public void SqlConnectionToConnectionString_KeepsThePassword()
        {
            var connection = new SqlConnection("Data Source=localhost;User ID=sa;Password=tajne");
            Assert.Contains("tajne", GlobalIntegration.SqlConnectionToConnectionString(connection));
        }

        [Fact]
        public void PrepareCaption_WrapsEvery35Characters()
        {
            var item = new LayoutControlItem();
            // 80 characters wrapped every 35 give lines of 35, 35 and 10, hence two line breaks;
            // the item is passed by ref and its MaxSize is expected to be set as well.
            string caption = AdditionalFieldService.PrepareCaption(new string('x', 80), ref item);
            Assert.Equal(3, caption.Split('\n').Length);
            Assert.Equal(new System.Drawing.Size(480, 60), item.MaxSize);
        }

        [Fact]
        public void CheckPermissions_IsFalseForAnUnknownOperation()
        {
            // A null first argument is accepted and the check answers false instead of throwing.
            Assert.False(VeryfyPermissions.CheckPermissions(null, "MF_PANEL"));
        }

        private class TestCache : Sage.PL.Manufacturing.Common.Cache.MemoryCache<int>
        {
            public TestCache(string path) : base(path) { }
            /// <summary>
            /// Writes straight into the inherited cache collection, which the public surface of
            /// MemoryCache gives no setter for.
            /// </summary>
            public void Put(string key, int value) => cache[key] = value;
        }
    }
}
