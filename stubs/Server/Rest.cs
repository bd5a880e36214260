// Stands in for the lab's web server (not in this repository): the REST paths RestClient<T>, EmployeesServices and the
// lab's registration system (lis-api.example) use. JSON property names are the app models' C# property names.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace LabServer
{
    public static partial class Lab
    {
        record Req(string[] A, string Body, SqliteConnection Db, HttpContext Ctx);
        record RawText(string Text);

        const string TechSql = "SELECT t.Id, t.Tech_Name, t.Mobile, t.Centre_Id, c.City_Id AS Temp1, ci.City AS Temp, c.Lab_Code AS Temp2 " +
            "FROM technicians t LEFT JOIN centres c ON c.Id = t.Centre_Id LEFT JOIN cities ci ON ci.Id = c.City_Id ";
        const string CentreSql = "SELECT Id, City_Id, Centre_Name, Center_Type, Address, Lab_Code AS Rec_Count FROM centres ";
        const string TestSql = "SELECT t.Id, t.Panel_Name, t.Sample_Type, t.Container_Type, t.Volume, t.Test_Panel, t.Instruction, t.Temperature, " +
            "t.Method, t.Ass_Cut_Off, t.Report, t.Lis_Id AS Temp, t.Sample_Type AS Temp1, t.Rate FROM tests t ";
        // the patient without password and OTP (so an update that sends them back as null leaves them alone)
        const string UserSql = "SELECT Id, Name, Age, City, Email, Gender, Mobile, Modify_By, Modify_On, Rec_Count, Rec_Operation, Rec_State, Temp, Temp1, Temp2 FROM users ";
        const string InList = "instr(',' || replace(@p1, ' ', '') || ',', ',' || t.Id || ',') > 0";

        // Verb, path pattern ({} = one segment, matched case-insensitively, at host root or under /api/rest/), handler.
        static readonly (string Verb, string Path, Func<Req, object?> Do)[] Routes =
        {
            ("GET", "Technician/Login/{}/{}", r => One(r, TechSql + "WHERE t.Mobile = @p1 AND t.Password = @p2 AND @p2 <> ''") ?? Zero()),
            ("GET", "Technician/ByCenterId/{}", r => Rows(r.Db, TechSql + "WHERE t.Centre_Id = @p1 ORDER BY t.Tech_Name", r.A)),
            ("GET", "Center/Login/{}/{}", r => One(r, CentreSql + "WHERE Email = @p1 AND Password = @p2 AND @p2 <> ''") ?? Zero()),
            ("GET", "Center/By_Id/{}", r => One(r, CentreSql + "WHERE Id = @p1")),
            ("GET", "Center/By_CityId/{}", r => Rows(r.Db, CentreSql + "WHERE City_Id = @p1 ORDER BY Centre_Name", r.A)),
            ("GET", "Tests/By_Id/{}", r => Rows(r.Db, TestSql.Replace("t.Rate", "x.Rate") +
                "JOIN rates x ON x.Item_Type = 'T' AND x.Item_Id = t.Id AND x.City_Id = @p1 ORDER BY t.Panel_Name", r.A)),
            ("GET", "Package/By_CityId/{}", r => Rows(r.Db, "SELECT p.Id, p.Package_Name, p.Temp, p.Temp1, p.Temp2, p.Temp3, x.Rate, " +
                "(SELECT group_concat(Test_Id) FROM package_tests WHERE Package_Id = p.Id) AS Package_Constituent, " +
                "(SELECT group_concat(Panel_Name) FROM package_tests k JOIN tests t ON t.Id = k.Test_Id WHERE k.Package_Id = p.Id) AS Constituent " +
                "FROM packages p JOIN rates x ON x.Item_Type = 'P' AND x.Item_Id = p.Id AND x.City_Id = @p1 ORDER BY p.Package_Name", r.A)),
            ("GET", "Package/Test_By_Pid_Only/{}", r => Rows(r.Db, TestSql + "JOIN package_tests k ON k.Test_Id = t.Id WHERE k.Package_Id = @p1 ORDER BY t.Panel_Name", r.A)),
            ("GET", "Package/Test_By_Custom_Tid/{}", r => Rows(r.Db, TestSql + "WHERE " + InList + " ORDER BY t.Panel_Name", r.A)),
            // The lab's ids of the packages and tests, comma-joined, as a JSON string.
            ("GET", "Package/Test_By_Pid/{}/{}", r => Text(Lab.Cmd(r.Db, "SELECT group_concat(Lis_Id) FROM (SELECT Lis_Id FROM packages t WHERE " + InList +
                " UNION ALL SELECT Lis_Id FROM tests t WHERE " + InList.Replace("@p1", "@p2") + ")", r.A).ExecuteScalar())),
            ("GET", "Cart/By_Mobile/{}", r => Rows(r.Db, "SELECT * FROM cart WHERE User_Mob = @p1 AND Temp1 = 'user' ORDER BY Id", r.A)),
            ("GET", "DeliveryCharge/ByCityId/{}", r => One(r, "SELECT * FROM delivery_charges WHERE City_Id = @p1") ?? Zero()),
            ("GET", "User/GetByName/{}", r => One(r with { A = (r.A[0] + ",,").Split(',') },
                UserSql + "WHERE Name = @p1 AND Mobile = @p2 AND Gender = @p3 ORDER BY Id DESC")),
            // no reports: null (its caller tells "no records" by a null list)
            ("GET", "Report/ByMobile/{}", r => Rows(r.Db, "SELECT test_id, NAME, DATE, ReportTitle FROM reports WHERE Mobile = @p1 ORDER BY rowid DESC", r.A) is { Count: > 0 } l ? l : null),
            ("GET", "Order/ByCenterId/{}", r => Orders(r.Db, "WHERE (Center_Id = @p1 OR (Collection_Type = 'H' AND City_Id = " +
                "(SELECT City_Id FROM centres WHERE Id = @p1))) AND ifnull(Status, '') NOT IN ('', 'Cancelled') ORDER BY Id", r.A)),
            ("GET", "Technician/Collections/{}", r => Orders(r.Db, "WHERE Technician = @p1 AND Allocate_Status = 'Approved' AND Status = 'Pending' ORDER BY Id", r.A)),
            ("GET", "api/Orders/{}", r => Orders(r.Db, "WHERE Id = @p1", r.A).FirstOrDefault()),
            ("GET", "api/Orders", r => Orders(r.Db, "ORDER BY Id", r.A)),
            ("POST", "Order/Save", r => SaveOrder(r.Db, Obj(r))),
            ("POST", "Order/SaveUser", r => SaveOrder(r.Db, Obj(r))),
            ("POST", "Order/Cancel", r => Insert(r.Db, "order_cancels", Obj(r)).ToString()),
            ("POST", "api/Payments", r => Insert(r.Db, "payments", Obj(r)).ToString()),
            ("POST", "Registration/Save", r => Insert(r.Db, "registrations", Obj(r)).ToString()),
            ("POST", "User/New", r => One(r with { A = new[] { Insert(r.Db, "users", Obj(r)).ToString() } }, UserSql + "WHERE Id = @p1")),
            ("POST", "User/Update", r => { var o = Obj(r); Update(r.Db, "users", o, Str(o["Id"]) ?? "0"); return "Success"; }),
            ("POST", "api/lis/RegisterPatient", r => new RawText(RegisterPatient(r))),
            ("GET", "app/payu_send_app.aspx", r => new RawText(PaymentPage(r))),
        };

        static async Task Rest(HttpContext ctx, string[] segs, string query)
        {
            if (segs.Length > 1 && segs[0].Equals("api", StringComparison.OrdinalIgnoreCase) && segs[1].Equals("rest", StringComparison.OrdinalIgnoreCase))
                segs = segs[2..];
            string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            foreach (var (verb, path, handler) in Routes)
            {
                var pat = path.Split('/');
                if (verb != ctx.Request.Method || !(segs.Length == pat.Length || (segs.Length == pat.Length - 1 && pat[^1] == "{}"))) continue;
                var args = new List<string>();
                bool ok = true;
                for (int i = 0; i < pat.Length && ok; i++)
                    if (pat[i] == "{}") args.Add(i < segs.Length ? segs[i] : "");
                    else ok = segs[i].Equals(pat[i], StringComparison.OrdinalIgnoreCase);
                if (!ok) continue;
                Log($"{verb} {string.Join("/", segs)}{(body.Length > 0 && body.Length < 600 ? " " + body : "")}");
                object? result;
                using (var db = Open())
                using (var tx = db.BeginTransaction())
                {
                    result = handler(new Req(args.ToArray(), body, db, ctx));
                    tx.Commit();
                }
                if (result is RawText t) await Reply(ctx, t.Text, 200, t.Text.StartsWith("<") ? "text/html" : "text/plain");
                else if (result is string s) await Reply(ctx, Quote(s));
                else await Reply(ctx, JsonSerializer.Serialize(result));
                return;
            }
            Log($"MISSING PATH {ctx.Request.Method} /{string.Join("/", segs)}{query}");
            await Reply(ctx, Quote("Fail~Unknown path"), 404);
        }

        static Dictionary<string, object?> Zero() => new() { ["Id"] = 0L };

        // Rows as JSON objects: column "Id" as a number, every other column as a string (the models' types).
        public static List<Dictionary<string, object?>> Rows(SqliteConnection db, string sql, IList<string> args)
        {
            var list = new List<Dictionary<string, object?>>();
            using var r = Cmd(db, sql, args).ExecuteReader();
            while (r.Read())
            {
                var d = new Dictionary<string, object?>();
                for (int i = 0; i < r.FieldCount; i++)
                    d[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetName(i) == "Id" ? Convert.ToInt64(r.GetValue(i)) : Text(r.GetValue(i));
                list.Add(d);
            }
            return list;
        }

        static Dictionary<string, object?>? One(Req r, string sql) => Rows(r.Db, sql, r.A).FirstOrDefault();

        // Orders with their Items and payment lists; Temp1 carries the allotted technician's name.
        static List<Dictionary<string, object?>> Orders(SqliteConnection db, string where, IList<string> args)
        {
            var list = Rows(db, "SELECT o.*, (SELECT Tech_Name FROM technicians WHERE Id = o.Technician) AS Tech FROM orders o " + where, args);
            foreach (var o in list)
            {
                if (o["Tech"] != null) o["Temp1"] = o["Tech"];
                o.Remove("Tech");
                o["Items"] = Rows(db, "SELECT * FROM order_items WHERE Order_Id = @p1 ORDER BY Id", new[] { Text(o["Order_Id"]) });
                o["payment"] = Rows(db, "SELECT * FROM payments WHERE Order_Id = @p1 ORDER BY Id", new[] { Text(o["Order_Id"]) });
            }
            return list;
        }

        static JsonObject Obj(Req r) => JsonNode.Parse(r.Body) as JsonObject ?? new JsonObject();

        static string? Str(JsonNode? n) => n == null ? null : n.GetValueKind() == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();

        static string[] Columns(SqliteConnection db, string table) =>
            Rows(db, $"SELECT name FROM pragma_table_info('{table}')", Array.Empty<string>()).Select(d => (string)d["name"]!).ToArray();

        // Inserts the object's properties that are columns of the table (not Id); returns the new Id.
        static long Insert(SqliteConnection db, string table, JsonObject o)
        {
            var cols = Columns(db, table).Where(c => c != "Id" && o.ContainsKey(c) && o[c] is not JsonArray).ToList();
            var c = db.CreateCommand();
            c.CommandText = $"INSERT INTO {table} ({string.Join(",", cols.Append("Id"))}) VALUES ({string.Join(",", cols.Select((_, i) => "@v" + i).Append("NULL"))}); SELECT last_insert_rowid()";
            for (int i = 0; i < cols.Count; i++) c.Parameters.AddWithValue("@v" + i, (object?)Str(o[cols[i]]) ?? DBNull.Value);
            return (long)c.ExecuteScalar()!;
        }

        // Updates the row's columns that the object carries with a non-null value.
        static void Update(SqliteConnection db, string table, JsonObject o, string id)
        {
            var cols = Columns(db, table).Where(c => c != "Id" && o[c] != null && o[c] is not JsonArray).ToList();
            if (cols.Count == 0) return;
            var c = db.CreateCommand();
            c.CommandText = $"UPDATE {table} SET {string.Join(",", cols.Select((n, i) => $"{n} = @v{i}"))} WHERE Id = @id";
            for (int i = 0; i < cols.Count; i++) c.Parameters.AddWithValue("@v" + i, Str(o[cols[i]]));
            c.Parameters.AddWithValue("@id", id);
            c.ExecuteNonQuery();
        }

        static Dictionary<string, string> Form(string body) => body.Split('&').Select(p => p.Split('=', 2)).Where(p => p.Length == 2)
            .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First()[1].Replace('+', ' ')));

        static string IsoDate(string? d) =>
            DateTime.TryParseExact(d, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out var t) ? t.ToString("yyyy-MM-dd") : d ?? "";

        // Order/Save and Order/SaveUser: Id 0 makes a new order (its Order_Id is made here); else the order is updated.
        // Items with an Id update that item; items with Id 0 replace that patient's items of the order. Reply "Id,Order_Id".
        static string SaveOrder(SqliteConnection db, JsonObject o)
        {
            foreach (var k in new[] { "Date", "Collection_Date" }) if (o[k] != null) o[k] = IsoDate(Str(o[k]));
            var id = Str(o["Id"]) ?? "0";
            bool known = id != "0" && Rows(db, "SELECT Id FROM orders WHERE Id = @p1", new[] { id }).Count > 0;
            if (!known)
            {
                o.Remove("Order_Id");
                id = Insert(db, "orders", o).ToString();
                Cmd(db, "UPDATE orders SET Order_Id = 'NW' || (1000 + Id) WHERE Id = @p1", new[] { id }).ExecuteNonQuery();
            }
            else { o.Remove("Order_Id"); Update(db, "orders", o, id); }
            var order = Rows(db, "SELECT Order_Id, User_Mobile FROM orders WHERE Id = @p1", new[] { id })[0];
            var oid = (string)order["Order_Id"]!;
            var items = (o["Items"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            var kept = items.Select(i => Str(i["Id"]) ?? "0").Where(i => i != "0").ToList();
            foreach (var name in items.Where(i => (Str(i["Id"]) ?? "0") == "0").Select(i => Str(i["Patient_Name"]) ?? "").Distinct())
                Cmd(db, $"DELETE FROM order_items WHERE Order_Id = @p1 AND ifnull(Patient_Name, '') = @p2 AND Id NOT IN ({string.Join(",", kept.Select(long.Parse).Append(0))})",
                    new[] { oid, name }).ExecuteNonQuery();
            foreach (var i in items)
            {
                i["Order_Id"] = oid;
                var iid = Str(i["Id"]) ?? "0";
                if (iid != "0") { Update(db, "order_items", i, iid); continue; }
                Insert(db, "order_items", i);
                // The cart row this item came from now belongs to the order (its label becomes the patient's name).
                Cmd(db, "UPDATE cart SET Temp1 = @p1, Temp2 = @p2 WHERE Id = (SELECT Id FROM cart WHERE User_Mob = @p3 AND Item_Id = @p4 AND Temp1 = 'user' ORDER BY Id LIMIT 1)",
                    new[] { Str(i["Patient_Name"]) ?? "", oid, Text(order["User_Mobile"]), Str(i["Item_Id"]) ?? "" }).ExecuteNonQuery();
            }
            return id + "," + oid;
        }

        // The lab's registration system: a raw "Message,VisitID,UHID", or a text with "Fail" (naming the barcode when it is taken).
        static string RegisterPatient(Req r)
        {
            var f = Form(r.Body);
            string F(string k) => f.TryGetValue(k, out var v) ? v : "";
            if (F("BarcodeNo").Trim() == "" || F("PName").Trim() == "" || F("TestIDs").Trim() == "")
                return "Fail: BarcodeNo, PName and TestIDs are required";
            if (Rows(r.Db, "SELECT BarcodeNo FROM lis_visits WHERE BarcodeNo = @p1", new[] { F("BarcodeNo") }).Count > 0)
                return $"Fail: Barcode {F("BarcodeNo")} is already registered";
            var uhid = Text(Cmd(r.Db, "SELECT UHID FROM lis_patients WHERE UHID = @p1", new[] { F("UHID") }).ExecuteScalar());
            if (uhid == "")
                uhid = Text(Cmd(r.Db, "INSERT INTO lis_patients (PName, Mobile, Gender, Age) VALUES (@p1, @p2, @p3, @p4); " +
                    "UPDATE lis_patients SET UHID = 'UH' || printf('%06d', Id) WHERE Id = last_insert_rowid(); " +
                    "SELECT UHID FROM lis_patients WHERE Id = last_insert_rowid()", new[] { F("PName"), F("Mobile"), F("Gender"), F("Age") }).ExecuteScalar());
            var cols = new[] { "Title", "PName", "Age", "Gender", "Mobile", "Address", "EmailID", "TestIDs", "City", "SNRTestID", "BarcodeNo", "PaymentDetail", "CentreId" };
            var visit = Text(Cmd(r.Db, $"INSERT INTO lis_visits (UHID, {string.Join(",", cols)}) VALUES ({string.Join(",", Enumerable.Range(1, cols.Length + 1).Select(i => "@p" + i))}); SELECT last_insert_rowid()",
                cols.Select(F).Prepend(uhid).ToArray()).ExecuteScalar());
            return $"Patient Registered Successfully,{visit},{uhid}";
        }

        // The payment gateway's page (wid = name,email,mobile,amount,order no.): no payment can be made here, so it answers
        // unpaid unless the store holds a completed online payment for the order (only a test could put one there).
        static string PaymentPage(Req r)
        {
            var w = (r.Ctx.Request.Query["wid"].ToString() + ",,,,").Split(',');
            var paid = Rows(r.Db, "SELECT Id FROM payments WHERE trim(Order_Id) = trim(@p1) AND Mode = 'Online' AND Status = 'Complete'", new[] { w[4] }).Count > 0;
            return $"<html><body><h3>Payment</h3><p>Order {w[4]} for {w[0]} ({w[2]}): Rs {w[3]}</p><p>Status: {(paid ? "Paid" : "Unpaid")}</p></body></html>";
        }
    }
}
