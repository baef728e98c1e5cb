/*
 * Backs a content model management page whose load runs the admin login check, then turns away
 * requests that carry no referring page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvreTix.BLL;

namespace EvreTix.WebSite.Manage.Content
{
    public class ModelManage : CustomerPageAction, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            B_Admin badmin = new B_Admin();
            badmin.CheckIsLogin();
            try
            {
                // The value is thrown away; reading it throws when UrlReferrer is null, as when
                // the request has no Referer header, and the catch below reports that as a bad
                // request.
                Request.UrlReferrer.AbsoluteUri.ToString();
            }
            catch (NullReferenceException)
            {
                EvreTix.Common.function.WriteErrMsg("<li>错误的Url或非法的请求！</li>", "");
            }
        }
    }
}
