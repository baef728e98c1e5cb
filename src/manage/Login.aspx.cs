/*
 * Signs an administrator in: a valid name and password get a forms-auth cookie that lasts only for
 * the browser session, followed by a redirect to the config guide; otherwise an error label is
 * shown.
 */
using System;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

public class manage_Login : Page
{
    protected TextBox UserName;
    protected TextBox Password;
    protected Label LblMessage;

    //验证 web.config 中的管理员帐号
    protected void BtnLogin_Click(object sender, EventArgs e)
    {
        // The name is trimmed before both the check and the cookie, while the password is compared
        // exactly as typed.
        string name = UserName.Text.Trim();
        if (FormsAuthentication.Authenticate(name, Password.Text))
        {
            FormsAuthentication.SetAuthCookie(name, false);
            Response.Redirect("~/manage/Config/ConfigGuide.aspx");
        }
        else
        {
            LblMessage.Text = "用户名或密码错误！";
        }
    }
}
