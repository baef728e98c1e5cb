<%@ Page Language="C#" AutoEventWireup="true" Inherits="manage_Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>管理员登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>管理员登录</h3>
        <p>用户名：<asp:TextBox ID="UserName" runat="server" /></p>
        <p>密　码：<asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="BtnLogin" runat="server" Text="登录" OnClick="BtnLogin_Click" /></p>
        <p style="color:#F00"><asp:Label ID="LblMessage" runat="server" /></p>
    </form>
</body>
</html>
