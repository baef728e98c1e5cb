public partial class manage_Config_WapOption
{
    protected global::System.Web.UI.WebControls.TextBox IndexTemp;
    protected global::System.Web.UI.WebControls.TextBox ListTemp;
    protected global::System.Web.UI.WebControls.TextBox ContentTemp;
}
