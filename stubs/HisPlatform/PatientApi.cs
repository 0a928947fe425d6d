// The HIS patient API: finds, creates and updates patients from the posted JSON.
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace HisPlatform
{
    class PatientApi
    {
        readonly Dictionary<string, Dictionary<string, object>> patients = new Dictionary<string, Dictionary<string, object>>();
        readonly JavaScriptSerializer json = new JavaScriptSerializer();

        static string Text(Dictionary<string, object> data, string name)
        {
            object value;
            return data.TryGetValue(name, out value) && value != null ? value.ToString() : "";
        }

        public string Answer(string operation, string body)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)json.Deserialize<Dictionary<string, object>>(body)["data"];
            switch (operation)
            {
                case "getPatient":
                    {
                        // getPatient names the kind of id in idType; createPatient in idTypeDesc
                        string id = patients.Keys.FirstOrDefault(k => Text(patients[k], "idTypeDesc") == Text(data, "idType") && Text(patients[k], "idNo") == Text(data, "idNo"));
                        if (id == null)
                            return json.Serialize(new { code = "1", message = "没有找到患者" });
                        return json.Serialize(new { code = "0", data = new { patientId = id, patientName = Text(patients[id], "patientName") } });
                    }
                case "createPatient":
                    {
                        if (Text(data, "patientName") == "" || Text(data, "idNo") == "")
                            return json.Serialize(new { code = "1", message = "姓名和证件号码不能为空" });
                        string id = "P" + (patients.Count + 1).ToString("D6");
                        data["patientId"] = id;
                        patients[id] = data;
                        return json.Serialize(new { code = "0", message = "创建完成", data = new { patientId = id } });
                    }
                case "updatePatient":
                    {
                        string id = Text(data, "patientId");
                        if (!patients.ContainsKey(id))
                            return json.Serialize(new { code = "1", message = "患者" + id + "不存在" });
                        patients[id] = data;
                        return json.Serialize(new { code = "0", message = "更新成功" });
                    }
            }
            return json.Serialize(new { code = "1", message = "未知的操作" + operation });
        }
    }
}
