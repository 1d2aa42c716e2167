using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using AutoUpdater.Commom;
using AutoUpdater.Commom.Config;
using AutoUpdater.Common;

namespace AutoUpdater.Example {
    /// <summary>
    /// Example.exe &lt;update.zip&gt; &lt;new version&gt; &lt;name&gt;...: backs up the named files and
    /// folders of SavePath, unpacks the update there, prints the answer of srpUrl and saves the
    /// new version.
    /// </summary>
    class Program {
        static void Main( string[] args ) {
            AutoUpdaterConfig config = AutoUpdaterConfig.Instance;
            List<MyFile> files = new List<MyFile>();
            for (int i = 2; i < args.Length; i++) {
                files.Add( new MyFile { Name = args[ i ], IsDirectory = Directory.Exists( Path.Combine( config.SavePath, args[ i ] ) ) } );
            }
            Zip.CreateZipFile( config.SavePath, files, config.BackZipFile );
            Zip.UnZipFile( args[ 0 ], config.SavePath );
            Console.WriteLine( HttpHelp.Get( config.srpUrl, new CookieContainer() ) );
            config.Version = args[ 1 ];
            AutoUpdaterConfig.Save();
        }
    }
}
