// Stands in for the lab's web server (not in this repository): hosting, certificate, the SQLite store and the wire forms
// the app parses. Procedures live in Procedures.*.cs (one dictionary: name -> parameterized SQL), REST paths in Rest.cs.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Data.Sqlite;
using LabServer;

var root = Directory.GetCurrentDirectory();
var run = Path.Combine(root, ".run");
Directory.CreateDirectory(run);
Lab.Run = run;

// Host names: one list, shared with up.sh.
var hosts = File.ReadAllLines(Path.Combine(root, "hosts.txt")).Select(l => l.Trim())
    .Where(l => l.Length > 0 && !l.StartsWith('#')).ToArray();

// Certificate as ARCHITECTURE.md § NETWORK says.
using var rsa = RSA.Create(2048);
var req = new CertificateRequest("CN=" + hosts[0], rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
var san = new SubjectAlternativeNameBuilder();
foreach (var h in hosts) san.AddDnsName(h);
req.CertificateExtensions.Add(san.Build());
req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
var cert = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));

// The store, afresh from schema.sql + seed.sql on every start.
Lab.DbPath = Path.Combine(run, "lab.db");
foreach (var f in new[] { Lab.DbPath, Lab.DbPath + "-wal", Lab.DbPath + "-journal" }) File.Delete(f);
File.Delete(Path.Combine(run, "offline"));   // no outage left over from an earlier run
if (Directory.Exists(Path.Combine(run, "uploads"))) Directory.Delete(Path.Combine(run, "uploads"), true);
using (var db = Lab.Open())
{
    var c = db.CreateCommand();
    c.CommandText = File.ReadAllText(Path.Combine(root, "schema.sql")) + "\n" + File.ReadAllText(Path.Combine(root, "seed.sql"));
    c.ExecuteNonQuery();
}

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(o =>
{
    o.Listen(IPAddress.Loopback, 80);
    o.Listen(IPAddress.Loopback, 443, l => l.UseHttps(cert));
});
var app = builder.Build();
app.Run(Lab.Handle);
await app.StartAsync();
File.WriteAllText(Path.Combine(run, "cert.pem"), cert.ExportCertificatePem());
Console.WriteLine($"lab server up on 127.0.0.1:80/443 for {hosts.Length} hosts");
await app.WaitForShutdownAsync();

namespace LabServer
{
    public static partial class Lab
    {
        public static string Run = "", DbPath = "";

        // Transport methods: the URL segment before the last one names the form, whatever host or prefix precedes it.
        static readonly HashSet<string> GetForms = new(StringComparer.OrdinalIgnoreCase)
            { "GetData_novar", "GetData_singlevar", "GetData_twovar", "GetCheckLogin" };
        static readonly HashSet<string> PostForms = new(StringComparer.OrdinalIgnoreCase)
            { "Post_Multiple_Data", "Post_Multiple_Data_Void", "Post_Multiple_Data_10", "Post_Multiple_Data_15" };
        static readonly HashSet<string> UrlForms = new(StringComparer.OrdinalIgnoreCase)
            { "Insert_Data1", "Insert_Data", "Send_Otp_Only", "Send_Cnfrm_Msg_Only", "Send_Cancel_Order_Msg_Only", "Post_UpdPicProfile" };

        // The one table: procedure name -> parameterized SQL (@p1.. = the ~-separated fields after the name).
        public static readonly Dictionary<string, string> Procs =
            Ivy.Concat(Polo).Concat(IxteZo).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);

        public static SqliteConnection Open()
        {
            var c = new SqliteConnection("Data Source=" + DbPath);
            c.Open();
            return c;
        }

        public static SqliteCommand Cmd(SqliteConnection db, string sql, IList<string> args)
        {
            var c = db.CreateCommand();
            c.CommandText = sql;
            for (int i = 1; i <= Math.Max(args.Count, 20); i++)
                c.Parameters.AddWithValue("@p" + i, i <= args.Count ? args[i - 1] : "");
            return c;
        }

        public static string Text(object? v) => v == null || v is DBNull ? "" : Convert.ToString(v, CultureInfo.InvariantCulture) ?? "";

