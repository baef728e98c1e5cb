/*
 * Redirects any request that is not authenticated to the forms login page, and Response.Redirect
 * ends the response there, so the caller's remaining code does not run.
 */
using System;
using System.Web;
using System.Web.Security;

namespace EvreTix.BLL
{
    /// <summary>
    /// 管理员
    /// </summary>
    public class B_Admin
    {
        /// <summary>
        /// 检查管理员是否已经登录，未登录则转到登录页
        /// </summary>
        public void CheckIsLogin()
        {
            HttpContext context = HttpContext.Current;
            if (!context.Request.IsAuthenticated)
            {
                context.Response.Redirect(FormsAuthentication.LoginUrl);
            }
        }
    }
}
