<%@ Page Language="C#" AutoEventWireup="true" Inherits="manage_Config_ConfigGuide" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>配置向导</title>
</head>
<body>
    <form id="formGuide" runat="server">
        <h3>配置向导</h3>
        <ul>
            <li><a href="WapOption.aspx">WAP选项</a></li>
            <li><a href="Sql.aspx">SQL脚本管理</a></li>
            <li><a href="../Content/ModelManage.aspx">模型管理</a></li>
        </ul>
    </form>
</body>
</html>
