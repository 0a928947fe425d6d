// Stand-in for the hospital's systems, on 127.0.0.1: the HIS patient API (…/getPatient,
// …/createPatient, …/updatePatient), the platform's SOAP services (/soap/…) and its HL7 route
// (any other path). It keeps what it is sent, in memory, and answers from it.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace HisPlatform
{
    static class Program
    {
        static readonly object gate = new object();

        static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "18620";
            PatientApi patients = new PatientApi();
            SoapServices soap = new SoapServices();
            Hl7Route hl7 = new Hl7Route(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fees.txt"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                string reply, contentType = "text/plain; charset=utf-8";
                lock (gate)
                {
                    try
                    {
                        if (path.EndsWith("Patient"))
                        {
                            reply = patients.Answer(path.Substring(path.LastIndexOf('/') + 1), body);
                            contentType = "application/json; charset=utf-8";
                        }
                        else if (path.StartsWith("/soap/"))
                        {
                            reply = soap.Answer(body);
                            contentType = "text/xml; charset=utf-8";
                        }
                        else
                        {
                            reply = hl7.Answer(body);
                        }
                    }
                    catch (Exception e)
                    {
                        reply = e.Message;
                        context.Response.StatusCode = 500;
                    }
                }
                Console.WriteLine(path + "\n<< " + body.Replace("\r", "\n   ") + "\n>> " + reply.Replace("\r", "\n   "));
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
