/*
 * Lets an administrator edit three WAP template values (index, list and content). It loads them
 * from B_WapConfig into text boxes on every request and saves the posted form values.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Components;

public partial class manage_Config_WapOption : CustomerPageAction
{
    B_WapConfig wapconfig = new B_WapConfig();

    protected void Page_Load(object sender, System.EventArgs e)
    {
        function.AccessRule();
        //判断管理员是否已经登录
        B_Admin badmin = new B_Admin();
        badmin.CheckIsLogin();
        // This also runs on postbacks, before Button1_Click, and overwrites the text boxes. Saving
        // still works because Button1_Click reads Request.Form directly.
        IndexTemp.Text = wapconfig.getvalue().IndexTemp;
        ListTemp.Text = wapconfig.getvalue().ListTemp;
        ContentTemp.Text = wapconfig.getvalue().ContentTemp;
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        M_WapConfig model = new M_WapConfig();
        model.IndexTemp = Request.Form["IndexTemp"];
        model.ListTemp = Request.Form["ListTemp"];
        model.ContentTemp = Request.Form["ContentTemp"];
        wapconfig.save(model);
        Response.Write("<script>alert('修改成功!');location.href='WapOption.aspx';</script>");
    }

}
