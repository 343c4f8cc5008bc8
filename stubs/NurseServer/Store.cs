// Stands in for the data behind the app's server (nurses, clients, orders, courses, notices) and the
// IM server's message queues: all in memory, seeded from seed.json (times are minutes from start).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NurseServer
{
    public class Nurse
    {
        public int Id, Sex = 2, Duid, Status = 1;
        public string Phone, Password = "", Name, NursingName = "", Nid, RegId, Jwd;
        public byte[] Avatar;
        public List<int> Courses = new List<int>();
    }
    public class Client { public string Accid, Name, Phone, Address, Pic; public int Sex, Age; }
    public class Order
    {
        public int Id, Nurse, Start, Len, Status, Count, Done;
        public string Client, Plans;
        public DateTime StartTime, EndTime;
    }
    public class Plan { public int Npid; public string Nplan; }
    public class Agency { public int Id; public string Name; }
    public class Notice { public int Mid, At; public string Nid, Content; public DateTime Time; }
    public class Item { public int Id, Type; public string Name; }
    public class Section { public int Id; public string Name; public List<Item> Items; }
    public class Course
    {
        public int Id, Type;
        public bool Pick;
        public string Name, Author, CreateTime, Speaker, Credit, Pic;
        public List<Section> Sections;
    }

    public class Store
    {
        static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        public DateTime Started = DateTime.Now;
        public List<Nurse> Nurses;
        public List<Client> Clients;
        public List<Order> Orders;
        public List<Plan> Plans;
        public List<Agency> Agencies;
        public List<string> Reasons, Guide;
        public List<Course> Courses;
        public List<Notice> Notices;
        // Form fields as posted (token left out), newest last.
        public List<Dictionary<string, string>> Feedbacks = new(), Applications = new();
        public Dictionary<string, int> Tokens = new();      // token -> nurse id
        public Dictionary<string, string> Codes = new();    // phone -> last SMS code
        public HashSet<string> Online = new();
        public Dictionary<string, List<string>> Inbox = new(); // accid -> queued message JSON

        public static Store Load(string path)
        {
            var s = JsonSerializer.Deserialize<Store>(File.ReadAllText(path),
                new JsonSerializerOptions { IncludeFields = true, PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower });
            foreach (var o in s.Orders)
            {
                o.StartTime = s.Started.AddMinutes(o.Start);
                o.EndTime = o.StartTime.AddMinutes(o.Len);
            }
            for (int i = 0; i < s.Notices.Count; i++)
            {
                s.Notices[i].Mid = i + 1;
                s.Notices[i].Time = s.Started.AddMinutes(s.Notices[i].At);
            }
            return s;
        }

        public Nurse NurseByPhone(string phone) => Nurses.Find(n => n.Phone == phone);

        public Notice AddNotice(string nid, string content)
        {
            lock (this)
            {
                var n = new Notice { Mid = Notices.Select(x => x.Mid).DefaultIfEmpty().Max() + 1, Nid = nid, Content = content, Time = DateTime.Now };
                Notices.Add(n);
                return n;
            }
        }

        // Stamps time (Unix ms) into the message and queues it for `to`; returns the time.
        public long Relay(string to, string msgJson)
        {
            lock (this)
            {
                var m = JsonNode.Parse(msgJson).AsObject();
                long t = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                m["time"] = t;
                if (!Inbox.TryGetValue(to, out var q)) Inbox[to] = q = new List<string>();
                q.Add(m.ToJsonString(Relaxed));
                return t;
            }
        }

        public List<string> Pull(string accid)
        {
            lock (this)
            {
                if (accid == null || !Inbox.Remove(accid, out var q)) return new List<string>();
                return q;
            }
        }
    }
}
