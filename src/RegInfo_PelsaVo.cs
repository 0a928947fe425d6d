/*
 * Implements ICheckUp by sending a client's data and exam or lab request forms to an external
 * platform through generated SOAP clients; most members are stubs that return an empty string or
 * an empty table. The constructor reads two XML templates once. OutputPersonAddRegCom,
 * OutputPersonDelRegCom and OutputErrorPersonRegCom fill these templates by replacing @
 * placeholders with values from Oracle or from a passed-in Interface_Send_ErrorBE.
 * OutputPersonBaseInfo instead serializes the client row to XML. Each sender passes the reply to
 * GetReturnResultByXML and counts the text 平台解析成功 as success. On success it returns an empty
 * string, otherwise an error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CheckUpBE;
using Websharp.Data;
using System.Data;
using Common;
using LogHelper;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace CheckUpInterFace
{
    /// <summary>
    /// 体检接口
    /// </summary>
    public class RegInfo_PelsaVo : ICheckUp
    {
        #region 接口属性
        /// <summary>
        /// Read by OutputPersonBaseInfo through Kh_client.Cid. It must be set before that call, or
        /// the call returns the NullReferenceException message.
        /// </summary>
        private Kh_clientBE kh_client;
        private Kh_client_infoBE kh_client_info;
        /// <summary>
        /// Supplies Reg_id, AddComIds and DelComIds to the request-form senders. They read Reg_id
        /// before their try block, so a null here throws to the caller instead of coming back as a
        /// message.
        /// </summary>
        private Tj_registBE tj_regist;
        private List<Tj_check_itemBE> tj_check_items;
        private List<Tj_ks_summaryBE> tj_ks_summarys;
        private List<Tj_ks_sumary_detailBE> tj_ks_sumary_details;
        private ClinetCheckResultBE client_check_result;
        private TJ_REG_JKZBE jkz_result;
        private string interface_bus_code; // 业务识别码
        private string interface_return_code; // 返回识别码
        private string user_code; // 使用者ID
        private string user_name; // 使用者姓名
        private string oper_code; // 操作码  1.添加 2.修改 3.作废 4.检查报告
        private string worker_name;     // 修改人工号

        private string kh_mobile;     // 联系电话

        private string serverpage;     // 接口返回页面

        public string HisID { get; set; }

        public string Ctype { get; set; }

        public string HisCardCode { get; set; }

        public string ClinetName { get; set; }

        public string Sfz { get; set; }

        public Tt_groupsBE tt_groups { get; set; }

        public bool IsPersonExist { get; set; }


        #endregion

        #region 客户端需要添加的节点 非行业标准接口
        /// <summary>
        /// Stubs: by this class's convention an empty string means success, so these calls report
        /// success without doing any work.
        /// </summary>
        public string UpdateClient(int cid)
        {
            return "";
        }

        #region 门诊挂号模块
        public string OutputDelComCharge()
        {
            return "";
        }

        public string OutputAddComCharge()
        {
            return "";
        }
        public string ReOutputComCharge(int sfPayID, string payComIDs)
        {
            return "";
        }
        public string ReOutputDelCharge(int sfPayID, string payComIDs)
        {
            return "";
        }


        public string UpdateClinetMangerFromHis()
        {
            return "";
        }


        public string OutputPersonBaseInfo2()
        {
            return "";
        }
        #endregion
        #endregion

        #region 发送集团信息
        /// <summary>
        /// Also a stub; no group data is sent.
        /// </summary>
        public string SendGroupsManager()
        {
            // 发送集团信息
            return "";
        }
        #endregion

        #region 发送客户信息

        public string SendClinetManager(string cid, string reg_id)
        {
            return "";
        }
        #endregion

        #region 发送收费信息

        /// <summary>
        /// Charge and charge-cancel sends are stubs as well and report success.
        /// </summary>
        public string SendSFManager(string bill_code)
        {
            return "";

        }

        public string SendQuXiaoSFManger(string bill_code)
        {
            return "";
        }

        #endregion

        #region 非接口属性
        /// <summary>
        /// /Kh_clientBE  客户信息
        /// </summary>
        public Kh_clientBE Kh_client
        {
            get { return kh_client; }
            set { kh_client = value; }
        }

        /// <summary>
        /// 客户详情信息
        /// </summary>
        public Kh_client_infoBE Kh_client_info
        {
            get { return kh_client_info; }
            set { kh_client_info = value; }
        }

        /// <summary>
        /// 登记信息
        /// </summary>
        public Tj_registBE Tj_regist
        {
            get { return tj_regist; }
            set { tj_regist = value; }
        }

        /// <summary>
        /// 检查信息列表
        /// </summary>
        public List<Tj_check_itemBE> Tj_check_items
        {
            get { return tj_check_items; }
            set { tj_check_items = value; }
        }

        /// <summary>
        /// 科室小结列表
        /// </summary>
        public List<Tj_ks_summaryBE> Tj_ks_summarys
        {
            get { return tj_ks_summarys; }
            set { tj_ks_summarys = value; }
        }

        /// <summary>
        /// 科室小结详情列表
        /// </summary>
        public List<Tj_ks_sumary_detailBE> Tj_ks_sumary_details
        {
            get { return tj_ks_sumary_details; }
            set { tj_ks_sumary_details = value; }
        }

        /// <summary>
        /// 检查结果信息
        /// </summary>
        public ClinetCheckResultBE Client_check_result
        {
            get { return client_check_result; }
            set { client_check_result = value; }
        }

        /// <summary>
        /// 健康卡对象
        /// </summary>
        public TJ_REG_JKZBE Jkz_result
        {
            get { return jkz_result; }
            set { jkz_result = value; }
        }
        /// <summary>
        /// 返回码
        /// </summary>
        public string Interface_bus_code
        {
            get { return interface_bus_code; }
            set { interface_bus_code = value; }
        }
        /// <summary>
        /// 返回码
        /// </summary>
        public string Interface_return_code
        {
            get { return interface_return_code; }
            set { interface_return_code = value; }
        }

        /// <summary>
        /// 使用者
        /// </summary>
        public string User_code
        {
            get { return user_code; }
            set { user_code = value; }
        }

        /// <summary>
        /// 使用者姓名
        /// </summary>
        public string User_name
        {
            get { return user_name; }
            set { user_name = value; }
        }

        /// <summary>
        /// 操作码 操作码  1.检查申请单 2.检查申请结果  3.体检登记取消  4.体检登记
        /// </summary>
        public string Oper_code
        {
            get { return oper_code; }
            set { oper_code = value; }
        }

        /// <summary>
        /// 修改人工号
        /// </summary>
        public string Worker_name
        {
            get { return worker_name; }
            set { worker_name = value; }
        }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Kh_mobile
        {
            get { return kh_mobile; }
            set { kh_mobile = value; }
        }

        public string ServerPage
        {
            get { return serverpage; }
            set { serverpage = value; }
        }

        /// <summary>
        /// Exam and lab request templates, read once per instance. string.Replace returns new
        /// strings, so each send fills a fresh copy and the templates keep their placeholders for
        /// the next item.
        /// </summary>
        string jianChaShenQingDanStr = "";
        string jianYanShenQingDanStr = "";
        
        /// <summary>
        /// File.ReadAllText throws if either template file or its folder is missing, so an instance
        /// cannot be created without both files. The folder is the zennoza subfolder of the
        /// template directory under the startup path, and both file names are fixed.
        /// </summary>
        public RegInfo_PelsaVo()
        {
            string pz = Application.StartupPath + @"\医院信息平台接口xml模板\zennoza\";
            jianChaShenQingDanStr = File.ReadAllText(pz + "Debug检查申请单.xml");
            jianYanShenQingDanStr = File.ReadAllText(pz + "Debug检验申请单.xml");
        }
        #region 客户信息同步接口

        /// <summary>
        /// 输出客户基本信息
        /// </summary>
        /// <returns>返回结果字符串，为空则成功</returns>
        public string OutputPersonBaseInfo()
        {
            try
            {
                // DataSet XML output uses the dataset name as the root element and the table name
                // for each row, so CLINETS and CLIENT shape the XML that is sent.
                DataSet ds = new DataSet();
                ds.DataSetName = "CLINETS";
                // Kh_client.Cid selects the client row to send; a missing Kh_client throws here
                // and comes back as the error text.
                DataTable dtClinet = GetclientTable(Kh_client.Cid.ToString());
                dtClinet.TableName = "CLIENT";
                // Copy gives the dataset its own table. A DataTable can belong to only one
                // DataSet, so adding the queried table directly would fail if it already had one.
                ds.Tables.Add(dtClinet.Copy());
                string clinetsXml = XmlControl.DataSetToXml(ds);
                CheckUpInterFace.PELSAVO_Kh_Service.GetTJPatientBSSoapClient TjClient = new CheckUpInterFace.PELSAVO_Kh_Service.GetTJPatientBSSoapClient();
                // informedconsent takes the whole XML document as one string and returns the
                // platform's reply as XML text.
                string result = TjClient.informedconsent(clinetsXml);

                // Request and reply are both logged before the reply is parsed, so even a reply
                // that is not XML is on record.
                LogerHelper.InfoLog("\r\n上传送客户信息：\r\n" + clinetsXml + "\r\n 返回结果：\r\n" + result);
                string crm = GetReturnResultByXML(result);
                // Any text other than the exact trimmed success string goes back to the caller as
                // the error, including the missing-node message from GetReturnResultByXML.
                if (crm != "平台解析成功")
                {
                    return crm;
                }
                return "";
            }
            catch (Exception ex)
            {
                // Query failures, SOAP faults and unparsable replies all end here; the caller gets
                // ex.Message instead of an exception.
                LogerHelper.ErrorLog("\r\n接口发送客户信息失败：" + ex.ToString());
                return ex.Message;
            }
        }

        /// <summary>
        /// Example: the reply &lt;StringResponse&gt;&lt;StringValue&gt; 平台解析成功
        /// &lt;/StringValue&gt;&lt;/StringResponse&gt; yields 平台解析成功 after Trim. LoadXml throws
        /// XmlException on text that is not XML, and every caller catches it.
        /// </summary>
        private string GetReturnResultByXML(string xmlstr)
        {
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops the parser from fetching external DTDs or entities named in
            // the reply.
            doc.XmlResolver = null;
            doc.LoadXml(xmlstr);
            // The path starts at the document node, so StringResponse must be the root element
            // with StringValue as a direct child. An element in a default XML namespace does not
            // match this unprefixed path.
            XmlNode Noderesult = doc.SelectSingleNode("StringResponse/StringValue");
            if (Noderesult != null)
            {
                return Noderesult.InnerText.Trim();
            }
            // This fallback text never equals the success string, so callers treat a reply without
            // the node as a failure.
            return "没有找到返回值节点StringResponse/StringValue";

        }
        /// <summary>
        /// The aliases are the column names the senders read, such as client_code, identity_card,
        /// NAME and phone1. birthday comes back as text like 1980-05-03, which the request-form
        /// senders parse and reformat. cid is appended to the SQL text as given.
        /// </summary>
        private DataTable GetclientTable(string cid)
        {
            return new OracleQueryBF().GetTable("select t.group_name,t.group_id,t.ccode as client_code,t.NAME,t.identity_card , t.sex_name_code,t.sex_name,to_char(t.birthday,'yyyy-MM-dd') as birthday,t.phone1, t.passport, t.address,t.age,t.marriage_type_name,t.marriage_type_name_code,t.country_type_name,t.country_type_name_code,t.nation_type_name,t.nation_type_name_code,t.client_class_id as client_level_code ,t.class_name as client_level_name, t.email ,t.modify_by_code from V_LLR_CLIENT_PHONE t where t.cid=" + cid);
        }
        #endregion

        /// <summary>
        /// 输出客户登记信息
        /// </summary>
        /// <returns>返回结果字符串，为空则成功</returns>
        public string OutputPersonRegInfo()
        {
            // Stub: registration data is not sent, and the empty result reads as success.
            return "";
        }

        /// <summary>
        /// Both methods clear errString and return empty, so callers see neither a code nor an
        /// error.
        /// </summary>
        public string GetPersonCode(ref string errString)
        {
            errString = "";
            return "";
        }

        public string UpdatePersonInfo(ref string errString)
        {
            errString = "";
            return "";
        }




        /// <summary>
        /// InitBaseInfo and FreeInfo are empty; the templates this class needs are loaded in the
        /// constructor.
        /// </summary>
        public void InitBaseInfo()
        {

        }

        public void FreeInfo()
        {

        }

        /// <summary>
        /// 输出个人的费用信息
        /// </summary>
        /// <param name="table_Record_Id">数据主表ID</param>
        /// <param name="p_pay_kind_id">收费类别</param>
        /// <param name="p_PAY_TYPE_ID">结算类别</param>
        public string OutputPersonMoneyInfo(int table_Record_Id, int p_pay_kind_id, int p_PAY_TYPE_ID)
        {



            // No charge data is built; the empty string is returned as is.
            string sendInfoXml = "";
            return sendInfoXml;

        }

        public string OutputPersonCheckInfos()
        {
            return "";
        }


        public string OutputPersonCheckMainInfos()
        {

            string crm = "";

            return crm;

        }


        public string OutputPersonAllRegInfos()
        {
            return "";
        }

        public string OutputPersonAllCheckInfos()
        {

            return "";
        }

        public string OutputPersonUpdateReginfo()
        {
            return "";
        }

        public string OutputPersonUpdateReturnInfo()
        {
            return "";
        }

        public string InsertInterface(int f_ApplyType, string f_ApplyCode, string f_PhysicalNum, string f_PatientName, string f_Sex, string f_Age, string f_FromDepartment, string f_FromDoctor,
               string f_ItemCode, string f_ItemName, string f_CheckLocation, decimal f_Money, string f_DoDepartment, string f_SpecimenType)
        {
            return "";
        }

        public string DeleteInterface(int f_ApplyType, string f_ApplyCode)
        {
            return "";
        }

        /// <summary>
        /// 费用数据筛选
        /// </summary>
        /// <param name="table_Record_Id">数据主表ID</param>
        /// <param name="p_pay_kind_id">收费类别</param>
        /// <returns></returns>
        public DataTable GetMoneyInfo(int table_Record_Id, int p_pay_kind_id)
        {

            // The caller gets a table with zero columns and zero rows.
            return new DataTable();
        }

        /// <summary>
        /// 检查结果
        /// </summary>
        /// <param name="checkResults"></param>
        /// <returns></returns>
        private string GetCheckInfoJSON(ClinetCheckResultBE checkResults)
        {
            string json = "";
            return json;
        }

        /// <summary>
        ///获取健康指导实体的JSON字符 
        /// </summary>
        /// <param name="jkzResults"></param>
        /// <returns></returns>
        private string GetJkzInfoJSON(List<TJ_REG_JKZBE> jkzResults)
        {
            string json = "";
            return json;
        }
        #region 返回失败成功结果
        /// <summary>
        /// rc and msg are concatenated as given. For example, GetReturnMessage("1", "timeout")
        /// gives &lt;retrun_message&gt; with &lt;rc&gt;1&lt;/rc&gt; and
        /// &lt;msg&gt;timeout&lt;/msg&gt;, with the two XML comments in between.
        /// </summary>
        private string GetReturnMessage(string rc, string msg)
        {

            return "<retrun_message>" +
            "<!--0 成功,1失败-->" +
            "<rc>" + rc + "</rc>" +
            "<!--当rc为1时，响应失败的描述信息-->" +
            "<msg>" + msg + "</msg>" +
            "</retrun_message>";
        }
        #endregion

        /// <summary>
        /// 是否已签到
        /// </summary>
        /// <param name="reg_id"></param>
        /// <returns></returns>
        private bool IsCheckIN(string reg_id)
        {
            // True when any tj_check_in row exists for reg_id, whether one or several; reg_id is
            // appended to the SQL text.
            DataTable dt = new OracleQueryBF().GetTable("select t.tj_check_in_id from tj_check_in t where t.reg_id=" + reg_id);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        public string OutputPersonDelRegCom()
        {
            // Reg_id and the check-in query run before the try block. A null Tj_regist or a
            // database error here therefore reaches the caller as an exception, not as a returned
            // message.
            int reg_id = Tj_regist.Reg_id;
            if (!IsCheckIN(reg_id.ToString()))
            {
                // A registration without a check-in sends nothing and returns an empty string,
                // which reads as success.
                return "";
            }
            // errorBE only gathers the values that fill the templates. The same instance is reused
            // for every item, and each pass overwrites all item fields before filling.
            Interface_Send_ErrorBE errorBE = new Interface_Send_ErrorBE();
            Interface_Send_ErrorBF errorDal = new Interface_Send_ErrorBF();
            try
            {

                OracleQueryBF dal = new OracleQueryBF();
                // The text GetScalar returns becomes the cid in GetclientTable's SQL.
                string cid = dal.GetScalar("select r.cid from  tj_regist r  where r.reg_id=" + reg_id);
                DataTable dtClient = GetclientTable(cid);
                #region 保存基本信息
                // The fixed 000000 is appended as the time part to the date text from
                // GetSysDateShortString.
                errorBE.create_time = dal.GetSysDateShortString() + "000000";
                // Rows[0] assumes the client query found a row. An empty result throws, the catch
                // returns its message, and no item is sent.
                errorBE.ccode = dtClient.Rows[0]["client_code"].ToString();
                errorBE.sfz = dtClient.Rows[0]["identity_card"].ToString();
                errorBE.name = dtClient.Rows[0]["NAME"].ToString();
                errorBE.phone = dtClient.Rows[0]["phone1"].ToString();
                errorBE.sex_id = dtClient.Rows[0]["sex_name_code"].ToString();
                errorBE.sex_name = dtClient.Rows[0]["sex_name"].ToString();
                // The yyyy-MM-dd text from GetclientTable is parsed and reformatted, so 1980-05-03
                // becomes 19800503000000. An empty birthday makes Convert.ToDateTime throw, and
                // the send stops with that message.
                errorBE.birthday = Convert.ToDateTime(dtClient.Rows[0]["birthday"].ToString()).ToString("yyyyMMdd") + "000000";
                errorBE.age = dtClient.Rows[0]["age"].ToString();
                errorBE.nation_type_code = dtClient.Rows[0]["nation_type_name_code"].ToString();
                errorBE.marriage_code = dtClient.Rows[0]["marriage_type_name_code"].ToString();
                errorBE.country_code = dtClient.Rows[0]["country_type_name_code"].ToString();
                errorBE.country_name = dtClient.Rows[0]["country_type_name"].ToString();
                errorBE.address = dtClient.Rows[0]["address"].ToString();
                errorBE.groupcode = dtClient.Rows[0]["group_id"].ToString();
                errorBE.groupname = dtClient.Rows[0]["group_name"].ToString();
                #endregion
                // DelComIds is a comma-separated list of combination ids. For "12,,x,15" only 12
                // and 15 are processed; the empty entry and the non-number are skipped.
                string[] com_ids = tj_regist.DelComIds.Split(',');
                // Every form sent from this method carries the operation mode delete.
                errorBE.operation_mode = "delete";
                foreach (var com_id in com_ids)
                {
                    if (com_id == "")
                        continue;
                    int comIdValue;
                    if (!int.TryParse(com_id, out comIdValue))
                        continue;
                    // Only combinations with a non-null key whose department item is one of the
                    // two request types come back. The query returns c.key under the name
                    // com_code, and the table's own com_code under bw_code.
                    DataTable dtCom = new OracleQueryBF().GetTable(@"select i.item_id as ksnameid,i.item_name as ksname,l.memo as ks_code,i.memo as ks_address,i.pro_name as request_Type  ,c.com_name,c.com_code as  bw_code, c.key as com_code,c.pro_name as bw_name  from tc_com c  inner join xm_item i on get_ksid_bycomid(c.com_id)=i.item_id left join xm_item_lis l on i.item_id=l.item_id where c.com_id=" + comIdValue + " and c.key is not null and  i.pro_name in('检查申请单','检验申请单')");

                    if (dtCom.Rows.Count == 0)   // 过滤医保小结、和会诊，没有外网代码
                    {
                        continue;
                    }
                    errorBE.com_code = dtCom.Rows[0]["com_code"].ToString(); //代码用检查组合代码
                    errorBE.com_name = dtCom.Rows[0]["com_name"].ToString();
                    errorBE.com_ks_code = dtCom.Rows[0]["ks_code"].ToString();
                    errorBE.com_ks_name = dtCom.Rows[0]["ksname"].ToString();
                    errorBE.ks_address = dtCom.Rows[0]["ks_address"].ToString();
                    // The barcode view must hold a row for this registration and combination, or
                    // Rows[0] throws, which ends the loop and returns the error text.
                    // person_meal_id must be a non-null number for Convert.ToInt32.
                    DataTable dtbarcode = new OracleQueryBF().GetTable("select * from V_TJ_PERSON_COM_CX_BAR_TELLELIA t where t.reg_id=" + reg_id + " and t.com_id=" + comIdValue);
                    errorBE.barcode = dtbarcode.Rows[0]["barcode"].ToString();
                    errorBE.xc_barcode = dtbarcode.Rows[0]["xc_barcode"].ToString();
                    errorBE.person_meal_id = Convert.ToInt32(dtbarcode.Rows[0]["person_meal_id"]);
                    errorBE.check_type_code = dtbarcode.Rows[0]["TRADE_TYPE_NAME_code"].ToString();
                    errorBE.check_type_name = dtbarcode.Rows[0]["TRADE_TYPE_NAME"].ToString();
                    errorBE.create_by_code = dtbarcode.Rows[0]["worker_name"].ToString();
                    errorBE.create_by_name = dtbarcode.Rows[0]["real_name"].ToString();
                    #region 发送检查申请单

                    // The SQL filter limits request_Type to the two form names, so exactly one of
                    // the two branches below runs for each item that gets here.
                    string request_Type = dtCom.Rows[0]["request_Type"].ToString();
                    string rep_doc_order_xml;
                    if (request_Type.Trim() == ("检查申请单"))
                    {
                        // Replacement is plain text, so placeholder names must not overlap. Values
                        // are inserted as they are. bw_code and bw_name reuse com_code and
                        // com_name. The meal id gets the literal prefix "belbenix".
                        rep_doc_order_xml = jianChaShenQingDanStr.Replace("@create_time", errorBE.create_time).Replace("@operation_mode", errorBE.operation_mode).Replace("@ccode", errorBE.ccode)
             .Replace("@barcode", errorBE.barcode).Replace("@sfz", errorBE.sfz).Replace("@name", errorBE.name).Replace("@phone", errorBE.phone)
             .Replace("@sex_id", errorBE.sex_id).Replace("@sex_name", errorBE.sex_name)
             .Replace("@birthday", errorBE.birthday).Replace("@age", errorBE.age).Replace("@address", errorBE.address)
             .Replace("@groupcode", errorBE.groupcode).Replace("@groupname", errorBE.groupname).Replace("@create_by_code", errorBE.create_by_code)
             .Replace("@create_by_name", errorBE.create_by_name).Replace("@person_meal_id", "belbenix" + errorBE.person_meal_id.ToString()).Replace("@com_code", errorBE.com_code).Replace("@com_name", errorBE.com_name).Replace("@xc_barcode", errorBE.xc_barcode)
             .Replace("@com_ks_code", errorBE.com_ks_code).Replace("@com_ks_name", errorBE.com_ks_name).Replace("@nation_type_code", errorBE.nation_type_code)
             .Replace("@marriage_code", errorBE.marriage_code).Replace("@country_code", errorBE.country_code)
             .Replace("@country_name", errorBE.country_name).Replace("@check_type_code", errorBE.check_type_code)
             .Replace("@ks_address", errorBE.ks_address).Replace("@bw_code", errorBE.com_code).Replace("@bw_name", errorBE.com_name).Replace("@check_type_name", errorBE.check_type_name);
                        // Exam forms go through OpenApplication and lab forms through
                        // TestApplication below; a new client is created for each item.
                        CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient Client = new CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient();
                        string result = Client.OpenApplication(rep_doc_order_xml);
                        string crm = GetReturnResultByXML(result);
                        // The reply is parsed before this log line, so a reply that is not XML
                        // throws first and only the exception log records it.
                        LogerHelper.InfoLog("\r\n检查申请单发送结果：\r\n" + rep_doc_order_xml + "\r\n 返回结果：\r\n" + result);
                        // A failed exam or lab reply throws, which stops the remaining items while
                        // earlier ones stay sent.
                        if (crm != "平台解析成功")
                        {
                            throw new Exception("检查申请单发送异常：" + crm);
                        }
                    }
                    #endregion

                    #region 发送检验申请单

                    if (request_Type.Trim() == ("检验申请单"))
                    {
                        // The lab template gets fewer values than the exam one: department codes
                        // and names, marriage, country, check type, department address and bw
                        // values are not filled. Any such placeholder in the lab template stays as
                        // written.
                        rep_doc_order_xml = jianYanShenQingDanStr.Replace("@create_time", errorBE.create_time).Replace("@operation_mode", errorBE.operation_mode).Replace("@ccode", errorBE.ccode)
              .Replace("@barcode", errorBE.barcode).Replace("@sfz", errorBE.sfz).Replace("@name", errorBE.name).Replace("@phone", errorBE.phone)
              .Replace("@sex_id", errorBE.sex_id).Replace("@nation_type_code", errorBE.nation_type_code).Replace("@sex_name", errorBE.sex_name)
              .Replace("@birthday", errorBE.birthday).Replace("@age", errorBE.age).Replace("@address", errorBE.address)
              .Replace("@groupcode", errorBE.groupcode).Replace("@groupname", errorBE.groupname).Replace("@create_by_code", errorBE.create_by_code)
              .Replace("@create_by_name", errorBE.create_by_name).Replace("@person_meal_id", "belbenix" + errorBE.person_meal_id.ToString()).Replace("@com_code", errorBE.com_code).Replace("@com_name", errorBE.com_name).Replace("@xc_barcode", errorBE.xc_barcode);

                        CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient Client = new CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient();
                        // TestApplication is the lab counterpart of OpenApplication; its reply is
                        // checked the same way.
                        string result = Client.TestApplication(rep_doc_order_xml);
                        string crm = GetReturnResultByXML(result);
                        LogerHelper.InfoLog("\r\n检验申请单发送结果：\r\n" + rep_doc_order_xml + "\r\n 返回结果：\r\n" + result);
                        if (crm != "平台解析成功")
                        {
                            throw new Exception("检验申请单发送异常" + crm);
                        }                       
                    }
                    #endregion
                }


                // Reached once every listed id was sent or skipped, so an empty or fully skipped
                // list also returns success.
                return "";

            }
            catch (Exception ex)
            {
                // Any failure after the check-in test ends here, whether from a query, a
                // conversion or a rejected reply. Items sent before it are not undone.
                LogerHelper.ExcepLog("\r\n 申请单发送异常", ex);
                return ex.Message;
            }
        }


        /// <summary>
        /// Mirrors OutputPersonDelRegCom for the combinations in AddComIds, sent with the operation
        /// mode new. The skips, lookups, branches and failure handling are the same.
        /// </summary>
        public string OutputPersonAddRegCom()
        {
            int reg_id = Tj_regist.Reg_id;
            // As in the delete path, a registration without a check-in sends nothing and reports
            // success.
            if (!IsCheckIN(reg_id.ToString()))
            {
                return "";
            }
            Interface_Send_ErrorBE errorBE = new Interface_Send_ErrorBE();
            Interface_Send_ErrorBF errorDal = new Interface_Send_ErrorBF();
            try
            {

                OracleQueryBF dal = new OracleQueryBF();
                string cid = dal.GetScalar("select r.cid from  tj_regist r  where r.reg_id=" + reg_id);
                DataTable dtClient = GetclientTable(cid);
                #region 保存基本信息
                errorBE.create_time = dal.GetSysDateShortString() + "000000";
                errorBE.ccode = dtClient.Rows[0]["client_code"].ToString();
                errorBE.sfz = dtClient.Rows[0]["identity_card"].ToString();
                errorBE.name = dtClient.Rows[0]["NAME"].ToString();
                errorBE.phone = dtClient.Rows[0]["phone1"].ToString();
                errorBE.sex_id = dtClient.Rows[0]["sex_name_code"].ToString();
                errorBE.sex_name = dtClient.Rows[0]["sex_name"].ToString();
                errorBE.birthday = Convert.ToDateTime(dtClient.Rows[0]["birthday"].ToString()).ToString("yyyyMMdd") + "000000";
                errorBE.age = dtClient.Rows[0]["age"].ToString();
                errorBE.nation_type_code = dtClient.Rows[0]["nation_type_name_code"].ToString();
                errorBE.marriage_code = dtClient.Rows[0]["marriage_type_name_code"].ToString();
                errorBE.country_code = dtClient.Rows[0]["country_type_name_code"].ToString();
                errorBE.country_name = dtClient.Rows[0]["country_type_name"].ToString();
                errorBE.address = dtClient.Rows[0]["address"].ToString();
                errorBE.groupcode = dtClient.Rows[0]["group_id"].ToString();
                errorBE.groupname = dtClient.Rows[0]["group_name"].ToString();
                #endregion
                // AddComIds is parsed the same way: empty entries and non-numbers are skipped.
                string[] com_ids = tj_regist.AddComIds.Split(',');
                // Every form sent from this method carries the operation mode new.
                errorBE.operation_mode = "new";
                foreach (var com_id in com_ids)
                {
                    if (com_id == "")
                        continue;
                    int comIdValue;
                    if (!int.TryParse(com_id, out comIdValue))
                        continue;
                    // Items that are not exam or lab requests, or that have no key, return no row
                    // and are skipped below.
                    DataTable dtCom = new OracleQueryBF().GetTable("select i.item_id as ksnameid,i.item_name as ksname,l.memo as ks_code,i.memo as ks_address,i.pro_name as request_Type  ,c.com_name,c.com_code as  bw_code, c.key as com_code,c.pro_name as bw_name  from tc_com c  inner join xm_item i on get_ksid_bycomid(c.com_id)=i.item_id left join xm_item_lis l on i.item_id=l.item_id where c.com_id=" + comIdValue + "  and c.key is not null and  i.pro_name in('检查申请单','检验申请单')");

                    if (dtCom.Rows.Count == 0)   // 过滤医保小结、和会诊，没有外网代码
                    {
                        continue;
                    }
                    errorBE.com_code = dtCom.Rows[0]["com_code"].ToString(); //代码用检查组合代码
                    errorBE.com_name = dtCom.Rows[0]["com_name"].ToString();
                    errorBE.com_ks_code = dtCom.Rows[0]["ks_code"].ToString();
                    errorBE.com_ks_name = dtCom.Rows[0]["ksname"].ToString();
                    errorBE.ks_address = dtCom.Rows[0]["ks_address"].ToString();
                    DataTable dtbarcode = new OracleQueryBF().GetTable("select * from V_TJ_PERSON_COM_CX_BAR_TELLELIA t where t.reg_id=" + reg_id + " and t.com_id=" + comIdValue);
                    errorBE.barcode = dtbarcode.Rows[0]["barcode"].ToString();
                    errorBE.xc_barcode = dtbarcode.Rows[0]["xc_barcode"].ToString();
                    errorBE.person_meal_id = Convert.ToInt32(dtbarcode.Rows[0]["person_meal_id"]);
                    errorBE.check_type_code = dtbarcode.Rows[0]["TRADE_TYPE_NAME_code"].ToString();
                    errorBE.check_type_name = dtbarcode.Rows[0]["TRADE_TYPE_NAME"].ToString();
                    errorBE.create_by_code = dtbarcode.Rows[0]["worker_name"].ToString();
                    errorBE.create_by_name = dtbarcode.Rows[0]["real_name"].ToString();
                    #region 发送检查申请单

                    string request_Type = dtCom.Rows[0]["request_Type"].ToString();
                    string rep_doc_order_xml;
                    if (request_Type.Trim() == ("检查申请单"))
                    {
                        rep_doc_order_xml = jianChaShenQingDanStr.Replace("@create_time", errorBE.create_time).Replace("@operation_mode", errorBE.operation_mode).Replace("@ccode", errorBE.ccode)
             .Replace("@barcode", errorBE.barcode).Replace("@sfz", errorBE.sfz).Replace("@name", errorBE.name).Replace("@phone", errorBE.phone).Replace("@sex_id", errorBE.sex_id).Replace("@sex_name", errorBE.sex_name).Replace("@birthday", errorBE.birthday).Replace("@age", errorBE.age).Replace("@address", errorBE.address)
             .Replace("@groupcode", errorBE.groupcode).Replace("@groupname", errorBE.groupname).Replace("@create_by_code", errorBE.create_by_code)
             .Replace("@create_by_name", errorBE.create_by_name).Replace("@person_meal_id", "belbenix" + errorBE.person_meal_id.ToString()).Replace("@com_code", errorBE.com_code).Replace("@com_name", errorBE.com_name).Replace("@xc_barcode", errorBE.xc_barcode)
             .Replace("@com_ks_code", errorBE.com_ks_code).Replace("@com_ks_name", errorBE.com_ks_name).Replace("@nation_type_code", errorBE.nation_type_code)
             .Replace("@marriage_code", errorBE.marriage_code).Replace("@country_code", errorBE.country_code)
             .Replace("@country_name", errorBE.country_name).Replace("@check_type_code", errorBE.check_type_code)
               .Replace("@ks_address", errorBE.ks_address).Replace("@bw_code", errorBE.com_code).Replace("@bw_name", errorBE.com_name).Replace("@check_type_name", errorBE.check_type_name);
                        CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient Client = new CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient();
                        // Exam forms go through OpenApplication here, lab forms through
                        // TestApplication below.
                        string result = Client.OpenApplication(rep_doc_order_xml);
                        string crm = GetReturnResultByXML(result);
                        LogerHelper.InfoLog("\r\n检查申请单发送结果：\r\n" + rep_doc_order_xml + "\r\n 返回结果：\r\n" + result);
                        if (crm != "平台解析成功")
                        {
                            throw new Exception("检查申请单发送异常：" + crm);
                        }
                    }
                    #endregion

                    #region 发送检验申请单

                    if (request_Type.Trim() == ("检验申请单"))
                    {
                        rep_doc_order_xml = jianYanShenQingDanStr.Replace("@create_time", errorBE.create_time).Replace("@operation_mode", errorBE.operation_mode).Replace("@ccode", errorBE.ccode)
              .Replace("@barcode", errorBE.barcode).Replace("@sfz", errorBE.sfz).Replace("@name", errorBE.name).Replace("@phone", errorBE.phone).Replace("@sex_id", errorBE.sex_id).Replace("@nation_type_code", errorBE.nation_type_code).Replace("@sex_name", errorBE.sex_name).Replace("@birthday", errorBE.birthday).Replace("@age", errorBE.age).Replace("@address", errorBE.address)
              .Replace("@groupcode", errorBE.groupcode).Replace("@groupname", errorBE.groupname).Replace("@create_by_code", errorBE.create_by_code)
              .Replace("@create_by_name", errorBE.create_by_name).Replace("@person_meal_id", "belbenix" + errorBE.person_meal_id.ToString()).Replace("@com_code", errorBE.com_code).Replace("@com_name", errorBE.com_name).Replace("@xc_barcode", errorBE.xc_barcode);
                        CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient Client = new CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient();
                        string result = Client.TestApplication(rep_doc_order_xml);
                        string crm = GetReturnResultByXML(result);
                        LogerHelper.InfoLog("\r\n检验申请单发送结果：\r\n" + rep_doc_order_xml + "\r\n 返回结果：\r\n" + result);
                        if (crm != "平台解析成功")
                        {
                            throw new Exception("检验申请单发送异常" + crm);
                        }
                    }
                    #endregion
                }


                // An empty or fully skipped AddComIds list also reaches this line and returns
                // success.
                return "";

            }
            catch (Exception ex)
            {
                // A failure stops the remaining items; forms already sent in this call stay sent.
                LogerHelper.ExcepLog("\r\n 申请单发送异常", ex);
                return ex.Message;
            }
        }


        /// <summary>
        /// Resends one form using only the values errorBE already holds. Apart from the final
        /// update it queries nothing, so client and item data go out exactly as errorBE carries
        /// them.
        /// </summary>
        public string OutputErrorPersonRegCom(Interface_Send_ErrorBE errorBE)
        {
            try
            {
                #region 发送检查申请单

                // request_Type comes from errorBE; a null value throws at Trim and comes back as
                // the error message.
                string request_Type = errorBE.request_Type;
                string rep_doc_order_xml;
                // person_meal_id is concatenated, while request type and operation mode are bound
                // through doneArgs by name. The update marks every row with this key, so duplicate
                // rows for the same form are closed together.
                string doneSql = "update INTERFACE_SEND_ERROR t set t.IS_DONE=1 where t.person_meal_id=" + errorBE.person_meal_id + " and t.request_type = :request_type and t.operation_mode = :operation_mode";
                QueryParameterCollection doneArgs = new QueryParameterCollection();
                doneArgs.Add("request_type", request_Type, DbType.String);
                doneArgs.Add("operation_mode", errorBE.operation_mode, DbType.String);
                // The exam branch fills every placeholder, including the department, marriage,
                // country and check type values the lab branch leaves out.
                if (request_Type.Trim() == ("检查申请单"))
                {
                    rep_doc_order_xml = jianChaShenQingDanStr.Replace("@create_time", errorBE.create_time).Replace("@operation_mode", errorBE.operation_mode).Replace("@ccode", errorBE.ccode)
         .Replace("@barcode", errorBE.barcode).Replace("@sfz", errorBE.sfz).Replace("@name", errorBE.name).Replace("@phone", errorBE.phone)
         .Replace("@sex_id", errorBE.sex_id).Replace("@sex_name", errorBE.sex_name)
         .Replace("@birthday", errorBE.birthday).Replace("@age", errorBE.age).Replace("@address", errorBE.address)
         .Replace("@groupcode", errorBE.groupcode).Replace("@groupname", errorBE.groupname).Replace("@nation_type_code", errorBE.nation_type_code).Replace("@create_by_code", errorBE.create_by_code)
         .Replace("@create_by_name", errorBE.create_by_name).Replace("@person_meal_id", "belbenix" + errorBE.person_meal_id.ToString()).Replace("@com_code", errorBE.com_code).Replace("@com_name", errorBE.com_name).Replace("@xc_barcode", errorBE.xc_barcode)
         .Replace("@com_ks_code", errorBE.com_ks_code).Replace("@com_ks_name", errorBE.com_ks_name).Replace("@nation_type_code", errorBE.nation_type_code)
         .Replace("@marriage_code", errorBE.marriage_code).Replace("@country_code", errorBE.country_code)
         .Replace("@country_name", errorBE.country_name).Replace("@check_type_code", errorBE.check_type_code)
         .Replace("@ks_address", errorBE.ks_address).Replace("@bw_code", errorBE.com_code).Replace("@bw_name", errorBE.com_name).Replace("@check_type_name", errorBE.check_type_name);
                    CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient jcsqd = new CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient();
                    string resultjcsqd = jcsqd.OpenApplication(rep_doc_order_xml);
                    string crmjcsqd = GetReturnResultByXML(resultjcsqd);
                    LogerHelper.InfoLog("\r\n检查申请单发送结果：\r\n" + rep_doc_order_xml + "\r\n 返回结果：\r\n" + resultjcsqd);
                    if (crmjcsqd != "平台解析成功")
                    {
                        throw new Exception("检查申请单发送异常：" + crmjcsqd);
                    }
                    // Runs only after a success reply. A rejected or unreadable reply throws past
                    // it, so IS_DONE stays unchanged and the row can be retried.
                    new OracleQueryBF().execSql(doneSql, doneArgs);
                }
                #endregion
                #region 发送检验申请单

                if (request_Type.Trim() == ("检验申请单"))
                {
                    rep_doc_order_xml = jianYanShenQingDanStr.Replace("@create_time", errorBE.create_time).Replace("@operation_mode", errorBE.operation_mode).Replace("@ccode", errorBE.ccode)
          .Replace("@barcode", errorBE.barcode).Replace("@sfz", errorBE.sfz).Replace("@name", errorBE.name).Replace("@phone", errorBE.phone).Replace("@nation_type_code", errorBE.nation_type_code).Replace("@sex_id", errorBE.sex_id).Replace("@sex_name", errorBE.sex_name).Replace("@birthday", errorBE.birthday).Replace("@age", errorBE.age).Replace("@address", errorBE.address)
          .Replace("@groupcode", errorBE.groupcode).Replace("@groupname", errorBE.groupname).Replace("@create_by_code", errorBE.create_by_code)
          .Replace("@create_by_name", errorBE.create_by_name).Replace("@person_meal_id", "belbenix" + errorBE.person_meal_id.ToString()).Replace("@com_code", errorBE.com_code).Replace("@com_name", errorBE.com_name).Replace("@xc_barcode", errorBE.xc_barcode);
                    CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient Client = new CheckUpInterFace.PELSAVOWebServiec.HisAdtBSSoapClient();
                    string result = Client.TestApplication(rep_doc_order_xml);
                    string crm = GetReturnResultByXML(result);
                    LogerHelper.InfoLog("\r\n检验申请单发送结果：\r\n" + rep_doc_order_xml + "\r\n 返回结果：\r\n" + result);
                    if (crm != "平台解析成功")
                    {
                        throw new Exception("检验申请单发送异常" + crm);
                    }
                    else
                    {
                        // A successful resend, exam or lab, marks the INTERFACE_SEND_ERROR rows of
                        // the same person_meal_id, request type and operation mode done.
                        new OracleQueryBF().execSql(doneSql, doneArgs);
                    }
                }
                #endregion
                // A request_Type that matches neither name sends nothing, marks nothing and still
                // returns an empty string.
                return "";

            }
            catch (Exception ex)
            {
                // If the update fails after a successful send, that failure also lands here. The
                // row then stays unmarked, and the same form may be sent again later.
                LogerHelper.ExcepLog("\r\n 申请单发送异常", ex);
                return ex.Message;
            }
        }
        #endregion


    }
}
