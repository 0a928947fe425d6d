// The platform's SOAP services HisAdtBS (OpenApplication, TestApplication) and GetTJPatientBS
// (informedconsent): takes the message out of the request, parses it as XML, refuses one that
// does not parse or still holds an unfilled @name, keeps what it accepted, and answers
// 平台解析成功 or the reason inside <StringResponse><StringValue>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace HisPlatform
{
    class SoapServices
    {
        const string Success = "平台解析成功";
        readonly Dictionary<string, XElement> clients = new Dictionary<string, XElement>();
        readonly Dictionary<string, XElement> orders = new Dictionary<string, XElement>();

        public string Answer(string body)
        {
            XElement wrapper = XDocument.Parse(body).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            string operation = wrapper.Name.LocalName.Replace("Request", "");
            string result;
            try
            {
                result = Take(operation, XDocument.Parse(wrapper.Elements().First().Value).Root);
            }
            catch (Exception e)
            {
                result = "消息解析失败：" + e.Message;
            }
            Console.WriteLine(operation + ": " + result);
            return "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + "<" + operation + "Response xmlns=\"" + wrapper.Name.NamespaceName + "\"><" + operation + "Result>"
                + SecurityElement.Escape("<StringResponse><StringValue>" + SecurityElement.Escape(result) + "</StringValue></StringResponse>")
                + "</" + operation + "Result></" + operation + "Response></s:Body></s:Envelope>";
        }

        string Take(string operation, XElement message)
        {
            XElement unfilled = message.Descendants().FirstOrDefault(e => !e.HasElements && Regex.IsMatch(e.Value, @"^@\w+$"));
            if (unfilled != null)
                return "字段" + unfilled.Name.LocalName + "未填写：" + unfilled.Value;
            if (operation == "informedconsent")
            {
                foreach (XElement client in message.Elements())
                    clients[(string)client.Element("client_code")] = client;
                return Success;
            }
            if (operation != "OpenApplication" && operation != "TestApplication")
                return "不支持的操作" + operation;
            string key = operation + ":" + (string)message.Element("person_meal_id");
            switch ((string)message.Element("operation_mode"))
            {
                case "new":
                    orders[key] = message;
                    return Success;
                case "delete":
                    return orders.Remove(key) ? Success : "没有此申请单：" + key;
            }
            return "未知的操作方式" + (string)message.Element("operation_mode");
        }
    }
}
