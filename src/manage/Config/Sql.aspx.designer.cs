public partial class manage_Config_Sql
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl sel;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl RunOK;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl ErrorDiv;
    protected global::System.Web.UI.WebControls.HiddenField HiddenField1;
    protected global::System.Web.UI.WebControls.TextBox TextBox1;
    protected global::System.Web.UI.WebControls.ListBox ListBox1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText start;
    protected global::System.Web.UI.HtmlControls.HtmlInputText end;
}
