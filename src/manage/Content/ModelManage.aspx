<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvreTix.WebSite.Manage.Content.ModelManage" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>模型管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>模型管理</h3>
        <p><a href="../Config/ConfigGuide.aspx">返回配置向导</a></p>
    </form>
</body>
</html>
