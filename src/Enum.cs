using System;

namespace AutoUpdater {
    /// <summary>
    /// 模拟投递的数据类型
    /// </summary>
    public enum PostDataType {
        /// <summary>
        /// How the data for a simulated post is supplied.
        /// </summary>
        String,
        Byte,
        FilePath
    }

    /// <summary>
    /// 返回结果的数据类型
    /// </summary>
    public enum ResultType {
        /// <summary>
        /// Form in which a request result is returned.
        /// </summary>
        String,
        Byte,
        Imge
    }

    /// <summary>
    /// 获取返回到的Cookie的类型
    /// </summary>
    public enum ResultCookieType {
        String,
        CookieCollection
    }
}
