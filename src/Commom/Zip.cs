/*
 * Packs listed files and folders under a base directory into one zip archive, and unpacks an
 * archive into a target folder, using SharpZipLib streams. CreateZipFile resolves each listed name
 * against the base path and passes every file to zipFile, which writes one entry per file. A
 * listed folder adds only its top-level files, stored under the folder's name. UnZipFile reads
 * entries in order, creates their directories and skips any entry that resolves outside the target
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using AutoUpdater.Commom.Config;
using wojilu;

namespace AutoUpdater.Commom {
    public class Zip {

        #region 压缩文件
        /// <summary>
        /// Writes BackZipFile.zip in the folder built from path and zipFilePath, replacing an
        /// existing one. A null or empty list does nothing, and any exception is printed to the
        /// console instead of being thrown.
        /// </summary>
        public static void CreateZipFile( string path, List<MyFile> files, string zipFilePath ) {
             
            try {
                string selectZipPath = strUtil.Join(path , zipFilePath , "\\");
                if (files==null || files.Count <= 0) {
                    return;
                }

                if (!Directory.Exists(selectZipPath))
                {
                    Directory.CreateDirectory(selectZipPath);//不存在自动创建
                }
                selectZipPath = strUtil.Join(selectZipPath, "BackZipFile.zip", "\\");
                if (File.Exists(selectZipPath))
                {
                    File.Delete(selectZipPath); //如果存在，删除文件
                }

                using (ZipOutputStream s = new ZipOutputStream( File.Create( selectZipPath ) )) {
                    // Level 9 is SharpZipLib's strongest compression, trading speed for size.
                    s.SetLevel( 9 );

                    foreach (MyFile file in files) {
                        string tempPath = strUtil.Join(path, file.Name, "\\");
                        if (file.IsDirectory) {
                            // A listed directory that does not exist is skipped. A missing plain
                            // file makes File.OpenRead throw, which ends the archive through the
                            // catch below.
                            if (!Directory.Exists(tempPath)) {
                                continue;
                            }
                            // GetFiles is not recursive, so subfolders of a listed directory stay
                            // out of the archive.
                            string[] folderFiles = Directory.GetFiles(tempPath);
                            foreach (string fileOne in folderFiles) {
                                zipFile( s, fileOne, file.Name );
                            }
                        }
                        else {
                            zipFile( s, tempPath );
                        }
                    }

                    // Finish writes the zip's central directory, without which the archive cannot
                    // be read.
                    s.Finish();
                    s.Close();
                }
            }
            catch (Exception ex)  {
                Console.WriteLine( "Exception during processing {0}", ex );
            }
        }

        /// <summary>
        /// The entry name is the file name, prefixed by folderName and a backslash when one is
        /// given: folderName "bin" with "C:\app\bin\a.dll" gives "bin\a.dll". Content is copied in
        /// 4096-byte chunks.
        /// </summary>
        private static void zipFile( ZipOutputStream s, string filePath, string folderName = "" ) {
            byte[] buffer = new byte[ 4096 ];  //缓冲区大小

            ZipEntry entry = new ZipEntry((folderName!="" ? folderName+ "\\" : folderName) + Path.GetFileName(filePath)); //entry里面保存的是压缩包里面的目录，而不是上面传入的files列表里面的路径。
            entry.DateTime = DateTime.Now;
            s.PutNextEntry( entry );

            using (FileStream fs = File.OpenRead( filePath )) {
                int sourceBytes;
                do {
                    sourceBytes = fs.Read( buffer, 0, buffer.Length ); //每次读取多个文件buffer的内容到目标s里面
                    s.Write( buffer, 0, sourceBytes );
                } while (sourceBytes > 0);
            }


        }
        #endregion

        #region 解压文件
        /// <summary>
        /// Extracts every entry under path, or under the current directory when path is null or
        /// empty. A missing archive is only reported on the console.
        /// </summary>
        public static void UnZipFile( string zipFilePath, string path ) {
            if (!File.Exists( zipFilePath )) {
                Console.WriteLine( "Cannot find file '{0}'", zipFilePath );
                return;
            }

            path = string.IsNullOrEmpty( path ) ? "." : path;
            string basePath = Path.GetFullPath( path );
            // The trailing separator keeps the prefix test below from matching a sibling folder;
            // without it, base C:\out would also accept C:\outside\x.
            if (!basePath.EndsWith( Path.DirectorySeparatorChar.ToString() )) {
                basePath += Path.DirectorySeparatorChar;
            }

            using (ZipInputStream s = new ZipInputStream( File.OpenRead( zipFilePath ) )) {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null) {
                    Console.WriteLine( theEntry.Name );
                    string directoryName = Path.GetDirectoryName( theEntry.Name );
                    string fileName = Path.Combine( path, theEntry.Name );
                    // Entries whose full path leaves basePath after segments such as .. are
                    // resolved are skipped, and the comparison ignores case.
                    if (!Path.GetFullPath( fileName ).StartsWith( basePath, StringComparison.OrdinalIgnoreCase )) {
                        Console.WriteLine( "Skipping entry outside target folder '{0}'", theEntry.Name );
                        continue;
                    }
                    // create directory 
                    if (directoryName.Length > 0) {
                        Directory.CreateDirectory( Path.Combine( path, directoryName ) );
                    }

                    // A directory entry needs only the folder created above. A file entry is
                    // copied out in 2048-byte blocks until Read returns 0.
                    if (fileName != string.Empty && !theEntry.IsDirectory) {
                        using (FileStream streamWriter = File.Create( fileName )) {
                            int size = 2048;
                            byte[] data = new byte[ 2048 ];
                            while (true) {
                                size = s.Read( data, 0, data.Length );
                                if (size > 0)
                                    streamWriter.Write( data, 0, size );
                                else
                                    break;
                            }
                        }

                    }

                }
            }
        }
        #endregion
    }
}
