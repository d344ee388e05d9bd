/*
 * Holds application-wide settings in static fields and reads single values from XML files.
 * WELVOZAConfig_init copies the "mssql" and "dataTb_before" app settings into static fields.
 * DBConfig's static constructor calls WELVOZAConfig_init, so the first touch of any DBConfig
 * member loads those settings. BaseConfig's two helpers load an XML file on every call and return
 * the content of the first element with the requested tag.
 */
using WELVOZA.lib.comm;
using System.Xml;
using System.Configuration;
using System.Data.OleDb;
namespace WELVOZA.lib.model
{
    public class WELVOZAConfig
    {
        /// <summary>
        /// Filled from the "mssql" app setting. cj_data compares it with "1" to pick the SQL Server
        /// classes; any other value, including null when the key is absent, selects OLE DB.
        /// </summary>
        public static string isaccess_or_mssql;

        public static string egg_url;
        public static string egg_cont;
        public static string egg_qihao;
        public static string egg_time;
        public static string egg_jieguo;
       

        public static string egg_imgreg;
        public static string egg_biaotype;

        public static string dataTb_before;

        public static int del_how_long_month_ago = 1; //删除前一个月的开奖记录
        public static int is_debug = 0;


        /// <summary>
        /// Re-reads both settings on every call. It has to run before anything reads
        /// isaccess_or_mssql or dataTb_before.
        /// </summary>
        public static void WELVOZAConfig_init()
        {
            isaccess_or_mssql = System.Configuration.ConfigurationManager.AppSettings["mssql"];
            dataTb_before = System.Configuration.ConfigurationManager.AppSettings["dataTb_before"];
        }
    }
   /// <summary>
   /// DbConfig 的摘要说明
   /// </summary>
    public class DBConfig
    {
        public readonly static string CmsConString;

        /// <summary>Help 连接字符串</summary>
        public readonly static string HelpConString;

        /// <summary>数据库表名的前缀</summary>
        public readonly static string TableNamePrefix;

        public readonly static string CollectConString;

        /// <summary>
        /// Runs once, before the first access to any static member of DBConfig.
        /// </summary>
        static DBConfig()
        { 
            WELVOZAConfig.WELVOZAConfig_init();
        }
    }

    public class BaseConfig
    {


        /// <summary>
        /// 获取配置的参数值
        /// </summary> 

        public static string getConfigParamvalue(string Item)
        {
            return string.Empty;
        }
            #region           固有型变

        /// <summary>
        /// 获取配置对象的参数值
        /// </summary>
        /// <param name="Target"></param>
        /// <returns></returns>
        internal static string GetConfigValue(string Target, string XmlPath)
        {
            XmlDocument XMLdoc;
            XMLdoc = new XmlDocument();
            // With a null resolver, Load does not fetch external resources such as DTDs or
            // external entities that the file refers to.
            XMLdoc.XmlResolver = null;
            XMLdoc.Load(XmlPath);
            XmlNodeList oNode = XMLdoc.DocumentElement.GetElementsByTagName(Target);
            // This is the first matching element at any depth under the root. If nothing matches,
            // oNode[0] is null and reading InnerXml throws.
            return oNode[0].InnerXml;
        }

     

        internal static string GetConfigValueb(string Target, string XmlPath)
        {
            XmlDocument XMLdoc;
            XMLdoc = new XmlDocument();
            XMLdoc.XmlResolver = null;
            XMLdoc.Load(XmlPath);
            XmlNodeList oNode = XMLdoc.DocumentElement.GetElementsByTagName(Target);

            // Unlike InnerXml, InnerText drops child markup and decodes entities. For <a>x &amp;
            // <b>y</b></a>, this returns "x & y", while GetConfigValue returns "x &amp; <b>y</b>".
            return oNode[0].InnerText;
        }
        #endregion

    }
}