        // A JSON string literal, escaping only what JSON requires (callers read the raw text).
        public static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"")
            .Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t") + "\"";

        // "$$$$" + header row + data rows; every cell followed by #C#, every row by ~R~; no rows -> NoData.
        static string Table(SqliteDataReader r)
        {
            var sb = new StringBuilder("$$$$");
            for (int i = 0; i < r.FieldCount; i++) sb.Append(r.GetName(i)).Append("#C#");
            sb.Append("~R~");
            int rows = 0;
            while (r.Read())
            {
                rows++;
                for (int i = 0; i < r.FieldCount; i++) sb.Append(Text(r.GetValue(i))).Append("#C#");
                sb.Append("~R~");
            }
            return rows == 0 ? "NoData" : sb.ToString();
        }

        static Task Reply(HttpContext ctx, string text, int status = 200, string type = "application/json")
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type + "; charset=utf-8";
            return ctx.Response.WriteAsync(text);
        }

        static void Log(string s) => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + s);

        static readonly SemaphoreSlim Gate = new(1, 1);

        // One request at a time: the store is small and the app's calls few.
        public static async Task Handle(HttpContext ctx)
        {
            // The lab out of reach while the file .run/offline exists (a test's outage): the connection drops unanswered.
            if (File.Exists(Path.Combine(Run, "offline"))) { ctx.Abort(); return; }
            await Gate.WaitAsync();
            try { await Dispatch(ctx); }
            finally { Gate.Release(); }
        }

        static async Task Dispatch(HttpContext ctx)
        {
            var raw = ctx.Features.Get<IHttpRequestFeature>()!.RawTarget;
            string query = "";
            int q = raw.IndexOf('?');
            if (q >= 0) { query = raw[q..]; raw = raw[..q]; }
            var segs = raw.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            int w = Array.FindIndex(segs, s => GetForms.Contains(s) || PostForms.Contains(s) || UrlForms.Contains(s));
            var verb = ctx.Request.Method;
            try
            {
                if (w < 0) { await Rest(ctx, segs, query); return; }
                var form = segs[w];
                var rest = string.Join("/", segs[(w + 1)..]) + Uri.UnescapeDataString(query);
                if (form.Equals("Post_UpdPicProfile", StringComparison.OrdinalIgnoreCase))
                {
                    await Picture(ctx, rest);
                    return;
                }
                string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                string proc; string[] fields;
                if (GetForms.Contains(form))
                {
                    var parts = rest.Split('~');
                    proc = parts[0]; fields = parts[1..];
                }
                else if (PostForms.Contains(form))
                {
                    // Every '.' arrived as the text "dot"; the first body field repeats the procedure name.
                    var parts = body.Replace("dot", ".").Split('~');
                    proc = rest.Length > 0 ? rest : parts[0]; fields = parts[1..];
                }
                else if (form.StartsWith("Send_", StringComparison.OrdinalIgnoreCase))
                {
                    proc = form; fields = rest.Split('~');
                }
                else
                {
                    var parts = rest.Split('~');
                    proc = parts[0]; fields = parts[1..];
                }
                Log($"{verb} {form}/{proc} [{string.Join("~", fields)}]");
                if (!Procs.TryGetValue(proc, out var sql))
                {
                    Log($"MISSING PROCEDURE {proc} (form {form}, url {raw})");
                    await Reply(ctx, Quote("Fail~Unknown procedure " + proc), GetForms.Contains(form) ? 200 : 404);
                    return;
                }
                string reply;
                using (var db = Open())
                using (var tx = db.BeginTransaction())
                {
                    var c = Cmd(db, sql, fields);
                    using (var r = c.ExecuteReader())
                        reply = GetForms.Contains(form) ? Table(r) : r.FieldCount > 0 && r.Read() ? Text(r.GetValue(0)) : "Success";
                    tx.Commit();
                }
                bool fail = reply.StartsWith("Fail");
                if (fail) Log($"  -> {reply}");
                await Reply(ctx, Quote(reply), fail && PostForms.Contains(form) ? 400 : 200);
            }
            catch (Exception e)
            {
                Log($"ERROR {verb} {raw}: {e.Message}");
                await Reply(ctx, Quote("Fail~" + e.Message.Replace("\n", " ")), w >= 0 && GetForms.Contains(segs[w]) ? 200 : 500);
            }
        }

        // Post_UpdPicProfile/~name~file~ageUnit~age~email~mobile~mobile (dot-encoded), raw image bytes as the body.
        static async Task Picture(HttpContext ctx, string rest)
        {
            var fields = rest.Replace("dot", ".").Split('~')[1..];
            var ms = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(ms);
            var dir = Path.Combine(Run, "uploads");
            Directory.CreateDirectory(dir);
            var file = Path.GetFileName((fields.Length > 1 && fields[1].Length > 0 ? fields[1] : "Photo" + DateTime.Now.Ticks) + ".jpg");
            await File.WriteAllBytesAsync(Path.Combine(dir, file), ms.ToArray());
            Log($"POST Post_UpdPicProfile [{string.Join("~", fields)}] {ms.Length} bytes -> uploads/{file}");
            using var db = Open();
            var c = Cmd(db, Procs["Post_UpdPicProfile"], fields.Concat(Enumerable.Repeat("", Math.Max(0, 7 - fields.Length))).Take(7).Append(file).ToList());
            await Reply(ctx, Quote(Text(c.ExecuteScalar() ?? "Success")));
        }
    }
}
