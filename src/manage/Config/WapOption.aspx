<%@ Page Language="C#" AutoEventWireup="true" Inherits="manage_Config_WapOption" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>WAP选项</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>WAP选项</h3>
        <p>首页模板：<asp:TextBox ID="IndexTemp" runat="server" Width="300px" /></p>
        <p>列表页模板：<asp:TextBox ID="ListTemp" runat="server" Width="300px" /></p>
        <p>内容页模板：<asp:TextBox ID="ContentTemp" runat="server" Width="300px" /></p>
        <p><asp:Button ID="Button1" runat="server" Text="保存设置" OnClick="Button1_Click" /></p>
    </form>
</body>
</html>
