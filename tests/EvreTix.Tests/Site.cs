/*
 * Test fixtures that drive the running site over HTTP. Site runs start.sh from the repository
 * root, which it finds by walking up from the test binaries. It polls the login page until it
 * answers 200 and kills the whole process tree on dispose. Browser keeps one cookie jar and
 * remembers the last successful page, and each Post or Upload resends that page's hidden fields,
 * so callers must Get a page before posting to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace EvreTix.Tests
{
    /// <summary>
    /// 按 README 的方式（start.sh）启动站点，测试结束时停止
    /// </summary>
    public class Site : IDisposable
    {
        public const string Root = "http://127.0.0.1:8080/";
        public static readonly string RepoDir = FindRepo();
        private readonly Process process;

        public Site()
        {
            // Both output streams are redirected and read asynchronously so the child's pipes are
            // drained and cannot fill up and block it.
            process = Process.Start(new ProcessStartInfo("bash", Path.Combine(RepoDir, "start.sh")) { RedirectStandardOutput = true, RedirectStandardError = true });
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            using var http = new HttpClient();
            // Polls once a second, and a start.sh that exits early fails at once with its exit
            // code. Request failures are ignored only until the three-minute deadline; after that,
            // the AggregateException from .Result propagates and fails the fixture.
            for (DateTime until = DateTime.Now.AddMinutes(3); ; Thread.Sleep(1000))
            {
                if (process.HasExited) throw new Exception("start.sh exited with " + process.ExitCode);
                try
                {
                    if (http.GetAsync(Root + "manage/Login.aspx").Result.StatusCode == HttpStatusCode.OK) return;
                }
                catch (AggregateException) when (DateTime.Now < until)
                {
                }
            }
        }

        private static string FindRepo()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            // Kill(true) ends every descendant process that start.sh launched, not just bash, and
            // WaitForExit waits until the kill has taken effect.
            process.Kill(true);
            process.WaitForExit();
        }
    }

    /// <summary>
    /// 像浏览器一样使用页面：保留 Cookie，回发表单中的隐藏域与按钮名
    /// </summary>
    public class Browser
    {
        private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        public string Page { get; private set; }

        public static async Task<Browser> Admin()
        {
            var browser = new Browser();
            await browser.Get("manage/Login.aspx");
            // The login page is fetched first so the post carries its hidden WebForms fields, and
            // the cookie set on success stays in this Browser for later calls.
            await browser.Post("manage/Login.aspx", "BtnLogin", ("UserName", "admin"), ("Password", "EvreTix@2026"));
            return browser;
        }

        public async Task<string> Get(string path, bool referer = true)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Site.Root + path);
            // By default each GET claims to come from the config guide; referer false imitates
            // typing the URL, which pages that accept only links reject.
            if (referer) request.Headers.Referrer = new Uri(Site.Root + "manage/Config/ConfigGuide.aspx");
            return await Send(request);
        }

        public async Task<string> Post(string path, string button, params (string name, string value)[] fields)
        {
            return await Upload(path, button, null, null, fields);
        }

        public async Task<string> Upload(string path, string button, string fileName, string fileText, params (string name, string value)[] fields)
        {
            var form = new MultipartFormDataContent();
            var values = new Dictionary<string, string>();
            // Collects every hidden input of the last page with its value HTML-decoded, as a
            // WebForms postback needs them; the pattern only matches inputs whose type attribute
            // comes first.
            foreach (Match input in Regex.Matches(Page, "<input type=\"hidden\"[^>]*>"))
            {
                values[Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value] = WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            // Explicit fields replace hidden fields of the same name, and the button is posted
            // with its own name as value so the server raises that button's click handler;
            // repeated field names, such as two ListBox1 entries, are all sent.
            foreach (var (name, value) in fields) values.Remove(name);
            values[button] = button;
            foreach (var pair in values) form.Add(new StringContent(pair.Value), pair.Key);
            foreach (var (name, value) in fields) form.Add(new StringContent(value), name);
            // The file part is always named sqlFile, whatever the page.
            if (fileName != null) form.Add(new StringContent(fileText), "sqlFile", fileName);
            return await Send(new HttpRequestMessage(HttpMethod.Post, Site.Root + path) { Content = form });
        }

        private async Task<string> Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = await http.SendAsync(request);
            string body = await response.Content.ReadAsStringAsync();
            // Error responses are returned but don't replace Page, so the next post still uses the
            // last good form.
            if (response.IsSuccessStatusCode) Page = body;
            return body;
        }
    }
}
