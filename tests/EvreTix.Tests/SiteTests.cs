/*
 * Integration tests for the admin pages, run one at a time against the shared Site fixture because
 * they share the site, its databases and the script folder on disk. Each run stamps table and file
 * names with a time-of-day suffix so repeated runs don't collide with leftovers. Tests log in
 * through Browser.Admin, post to the pages by button name, and read results from the RunOK block
 * of Sql.aspx or straight from files under src/UploadFiles/T-sql.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvreTix.Tests
{
    /// <summary>
    /// JOBS.md 中每项工作一个测试，通过 HTTP 使用站点
    /// </summary>
    public class SiteTests : IClassFixture<Site>
    {
        private const string Sql = "manage/Config/Sql.aspx";
        /// <summary>
        /// Time of day to the millisecond: 14:03:05.123 gives "140305123", which is appended to
        /// table and file names.
        /// </summary>
        private static readonly string Run = DateTime.Now.ToString("HHmmssfff");
        /// <summary>
        /// The folder the tests read directly to check which script files the pages wrote, renamed
        /// or deleted.
        /// </summary>
        private static readonly string ScriptDir = Path.Combine(Site.RepoDir, "src", "UploadFiles", "T-sql");

        private static string RunOK(string page)
        {
            // Takes the inner HTML of the RunOK div and relies on ErrorDiv following it directly;
            // if that layout is not found, the result is an empty string, so Contains checks fail.
            return Regex.Match(page, "<div id=\"RunOK\">(.*?)</div>\\s*<div id=\"ErrorDiv\">", RegexOptions.Singleline).Groups[1].Value;
        }

        private static async Task<string> Statement(Browser b, string button, string sql)
        {
            return RunOK(await b.Post(Sql, button, ("TextBox1", sql)));
        }

        //上传脚本并回到列表，返回它在列表中的路径
        private static async Task<string> UploadScript(Browser b, string name, string text)
        {
            // Gets the page first so the upload posts current hidden fields, then reloads to read
            // the new option list; returns the option value shown for this name, or empty if none.
            await b.Get(Sql);
            Assert.Contains("上传成功", await b.Upload(Sql, "uploadSql", name, text));
            await b.Get(Sql);
            return Regex.Match(b.Page, "<option value='([^']*)'>" + Regex.Escape(name) + "</option>").Groups[1].Value;
        }

        //保存语句为脚本，返回保存的文件
        private static async Task<string> SaveScript(Browser b, string sql)
        {
            await b.Get(Sql);
            Assert.Contains("保存成功！", await b.Post(Sql, "saveSql", ("TextBox1", sql)));
            // Saved scripts are looked for under year, month and day folders, with month and day
            // not zero-padded.
            string dir = Path.Combine(ScriptDir, DateTime.Now.ToString("yyyy/M/d"));
            // Single fails the test unless exactly one file in today's folder holds exactly this
            // text.
            return Directory.GetFiles(dir).Single(f => File.ReadAllText(f) == sql);
        }

        private static async Task<string> Search(Browser b, DateTime start, DateTime end)
        {
            // Dates are posted as yyyy-MM-dd, and the result becomes b.Page, so the listed files
            // can be posted next.
            return await b.Post(Sql, "searchsql", ("start", start.ToString("yyyy-MM-dd")), ("end", end.ToString("yyyy-MM-dd")));
        }

        //按页面中的列出顺序，让第一个脚本失败、其余成功，返回排好的文件
        private static string[] FailFirst(string page, params string[] files)
        {
            // Orders files by where their path first appears in the page, so files[0] is the one
            // listed first; a path missing from the page has index -1 and sorts first.
            Array.Sort(files, (x, y) => page.IndexOf(x).CompareTo(page.IndexOf(y)));
            // The first file gets a query on a table that does not exist and the rest get a
            // trivial select, so a test can check that one failing script makes the run report
            // failure.
            foreach (string f in files) File.WriteAllText(f, f == files[0] ? "select * from nosuch" + Run : "select 1");
            return files;
        }

        [Fact]
        public async Task Login_RefusesWrongPasswordAndOpensTheAdminPages()
        {
            var b = new Browser();
            // An anonymous request to a protected page ends up showing the login page.
            Assert.Contains("管理员登录", await b.Get("manage/Config/ConfigGuide.aspx"));
            Assert.Contains("用户名或密码错误！", await b.Post("manage/Login.aspx", "BtnLogin", ("UserName", "admin"), ("Password", "wrong")));
            // HttpClient follows the redirect after a good login, so the returned body is the
            // config guide.
            Assert.Contains("<h3>配置向导</h3>", await b.Post("manage/Login.aspx", "BtnLogin", ("UserName", "admin"), ("Password", "EvreTix@2026")));
        }

        [Fact]
        public async Task ConfigGuide_LinksToTheAdminPages()
        {
            string page = await (await Browser.Admin()).Get("manage/Config/ConfigGuide.aspx");
            Assert.Contains("href=\"WapOption.aspx\"", page);
            Assert.Contains("href=\"Sql.aspx\"", page);
            Assert.Contains("href=\"../Content/ModelManage.aspx\"", page);
        }

        [Fact]
        public async Task ModelManage_OpensFromALinkOnly()
        {
            var b = await Browser.Admin();
            Assert.Contains("<h3>模型管理</h3>", await b.Get("manage/Content/ModelManage.aspx"));
            // Without a Referer, the same page answers with the invalid-request message.
            Assert.Contains("错误的Url或非法的请求！", await b.Get("manage/Content/ModelManage.aspx", false));
        }

        [Fact]
        public async Task WapOption_SavesTheTemplates()
        {
            var b = await Browser.Admin();
            string page = await b.Get("manage/Config/WapOption.aspx");
            string[] names = { "IndexTemp", "ListTemp", "ContentTemp" };
            // Reads each template's current value, expecting value to come right before name in
            // the rendered input, so the values can be restored at the end.
            var old = names.Select(n => (n, WebUtility.HtmlDecode(Regex.Match(page, "value=\"([^\"]*)\" name=\"" + n + "\"").Groups[1].Value))).ToArray();
            Assert.Contains("修改成功!", await b.Post("manage/Config/WapOption.aspx", "Button1", names.Select(n => (n, "/wap/" + n + Run + ".html")).ToArray()));
            page = await b.Get("manage/Config/WapOption.aspx");
            foreach (string n in names) Assert.Contains("value=\"/wap/" + n + Run + ".html\"", page);
            await b.Post("manage/Config/WapOption.aspx", "Button1", old);
        }

        [Fact]
        public async Task ScriptList_ShowsScriptsByFileName()
        {
            var b = await Browser.Admin();
            Assert.EndsWith("list" + Run + ".sql", await UploadScript(b, "list" + Run + ".sql", "select 1"));
            // The script page also rejects a request that has no Referer.
            Assert.Contains("错误的Url或非法的请求！", await b.Get(Sql, false));
        }

        [Fact]
        public async Task Upload_KeepsSqlFilesBesideEachOtherAndRefusesOthers()
        {
            var b = await Browser.Admin();
            await UploadScript(b, "same" + Run + ".sql", "select 1");
            await UploadScript(b, "same" + Run + ".sql", "select 2");
            // The second upload with the same name is stored beside the first instead of replacing
            // it, so two files match same<Run>*.sql.
            Assert.Equal(2, Directory.GetFiles(ScriptDir, "same" + Run + "*.sql").Length);
            Assert.Contains("上传失败，请选择正确的T-sql脚本", await b.Upload(Sql, "uploadSql", "note.txt", "select 1"));
        }

        [Fact]
        public async Task RunScript_RunsEachBatchOnTheMainDatabase()
        {
            var b = await Browser.Admin();
            // Two batches separated by GO lines with a trailing blank line; btnSql3 runs the file
            // whose path is posted in HiddenField1.
            string script = await UploadScript(b, "run" + Run + ".sql", "create table r" + Run + " (a int)\nGO\ninsert into r" + Run + " values (5)\nGO\n\n");
            Assert.Contains("操作成功", RunOK(await b.Post(Sql, "btnSql3", ("HiddenField1", script))));
            Assert.Contains("<td>5</td>", await Statement(b, "btnSql1", "select a from r" + Run));
            // Posting btnSql4 with no file chosen gives the prompt to choose one.
            Assert.Contains("请选择要执行文件", RunOK(await b.Post(Sql, "btnSql4")));
            // Running the same script again fails because its CREATE TABLE hits the table made by
            // the first run.
            Assert.Contains("操作失败", RunOK(await b.Post(Sql, "btnSql3", ("HiddenField1", script))));
        }

        [Fact]
        public async Task RunStatement_OnTheChosenDatabase()
        {
            var b = await Browser.Admin();
            await b.Get(Sql);
            string table = "s" + Run;
            // Each statement kind gets its own success text: create table, insert, update and
            // delete.
            Assert.Contains("添加表成功", await Statement(b, "btnSql1", "create table " + table + " (id int, name text)"));
            Assert.Contains("添加成功", await Statement(b, "btnSql1", "insert into " + table + " values (1, '甲')"));
            await Statement(b, "btnSql1", "insert into " + table + " values (2, '<i>乙</i>')");
            // Headers and cells come back in column and row order, with cell text HTML-encoded, so
            // the inserted <i> tag shows as &lt;i&gt;.
            Assert.Matches("<th>id</th><th>name</th>.*<td>1</td><td>甲</td>.*<td>2</td><td>&lt;i&gt;乙&lt;/i&gt;</td>", await Statement(b, "btnSql1", "select * from " + table));
            Assert.Contains("修改成功", await Statement(b, "btnSql1", "update " + table + " set name = '丙' where id = 2"));
            Assert.Contains("删除成功", await Statement(b, "btnSql1", "delete from " + table + " where id = 1"));
            string rows = await Statement(b, "btnSql1", "select * from " + table);
            Assert.DoesNotContain("甲", rows);
            Assert.Contains("<td>丙</td>", rows);
            Assert.Contains("请输入sql语句", await Statement(b, "btnSql1", " "));
            // Invalid SQL is looked for anywhere in the page rather than inside RunOK.
            Assert.Contains("请确认您输入的SQL语句是否正确", await b.Post(Sql, "btnSql1", ("TextBox1", "hello")));
            // btnSql2 runs on a different database from btnSql1, so the table just created is not
            // found there, while tables made through btnSql2 work normally.
            Assert.Contains("no such table: " + table, await b.Post(Sql, "btnSql2", ("TextBox1", "select * from " + table)));
            Assert.Contains("添加表成功", await Statement(b, "btnSql2", "create table p" + table + " (id int)"));
            Assert.Contains("添加成功", await Statement(b, "btnSql2", "insert into p" + table + " values (1)"));
            Assert.Contains("删除成功", await Statement(b, "btnSql2", "delete from p" + table));
        }

        [Fact]
        public async Task Clear_EmptiesTheStatement()
        {
            var b = await Browser.Admin();
            await b.Get(Sql);
            // Clear must return an empty textarea even though text was posted.
            Assert.Matches("<textarea[^>]*>\\s*</textarea>", await b.Post(Sql, "btnClr", ("TextBox1", "select 1")));
        }

        [Fact]
        public async Task Delete_RemovesTheChosenScript()
        {
            var b = await Browser.Admin();
            string script = await UploadScript(b, "del" + Run + ".sql", "select 1");
            string page = await b.Post(Sql, "delete", ("HiddenField1", script));
            // Deleting reports the file name, removes its option from the list and removes the
            // file from disk.
            Assert.Contains("文件del" + Run + ".sql已删除", RunOK(page));
            Assert.DoesNotContain("del" + Run + ".sql</option>", page);
            Assert.False(File.Exists(script));
        }

        [Fact]
        public async Task Save_WritesTheStatementUnderTodaysFolder()
        {
            string file = await SaveScript(await Browser.Admin(), "select " + Run);
            // The saved file's name must be exactly 14 digits followed by .sql.
            Assert.Matches("^\\d{14}\\.sql$", Path.GetFileName(file));
        }

        [Fact]
        public async Task Search_FindsSavedScriptsInTheDateRange()
        {
            var b = await Browser.Admin();
            string name = Path.GetFileName(await SaveScript(b, "select 'found" + Run + "'"));
            DateTime today = DateTime.Today;
            // A range from 40 days ago to today finds today's save, a range ending yesterday does
            // not, and a start after the end is refused.
            Assert.Contains(">" + name + "</option>", await Search(b, today.AddDays(-40), today));
            Assert.DoesNotContain(">" + name + "</option>", await Search(b, today.AddDays(-40), today.AddDays(-1)));
            Assert.Contains("起始日期不能大于终止日期！", await Search(b, today, today.AddDays(-1)));
        }

        [Fact]
        public async Task RunFound_RunsTheSelectedScripts()
        {
            var b = await Browser.Admin();
            string file = await SaveScript(b, "create table f" + Run + " (a int);\ninsert into f" + Run + " values (9);");
            await Search(b, DateTime.Today, DateTime.Today);
            // The saved file's full path is posted as the selected ListBox1 item.
            Assert.Contains("操作成功", RunOK(await b.Post(Sql, "btnSql5", ("ListBox1", file))));
            Assert.Contains("<td>9</td>", await Statement(b, "btnSql1", "select a from f" + Run));
            // Keeps the two saves at least a second apart so the second save gets its own file
            // name.
            await Task.Delay(1000);
            string other = await SaveScript(b, "select 'other" + Run + "'");
            string[] two = FailFirst(await Search(b, DateTime.Today, DateTime.Today), file, other);
            // Both files are posted as two ListBox1 values; because the first one fails, the whole
            // run reports failure.
            Assert.Contains("操作失败", RunOK(await b.Post(Sql, "btnSql5", ("ListBox1", two[0]), ("ListBox1", two[1]))));
        }

        [Fact]
        public async Task ExecuteAll_RunsEveryUploadedScriptOnTheMainDatabase()
        {
            var b = await Browser.Admin();
            // Empties only the top level of the script folder so executesql sees just this test's
            // uploads; dated subfolders of saved scripts are left in place.
            foreach (string f in Directory.GetFiles(ScriptDir)) File.Delete(f);
            await UploadScript(b, "all" + Run + ".sql", "create table e" + Run + " (a int)\nGO\ninsert into e" + Run + " values (3)\nGO\n");
            Assert.Contains("操作成功", RunOK(await b.Post(Sql, "executesql")));
            Assert.Contains("<td>3</td>", await Statement(b, "btnSql1", "select a from e" + Run));
            await UploadScript(b, "all2" + Run + ".sql", "select 1");
            // Makes the first listed upload fail and the other succeed, so that one bad script
            // makes executesql report failure.
            FailFirst(b.Page, Directory.GetFiles(ScriptDir));
            Assert.Contains("操作失败", RunOK(await b.Post(Sql, "executesql")));
        }
    }
}
