using System;
using System.Configuration;

namespace EvreTix.Components
{
    /// <summary>
    /// 站点配置
    /// </summary>
    public static class SiteConfig
    {
        /// <summary>
        /// 站点选项（web.config 的 appSettings）
        /// </summary>
        public static class SiteOption
        {
            /// <summary>
            /// 上传文件目录（站点根目录下）
            /// </summary>
            public static string UploadDir
            {
                // Gives null when appSettings has no UploadDir key; the value is read again on
                // every access.
                get { return ConfigurationManager.AppSettings["UploadDir"]; }
            }
        }
    }
}
