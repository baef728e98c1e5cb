/*
 * Shared page helpers: AccessRule has an empty body, and WriteErrMsg discards anything already
 * buffered, writes a minimal error page whose back link falls back to history.back(), then ends
 * the response.
 */
using System;
using System.Web;

namespace EvreTix.Common
{
    /// <summary>
    /// 通用函数
    /// </summary>
    public class function
    {
        /// <summary>
        /// 后台页面的访问规则，页面加载时首先调用
        /// </summary>
        public static void AccessRule()
        {
        }

        /// <summary>
        /// 显示错误信息并结束页面，url为空时返回上一页
        /// </summary>
        public static void WriteErrMsg(string msg, string url)
        {
            HttpResponse response = HttpContext.Current.Response;
            string back = string.IsNullOrEmpty(url) ? "javascript:history.back();" : url;
            response.Clear();
            // msg goes in as raw HTML inside the list, so callers can pass list items; only the
            // link target is attribute-encoded.
            response.Write("<html><head><meta charset=\"utf-8\" /><title>错误信息</title></head><body><h3>错误信息</h3><ul>" + msg + "</ul><a href=\"" + HttpUtility.HtmlAttributeEncode(back) + "\">返回</a></body></html>");
            response.End();
        }
    }
}
