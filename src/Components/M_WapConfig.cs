using System;

namespace EvreTix.Components
{
    /// <summary>
    /// WAP模板配置
    /// </summary>
    public class M_WapConfig
    {
        /// <summary>
        /// 首页模板
        /// </summary>
        public string IndexTemp { get; set; }
        /// <summary>
        /// 列表页模板
        /// </summary>
        public string ListTemp { get; set; }
        /// <summary>
        /// 内容页模板
        /// </summary>
        public string ContentTemp { get; set; }
    }
}
