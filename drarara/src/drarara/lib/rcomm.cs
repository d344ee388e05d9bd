using System;
using System.Web;
using System.Web.Security;

namespace drarara.lib
{
    /// <summary>
    /// 业务逻辑类rcomm 的摘要说明
    /// </summary>
    public class rcomm
    {      /// <summary>
        /// 
        /// </summary>
        /// <param name="s"></param>
        public static void js_alert(string s)
        {
            //输出提示信息。
            HttpContext.Current.Response.Write("<script language=javascript>alert(\"" + s + "\");</script>");
        }
        
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string md5(string s)
        {

            string pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(s, "MD5");
            pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(pwd, "MD5");
            pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(pwd, "MD5");
            pwd = FormsAuthentication.HashPasswordForStoringInConfigFile(pwd, "MD5");
            return pwd;
        }
        /// <summary>
        /// 
        /// </summary>
        public static void stop_inject_a()
        {
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                stop_inject.stop_inject_a(context);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string get_logined_username()
        {
            string ss = "";
            try
            {
                if (HttpContext.Current.Request.Cookies["wzUserID"] == null || HttpContext.Current.Request.Cookies["wzUserID"].Value.Equals(System.String.Empty))
                {
                    if (HttpContext.Current.Session["wzUserID"] != null)
                    {
                        ss = HttpContext.Current.Session["wzUserID"].ToString();
                    }
                }
                else
                {
                    ss = FormsAuthentication.Decrypt(HttpContext.Current.Request.Cookies["wzUserID"].Value).Name;
                }
            }
            catch 
            {
                ss = "";
            }
            return ss;
        }
       /// <summary>
       /// 
       /// </summary>
       /// <returns></returns>
        public static string get_adminlogined_username()
        {
            string ss = "";
            if (HttpContext.Current.Request.Cookies["avipUserID"] != null && !System.String.IsNullOrEmpty( HttpContext.Current.Request.Cookies["avipUserID"].Value))
            {
                ss = FormsAuthentication.Decrypt(HttpContext.Current.Request.Cookies["avipUserID"].Value)?.Name ?? "";
            }
            else
            {
                if (HttpContext.Current.Session["avipUserID"] != null)
                {
                    ss = HttpContext.Current.Session["avipUserID"].ToString();
                }
            }
            return ss;
        }
    }

}
