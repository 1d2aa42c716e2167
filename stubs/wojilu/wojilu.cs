// Stand-in for the wojilu framework, which no package registry serves: only the members that
// AutoUpdater calls, each doing its work with the .NET Framework's own classes.
using System;
using System.IO;
using System.Xml.Serialization;

namespace wojilu {
    /// <summary>
    /// Reads and writes an object as XML in config/&lt;type name&gt;.config under the program's folder.
    /// </summary>
    public class cfgHelper {
        public static T Read<T>() where T : new() {
            string file = getPath( typeof( T ) );
            if (!File.Exists( file )) {
                return new T();
            }
            using (FileStream stream = File.OpenRead( file )) {
                return (T)new XmlSerializer( typeof( T ) ).Deserialize( stream );
            }
        }

        public static void Write( object obj ) {
            string file = getPath( obj.GetType() );
            Directory.CreateDirectory( Path.GetDirectoryName( file ) );
            using (FileStream stream = File.Create( file )) {
                new XmlSerializer( obj.GetType() ).Serialize( stream, obj );
            }
        }

        private static string getPath( Type type ) {
            return Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "config", type.Name + ".config" );
        }
    }

    public class strUtil {
        /// <summary>
        /// Joins a and b with exactly one separator between them.
        /// </summary>
        public static string Join( string a, string b, string separator ) {
            return a.TrimEnd( separator.ToCharArray() ) + separator + b.TrimStart( separator.ToCharArray() );
        }
    }

    public interface ILog {
        void Error( string msg );
    }

    public class LogManager {
        public static ILog GetLogger( Type type ) {
            return new ErrorLog( type.Name );
        }

        private class ErrorLog : ILog {
            private string typeName;

            public ErrorLog( string typeName ) {
                this.typeName = typeName;
            }

            public void Error( string msg ) {
                Console.Error.WriteLine( "{0:yyyy-MM-dd HH:mm:ss} ERROR {1} - {2}", DateTime.Now, typeName, msg );
            }
        }
    }
}

namespace wojilu.Data {
    public class CacheObject {
        public string Name { get; set; }
    }
}
