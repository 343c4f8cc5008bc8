// Stands in for the app's server (the xh/p/... form-post API), the file host of the images and
// courseware it hands out, and the IM server (a message relay under nim/). Loopback only.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NurseServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--port");
            using var host = ServerHost.Start(i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : 5080);
            Console.WriteLine("NurseServer listening on " + host.BaseUrl);
            host.app.WaitForShutdown();
        }
    }

    public sealed class ServerHost : IDisposable
    {
        const int PageSize = 5;
        static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        internal WebApplication app;
        public string BaseUrl { get; private set; }
        public Store Data { get; private set; }

        public static ServerHost Start(int port = 0, string seedPath = null)
        {
            var h = new ServerHost { Data = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")) };
            var b = WebApplication.CreateSlimBuilder();
            b.Logging.ClearProviders();
            b.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
            b.Services.Configure<FormOptions>(o => { o.ValueLengthLimit = int.MaxValue; o.MultipartBodyLengthLimit = long.MaxValue; });
            var app = h.app = b.Build();
            app.Urls.Add("http://127.0.0.1:" + port);
            app.MapPost("/xh/p/{**path}", (HttpContext c, string path) => h.Serve(c, f => h.Api(path, f, $"{c.Request.Scheme}://{c.Request.Host}/")));
            app.MapPost("/nim/{op}", (HttpContext c, string op) => h.Serve(c, f => h.Nim(op, f)));
            app.MapGet("/files/{**path}", (string path) => h.File(path));
            app.StartAsync().GetAwaiter().GetResult();
            var addr = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            h.BaseUrl = "http://127.0.0.1:" + new Uri(addr).Port + "/";
            return h;
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        async Task<IResult> Serve(HttpContext c, Func<Func<string, string>, object> handle)
        {
            var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
            string F(string k) => form != null && form.TryGetValue(k, out var v) && v.ToString() != "" ? v.ToString() : null;
            string json;
            try
            {
                lock (Data)
                {
                    var r = handle(F);
                    json = r as string ?? JsonSerializer.Serialize(r, Opt);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("NurseServer: " + c.Request.Path + ": " + e);
                json = JsonSerializer.Serialize(No(e.Message), Opt);
            }
            return Results.Text(json, "application/json", Encoding.UTF8);
        }

        static object Ok(object data, string message = "成功") => new { code = 0, message, data };
        static object No(string message) => new { code = 2, message, data = (object)null };
        static long Unix(DateTime t) => new DateTimeOffset(t).ToUnixTimeSeconds();

        object Nim(string op, Func<string, string> f)
        {
            switch (op)
            {
                case "login": Data.Online.Add(f("accid")); return new { code = 0 };
                case "send": return new { code = 0, time = Data.Relay(f("to"), f("msg")) };
                case "pull": return "{\"code\":0,\"msgs\":[" + string.Join(",", Data.Pull(f("accid"))) + "]}";
            }
            return No("unknown");
        }

        object Api(string path, Func<string, string> f, string b)
        {
            var d = Data;
            int I(string k) => int.TryParse(f(k), out var v) ? v : 0;
            Nurse ById(string k) => int.TryParse(f(k), out var v) ? d.Nurses.Find(n => n.Id == v) : null;
            // The nurse a request names: its token, else the id field it carries, else its phone.
            Nurse Who(string idKey = "aid") =>
                (f("token") != null && d.Tokens.TryGetValue(f("token"), out var id) ? d.Nurses.Find(n => n.Id == id) : null)
                ?? ById(idKey) ?? ById("attend_id") ?? d.NurseByPhone(f("phone")) ?? d.NurseByPhone(f("aphone"));
            string Avatar(Nurse n) => n.Avatar == null ? null : b + "files/avatar/" + n.Id + ".png";
            Client Cl(Order o) => d.Clients.Find(c => c.Accid == o.Client);
            string No6(Order o) => "XH" + o.Id.ToString("D6");
            Dictionary<string, object> Profile(Nurse n) => new Dictionary<string, object>
            {
                ["id"] = n.Id, ["nid"] = n.Nid, ["phone"] = n.Phone, ["name"] = n.Name, ["sex"] = n.Sex,
                ["nursing_name"] = n.NursingName, ["services_num"] = d.Orders.Count(o => o.Nurse == n.Id && o.Status == 2),
                ["pic_url"] = Avatar(n), ["duid"] = n.Duid, ["status"] = n.Status,
            };
            object OrderJson(Order o)
            {
                var c = Cl(o);
                return new
                {
                    id = o.Id, out_trade_no = No6(o), archive_id = o.Client, name = c.Name, sex = c.Sex, age = c.Age,
                    address = c.Address, phone = c.Phone, create_time = o.StartTime.AddDays(-1).ToString("yyyy-MM-dd HH:mm"),
                    service_time = Unix(o.StartTime).ToString(), service_stoptime = Unix(o.EndTime).ToString(),
                    service_text = o.StartTime.ToString("yyyy-MM-dd HH:mm") + "-" + o.EndTime.ToString("HH:mm"),
                    status = o.Status, nursingplan = o.Plans, count = o.Count,
                    service_log = JsonSerializer.Serialize(o.Plans.Split(',').ToDictionary(p => p, p => o.Done.ToString())),
                };
            }
            Dictionary<string, object> CourseJson(Course c, Nurse n) => new Dictionary<string, object>
            {
                ["id"] = c.Id, ["type"] = c.Type, ["name"] = c.Name, ["author"] = c.Author, ["create_time"] = c.CreateTime,
                ["speaker_content"] = c.Speaker, ["credit_content"] = c.Credit, ["pic_url"] = b + "files/" + c.Pic,
                ["status"] = n != null && n.Courses.Contains(c.Id) ? 2 : 1,
            };
            bool OfType(Course c) => f("type") == null || c.Type == I("type");
            Course course = d.Courses.Find(c => c.Id == I("id"));
            Order order = d.Orders.Find(o => o.Id == I("id"));

            switch (path)
            {
                case "app/attend/do_login":
                    {
                        string ph = f("phone"), pw = f("password");
                        if (ph == null) return No("请输入手机号");
                        var n = d.NurseByPhone(ph);
                        if (n == null)
                        {
                            int id = d.Nurses.Select(x => x.Id).DefaultIfEmpty().Max() + 1;
                            d.Nurses.Add(n = new Nurse { Id = id, Phone = ph, Password = pw ?? "", Name = "护理员" + ph.Substring(Math.Max(0, ph.Length - 4)), Nid = (1000 + id).ToString() });
                        }
                        else if (f("type") != "2" && n.Password != pw) return No("密码错误");
                        n.RegId = f("reg_id");
                        var token = Guid.NewGuid().ToString("N");
                        d.Tokens[token] = n.Id;
                        var p = Profile(n);
                        p["token"] = token;
                        return Ok(p, "登录成功");
                    }
                case "xcx/sms/send_sms":
                    {
                        if (f("phone") == null) return No("请输入手机号");
                        var code = Random.Shared.Next(10000).ToString("D4");
                        d.Codes[f("phone")] = code;
                        return Ok(new { code }, "发送成功");
                    }
                case "app/attend/replace_data":
                    {
                        var n = Who();
                        string v = f("value");
                        if (n == null) return No("用户不存在");
                        if (v == null) return No("内容不能为空");
                        if (f("type") == "1")
                        {
                            if (d.Nurses.Any(x => x.Phone == v && x != n)) return No("该手机号已被注册");
                            n.Phone = v;
                        }
                        else n.Password = v;
                        return Ok(null, "修改成功");
                    }
                case "attendant/attendant_find":
                    {
                        var n = d.NurseByPhone(f("aphone")) ?? Who();
                        return n == null ? No("用户不存在") : Ok(Profile(n));
                    }
                case "attendant/attendant_pwdupdate":
                    {
                        var n = Who();
                        if (n == null) return No("用户不存在");
                        if (f("anewpwd") == null) return No("密码不能为空");
                        n.Password = f("anewpwd");
                        return Ok(null, "修改成功");
                    }
                case "attendant/jwd_update":
                    {
                        var n = Who();
                        if (n == null) return No("请先登录");
                        n.Jwd = f("jwd");
                        return Ok(null);
                    }
                case "user/getUinfoss":
                    {
                        var c = d.Clients.Find(x => x.Accid == f("accid"));
                        if (c != null) return Ok(new { accid = c.Accid, name = c.Name, pic_url = b + "files/" + c.Pic });
                        var n = d.NurseByPhone(f("accid"));
                        return n == null ? No("用户不存在") : Ok(new { accid = n.Phone, name = n.Name, pic_url = Avatar(n) });
                    }
                case "shufflingimg/guide":
                    return Ok(d.Guide.Select(g => b + "files/" + g));
                case "app/order/order_list":
                    {
                        var n = Who("id");
                        if (n == null) return No("请先登录");
                        int st = I("status");
                        string kw = f("keyword");
                        var all = d.Orders.Where(o => o.Nurse == n.Id && (st == 2 ? o.Status < 2 : st == 3 ? o.Status == 2 : true)
                                && (kw == null || Cl(o).Name.Contains(kw) || Cl(o).Address.Contains(kw) || No6(o).Contains(kw)))
                            .OrderByDescending(o => o.StartTime).ToList();
                        int tp = Math.Max(1, (all.Count + PageSize - 1) / PageSize), cp = Math.Max(1, I("page_no"));
                        return Ok(new { datalist = all.Skip((cp - 1) * PageSize).Take(PageSize).Select(OrderJson), page = new { tp, cp } });
                    }
                case "app/order/order_data":
                    return order == null ? No("订单不存在") : Ok(OrderJson(order));
                case "app/order/order_action":
                    if (order == null) return No("订单不存在");
                    if (f("type") == "1")
                    {
                        if (order.Status != 0) return No(order.Status == 1 ? "已签到" : "订单已完成");
                        order.Status = 1;
                        return Ok(null, "签到成功");
                    }
                    if (f("type") == "2")
                    {
                        if (order.Status != 1) return No(order.Status == 0 ? "尚未签到" : "订单已完成");
                        order.Status = 2;
                        order.Done = order.Count;
                        return Ok(null, "签出成功");
                    }
                    return No("操作类型错误");
                case "app/order/order_record":
                    {
                        var n = Who();
                        if (n == null) return No("请先登录");
                        if (!DateTime.TryParse(f("date"), out var day)) return No("日期格式错误");
                        return Ok(new
                        {
                            datalist = d.Orders.Where(o => o.Nurse == n.Id && o.StartTime.Date == day.Date).OrderBy(o => o.StartTime)
                                .Select(o => new { id = o.Id, date_text = o.StartTime.ToString("yyyy-MM-dd"), time_text = o.StartTime.ToString("HH:mm") + "-" + o.EndTime.ToString("HH:mm") })
                        });
                    }
                case "nursingplan/plan_sel":
                    return Ok(d.Plans.Select(p => new { npid = p.Npid, nplan = p.Nplan }));
                case "app/attend/nursing_list":
                    return Ok(d.Agencies.Select(a => new { id = a.Id, name = a.Name }));
                case "app/feedback/reason_list":
                    return Ok(d.Reasons.Select((r, i) => new { id = i + 1, type = r }));
            }

            if (path.StartsWith("app/attend/"))
            {
                var n = Who("id");
                if (n == null) return No("用户不存在");
                switch (path)
                {
                    case "app/attend/attend_status":
                        return Ok(n.Status);
                    case "app/attend/attend_info":
                        return Ok(new { pic_url = Avatar(n), duid = n.Duid, status_text = n.Status == 3 ? "已认证" : n.Status == 2 ? "审核中" : "未认证", name = n.Name, phone = n.Phone });
                    case "app/attend/photo_img":
                        if (f("pic_url") == null) return No("请选择头像");
                        n.Avatar = Convert.FromBase64String(f("pic_url"));
                        return Ok(new { pic_url = Avatar(n) }, "上传成功");
                    case "app/attend/attend_action":
                        d.Applications.Add(Fields(f, "id", "name", "age", "sex", "address", "duid", "nid", "identityid", "identityid_side", "kangfushi_certificate"));
                        n.Status = 2;
                        n.Duid = I("duid");
                        return Ok(null, "提交成功，请等待审核");
                }
            }

            var me = Who();
            switch (path)
            {
                case "app/feedback/create_data":
                    if (f("content") == null) return No("请输入反馈内容");
                    var fb = Fields(f, "attend_id", "type", "content", "phone", "pic_url");
                    fb["attend_id"] = me?.Id.ToString() ?? fb["attend_id"];
                    d.Feedbacks.Add(fb);
                    return Ok(null, "提交成功");
                case "message/message":
                    {
                        string nid = f("nid");
                        var list = d.Notices.Where(x => x.Nid == nid && x.Mid > I("lastmid")).OrderBy(x => x.Mid).ToList();
                        if (list.Count == 0) return No("暂无新消息");
                        return Ok(list.Select(x => new { mid = x.Mid, content = x.Content, creattime = x.Time.ToString("yyyy-MM-dd HH:mm") }));
                    }
                case "app/course/course_list":
                    return Ok(new { datalist = d.Courses.Where(OfType).Select(c => CourseJson(c, me)) });
                case "app/course/course_data":
                    return course == null ? No("课程不存在") : Ok(CourseJson(course, me));
                case "app/course/join_action":
                    if (me == null) return No("请先登录");
                    if (course == null) return No("课程不存在");
                    if (me.Courses.Contains(course.Id)) return No("已参加该课程");
                    me.Courses.Add(course.Id);
                    return Ok(null, "参加成功");
                case "app/course/join_list":
                    if (me == null) return No("请先登录");
                    return Ok(me.Courses.Select(id => d.Courses.Find(c => c.Id == id)).Where(c => c != null && OfType(c))
                        .Select(c => { var j = CourseJson(c, me); j["cid"] = c.Id; return j; }));
                case "app/course/select_list":
                    if (me == null) return No("请先登录");
                    return Ok(d.Courses.Where(c => c.Pick && OfType(c)).Select(c => new { id = c.Id, pic_url = b + "files/" + c.Pic, name = c.Name }));
                case "app/course/section_list":
                    if (course == null) return No("课程不存在");
                    return Ok(course.Sections.Select(s => new
                    {
                        id = s.Id, name = s.Name,
                        video = s.Items.Select(i => new { id = i.Id, type = i.Type, name = i.Name, jump_data = b + "files/" + (i.Type == 1 ? "doc/" + i.Id + ".pdf" : "video/" + i.Id + ".mp4") })
                    }));
            }
            return No("未知接口 " + path);
        }

        static Dictionary<string, string> Fields(Func<string, string> f, params string[] keys) => keys.ToDictionary(k => k, f);

        // Generated files: img/<w>x<h>/<name>.png, avatar/<nurse id>.png, doc/<id>.pdf, video/<id>.mp4.
        IResult File(string path)
        {
            var s = path.Split('/');
            if (s.Length == 3 && s[0] == "img")
            {
                var wh = s[1].Split('x');
                if (wh.Length == 2 && int.TryParse(wh[0], out int w) && int.TryParse(wh[1], out int h))
                    return Results.Bytes(Png(w, h, s[2].Aggregate(0x5A7Fu, (a, ch) => a * 16777619u ^ ch)), "image/png");
            }
            if (s.Length == 2 && s[0] == "avatar")
            {
                byte[] a;
                lock (Data) a = Data.Nurses.Find(n => n.Id + ".png" == s[1])?.Avatar;
                if (a != null) return Results.Bytes(a, a.Length > 0 && a[0] == 0xFF ? "image/jpeg" : "image/png");
            }
            if (s.Length == 2 && s[0] == "doc") return Results.Bytes(Pdf("Courseware " + Path.GetFileNameWithoutExtension(s[1])), "application/pdf");
            // The video/ bytes are a short ASCII label sent as video/mp4, not a playable MP4 file.
            if (s.Length == 2 && s[0] == "video") return Results.Bytes(Encoding.ASCII.GetBytes("placeholder video " + s[1]), "video/mp4");
            return Results.NotFound();
        }

        static byte[] Png(int w, int h, uint rgb)
        {
            var raw = new byte[(w * 3 + 1) * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int k = 0; k < 3; k++) raw[y * (w * 3 + 1) + 1 + x * 3 + k] = (byte)(rgb >> (8 * k));
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw);
            var ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
            ihdr[8] = 8; ihdr[9] = 2;
            var o = new MemoryStream();
            o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(o, "IHDR", ihdr);
            Chunk(o, "IDAT", z.ToArray());
            Chunk(o, "IEND", Array.Empty<byte>());
            return o.ToArray();
        }

        static void Chunk(Stream o, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint c = 0xFFFFFFFF;
            foreach (var x in body)
            {
                c ^= x;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            var n = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(n, data.Length);
            o.Write(n);
            o.Write(body);
            BinaryPrimitives.WriteUInt32BigEndian(n, ~c);
            o.Write(n);
        }

        // A one-page PDF showing `text` (ASCII).
        static byte[] Pdf(string text)
        {
            string content = "BT /F1 18 Tf 20 100 Td (" + text + ") Tj ET";
            var objs = new[]
            {
                "<</Type/Catalog/Pages 2 0 R>>",
                "<</Type/Pages/Kids[3 0 R]/Count 1>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 300 200]/Contents 4 0 R/Resources<</Font<</F1 5 0 R>>>>>>",
                "<</Length " + content.Length + ">>\nstream\n" + content + "\nendstream",
                "<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>",
            };
            var sb = new StringBuilder("%PDF-1.4\n");
            var offs = new List<int>();
            for (int i = 0; i < objs.Length; i++)
            {
                offs.Add(sb.Length);
                sb.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = sb.Length;
            sb.Append("xref\n0 ").Append(objs.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offs) sb.Append(o.ToString("D10")).Append(" 00000 n \n");
            sb.Append("trailer\n<</Size ").Append(objs.Length + 1).Append("/Root 1 0 R>>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }
    }
}
