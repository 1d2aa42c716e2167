/*
 * Sends HTTP GET and form-encoded POST requests with fixed browser-style headers, and returns the
 * response body as text or the response object itself. Each method builds an HttpWebRequest from
 * the shared static header values and attaches the caller's CookieContainer, so cookies the server
 * sets are stored in it. On any exception the method closes whatever response exists, logs the URL
 * and message, and returns an empty string or null instead of throwing.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using wojilu;

namespace AutoUpdater.Common {
    public class HttpHelp {
        /// <summary>
        /// One shared logger that receives every request failure.
        /// </summary>
        private static ILog loger = LogManager.GetLogger( typeof( HttpHelp ) );

        /// <summary>
        /// 请求数据的类型为：application/x-www-form-urlencoded
        /// </summary>
        private static string contentType = "application/x-www-form-urlencoded";

        private static string accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/x-silverlight, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/x-silverlight-2-b1, */*";
        /// <summary>
        /// Every request identifies itself with this browser-style User-Agent string.
        /// </summary>
        private static string userAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/30.0.1599.101 Safari/537.36";


        /// <summary>
        /// //连接URL，并返回数据:GET方式
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cookie"></param>
        /// <returns></returns>
        public static string Get( string url, CookieContainer cookie ) {
            // Passes a null encoding, so the body is decoded by StreamReader's default.
            return Get( url, cookie, null );
        }

        /// <summary>
        /// 连接URL，并返回数据:GET方式
        /// </summary>
        /// <param name="url"></param>
        /// <param name="cookie"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string Get( string url, CookieContainer cookie, Encoding encoding ) {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create( url );
            request.UserAgent = userAgent;
            request.ContentType = contentType;
            // With a null container, cookies are neither sent nor kept; a non-null one also
            // collects the cookies the server sets.
            request.CookieContainer = cookie;
            request.Accept = accept;
            request.Method = "get";

            WebResponse response = null;
            try {
                response = request.GetResponse();
                if (cookie != null) {
                    cookie = request.CookieContainer;
                }
                Stream resStream = response.GetResponseStream();
                // Without an explicit encoding, the reader honours a byte order mark and otherwise
                // decodes the body as UTF-8.
                StreamReader reader = encoding == null ? new StreamReader( resStream ) : new StreamReader( resStream, encoding );
                string strResult = reader.ReadToEnd();
                response.Close();
                return strResult;
            }
            catch (Exception ex) {
                // Closing the opened response, or the error response that a WebException holds,
                // gives its connection back to the pool.
                if (response != null) {
                    response.Close();
                }
                (ex as WebException)?.Response?.Close();
                loger.Error( "连接地址" + url + "\n错误原因：" + ex.Message );
                // Every failure ends here with an empty string, including an HTTP error status
                // that GetResponse raises as a WebException, so it looks the same as an empty
                // body.
                return "";
            }
        }

        /// <summary>
        /// 模拟post方式连接URL，并返回数据 (paramData的数据形式为：key1=value1&key2=value2)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="paramData"></param>
        /// <returns></returns>
        public static string post( string url, string paramData, CookieContainer cookie ) {
            string strResult = string.Empty;//返回的数据
            Encoding dataEncode = Encoding.UTF8;
            HttpWebResponse hwresponse = null;
            try {
                // paramData must already be form-encoded, such as a=1&b=2, and is sent as UTF-8.
                // ContentLength counts bytes, not characters: "名=1" gives 3 + 2 = 5 bytes.
                byte[] byteData = dataEncode.GetBytes( paramData );
                HttpWebRequest hwrequest = (HttpWebRequest)HttpWebRequest.Create( new Uri( url ) );
                hwrequest.Method = "POST";
                hwrequest.UserAgent = userAgent;
                hwrequest.ContentType = contentType;
                hwrequest.CookieContainer = cookie;
                hwrequest.Accept = accept;
                hwrequest.ContentLength = byteData.Length;
                // The body must be fully written and the stream closed before GetResponse, because
                // ContentLength was fixed above.
                Stream stream = hwrequest.GetRequestStream();
                stream.Write( byteData, 0, byteData.Length );
                stream.Close();
                hwresponse = (HttpWebResponse)hwrequest.GetResponse();

                if (cookie != null) {
                    // Replaces the response's Cookies with everything the container holds for the
                    // request URI, which can include cookies from earlier requests as well as
                    // those set by this reply.
                    hwresponse.Cookies = hwrequest.CookieContainer.GetCookies( hwrequest.RequestUri );
                }
                cookie = hwrequest.CookieContainer;
                // The reply is decoded as UTF-8 whatever charset the server declares.
                StreamReader sr = new StreamReader( hwresponse.GetResponseStream(), dataEncode );
                strResult = sr.ReadToEnd();
                sr.Close();
                hwresponse.Close();
            }
            catch (Exception ex) {
                if (hwresponse != null) {
                    hwresponse.Close();
                }
                (ex as WebException)?.Response?.Close();
                strResult = "";
                loger.Error( "连接地址" + url + "\n错误原因：" + ex.Message );
            }
            return strResult;
        }

        /// <summary>
        /// Sends the same POST as post but returns the HttpWebResponse after closing it, instead of
        /// its body. On failure it logs the error and returns null.
        /// </summary>
        public static HttpWebResponse postGetResponse( string url, string paramData, CookieContainer cookie ) {
            HttpWebResponse hwresponse = null;//返回的数据
            Encoding dataEncode = Encoding.UTF8;
            try {
                byte[] byteData = dataEncode.GetBytes( paramData );
                HttpWebRequest hwrequest = (HttpWebRequest)HttpWebRequest.Create( new Uri( url ) );
                hwrequest.Method = "POST";
                hwrequest.UserAgent = userAgent;
                hwrequest.ContentType = contentType;
                hwrequest.CookieContainer = cookie;
                hwrequest.Accept = accept;
                hwrequest.ContentLength = byteData.Length;
                Stream stream = hwrequest.GetRequestStream();
                stream.Write( byteData, 0, byteData.Length );
                stream.Close();
                hwresponse = (HttpWebResponse)hwrequest.GetResponse();

                if (cookie != null) {
                    // As in post, the response's Cookies become the container's cookies for the
                    // request URI.
                    hwresponse.Cookies = hwrequest.CookieContainer.GetCookies( hwrequest.RequestUri );
                }
                cookie = hwrequest.CookieContainer;
                hwresponse.Close();
                return hwresponse;
            }
            catch (Exception ex) {
                (ex as WebException)?.Response?.Close();
                hwresponse = null;
                loger.Error( "连接地址" + url + "\n错误原因：" + ex.Message );
            }
            return hwresponse;
        }

    }
}
