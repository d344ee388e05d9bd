<%@ WebHandler Language="C#" Class="example" %>
// 示例页: 按 fun 参数调用库的公开方法, 结果以纯文本输出, 每行一条
using System.Data;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using drarara.lib;

public class example : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable
    {
        get { return false; }
    }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        rcomm.stop_inject_a();
        cj_data d = new cj_data();
        // 库在 try/catch 里调用 Response.End, Mono 有时不再抛出它的中止: 请求已被拒绝时到此为止
        if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0)
        {
            return;
        }
        HttpRequest q = context.Request;
        switch (q["fun"])
        {
            case "addhits": write(context, d.t2_addhits_xiaoshuo(q["id"])); break;
            case "dayhits": write(context, d.t2_get_contlist_by_dayhits(q["orders"])); break;
            case "keyword": write(context, d.t2_get_contlist_by_keyword(q["keyword"])); break;
            case "login": write(context, d.rpc_login_uid(q["uid"], q["pwd"]).ToString()); break;
            case "shebei": write(context, d.rpc_get_updated_shebei()); break;
            case "shebei_chulied": d.rpc_set_shebei_zhuantai_chulied(q["id"]); write(context, "ok"); break;
            case "jizhongqis": write(context, d.get_jizhongqis_all_j(q["addr"])); break;
            case "username": write(context, rcomm.get_logined_username()); break;
            case "md5": write(context, rcomm.md5(q["s"])); break;
        }
    }

    static void write(HttpContext context, string s)
    {
        context.Response.Write(s + "\n");
    }

    static void write(HttpContext context, DataTable dt)
    {
        foreach (DataRow r in dt.Rows)
        {
            write(context, string.Join("|", r.ItemArray));
        }
    }
}
