<%@ Page Language="C#" AutoEventWireup="true" Inherits="manage_Config_Sql" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>SQL脚本管理</title>
    <script type="text/javascript">
        //把选中的脚本文件放入隐藏域
        function checkCount() {
            document.getElementById("<%= HiddenField1.ClientID %>").value = document.getElementById("sl").value;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <h3>SQL脚本管理</h3>
        <table>
            <tr>
                <td>脚本文件：</td>
                <td><div id="sel" runat="server"></div><asp:HiddenField ID="HiddenField1" runat="server" /></td>
                <td>
                    <input type="file" name="sqlFile" /> <asp:Button ID="uploadSql" runat="server" Text="上传脚本" OnClick="uploadSql_Click" /><br />
                    <asp:Button ID="btnSql3" runat="server" Text="在主库执行" OnClick="btnSql3_Click" />
                    <asp:Button ID="btnSql4" runat="server" Text="在插件库执行" OnClick="btnSql4_Click" />
                    <asp:Button ID="delete" runat="server" Text="删除脚本" OnClick="delete_Click" /><br />
                    <asp:Button ID="executesql" runat="server" Text="执行全部脚本" OnClick="executesql_Click" />
                </td>
            </tr>
            <tr>
                <td>SQL语句：</td>
                <td colspan="2">
                    <asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" Rows="8" Columns="80" /><br />
                    <asp:Button ID="btnSql1" runat="server" Text="在主库执行" OnClick="btnSql1_Click" />
                    <asp:Button ID="btnSql2" runat="server" Text="在插件库执行" OnClick="btnSql2_Click" />
                    <asp:Button ID="btnClr" runat="server" Text="清空" OnClick="btnClr_Click" />
                    <asp:Button ID="saveSql" runat="server" Text="保存为脚本" OnClick="saveSql_Click" />
                </td>
            </tr>
            <tr>
                <td>按日期查找：</td>
                <td colspan="2">
                    <input type="text" id="start" runat="server" placeholder="yyyy-MM-dd" /> 至
                    <input type="text" id="end" runat="server" placeholder="yyyy-MM-dd" />
                    <asp:Button ID="searchsql" runat="server" Text="查找脚本" OnClick="searchsql_Click" /><br />
                    <asp:ListBox ID="ListBox1" runat="server" SelectionMode="Multiple" Rows="8" Width="300px" /><br />
                    <asp:Button ID="btnSql5" runat="server" Text="在主库执行" OnClick="btnSql5_Click" />
                    <asp:Button ID="btnSql6" runat="server" Text="在插件库执行" OnClick="btnSql6_Click" />
                </td>
            </tr>
        </table>
        <div id="RunOK" runat="server"></div>
        <div id="ErrorDiv" runat="server"></div>
    </form>
</body>
</html>
