/*
 * Checks StaticMethods' FTP download and file helpers against a live FTP server started once for
 * the class. Every temp file is created in that server's folder, which is also the FTP root.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using RALRIZA.BrimeNex.Priority.Common;
using Xunit;

namespace RALRIZA.Common.Tests
{
    /// <summary>
    /// xUnit creates one FtpServer for all tests of this class and disposes it after the last one.
    /// </summary>
    public class FileAndFtpTests : IClassFixture<FtpServer>
    {
        private readonly FtpServer _server;

        public FileAndFtpTests(FtpServer server)
        {
            _server = server;
        }

        private string TempFile(byte[] data)
        {
            string file = Path.Combine(_server.Folder, Guid.NewGuid().ToString("N"));
            if (null != data)
                File.WriteAllBytes(file, data);
            return file;
        }

        [Fact]
        public void FtpDownloadFileFetchesAFile()
        {
            Directory.CreateDirectory(Path.Combine(_server.Folder, "out"));
            File.WriteAllText(Path.Combine(_server.Folder, "out", "prices.txt"), "1;2;3");
            string target = TempFile(null);

            // The server accepts only user reader with password secret, set in FtpServer. Wrong
            // credentials surface as a WebException, not as false.
            Assert.True(StaticMethods.FTP_DownloadFile("127.0.0.1:" + _server.Port, "out", "prices.txt", "reader", "secret", target));
            Assert.Equal("1;2;3", File.ReadAllText(target));

            Assert.Throws<WebException>(() => StaticMethods.FTP_DownloadFile("127.0.0.1:" + _server.Port, "out", "prices.txt", "reader", "wrong", TempFile(null)));
        }

        [Fact]
        public void CompareFilesChecksLengthThenBytes()
        {
            string first = TempFile(new byte[] { 1, 2, 3 });
            Assert.True(StaticMethods.CompareFiles(first, TempFile(new byte[] { 1, 2, 3 })));
            Assert.False(StaticMethods.CompareFiles(first, TempFile(new byte[] { 1, 2, 3, 4 })));
            // Equal lengths with one differing byte also give false.
            Assert.False(StaticMethods.CompareFiles(first, TempFile(new byte[] { 1, 2, 4 })));
        }

        [Fact]
        public void SaveImageWritesTheDecodedBytes()
        {
            string file = TempFile(null);
            // The second argument is Base64 text and is written as the decoded bytes; null text
            // throws.
            Assert.True(StaticMethods.SaveImage(file, Convert.ToBase64String(new byte[] { 0x89, 0x50, 0x00, 0xff })));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x00, 0xff }, File.ReadAllBytes(file));
            Assert.Throws<ArgumentNullException>(() => StaticMethods.SaveImage(file, null));
        }

        [Fact]
        public void SaveDataWritesUtf8OrAscii()
        {
            string file = TempFile(null);
            Assert.True(StaticMethods.SaveData(file, "שלום a", true));
            Assert.Equal(Encoding.UTF8.GetBytes("שלום a"), File.ReadAllBytes(file));
            StaticMethods.SaveData(file, "שלום a", false);
            // ASCII turns each non-ASCII letter into a question mark.
            Assert.Equal("???? a", File.ReadAllText(file));
            Assert.Throws<ArgumentNullException>(() => StaticMethods.SaveData(null, "a", true));
        }
    }
}
