// The platform's HL7 route: reads the message's segments, keeps the persons it registers (2002)
// with the ids it gives them, finds them for a query (2001), takes updates (2003) and check-ins
// (2045) of persons it knows, gives and keeps apply ids for orders (4001, 5001) and cancels them
// (4002, 5002), answers fee look-ups (1004) from the fee file, takes charges (3001) and cancels
// them (3002). What it cannot read or does not know gets AE with the reason.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace HisPlatform
{
    class Hl7Route
    {
        class Person { public string HisId, OutpatientNo; public string[] Pid; }

        readonly List<Person> persons = new List<Person>();
        readonly Dictionary<string, string> visits = new Dictionary<string, string>();
        readonly Dictionary<string, string> orders = new Dictionary<string, string>();
        readonly Dictionary<string, decimal> charges = new Dictionary<string, decimal>();
        readonly string feeFile;
        readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();

        public Hl7Route(string feeFile)
        {
            this.feeFile = feeFile;
        }

        class Refusal : Exception { public Refusal(string reason) : base(reason) { } }

        static string Field(string[] segment, int place)
        {
            return segment != null && place < segment.Length ? segment[place] : "";
        }

        static string Component(string field, int place)
        {
            string[] components = field.Split('^');
            return place < components.Length ? components[place] : "";
        }

        string NewId(string prefix)
        {
            int last;
            lastIds.TryGetValue(prefix, out last);
            lastIds[prefix] = ++last;
            return prefix + last.ToString("D6");
        }

        public string Answer(string message)
        {
            List<string[]> segments = message.Split('\r').Where(s => s.Length > 0).Select(s => s.Split('|')).ToList();
            string[] msh = segments.FirstOrDefault(s => s[0] == "MSH");
            string control = Field(msh, 9);
            string head = "MSH|^~\\&|ESB||PEIS||" + DateTime.Now.ToString("yyyyMMddHHmmss") + "||ACK|" + Guid.NewGuid() + "|P|2.4";
            try
            {
                if (msh == null)
                    throw new Refusal("没有MSH段");
                string number = Component(Field(msh, 4), 1);
                return head + "\rMSA|AA|" + control + Take(number, segments);
            }
            catch (Refusal e)
            {
                return head + "\rMSA|AE|" + control + "|" + e.Message;
            }
        }

        string[] Segment(List<string[]> segments, string name)
        {
            string[] segment = segments.FirstOrDefault(s => s[0] == name);
            if (segment == null)
                throw new Refusal("没有" + name + "段");
            return segment;
        }

        Person Known(List<string[]> segments)
        {
            string hisId = Field(Segment(segments, "PID"), 2);
            Person person = persons.FirstOrDefault(p => p.HisId == hisId);
            if (person == null)
                throw new Refusal("未知患者" + hisId);
            return person;
        }

        // what follows "MSA|AA|control": the values the caller stores go in field 3
        string Take(string number, List<string[]> segments)
        {
            switch (number)
            {
                case "2001": return Query(segments);
                case "2002":
                    {
                        string[] pid = Segment(segments, "PID");
                        if (Component(Field(pid, 5), 0) == "" || Component(Field(pid, 3), 4) == "")
                            throw new Refusal("姓名和身份证不能为空");
                        // a person already registered under that id card keeps his ids
                        Person person = persons.FirstOrDefault(p => Component(Field(p.Pid, 3), 4) == Component(Field(pid, 3), 4));
                        if (person == null)
                        {
                            person = new Person { HisId = NewId("H"), OutpatientNo = NewId("MZ") };
                            persons.Add(person);
                        }
                        person.Pid = pid;
                        Console.WriteLine("registered " + person.HisId + " " + person.OutpatientNo + " " + Field(pid, 5));
                        return "|2002^" + person.HisId + "^^" + person.OutpatientNo;
                    }
                case "2003":
                    {
                        Person person = Known(segments);
                        person.Pid = Segment(segments, "PID");
                        return "|2003^" + person.HisId;
                    }
                case "2045":
                    {
                        Person person = Known(segments);
                        string visit = NewId("V");
                        visits[visit] = person.HisId;
                        return "|2045^" + person.HisId + "^" + visit;
                    }
                case "4001":
                case "5001":
                    {
                        Person person = Known(segments);
                        string apply = NewId("A");
                        orders[apply] = person.HisId + " " + Field(Segment(segments, "OBR"), 4);
                        return "|" + number + "^" + apply;
                    }
                case "4002":
                case "5002":
                    {
                        string apply = Field(Segment(segments, "ORC"), 3);
                        if (!orders.Remove(apply))
                            throw new Refusal("没有此申请单" + apply);
                        return "|" + number + "^" + apply;
                    }
                case "1004": return Fees(Field(Segment(segments, "QDI"), 9));
                case "3001":
                    {
                        Known(segments);
                        decimal amount = 0;
                        foreach (string[] ft2 in segments.Where(s => s[0] == "FT2"))
                        {
                            decimal lineAmount;
                            int quantity;
                            if (!int.TryParse(Field(ft2, 3), out quantity) || !decimal.TryParse(Field(ft2, 4), NumberStyles.Number, CultureInfo.InvariantCulture, out lineAmount))
                                throw new Refusal("无法读取的费用行" + string.Join("|", ft2));
                            amount += lineAmount;
                        }
                        if (!segments.Any(s => s[0] == "FT2"))
                            throw new Refusal("没有费用行");
                        string charge = NewId("C");
                        charges[charge] = amount;
                        Console.WriteLine("charged " + charge + " " + amount.ToString(CultureInfo.InvariantCulture));
                        return "|3001^" + charge;
                    }
                case "3002":
                    {
                        string charge = Field(Segment(segments, "FT1"), 4);
                        if (!charges.Remove(charge))
                            throw new Refusal("没有此费用" + charge);
                        return "|3002^" + charge;
                    }
            }
            throw new Refusal("不支持的消息" + number);
        }

        // two segments when no person matches; else a third, the person's PID
        string Query(List<string[]> segments)
        {
            Dictionary<string, string> terms = segments.Where(s => s[0] == "QRD").ToDictionary(s => Component(Field(s, 4), 0), s => Component(Field(s, 4), 1));
            if (terms.Count == 0)
                throw new Refusal("没有查询条件");
            string value;
            Person person = persons.FirstOrDefault(p =>
                (!terms.TryGetValue("ID", out value) || Component(Field(p.Pid, 3), 4) == value)
                && (!terms.TryGetValue("NM", out value) || Component(Field(p.Pid, 5), 0) == value)
                && (!terms.TryGetValue("OP", out value) || p.OutpatientNo == value));
            if (person == null)
                return "";
            string[] pid = new string[29];
            Array.Copy(person.Pid, pid, Math.Min(29, person.Pid.Length));
            pid[2] = person.HisId;
            pid[3] = person.OutpatientNo + "^^^^" + Component(Field(person.Pid, 3), 4);
            if (!(pid[17] ?? "").Contains("^"))
                pid[17] = "^" + pid[17];
            return "\r" + string.Join("|", pid);
        }

        // segment 4 is D04 whose field 3 counts the fee items ("0": free); D05 field 3 the
        // department; a D06 a fee item: set id, item code, unit price, whole quantity
        string Fees(string code)
        {
            List<string[]> rows = File.ReadAllLines(feeFile).Where(l => !l.StartsWith("#") && l.Trim() != "").Select(l => l.Split('|')).Where(r => r[0] == code).ToList();
            if (rows.Count == 0)
                throw new Refusal("未知的诊疗项目" + code);
            List<string[]> items = rows.Where(r => r.Length >= 5).ToList();
            string reply = "\rQAK|" + code + "|OK\rQDI|" + code + "\rD04|" + code + "||" + items.Count;
            if (items.Count == 0)
                return reply;
            reply += "\rD05|" + code + "||" + rows[0][1];
            for (int i = 0; i < items.Count; i++)
                reply += "\rD06|" + (i + 1) + "|" + items[i][2] + "|" + items[i][3] + "|" + items[i][4];
            return reply;
        }
    }
}
