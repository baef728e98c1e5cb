/*
 * Loads and saves the three WAP template paths by XML-serializing an M_WapConfig to
 * Config/WapConfig.xml under the site root. Both methods resolve that path through
 * HttpContext.Current, so they work only while a request is being handled.
 */
using System;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using EvreTix.Components;

namespace EvreTix.BLL
{
    /// <summary>
    /// WAP模板配置，保存在 Config/WapConfig.xml
    /// </summary>
    public class B_WapConfig
    {
        /// <summary>
        /// Created once for the type and reused by both getvalue and save.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(M_WapConfig));

        private static string ConfigPath
        {
            get { return HttpContext.Current.Server.MapPath("~/Config/WapConfig.xml"); }
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        public M_WapConfig getvalue()
        {
            using (FileStream fs = File.OpenRead(ConfigPath))
            {
                return (M_WapConfig)serializer.Deserialize(fs);
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void save(M_WapConfig model)
        {
            using (FileStream fs = File.Create(ConfigPath))
            {
                serializer.Serialize(fs, model);
            }
        }
    }
}
