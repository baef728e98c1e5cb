/*
 * Backs a management guide page: each load first applies the shared access rule, then has a fresh
 * B_Admin check that an administrator is logged in.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EvreTix.BLL;

public class manage_Config_ConfigGuide : CustomerPageAction, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlHead Head1;
    protected HtmlForm formGuide;

    protected void Page_Load(object sender, EventArgs e)
    {
        EvreTix.Common.function.AccessRule();
        B_Admin badmin = new B_Admin();//创建对象
        badmin.CheckIsLogin();
    }
}
