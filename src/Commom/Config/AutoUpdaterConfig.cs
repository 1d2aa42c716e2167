/*
 * Holds the updater's settings, read once into the static Instance through wojilu's cfgHelper and
 * written back by Save. MyFile marks one entry of a file list as a directory or a plain file.
 */
using System;
using wojilu;
using wojilu.Data;

namespace AutoUpdater.Commom.Config {
    public class AutoUpdaterConfig {
        //升级文件安装下的路径 ,必须存在该文件位置.
        public string SavePath { get; set; }
        //升级版本
        public string Version { get; set; }
        //升级显示名称
        public string ProductName { get; set; }

        // 升级 程序名
        public string ProgramName { get; set; }
        
        // 软件的标题名称
        public string TitleName { get; set; }
        
        // 备份路径
        public string BackZipFile { get; set; }

 
        /// <summary>
        /// Backing value for srpUrl, kept until the setter replaces it.
        /// </summary>
        private string _srpUrl = "update.example";

        // 更新地址
        public string srpUrl
        {
            get { return _srpUrl; }
            set { _srpUrl = value; }
        }

        /// <summary>
        /// Set by the static initializer when the type is first used, so all readers share one
        /// object; changes reach storage only through Save.
        /// </summary>
        public static AutoUpdaterConfig Instance = getConfig();
        private static AutoUpdaterConfig getConfig() {
            return wojilu.cfgHelper.Read<AutoUpdaterConfig>();
        }

        public static void Save() {
            wojilu.cfgHelper.Write(Instance);
        }
    }

    public class MyFile : CacheObject {
        public static MyFile Instance = new MyFile();

        // 是否目录
        public bool IsDirectory { get; set; }

    }

}
