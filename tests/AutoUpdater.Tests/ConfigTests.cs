/*
 * Checks that AutoUpdaterConfig.Instance carries the settings from the config file next to the
 * test binaries, and that Save writes a changed Version back to that file; the file's shipped text
 * is restored afterwards.
 */
using System;
using System.IO;
using AutoUpdater.Commom.Config;
using Xunit;

namespace AutoUpdater.Tests {
    public class ConfigTests {
        [Fact]
        public void InstanceHoldsTheShippedSettingsAndSaveWritesThemBack() {
            AutoUpdaterConfig config = AutoUpdaterConfig.Instance;
            Assert.Equal( "/tmp/autoupdater/install", config.SavePath );
            Assert.Equal( "1.0.0", config.Version );
            Assert.Equal( "AutoUpdater", config.ProductName );
            Assert.Equal( "AutoUpdater.exe", config.ProgramName );
            Assert.Equal( "AutoUpdater", config.TitleName );
            Assert.Equal( "backup", config.BackZipFile );
            Assert.Equal( "http://127.0.0.1:8000/version.txt", config.srpUrl );

            string file = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "config", "AutoUpdaterConfig.config" );
            // The file is read before anything changes, so the finally block can put the exact
            // shipped text back even if Save or the assert fails.
            string shipped = File.ReadAllText( file );
            try {
                config.Version = "2.0.0";
                AutoUpdaterConfig.Save();
                Assert.Contains( "<Version>2.0.0</Version>", File.ReadAllText( file ) );
            }
            finally {
                // Both the object and the file are reset, so later reads see 1.0.0 whether they go
                // through Instance or through the file.
                config.Version = "1.0.0";
                File.WriteAllText( file, shipped );
            }
        }
    }
}
