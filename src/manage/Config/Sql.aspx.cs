/*
 * Manages T-SQL script files kept in the T-sql folder under the upload directory and runs SQL
 * against two databases: the main one (SqlHelper.ConnectionString) and the plug-in one
 * (PlugConnectionString). ReadSqlFile lists the top-level scripts into the sel box. The client's
 * chosen path comes back in HiddenField1, and ResolveSqlFile confines it to the script folder
 * before RunSqls or delete_Click uses it. SQL typed into TextBox1 is either run at once by RunSql
 * or saved by saveSql_Click into year/month/day subfolders. searchsql_Click walks those subfolders
 * to fill ListBox1, and the batch buttons run the chosen files through ExecutionSql, which splits
 * each file on GO lines.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using System.Data.SqlClient;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Components;
using EvreTix.SQLDAL;

public partial class manage_Config_Sql : CustomerPageAction
{
    /// <summary>
    /// Used only by Page_Load for the login check, which runs before any event handler.
    /// </summary>
    B_Admin b_Admin = new B_Admin();
    #region Private String strHtml = string.Empty;

    /// <summary>
    /// Holds the result table that RunSql builds for a query. A new page instance is made for each
    /// request, so it starts empty each time.
    /// </summary>
    private string strHtml = string.Empty;
    #endregion

    /// <summary>
    /// The login check runs on every request, postbacks included. The script list is built only on
    /// the first GET; upload and delete rebuild it themselves by calling ReadSqlFile.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        //判断管理员是否已经登录
        b_Admin.CheckIsLogin();

        if (!Page.IsPostBack)
        {
            ReadSqlFile();
            // UrlReferrer is null when the request has no Referer header. Reading AbsoluteUri then
            // throws NullReferenceException, so opening the page directly is reported as an
            // invalid request.
            try
            {
                Request.UrlReferrer.AbsoluteUri.ToString();
            }
            catch (NullReferenceException)
            {
                function.WriteErrMsg("<li>错误的Url或非法的请求！</li>", "");
            }
        }
    }
    //读取sql脚本
    public void ReadSqlFile()
    {
        string filepath = MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/");
        string[] dir;
        // If listing fails, for example because the folder does not exist yet, the folder is
        // created and listed again, which gives an empty list.
        try
        {
            dir = Directory.GetFiles(filepath);
        }
        catch
        {
            Directory.CreateDirectory(filepath);
            dir = Directory.GetFiles(filepath);
        }

        string sqlhtml = "";
        string shortname = "";
        // Directory.GetFiles without a search option lists only the top folder. Scripts saved into
        // dated subfolders by saveSql_Click do not appear here.
        for (int i = 0; i < dir.Length; i++)
        {
            shortname = dir[i].Substring(dir[i].LastIndexOf(Path.DirectorySeparatorChar) + 1);
            try
            {
                // Substring(0, 60) throws for names shorter than 60 characters, and the catch then
                // writes the full name. For example, "init.sql" (8 characters) falls through to
                // the catch, while a name of 60 or more characters is cut to 60 and followed by "
                // ...". Each option's value is the full server path.
                sqlhtml += "<option value='" + dir[i] + "' >" + shortname.Substring(0, 60) + "  ...</option>";
            }
            catch
            {
                sqlhtml += "<option value='" + dir[i] + "'>" + shortname + "</option>";
            }
        }

        sel.InnerHtml = "<select id='sl' multiple='multiple' size='15' style='width: 200px; height: 170px;' onmouseup='setTimeout(\"checkCount()\",10)' onkeyup='setTimeout(\"checkCount()\",10)' >" + sqlhtml + "</select>";//新版本选择框
    }
    //上传sql脚本
    #region 选择并上传sql脚本

    protected void uploadSql_Click(object sender, EventArgs e)
    {
        // Every posted file input is handled, one at a time.
        HttpFileCollection files = HttpContext.Current.Request.Files;
        for (int i = 0; i < files.Count; i++)
        {
            HttpPostedFile postedFile = files[i];
            // Keeps only the text after the last backslash, so a full client path such as
            // C:\scripts\init.sql becomes init.sql.
            string fileName = postedFile.FileName.Substring(postedFile.FileName.LastIndexOf("\\") + 1);
            if (fileName != "")
            {
                string[] dir;
                try
                {
                    dir = Directory.GetFiles(MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/"));
                }
                catch
                {
                    Directory.CreateDirectory(MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/"));
                    dir = Directory.GetFiles(MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/"));
                }
                string shortname = "";
                // Millisecond part of the current time as three digits, used as a suffix to tell
                // the new file apart from an existing file with the same name.
                string s = DateTime.Now.ToString("fff");
                foreach (string x in dir)
                {
                    shortname = x.Substring(x.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    // For example, init.sql uploaded at millisecond 042 while init.sql already
                    // exists is saved as init_042.sql.
                    if (fileName == shortname)
                    {
                        fileName = fileName.Substring(0, fileName.LastIndexOf(".")) + "_" + s + fileName.Substring(fileName.LastIndexOf("."));
                    }
                }
                // The extension check runs after any rename and ignores case, so INIT.SQL is
                // accepted.
                if (fileName.Substring(fileName.LastIndexOf(".")).ToLower() != ".sql")
                {
                    Response.Write("<script>alert('上传失败，请选择正确的T-sql脚本');location.href=window.location.href;</script>");

                }
                else
                {
                    postedFile.SaveAs(Server.MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/" + fileName));

                    ReadSqlFile();
                    // The alert, followed by reloading the current URL, tells the user the result.
                    Response.Write("<script>alert('上传成功');location.href=window.location.href;</script>");
                }
            }
        }


    }
    #endregion
    //执行sql脚本


    protected void btnSql3_Click(object sender, EventArgs e)
    {
        // Runs the selected script file against the main database.
        RunSqls(EvreTix.SQLDAL.SqlHelper.ConnectionString);
    }
    protected void btnSql4_Click(object sender, EventArgs e)
    {
        // Runs the selected script file against the plug-in database.
        RunSqls(EvreTix.SQLDAL.SqlHelper.PlugConnectionString);
    }

    //取得脚本目录下的文件完整路径，不在脚本目录下则返回null
    private string ResolveSqlFile(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;
        try
        {
            // GetFullPath collapses ".." segments on both sides before they are compared. For
            // example, T-sql\..\web.config resolves outside the folder and gives null.
            string baseDir = Path.GetFullPath(MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/"));
            // The trailing separator stops the prefix test from matching a sibling folder whose
            // name starts with the same text, such as T-sqlOld.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                return null;
            return fullPath;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// con is a connection string. The script path comes from HiddenField1, which the client fills
    /// from the sel box.
    /// </summary>
    public void RunSqls(string con)
    {
        string filepath = ResolveSqlFile(HiddenField1.Value);
        if (!string.IsNullOrEmpty(filepath))
        {
            // Connection opens and closes a connection only to check that con can be reached;
            // ExecutionSql opens its own connection.
            SqlConnection sqlcon = Connection(con);
            if (sqlcon == null)
            {
                RunOK.InnerHtml = "<div style='color:#F00'>操作失败</div>";
                // The hidden value is cleared after each attempt so that a later postback does not
                // run the same file again.
                HiddenField1.Value = "";
                return;
            }
            try
            {
                if (!ExecutionSql(filepath, con))
                {

                    RunOK.InnerHtml = "<div style='color:#F00'>操作失败</div>";
                    HiddenField1.Value = "";
                }
                else
                {

                    RunOK.InnerHtml = "<div style='color:#F00'>操作成功</div>";
                    HiddenField1.Value = "";
                }


            }
            catch
            {
                RunOK.InnerHtml = "<div style='color:#F00'>请选择要执行文件</div>";
            }
        }
        else
        {
            RunOK.InnerHtml = "<div style='color:#F00'>请选择要执行文件</div>";
        }

    }

    //执行sql语句

    protected void btnSql1_Click(object sender, EventArgs e)
    {
        RunSql(EvreTix.SQLDAL.SqlHelper.ConnectionString);
    }
    protected void btnSql2_Click(object sender, EventArgs e)
    {
        RunSql(EvreTix.SQLDAL.SqlHelper.PlugConnectionString);
    }

    #region 清空sql语句
    protected void btnClr_Click(object sender, EventArgs e)
    {
        TextBox1.Text = "";
    }
    #endregion

    //执行sql语句

    public void RunSql(string con)
    {
        StringBuilder strhtml = new StringBuilder();
        string sqlText = TextBox1.Text;//获取输入的sql语句
        // Text that is only whitespace is rejected before anything is run.
        if (TextBox1.Text.Trim() == "")
        {
            RunOK.InnerHtml = "<div style='color:#F00'>请输入sql语句</div>";
            return;
        }

        // The lowercased copy is used only for the keyword test; the original text is what gets
        // executed.
        string sendsql = TextBox1.Text.ToLower();
        if (sendsql.IndexOf("select") >= 0)
        {
            strHtml += "<table border='0' cellpadding='1' class='border' align='left'>";
            DataTable dt = SqlHelper.ExecuteTable(con, CommandType.Text, sqlText);
            // A null table and an empty result both lead to the same message.
            if (dt != null && dt.Rows.Count > 0)
            {
                strHtml += "<thead class='gridtitle'>";
                foreach (DataColumn column in dt.Columns)
                {
                    strHtml = strHtml + "<th>" + column.ColumnName + "</th>";
                }
                strHtml += "</thead>";
                // Select() with no filter returns every row.
                foreach (DataRow row in dt.Select())
                {
                    strHtml += "<tr class='tdbg' align='center'>";
                    try
                    {
                        // Column indexes go up from 0 until the row indexer throws past the last
                        // column, and the empty catch then ends the row. For example, a
                        // three-column result throws at row[3] after three cells. At most 100
                        // columns are rendered.
                        for (int i = 0; i < 100; i++)
                        {
                            // Empty values, DBNull included (its ToString is empty), are rendered
                            // as a non-breaking space.
                            if (row[i].ToString() == "")
                            {
                                strHtml += "<td>&nbsp;</td>";
                            }
                            else
                            {
                                // Cell values are HTML-encoded before they are written into the
                                // result.
                                strHtml += "<td>" + Server.HtmlEncode(row[i].ToString()) + "</td>";
                            }
                        }
                    }
                    catch
                    {

                    }
                    strHtml += "</tr>";
                }
                strHtml += "</table>";
                RunOK.InnerHtml = strHtml;
            }
            else
            {
                RunOK.InnerHtml = "<div style='color:#F00'>查询失败或表中无数据</div>";
            }


        }
        else if (sendsql.IndexOf("delete") >= 0)
        {
            try
            {
                // ExecuteSql returns a bool, and the message follows it. An exception is reported
                // as a failure too.
                if (SqlHelper.ExecuteSql(con, sqlText))
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>删除成功</div>";
                }
                else
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>删除失败</div>";
                }
            }
            catch
            {
                RunOK.InnerHtml = "<div style='color:#F00'>删除失败</div>";
            }

        }
        else if (sendsql.IndexOf("update") >= 0)
        {
            try
            {
                // Success is reported whenever ExecuteTable does not throw, whatever number of
                // rows is affected.
                SqlHelper.ExecuteTable(con, CommandType.Text, sqlText);
                RunOK.InnerHtml = "<div style='color:#F00'>修改成功</div>";
            }
            catch
            {
                RunOK.InnerHtml = "<div style='color:#F00'>修改失败</div>";
            }

        }
        else if (sendsql.IndexOf("insert") >= 0)
        {
            try
            {
                SqlHelper.ExecuteTable(con, CommandType.Text, sqlText);
                RunOK.InnerHtml = "<div style='color:#F00'>添加成功</div>";
            }
            catch
            {
                RunOK.InnerHtml = "<div style='color:#F00'>添加失败</div>";
            }
        }
        else if (sendsql.IndexOf("create") >= 0)
        {
            try
            {
                if (SqlHelper.ExecuteSql(con, sqlText))
                {
                    SqlHelper.ExecuteTable(con, CommandType.Text, sqlText);
                }
                else
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>添加表成功</div>";
                }
            }
            catch
            {
                RunOK.InnerHtml = "<div style='color:#F00'>已存在该表名</div>";
            }
        }
        else if (sendsql.IndexOf("drop") >= 0)
        {
            Response.Write("<script>confirm('您确定要进行此操作吗？这样可能会影响其他表正常运行！');</script>");
            try
            {
                DataTable dt = SqlHelper.ExecuteTable(con, CommandType.Text, sqlText);
                if (dt != null && dt.Rows.Count > 0)
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>删除失败</div>";
                }
                else
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>删除成功</div>";
                }
            }
            catch
            {
                RunOK.InnerHtml = "<div style='color:#F00'>删除失败</div>";
            }
        }
        else if (sendsql.IndexOf("alter") >= 0)
        {
            try
            {
                if (SqlHelper.ExecuteSql(con, sqlText))
                {
                    SqlHelper.ExecuteTable(con, CommandType.Text, sqlText);
                }
                else
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>添加字段成功</div>";
                }
            }
            catch
            {
                RunOK.InnerHtml = "<div style='color:#F00'>已存在改字段名</div>";
            }
        }

        else
        {
            // Text that matches none of the keywords gets a message in ErrorDiv instead of RunOK.
            ErrorDiv.InnerHtml = "请确认您输入的SQL语句是否正确，输入的SQL语句不能有空格或非法字符，如有请删除";
        }
    }
    #region 执行脚本文件
    /// <summary>
    /// Runs a script file as a series of batches on one connection and returns false if any batch
    /// raises a SqlException. The connection opens before the try, so a failure to connect surfaces
    /// as an exception to the caller.
    /// </summary>
    public static bool ExecutionSql(string path, string connectString)
    {
        SqlConnection cn = new SqlConnection(connectString);
        SqlCommand cmd = new SqlCommand();
        cn.Open();
        cmd.Connection = cn;
        using (StreamReader reader = new StreamReader(path, System.Text.Encoding.UTF8))
        {
            try
            {
                while (!reader.EndOfStream)
                {
                    StringBuilder strSql = new StringBuilder();
                    // Collects lines up to the next line that, once trimmed, reads GO in any case.
                    // The GO line itself is not sent. For example, "CREATE TABLE a(x int)", then
                    // "go", then "INSERT a VALUES(1)" gives two batches. A line such as "GO 5"
                    // does not match and stays in the batch.
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (!string.IsNullOrEmpty(line) && line.ToUpper().Trim().Equals("GO"))
                        {
                            break;
                        }
                        strSql.AppendLine(line);
                    }

                    // Batches run in file order without a transaction, so batches that finished
                    // before a failing one stay applied. Text after the last GO still runs as the
                    // final batch.
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = strSql.ToString();
                    cmd.CommandTimeout = 300; // 添加超时设置
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException)
            {
                return false;
            }
            finally
            {
                cmd.Dispose();
                cn.Close();
                cn.Dispose();
            }
        }
        return true;
    }
    #endregion
    #region 最底层实现类对象
    //指定数据库创建连接
    public static SqlConnection Connection(string connectString)
    {
        SqlConnection conn = new SqlConnection();
        try
        {
            //创建连接
            conn.ConnectionString = connectString;
            conn.Open();
            return conn;
        }
        catch (SqlException)
        {
            return null;
        }
        finally
        {
            conn.Close();
        }

    }
    #endregion
    #region 删除文件
    /// <summary>
    /// Deletes only a file that ResolveSqlFile places inside the script folder. It then clears the
    /// selection, shows the deleted file's name and rebuilds the list.
    /// </summary>
    protected void delete_Click(object sender, EventArgs e)
    {
        string filepath = ResolveSqlFile(HiddenField1.Value);
        if (filepath != "" && filepath != null)
        {
            File.Delete(filepath);
            HiddenField1.Value = "";
            RunOK.InnerHtml = "<div style='color:#F00'>文件" + filepath.Substring(filepath.LastIndexOf(Path.DirectorySeparatorChar) + 1) + "已删除</div>";
            ReadSqlFile();
        }
        else
        {
            RunOK.InnerHtml = "<div style='color:#F00'>请选择要执行文件</div>";
        }
    }
    #endregion
    #region 多语句批量执行生成文件
    #region 直接创建文件
    /// <summary>
    /// Saves the typed SQL as a .sql file. The file name is a 14-digit timestamp in the format
    /// yyyyMMddHHmmss.
    /// </summary>
    protected void saveSql_Click(object sender, EventArgs e)
    {
        string writesql = TextBox1.Text;//获取输入的sql语句
        string fileName = "";
        DateTime BackUpDate = System.DateTime.Now;
        fileName = BackUpDate.ToString("yyyyMMddHHmmss");
        // Year, month and day are written without zero padding, for example /5/ rather than /05/.
        // searchsql_Click reads these folder names back as integers.
        string save = "/" + SiteConfig.SiteOption.UploadDir + "/T-sql/" + BackUpDate.Year.ToString() + "/" + BackUpDate.Month.ToString() + "/" + BackUpDate.Day.ToString() + "/";
        // The first attempt fails when the dated folder does not exist yet; the folder is then
        // created and the save is tried again.
        try
        {
            CreateFile(fileName, writesql, save);
        }
        catch
        {
            Directory.CreateDirectory(MapPath(save));
            CreateFile(fileName, writesql, save);
        }
        ClientScript.RegisterStartupScript(this.GetType(), "", "<script>alert('保存成功！');</script>");
    }
    #endregion

    #region 创建文件
    protected void CreateFile(string fileName, string text, string path)
    {//创建文件
        // File.Create overwrites an existing file, so two saves in the same second leave only the
        // second text.
        StreamWriter fso = new StreamWriter(File.Create(MapPath(path) + fileName + ".sql"));

        fso.Write(text);
        fso.Close();
    }
    #endregion
    #endregion

    #region 按时间段批量执行
    /// <summary>
    /// Lists the .sql files whose year/month/day folders fall between the start and end dates, both
    /// ends included. DateTime.Parse throws on text it cannot parse, and Convert.ToInt32 throws if
    /// any folder name is not a number.
    /// </summary>
    protected void searchsql_Click(object sender, EventArgs e)
    {
        DateTime dts = DateTime.Parse(start.Value);
        DateTime dte = DateTime.Parse(end.Value);
        if (dte < dts)
            ClientScript.RegisterStartupScript(this.GetType(), "", "<script>alert('起始日期不能大于终止日期！');</script>");
        else
        {
            string[] files;
            #region 按照时间查找文件
            string dir1 = Server.MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/");
            // The list is cleared on each search, so results never pile up.
            ListBox1.Items.Clear();
            // When the range spans several years, three rules apply. In the start year, the start
            // month keeps days on or after the start day, and later months are kept whole. Years
            // strictly in between are kept whole. In the end year, earlier months are kept whole,
            // and the end month keeps days on or before the end day. For example, month 3 day 20
            // of one year to month 2 day 5 of the next keeps 3/20 to 3/31, all of months 4 to 12,
            // all of month 1, and 2/1 to 2/5.
            if (dts.Year < dte.Year)
            {
                DirectoryInfo[] dirx = new DirectoryInfo(dir1).GetDirectories();
                foreach (DirectoryInfo dis in dirx)
                {
                    //筛选开始时间年份
                    if (Convert.ToInt32(dis.Name) == dts.Year)
                    {
                        DirectoryInfo[] didis = new DirectoryInfo(dis.FullName).GetDirectories();
                        #region 月份筛选
                        foreach (DirectoryInfo did in didis)
                        {
                            if (Convert.ToInt32(did.Name) == dts.Month)
                            {
                                DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                                foreach (DirectoryInfo di in dip)
                                {
                                    if (Convert.ToInt32(di.Name) >= dts.Day)
                                    {
                                        files = Directory.GetFiles(di.FullName, "*.sql");
                                        foreach (string file in files)
                                        {
                                            // The item shows the file name, and its value holds
                                            // the full path that btnSql5 and btnSql6 pass to
                                            // ExecutionSql.
                                            string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                            string filename = listfile[listfile.Length - 1];
                                            ListItem item = new ListItem(filename, file);
                                            ListBox1.Items.Add(item);
                                        }
                                    }
                                }

                            }

                            if (Convert.ToInt32(did.Name) > dts.Month)
                            {
                                DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                                foreach (DirectoryInfo di in dip)
                                {
                                    files = Directory.GetFiles(di.FullName, "*.sql");
                                    foreach (string file in files)
                                    {
                                        string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                        string filename = listfile[listfile.Length - 1];
                                        ListItem item = new ListItem(filename, file);
                                        ListBox1.Items.Add(item);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    if (Convert.ToInt32(dis.Name) > dts.Year && Convert.ToInt32(dis.Name) < dte.Year)
                    {
                        DirectoryInfo[] didis = new DirectoryInfo(dis.FullName).GetDirectories();
                        #region
                        foreach (DirectoryInfo did in didis)
                        {
                            DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                            foreach (DirectoryInfo di in dip)
                            {
                                files = Directory.GetFiles(di.FullName, "*.sql");
                                foreach (string file in files)
                                {
                                    string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                    string filename = listfile[listfile.Length - 1];
                                    ListItem item = new ListItem(filename, file);
                                    ListBox1.Items.Add(item);
                                }
                            }
                        }
                        #endregion
                    }

                    if (Convert.ToInt32(dis.Name) == dte.Year)
                    {
                        DirectoryInfo[] didis = new DirectoryInfo(dis.FullName).GetDirectories();
                        #region
                        foreach (DirectoryInfo did in didis)
                        {
                            if (Convert.ToInt32(did.Name) == dte.Month)
                            {
                                DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                                foreach (DirectoryInfo di in dip)
                                {
                                    if (Convert.ToInt32(di.Name) <= dte.Day)
                                    {
                                        files = Directory.GetFiles(di.FullName, "*.sql");
                                        foreach (string file in files)
                                        {
                                            string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                            string filename = listfile[listfile.Length - 1];
                                            ListItem item = new ListItem(filename, file);
                                            ListBox1.Items.Add(item);
                                        }
                                    }
                                }
                            }
                            if (Convert.ToInt32(did.Name) < dte.Month)
                            {
                                DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                                foreach (DirectoryInfo di in dip)
                                {
                                    files = Directory.GetFiles(di.FullName, "*.sql");
                                    foreach (string file in files)
                                    {
                                        string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                        string filename = listfile[listfile.Length - 1];
                                        ListItem item = new ListItem(filename, file);
                                        ListBox1.Items.Add(item);
                                    }
                                }
                            }
                        }
                        #endregion
                    }

                }
            }
            else
            {
                // Here both dates are in the same year, because the end date is not earlier than
                // the start date.
                DirectoryInfo[] dirx = new DirectoryInfo(dir1).GetDirectories();//获取当前目录下的所有文件夹
                if (dts.Month == dte.Month)
                {
                    #region 月份相等
                    foreach (DirectoryInfo dis in dirx)
                    {
                        //筛选开始时间年份
                        if (Convert.ToInt32(dis.Name) == dts.Year)
                        {
                            DirectoryInfo[] didis = new DirectoryInfo(dis.FullName).GetDirectories();
                            foreach (DirectoryInfo did in didis)
                            {
                                if (Convert.ToInt32(did.Name) == dts.Month)
                                {
                                    DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                                    foreach (DirectoryInfo di in dip)
                                    {
                                        // With the same month, only day folders from the start day
                                        // to the end day are kept.
                                        if (Convert.ToInt32(di.Name) >= dts.Day && Convert.ToInt32(di.Name) <= dte.Day)
                                        {
                                            files = Directory.GetFiles(di.FullName, "*.sql");
                                            foreach (string file in files)
                                            {
                                                string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                                string filename = listfile[listfile.Length - 1];
                                                ListItem item = new ListItem(filename, file);
                                                ListBox1.Items.Add(item);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                // With different months, three rules apply: the start month keeps days from the
                // start day on, the end month keeps days up to the end day, and the months in
                // between are kept whole.
                if (dts.Month < dte.Month)
                {
                    #region 月份不相等
                    foreach (DirectoryInfo dis in dirx)
                    {
                        //筛选开始时间年份
                        if (Convert.ToInt32(dis.Name) == dts.Year)
                        {
                            DirectoryInfo[] didis = new DirectoryInfo(dis.FullName).GetDirectories();
                            foreach (DirectoryInfo did in didis)
                            {
                                if (Convert.ToInt32(did.Name) == dts.Month)
                                {
                                    DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                                    foreach (DirectoryInfo di in dip)
                                    {
                                        if (Convert.ToInt32(di.Name) >= dts.Day)
                                        {
                                            files = Directory.GetFiles(di.FullName, "*.sql");
                                            foreach (string file in files)
                                            {
                                                string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                                string filename = listfile[listfile.Length - 1];
                                                ListItem item = new ListItem(filename, file);
                                                ListBox1.Items.Add(item);
                                            }
                                        }
                                    }

                                }
                                if (Convert.ToInt32(did.Name) == dte.Month)
                                {
                                    DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();

                                    foreach (DirectoryInfo di in dip)
                                    {

                                        if (Convert.ToInt32(di.Name) <= dte.Day)
                                        {
                                            files = Directory.GetFiles(di.FullName, "*.sql");
                                            foreach (string file in files)
                                            {
                                                string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                                string filename = listfile[listfile.Length - 1];
                                                ListItem item = new ListItem(filename, file);
                                                ListBox1.Items.Add(item);
                                            }
                                        }
                                    }
                                }
                                if (Convert.ToInt32(did.Name) > dts.Month && Convert.ToInt32(did.Name) < dte.Month)
                                {
                                    DirectoryInfo[] dip = new DirectoryInfo(did.FullName).GetDirectories();
                                    foreach (DirectoryInfo di in dip)
                                    {
                                        files = Directory.GetFiles(di.FullName, "*.sql");
                                        foreach (string file in files)
                                        {
                                            string[] listfile = file.Split(Path.DirectorySeparatorChar);
                                            string filename = listfile[listfile.Length - 1];
                                            ListItem item = new ListItem(filename, file);
                                            ListBox1.Items.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }
    }
    #region 批量执行
    //根据筛选文件批量执行
    protected void executesql_Click(object sender, EventArgs e)
    {
        // Runs every file at the top level of the script folder, whatever its extension, against
        // the connection string named "Connection String" in configuration. Files in the dated
        // subfolders are not included.
        string dir1 = MapPath("/" + SiteConfig.SiteOption.UploadDir + "/T-sql/");
        string sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["Connection String"].ConnectionString;
        string[] files = Directory.GetFiles(dir1);
        bool ok = true;//有脚本执行失败时不再显示成功
        foreach (string file in files)
        {
            // Each file gets its own connection. A failure does not stop the loop, so later files
            // still run.
            if (!ExecutionSql(file, sqlcon))
            {
                ok = false;
                RunOK.InnerHtml = "<div style='color:#F00'>操作失败</div>";
            }
            else if (ok)
            {
                RunOK.InnerHtml = "<div style='color:#F00'>操作成功</div>";
            }
        }
    }

    /// <summary>
    /// Runs the files selected in ListBox1 against the main database.
    /// </summary>
    protected void btnSql5_Click(object sender, EventArgs e)
    {
        string sqlcon = EvreTix.SQLDAL.SqlHelper.ConnectionString;
        bool ok = true;//有脚本执行失败时不再显示成功
        foreach (ListItem items in  ListBox1.Items)
        {
            if (items.Selected == true) 
            {
                // ExecutionSql is evaluated before ok, so every selected file still runs after a
                // failure. Only the message stays on failure.
                if (ExecutionSql(items.Value, sqlcon) && ok)
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>操作成功</div>";
                }
                else
                {
                    ok = false;
                    RunOK.InnerHtml = "<div style='color:#F00'>操作失败</div>";
                }
            }
        }
    }
    /// <summary>
    /// The same as btnSql5_Click, but against the plug-in database.
    /// </summary>
    protected void btnSql6_Click(object sender, EventArgs e)
    {
        string sqlcon = EvreTix.SQLDAL.SqlHelper.PlugConnectionString;
        bool ok = true;//有脚本执行失败时不再显示成功
        foreach (ListItem items in ListBox1.Items)
        {
            if (items.Selected == true)
            {
                if (ExecutionSql(items.Value, sqlcon) && ok)
                {
                    RunOK.InnerHtml = "<div style='color:#F00'>操作成功</div>";
                }
                else
                {
                    ok = false;
                    RunOK.InnerHtml = "<div style='color:#F00'>操作失败</div>";
                }
            }
        }
    }
    #endregion
    #endregion
}
