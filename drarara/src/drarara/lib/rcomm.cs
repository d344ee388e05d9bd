/*
 * Static helpers for the current HTTP request: writing an alert script, hashing with repeated MD5,
 * passing the current context to stop_inject, and reading logged-in user names from
 * forms-authentication cookies or the session.
 */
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

            // MD5 is applied four times, each pass hashing the uppercase hex string from the pass
            // before. The result is a 32-character hex string.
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
                // Outside a request there is no context, and nothing is checked.
                stop_inject.stop_inject_a(context);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public static string get_logined_username()
        {
            string username = "";
            try
            {
                // A non-empty cookie wins and is decrypted as a forms ticket, whose Name is
                // returned. Otherwise the session value is used. Any exception, such as a bad
                // ticket or no session, yields "".
                if (HttpContext.Current.Request.Cookies["wzUserID"] == null || HttpContext.Current.Request.Cookies["wzUserID"].Value.Equals(System.String.Empty))
                {
                    if (HttpContext.Current.Session["wzUserID"] != null)
                    {
                        username = HttpContext.Current.Session["wzUserID"].ToString();
                    }
                }
                else
                {
                    username = FormsAuthentication.Decrypt(HttpContext.Current.Request.Cookies["wzUserID"].Value).Name;
                }
            }
            catch 
            {
                username = "";
            }
            return username;
        }
       /// <summary>
       /// 
       /// </summary>
       /// <returns></returns>
        public static string get_adminlogined_username()
        {
            string username = "";
            if (HttpContext.Current.Request.Cookies["avipUserID"] != null && !System.String.IsNullOrEmpty( HttpContext.Current.Request.Cookies["avipUserID"].Value))
            {
                // A null ticket gives "" through the null-conditional. This method has no catch,
                // so an exception from Decrypt or from a missing session reaches the caller.
                username = FormsAuthentication.Decrypt(HttpContext.Current.Request.Cookies["avipUserID"].Value)?.Name ?? "";
            }
            else
            {
                if (HttpContext.Current.Session["avipUserID"] != null)
                {
                    username = HttpContext.Current.Session["avipUserID"].ToString();
                }
            }
            return username;
        }
    }

}
