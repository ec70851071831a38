// Stand-in for the agricultural information portal (127.0.0.1:8081, reached through Down's proxy
// setting, so it answers any host name). One account (appsettings.json); files in the data folder
// given as the first argument: dingzhi/<ID>/*.xml (subscribed articles, served as a zip), the day
// files gongqiu_xml_yyyyMMdd.xml and price_xml_yyyyMMdd.xml, and uploads (one JSON record a line).
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

var app = WebApplication.Create(args.Skip(1).ToArray());
string data = Path.GetFullPath(args[0]);
var sessions = new ConcurrentDictionary<string, bool>();
const string Cookie = "PORTALSESSION";

// The code posts its forms as name=value pairs joined by '&', not URL-encoded.
static Dictionary<string, string> Form(HttpRequest request)
{
	string body = new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync().Result;
	var form = new Dictionary<string, string>();
	foreach (string pair in body.Split('&'))
	{
		int eq = pair.IndexOf('=');
		if (eq > 0) form[pair.Substring(0, eq)] = pair.Substring(eq + 1);
	}
	return form;
}

app.Run(async context =>
{
	HttpRequest request = context.Request;
	string path = request.Path.Value ?? "";
	if (path.EndsWith("/member/inc/login.jsp"))
	{
		var form = Form(request);
		var account = app.Configuration.GetSection("Account");
		if (form.GetValueOrDefault("username") == account["UserName"] && form.GetValueOrDefault("password") == account["Password"])
		{
			string id = Guid.NewGuid().ToString("N");
			sessions[id] = true;
			context.Response.Cookies.Append(Cookie, id, new CookieOptions { Path = "/" });
		}
		await context.Response.WriteAsync("<html><body>login</body></html>");
		return;
	}
	if (!sessions.ContainsKey(request.Cookies[Cookie] ?? ""))
	{
		context.Response.StatusCode = 403;
		return;
	}
	if (path.EndsWith("/member/dingzhi/download.jsp"))
	{
		string folder = Path.Combine(data, "dingzhi", Path.GetFileName(request.Query["id"].ToString()));
		string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0];
		if (files.Length == 0) { context.Response.StatusCode = 404; return; }
		var zip = new MemoryStream();
		using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			foreach (string file in files)
				archive.CreateEntryFromFile(file, Path.GetFileName(file));
		context.Response.ContentType = "application/zip";
		await context.Response.Body.WriteAsync(zip.ToArray());
	}
	else if (path.EndsWith("/member/download/download.jsp"))
	{
		string name = request.Query["filename"].ToString().Replace('\\', '/');
		string file = Path.Combine(data, Path.GetFileName(name));
		if (!File.Exists(file)) { context.Response.StatusCode = 404; return; }
		await context.Response.SendFileAsync(file);
	}
	else if (path.EndsWith("/member/shangchuan/article_input.jsp"))
	{
		lock (sessions)
			File.AppendAllText(Path.Combine(data, "uploads"), JsonSerializer.Serialize(Form(request), new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }) + "\n");
		await context.Response.WriteAsync("<html><body>ok</body></html>");
	}
	else
		context.Response.StatusCode = 404;
});
app.Run("http://127.0.0.1:8081");
