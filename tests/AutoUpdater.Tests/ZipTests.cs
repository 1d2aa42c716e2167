/*
 * Tests Zip.CreateZipFile and Zip.UnZipFile on a fixture built in a unique temp folder, where
 * install holds bin/a.dll, bin/sub/b.dll and app.exe. A backup lands at
 * install/backup/BackZipFile.zip and keeps only a folder's direct files. Missing names, null lists
 * and empty lists are skipped. Unpacking ignores a missing archive and any entry that would land
 * outside the target, and with a null target it unpacks into the current directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AutoUpdater.Commom;
using AutoUpdater.Commom.Config;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace AutoUpdater.Tests {
    public class ZipTests : IDisposable {
        /// <summary>
        /// A new GUID for each instance stops repeated or parallel runs from sharing files; Dispose
        /// removes the whole tree.
        /// </summary>
        private string root = Path.Combine( Path.GetTempPath(), "AutoUpdater.Tests." + Guid.NewGuid().ToString( "N" ) );
        private string install;

        public ZipTests() {
            install = Path.Combine( root, "install" );
            Directory.CreateDirectory( Path.Combine( install, "bin", "sub" ) );
            File.WriteAllText( Path.Combine( install, "bin", "a.dll" ), "a" );
            File.WriteAllText( Path.Combine( install, "bin", "sub", "b.dll" ), "b" );
            File.WriteAllText( Path.Combine( install, "app.exe" ), "app" );
        }

        public void Dispose() {
            Directory.Delete( root, true );
        }

        private static MyFile folder( string name ) {
            return new MyFile { Name = name, IsDirectory = true };
        }

        private static MyFile file( string name ) {
            return new MyFile { Name = name };
        }

        private string backupZip() {
            // The tests expect this fixed file name inside the folder named by the last
            // CreateZipFile argument.
            return Path.Combine( install, "backup", "BackZipFile.zip" );
        }

        [Fact]
        public void BackupUnpacksToTheSameFilesWithoutSubfolders() {
            Zip.CreateZipFile( install, new List<MyFile> { folder( "bin" ), file( "app.exe" ) }, "backup" );
            Assert.True( File.Exists( backupZip() ) );

            string target = Path.Combine( root, "target" );
            Directory.CreateDirectory( target );
            Zip.UnZipFile( backupZip(), target );
            Assert.Equal( "a", File.ReadAllText( Path.Combine( target, "bin", "a.dll" ) ) );
            Assert.Equal( "app", File.ReadAllText( Path.Combine( target, "app.exe" ) ) );
            // bin/sub and its b.dll never reach the archive, so backing up a folder covers only
            // the files directly inside it.
            Assert.False( Directory.Exists( Path.Combine( target, "bin", "sub" ) ) );
        }

        [Fact]
        public void BackupRules() {
            string backup = Path.Combine( install, "backup" );
            // Neither a null list nor an empty one may create the backup folder, which the next
            // assert checks.
            Zip.CreateZipFile( install, null, "backup" );
            Zip.CreateZipFile( install, new List<MyFile>(), "backup" );
            Assert.False( Directory.Exists( backup ) );

            // A name that does not exist must not throw; nothing else is asserted here.
            Zip.CreateZipFile( install, new List<MyFile> { file( "missing.exe" ) }, "backup" );

            Directory.CreateDirectory( backup );
            // A stale archive placed first shows that the next backup replaces it rather than
            // adding to it.
            File.WriteAllText( backupZip(), "an earlier backup" );
            Zip.CreateZipFile( install, new List<MyFile> { folder( "missing" ), file( "app.exe" ) }, "backup" );
            using (ZipFile zipFile = new ZipFile( backupZip() )) {
                // The missing folder is skipped and only app.exe is stored, so a single entry also
                // proves the old content is gone.
                Assert.Equal( "app.exe", Assert.Single( zipFile.Cast<ZipEntry>() ).Name );
            }
        }

        [Fact]
        public void UnpackRules() {
            // A missing archive is ignored instead of raising.
            Zip.UnZipFile( Path.Combine( root, "missing.zip" ), install );

            string update = Path.Combine( root, "update.zip" );
            using (ZipOutputStream s = new ZipOutputStream( File.Create( update ) )) {
                // Extracted into install, ../evil.txt would resolve to root/evil.txt, one level
                // above the target.
                foreach (string name in new[] { "../evil.txt", "app.exe" }) {
                    s.PutNextEntry( new ZipEntry( name ) );
                    byte[] data = Encoding.UTF8.GetBytes( "new" );
                    s.Write( data, 0, data.Length );
                }
            }
            Zip.UnZipFile( update, install );
            Assert.False( File.Exists( Path.Combine( root, "evil.txt" ) ) );
            Assert.Equal( "new", File.ReadAllText( Path.Combine( install, "app.exe" ) ) );

            string current = Environment.CurrentDirectory;
            // With a null target the entries go to the current directory. That setting is process
            // wide, so it points at install/bin only inside try and is restored in finally.
            Environment.CurrentDirectory = Path.Combine( install, "bin" );
            try {
                Zip.UnZipFile( update, null );
            }
            finally {
                Environment.CurrentDirectory = current;
            }
            // From bin, ../evil.txt would resolve into install, which must stay free of it.
            Assert.False( File.Exists( Path.Combine( install, "evil.txt" ) ) );
            Assert.Equal( "new", File.ReadAllText( Path.Combine( install, "bin", "app.exe" ) ) );
        }
    }
}
