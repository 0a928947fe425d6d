/*
 * Links checkup registration and charge data to a hospital information system (HIS). Patient
 * records go over HTTP as JSON, and charge items go to SQL Server stored procedures. The caller
 * first fills Kh_client, Kh_client_info, Kh_mobile and ServerPage. GetPersonCode then posts a
 * getPatient lookup through getPatient and, when no id comes back, a createPatient request;
 * UpdatePersonInfo posts updatePatient. OutputPersonMoneyInfo reads one charge's rows from an
 * Oracle view through GetMoneyInfo and calls InsertInterface or DeleteInterface once per row.
 * Results come back as strings, and most of the other ICheckUp members return an empty string
 * without doing any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Net;
using System.IO;

using System.Text.RegularExpressions;
using System.ServiceModel;
using System.ServiceModel.Channels;

using CheckUpBE;

using Websharp.Data;


namespace CheckUpInterFace
{
    /// <summary>
    /// Holds its inputs in settable properties rather than constructor arguments, so each property
    /// that a method reads must be set before that method is called.
    /// </summary>
    public class RegInfo_Hh_TorlaNo : ICheckUp
    {
        #region 二定义
        /// <summary>
        /// Patient source for the HTTP calls: Name, Sex_id and Birthday are read by GetPersonCode
        /// and UpdatePersonInfo, and Ccode is also read by UpdatePersonInfo.
        /// </summary>
        private Kh_clientBE kh_client;

        public Kh_clientBE Kh_client
        {
            get { return kh_client; }
            set { kh_client = value; }
        }
        /// <summary>
        /// Supplies Passport, Identity_card and Address for the patient JSON; Passport must be
        /// non-null, because both patient methods call Equals on it.
        /// </summary>
        private Kh_client_infoBE kh_client_info;

        public Kh_client_infoBE Kh_client_info
        {
            get { return kh_client_info; }
            set { kh_client_info = value; }
        }
        private Tj_registBE tj_regist;

        public Tj_registBE Tj_regist
        {
            get { return tj_regist; }
            set { tj_regist = value; }
        }
        private List<Tj_check_itemBE> tj_check_items;

        public List<Tj_check_itemBE> Tj_check_items
        {
            get { return tj_check_items; }
            set { tj_check_items = value; }
        }
        private List<Tj_ks_summaryBE> tj_ks_summarys;

        public List<Tj_ks_summaryBE> Tj_ks_summarys
        {
            get { return tj_ks_summarys; }
            set { tj_ks_summarys = value; }
        }


        private List<Tj_ks_sumary_detailBE> tj_ks_sumary_details;

        public List<Tj_ks_sumary_detailBE> Tj_ks_sumary_details
        {
            get { return tj_ks_sumary_details; }
            set { tj_ks_sumary_details = value; }
        }
        private ClinetCheckResultBE client_check_result;

        public ClinetCheckResultBE Client_check_result
        {
            get { return client_check_result; }
            set { client_check_result = value; }
        }
        private TJ_REG_JKZBE jkz_result;

        public TJ_REG_JKZBE Jkz_result
        {
            get { return jkz_result; }
            set { jkz_result = value; }
        }
        private string interface_bus_code;

        public string Interface_bus_code
        {
            get { return interface_bus_code; }
            set { interface_bus_code = value; }
        }
        private string interface_return_code;

        public string Interface_return_code
        {
            get { return interface_return_code; }
            set { interface_return_code = value; }
        }
        private string user_code;

        public string User_code
        {
            get { return user_code; }
            set { user_code = value; }
        }
        private string user_name;

        public string User_name
        {
            get { return user_name; }
            set { user_name = value; }
        }
        private string oper_code;

        public string Oper_code
        {
            get { return oper_code; }
            set { oper_code = value; }
        }
        private string worker_name;

        public string Worker_name
        {
            get { return worker_name; }
            set { worker_name = value; }
        }
        /// <summary>
        /// Sent as mobilePhoneNo in both the lookup and the create/update bodies.
        /// </summary>
        private string kh_mobile;

        public string Kh_mobile
        {
            get { return kh_mobile; }
            set { kh_mobile = value; }
        }

        /// <summary>
        /// Base HTTP address of the patient service; GetPersonCode and UpdatePersonInfo append
        /// "/createPatient" or "/updatePatient" to this field itself, while getPatient appends
        /// "/getPatient" only to its own parameter copy.
        /// </summary>
        private string serverpage;

        public string ServerPage
        {
            get { return serverpage; }
            set { serverpage = value; }
        }

        #endregion
        #region 一定义
        public String HisID { get; set; }

        public String Ctype { get; set; }
        /// <summary>
        /// 6位卡号, 发票号
        /// </summary>
        public String HisCardCode { get; set; }

        public String ClinetName { get; set; }

        public String Sfz { get; set; }

        public Tt_groupsBE tt_groups { get; set; }

        public bool IsPersonExist { get; set; }
        #endregion

        /// <summary>
        /// Returns an empty string without using cid.
        /// </summary>
        public string UpdateClient(int cid)
        {
            return "";
        }

        #region 费用增加和减少
        /// <summary>
        /// 单位减项
        /// </summary>
        public string OutputDelComCharge()
        {
            // Returns an empty string; no charge data is read or sent.
            return "";
        }
        /// <summary>
        /// 单位加项
        /// </summary>
        public string OutputAddComCharge()
        {
            return "";
        }
        /// <summary>
        /// 重新发送单位加项
        /// </summary>
        /// <returns></returns>
        public string ReOutputComCharge(int sfPayID, string payComIDs)
        {
            // Returns an empty string; sfPayID and payComIDs are not read.
            return "";
        }
        public string ReOutputDelCharge(int sfPayID, string payComIDs)
        {
            return "";
        }
        #endregion

        /// <summary>
        /// 更新客户信息
        /// </summary>
        /// <returns></returns>
        public string UpdateClinetMangerFromHis()
        {
            // Returns an empty string without contacting the HIS.
            return "";
        }

        public string OutputPersonBaseInfo2()
        {
            return "";
        }
        #region 文件上传
        public string SendGroupsManager()
        {
            // Returns an empty string, as do the other three upload members in this region.
            return "";

        }
        public string SendClinetManager(string cid, string reg_id)
        {
            return "";

        }

        public string SendSFManager(string bill_code)
        {

            return "";
        }

        public string SendQuXiaoSFManger(string bill_code)
        {

            return "";
        }

        #endregion

        #region ICheckUpInterFace 成员


        public string OutputPersonBaseInfo()
        {
            return "";
        }

        public string OutputPersonRegInfo()
        {
            return "";
        }

        /// <summary>
        /// Returns the HIS patient id, or "" with the reason in errString; it tries a lookup first
        /// and creates the patient only when the lookup yields nothing.
        /// </summary>
        public string GetPersonCode(ref string errString)
        {

            #region 人员信息

            // Any Sex_id other than 1 or 2 keeps the unknown code SEXU.
            string gender = "SEXU";
            ////1 男，2 女
            try
            {
                if (kh_client.Sex_id == 1)
                {
                    gender = "SEXM";
                }
                else if (kh_client.Sex_id == 2)
                {
                    gender = "SEXF";
                }

                string tips = "";
                string pid = "";
                // A non-empty passport takes priority over the identity card as the lookup key; a
                // null Passport makes Equals throw, and the catch then puts the exception message
                // in errString.
                if (!kh_client_info.Passport.Equals(""))
                {
                    // The birthday is formatted with ToShortDateString, so its text follows the
                    // current thread culture.
                    pid = getPatient(serverpage, "", kh_client.Name, gender, kh_client.Birthday.ToShortDateString(), kh_mobile, "", "护照", kh_client_info.Passport, ref tips);
                }
                else
                {
                    pid = getPatient(serverpage, "", kh_client.Name, gender, kh_client.Birthday.ToShortDateString(), kh_mobile, "", "身份证", kh_client_info.Identity_card, ref tips);
                }


                // An empty pid covers both "not found" and "lookup failed", and both lead to a
                // create request; tips holds the lookup's reason.
                if (pid.Equals(""))
                {
                    // The field itself now ends with "/createPatient", so ServerPage must hold the
                    // base address again before the next call that appends a path.
                    serverpage = serverpage + "/createPatient";

                    string data = "";
                    if (!kh_client_info.Passport.Equals(""))
                    {
                        // For create, the gender code goes in "gender", genderDesc stays empty,
                        // idType is "01" with the document kind in idTypeDesc, and patientId is
                        // empty.
                        data = GetPatientJSON("", kh_client.Name, gender, "", kh_client.Birthday.ToShortDateString(), "", "", "", "", "", "", "", "", "", "01", "护照", kh_client_info.Passport, "", "", kh_mobile, "", kh_client_info.Address, "");
                    }
                    else
                    {
                        data = GetPatientJSON("", kh_client.Name, gender, "", kh_client.Birthday.ToShortDateString(), "", "", "", "", "", "", "", "", "", "01", "身份证", kh_client_info.Identity_card, "", "", kh_mobile, "", kh_client_info.Address, "");
                    }

                    // HttpConnectToServer returns null on a network or HTTP failure; IndexOf on
                    // null then throws, and the catch reports the exception message.
                    string returnstr = HttpConnectToServer(serverpage, data);

                    // The check uses > 0 rather than >= 0; a JSON object can never start with the
                    // key, because it opens with {" first.
                    int temp = returnstr.IndexOf("patientId");
                    if (temp > 0)
                    {
                        // Example: for {"patientId":"P123"}, temp1 becomes patientId":"P123"}, the
                        // colon is at 10, the value starts at 12, and the "}" is at 17, so the
                        // length is 17-1-12=4, giving P123.
                        string temp1 = returnstr.Substring(returnstr.IndexOf("patientId"), returnstr.Length - returnstr.IndexOf("patientId"));
                        temp1 = temp1.Substring(temp1.IndexOf(":") + 2, temp1.IndexOf("}") - 1 - (temp1.IndexOf(":") + 2));
                        // Ids of one character or none are treated as a failed parse rather than
                        // returned.
                        if (temp1.Length > 1)
                        {
                            return temp1;
                        }
                        else
                        {
                            errString = "获取客户编号信息失败,原因：长度太小";
                            return "";
                        }
                    }
                    else
                    {
                        // The message joins the lookup's reason (tips) with the raw create
                        // response, so both steps show in one error.
                        errString = "获取客户编号信息失败，原因：" + tips+returnstr;
                        return "";
                    }

                }
                else
                {
                    // Trim removes any whitespace around the id taken from the lookup response.
                    return pid.Trim();
                }
            }
            catch (Exception err)
            {
                errString = err.Message;
                return "";
            }

            #endregion

        }

        /// <summary>
        /// Sends the current client data to updatePatient; it returns "1" on success, or "" with
        /// errString set.
        /// </summary>
        public string UpdatePersonInfo(ref string errString)
        {
            #region 人员信息更新

            // This runs outside the try, so the field is changed even if the request later fails.
            serverpage = serverpage + "/updatePatient";

            string gender = "SEXU";
            ////1 男，2 女
            try
            {
                if (kh_client.Sex_id == 1)
                {
                    gender = "SEXM";
                }
                else if (kh_client.Sex_id == 2)
                {
                    gender = "SEXF";
                }

                string data = "";

                // Unlike create, the body carries kh_client.Ccode as patientId so the service can
                // tell which patient to update.
                if (!kh_client_info.Passport.Equals(""))
                {
                    data = GetPatientJSON(kh_client.Ccode, kh_client.Name, gender, "", kh_client.Birthday.ToShortDateString(), "", "", "", "", "", "", "", "", "", "01", "护照", kh_client_info.Passport, "", "", kh_mobile, "", kh_client_info.Address, "");
                }
                else
                {
                    data = GetPatientJSON(kh_client.Ccode, kh_client.Name, gender, "", kh_client.Birthday.ToShortDateString(), "", "", "", "", "", "", "", "", "", "01", "身份证", kh_client_info.Identity_card, "", "", kh_mobile, "", kh_client_info.Address, "");
                }




                string returnstr = HttpConnectToServer(serverpage, data);

                // Success is judged only by the Chinese word for "success" appearing anywhere in
                // the response text; any other reply is passed back verbatim in errString.
                if (returnstr.Contains("成功"))
                {
                    return "1";
                }
                else
                {
                    errString =  returnstr ;
                    return "";
                }

            }
            catch (Exception err)
            {
                errString = err.Message;
                return "";
            }
            #endregion

        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void InitBaseInfo()
        {

        }

        public void FreeInfo()
        {

        }

        //将某一个收费记录传送至接口表
        //1：人   2：单位
        //输出HIS接口需要的数据（收费项目）
        public string OutputPersonMoneyInfo(int table_Record_Id, int p_pay_kind_id, int p_PAY_TYPE_ID)
        {
            // Collects each row's return text; an empty total means all rows succeeded.
            string errString = "";
            // p_pay_kind_id picks the person view (1) or the group view (any other value) in
            // GetMoneyInfo.
            DataTable dtMoneyInfo = this.GetMoneyInfo(table_Record_Id, p_pay_kind_id);

            //======================================================
            //收费类型为1或3时，每条收费记录在HIS接口中插入一条记录
            if (p_PAY_TYPE_ID == 1 || p_PAY_TYPE_ID == 3)
            {
                // Pay types 1 and 3 send each row as a new HIS request; every other type takes the
                // delete branch below.
                for (int i = 0; i < dtMoneyInfo.Rows.Count; i++)
                {

                    int applyType = 0; //1:LIS   2：PACS
                    // Rows with no combination type are skipped on insert, which differs from the
                    // delete branch.
                    if (dtMoneyInfo.Rows[i]["组合类型"].ToString().Trim().Equals(""))
                    {
                        continue;
                    }

                    // "pacs" is checked before "lis", so a type containing both gives 2; a type
                    // containing neither is sent as 0.
                    if (dtMoneyInfo.Rows[i]["组合类型"].ToString().ToLower().Contains("pacs"))
                    {
                        applyType = 2;
                    }
                    else if (dtMoneyInfo.Rows[i]["组合类型"].ToString().ToLower().Contains("lis"))
                    {
                        applyType = 1;
                    }

                    // The apply code is exam number plus combination id, e.g. "T100" + "25" gives
                    // "T10025"; the delete branch builds it the same way, so one charge's insert
                    // and delete pass the same code. decimal.Parse throws on a non-numeric amount,
                    // and nothing in this method catches it.
                    errString += this.InsertInterface(applyType,
                     dtMoneyInfo.Rows[i]["体检号"].ToString().Trim() + dtMoneyInfo.Rows[i]["组合id"].ToString().Trim(), //f_ApplyCode 
                     dtMoneyInfo.Rows[i]["体检号"].ToString().Trim(),//f_PhysicalNum 
                     dtMoneyInfo.Rows[i]["姓名"].ToString().Trim(),//f_PatientName 
                     dtMoneyInfo.Rows[i]["性别"].ToString().Trim(),//f_Sex 
                     dtMoneyInfo.Rows[i]["年龄"].ToString().Trim(),//f_Age
                     dtMoneyInfo.Rows[i]["科室名称"].ToString().Trim(),//f_FromDepartment 
                     dtMoneyInfo.Rows[i]["申请医生"].ToString().Trim(),//f_FromDoctor
                     dtMoneyInfo.Rows[i]["组合id"].ToString().Trim(),//f_ItemCode 项目id
                     dtMoneyInfo.Rows[i]["组合名称"].ToString().Trim(),//f_ItemName 项目名称
                     dtMoneyInfo.Rows[i]["组合名称"].ToString().Trim(),//f_CheckLocation 体检类型 
                     decimal.Parse(dtMoneyInfo.Rows[i]["金额"].ToString().Trim()),//f_Money 
                     dtMoneyInfo.Rows[i]["科室名称"].ToString().Trim(),//f_DoDepartment
                     "");//f_SpecimenType
                }

                // errString gathers every row's result, so a failed row decides this message even
                // when a later one succeeds. The details are in the log written by
                // InsertInterface.
                if (!errString.Trim().Equals(""))
                {
                    // Rows after a failed one are still sent, because this check runs only after
                    // the loop ends.
                    return "插入HIS接口有错误消息，请查看程序运行日志!";
                }
            }
            //======================================================
            //其他收费类型时，删除HIS接口中相应的记录
            else
            {
                for (int i = 0; i < dtMoneyInfo.Rows.Count; i++)
                {
                    int applyType = 0; //1:LIS   2：PACS
                    // Here an empty type falls back to 2 instead of skipping the row, so every row
                    // produces a delete call.
                    if (dtMoneyInfo.Rows[i]["组合类型"].ToString().Trim().Equals(""))
                    {
                        applyType = 2;
                    }
                    if (dtMoneyInfo.Rows[i]["组合类型"].ToString().ToLower().Contains("pacs"))
                    {
                        applyType = 2;
                    }
                    else if (dtMoneyInfo.Rows[i]["组合类型"].ToString().ToLower().Contains("lis"))
                    {
                        applyType = 1;
                    }
                    // Each call returns "" on success, or one of the two failure texts that
                    // DeleteInterface produces.
                    errString += this.DeleteInterface(applyType,dtMoneyInfo.Rows[i]["体检号"].ToString().Trim()+ dtMoneyInfo.Rows[i]["组合id"].ToString().Trim());
                }
                if (!errString.Trim().Equals(""))
                {
                    return "插入HIS接口有错误消息，请查看程序运行日志!";
                }

            }

            // This is reached only when no row failed, so the returned value is an empty string.
            return errString;
        }

        /// <summary>
        /// 输出健康证体检结果接口
        /// </summary>
        /// <returns></returns>
        public string OutputPersonCheckInfos()
        {
            return "";
        }
        /// <summary>
        /// 输出健康证体检总检接口
        /// </summary>
        /// <returns></returns>
        public string OutputPersonCheckMainInfos()
        {
             // Returns an empty string.
             return "";
        }
        /// <summary>
        /// 输出客户登记接口_非健康证
        /// </summary>
        /// <returns></returns>
        public string OutputPersonAllRegInfos()
        {            
            // Returns an empty string.
            return  "";
        }
        /// <summary>
        /// 输出体检结果接口_非健康证
        /// </summary>
        /// <returns></returns>
        public string OutputPersonAllCheckInfos()
        {           
            // Returns an empty string.
            return  "";
        }

        /// <summary>
        /// 更新分表备注
        /// </summary>
        /// <returns></returns>
        public string OutputPersonUpdateReginfo()
        {
            // Returns an empty string.
            return "";
        }
        /// <summary>
        /// 报告回收信息
        /// </summary>
        /// <returns></returns>
        public string OutputPersonUpdateReturnInfo()
        {
            // Returns an empty string.
            return "";
        }

        #endregion

        #region HIS接口操作

        /// <summary>
        /// 向HIS接口插入一条记录
        /// </summary>
        /// <param name="f_ApplyType"></param>
        /// <param name="f_ApplyCode"></param>
        /// <param name="f_PhysicalNum"></param>
        /// <param name="f_PatientName"></param>
        /// <param name="f_Sex"></param>
        /// <param name="f_Age"></param>
        /// <param name="f_FromDepartment"></param>
        /// <param name="f_FromDoctor"></param>
        /// <param name="f_ItemCode"></param>
        /// <param name="f_ItemName"></param>
        /// <param name="f_CheckLocation"></param>
        /// <param name="f_Money"></param>
        /// <param name="f_DoDepartment"></param>
        /// <param name="f_SpecimenType"></param>
        /// <returns></returns>
        public string InsertInterface(int f_ApplyType, string f_ApplyCode, string f_PhysicalNum,
            string f_PatientName, string f_Sex, string f_Age, string f_FromDepartment,
            string f_FromDoctor, string f_ItemCode, string f_ItemName, string f_CheckLocation,
            decimal f_Money, string f_DoDepartment, string f_SpecimenType)
        {
            // -999 only fills the parameter slot; the real value is read back after execution.
            int return_value = -999;

            ///数据库
            MSSqlDataAccess da = new MSSqlDataAccess();

            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add("@f_ApplyType", f_ApplyType, DbType.Int32);
            parameters.Add("@f_ApplyCode", f_ApplyCode, DbType.String);
            parameters.Add("@f_PhysicalNum", f_PhysicalNum, DbType.String);
            parameters.Add("@f_PatientName", f_PatientName, DbType.String);
            parameters.Add("@f_Sex", f_Sex, DbType.String);
            parameters.Add("@f_Age", f_Age, DbType.String);
            parameters.Add("@f_FromDepartment", f_FromDepartment, DbType.String);
            parameters.Add("@f_FromDoctor", f_FromDoctor, DbType.String);
            parameters.Add("@f_ItemCode", f_ItemCode, DbType.String);
            parameters.Add("@f_ItemName", f_ItemName, DbType.String);
            parameters.Add("@f_CheckLocation", f_CheckLocation, DbType.String);
            parameters.Add("@f_Money", f_Money, DbType.Decimal);
            parameters.Add("@f_DoDepartment", f_DoDepartment, DbType.String);
            parameters.Add("@f_SpecimenType", f_SpecimenType, DbType.String);
            parameters.Add("@return", return_value, DbType.Int32);
            // Marking @return as ReturnValue makes it receive the stored procedure's RETURN status
            // instead of being sent as input.
            parameters["@return"].Direction = ParameterDirection.ReturnValue;

            try
            {
                da.Open();
                da.ExecuteNonQuery(CommandType.StoredProcedure, "p_PhysicalApply_Insert", parameters);
                return_value = Convert.ToInt32(parameters["@return"].Value);
                // Zero and negative results both count as failure for insert; compare
                // DeleteInterface, where zero counts as success.
                if (return_value <= 0)
                {

                    string tempStr = "输入参数："
                        + "f_ApplyType="+f_ApplyType.ToString()
                        + ",f_ApplyCode=" + f_ApplyCode
                        + ",f_PhysicalNum=" + f_PhysicalNum
                        + ",f_PatientName=" + f_PatientName
                        + ",f_Sex =" + f_Sex
                        + ",f_Age=" + f_Age
                        + ",f_FromDepartment=" + f_FromDepartment
                        + ",f_FromDoctor =" + f_FromDoctor
                        + ",f_ItemCode=" + f_ItemCode
                        + ",f_ItemName=" + f_ItemName
                        + ",f_CheckLocation =" + f_CheckLocation
                        + ",f_Money=" + f_Money.ToString()
                        + ",f_DoDepartment=" + f_DoDepartment
                        + ",f_SpecimenType =" + f_SpecimenType
                        + "。" + "返回值："
                        + return_value.ToString() +
                        ";\r\n";
                    // Logs every input together with the return value under its own category, so a
                    // failed row can be traced without rerunning it.
                    BusessTools.SaveLog(tempStr, "Error_PhysicalApply_Insert_Return");
                    return "HIS接口失败!请查询日志";
                }
            }
            catch (System.Exception err)
            {
                // Exceptions go to a separate log category from non-positive return values, but
                // the caller gets the same message for both.
                BusessTools.SaveLog("异常原因：" + err.Message + err.Source + err.TargetSite + "\r\n", "Error_PhysicalApply_Insert");
                return "HIS接口失败!请查询日志";
            }
            finally
            {
                // Close runs on every path, including the early returns inside the try and the
                // catch.
                da.Close();
            }
           
            return "";

        }

        /// <summary>
        /// 删除HIS接口的一条记录
        /// </summary>
        /// <param name="f_ApplyType"></param>
        /// <param name="f_ApplyCode"></param>
        /// <returns></returns>
        public string DeleteInterface(int f_ApplyType, string f_ApplyCode)
        {
            // Returns "" on success or a failure text; p_PhysicalApply_Delete's return status
            // decides which.
            int return_value = 0;

            ///数据库
            MSSqlDataAccess da = new MSSqlDataAccess();

            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add("@f_ApplyType", f_ApplyType, DbType.Int32);
            parameters.Add("@f_ApplyCode", f_ApplyCode, DbType.String);
            parameters.Add("@return", return_value, DbType.Int32);
            parameters["@return"].Direction = ParameterDirection.ReturnValue;

            try
            {
                da.Open();
                da.ExecuteNonQuery(CommandType.StoredProcedure, "p_PhysicalApply_Delete", parameters);
                return_value = Convert.ToInt32(parameters["@return"].Value);
                // Only negative results are failures, so a return of 0 is reported as success.
                if (return_value < 0)
                {
                    string tempStr = "输入参数："
                        + "f_ApplyType=" + f_ApplyType.ToString()
                        + ",f_ApplyCode=" + f_ApplyCode
                        + "。" + "返回值："
                        + return_value.ToString() 
                        +";\r\n";
                    // -999 gets an extra log prefix; any other negative value is logged without
                    // it.
                    if (return_value == -999)
                    {
                        tempStr ="此项目已做完，不能减项,"+ tempStr;
                    }
                    BusessTools.SaveLog(tempStr, "Error_PhysicalApply_Delete_Return");
                    // Every negative result returns this same "item already done, cannot be
                    // removed" text, whatever the exact code.
                    return "此项目已做完，不能减项";
                }
            }
            catch (System.Exception err)
            {
                // An exception is logged and reported as a failed delete.
                BusessTools.SaveLog("异常原因：" + err.Message +err.Source+err.TargetSite+ "\r\n", "Error_PhysicalApply_Delete");
                return "HIS接口失败!请查询日志";
            }
            finally
            {
                da.Close();
            }
            return "";

        }

        #endregion

        #region HIS接口数据的获取

        /// <summary>
        /// Returns the rows of one charge record from an Oracle view; callers read columns by their
        /// Chinese names.
        /// </summary>
        public DataTable GetMoneyInfo(int table_Record_Id, int p_pay_kind_id)
        {

            OracleDataAccess da = new OracleDataAccess();
            string tempStr = "";

            // Only kind 1 reads the person view; every other value, including 0, reads the group
            // view.
            if (p_pay_kind_id == 1)
            {
                // The charge number is passed as the Oracle bind variable :table_Record_Id, not
                // concatenated into the SQL text.
                tempStr = "select * from JIEKOU_HIS_PERSON_MONEY_INFO where 收费号 = :table_Record_Id";
            }
            else
            {
                tempStr = "select * from JIEKOU_HIS_GROUP_MONEY_INFO where 收费号 = :table_Record_Id";
            }

            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add("table_Record_Id", table_Record_Id, DbType.Int32);
            DataSet ds = new DataSet();
            // Open runs before the try, so an exception from Open propagates to the caller without
            // the finally block running.
            da.Open();
            try
            {
                if (parameters.Count > 0)
                {
                    ds = da.ExecuteDataset(CommandType.Text, tempStr, parameters);
                }
                else
                {
                    ds = da.ExecuteDataset(CommandType.Text, tempStr);
                }
            }
            finally
            {
                da.Close();
            }
            // Only the first result table is returned; a query with no rows still yields an empty
            // table with its columns.
            return ds.Tables[0];
        }


        #endregion

        //接口验证返回
        #region 调用接口HTTP方式


        private string getPatient(string ServerPage, string patientId, string patientName, string genderDesc, string birthDate, string mobilePhoneNo, string email, string idTypeDesc, string idNo, ref string errString)
        {
            //调用HIS系统的获取客户编号接口
            try
            {
                // ServerPage here is a parameter copy, so the class field keeps its base address.
                ServerPage = ServerPage + "/getPatient";

                // The lookup always sends an empty patientId, whatever is passed in, and puts the
                // gender code under "gender".
                string data = GetPatientInfoJSON("", patientName, genderDesc, birthDate, mobilePhoneNo, email, idTypeDesc, idNo);


                string returnstr = HttpConnectToServer(ServerPage, data);

                int temp = returnstr.IndexOf("patientId");
                // A response without a patientId key counts as "not found", and the raw response
                // goes into errString.
                if (temp > 0)
                {
                    string temp1 = returnstr.Substring(returnstr.IndexOf("patientId"), returnstr.Length - returnstr.IndexOf("patientId"));
                    // Example: for {"data":{"patientId":"P01","name":"x"}}, temp2 is
                    // P01","name":"x"}}, its first comma is at 4, and taking 4-1=3 characters
                    // gives P01; the value must be followed by a comma, not a closing brace.
                    string temp2 = temp1.Substring(temp1.IndexOf(":") + 2);
                    temp1 = temp2.Substring(0, temp2.IndexOf(",") - 1);
                    // As in GetPersonCode, an id shorter than two characters is rejected.
                    if (temp1.Length > 1)
                    {
                        return temp1;
                    }
                    else
                    {
                        errString = "获取客户编号信息失败，原因：长度太小";
                        return "";
                    }

                }
                else
                {
                    errString = "获取客户编号信息失败，原因：" + returnstr;
                    return "";
                }
            }
            catch (Exception err)
            {
                // A null response from HttpConnectToServer ends up here through the exception
                // thrown by IndexOf.
                errString = "获取客户编号信息失败，原因：" + err.Message;
                return "";
            }
        }

        /// <summary>
        /// Builds the lookup body: a langFlag "ZH" envelope around a data object with eight string
        /// fields, each value inserted as it stands.
        /// </summary>
        private string GetPatientInfoJSON(string patientId, string patientName, string genderDesc, string birthDate, string mobilePhoneNo, string email, string idTypeDesc, string idNo)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"langFlag\": \"ZH\",\"data\":");
            sb.Append("{\"patientId\":\"" + patientId + "\",");
            sb.Append("\"patientName\":\"" + patientName + "\",");
            sb.Append("\"gender\":\"" + genderDesc + "\",");
            sb.Append("\"birthDate\":\"" + birthDate + "\",");
            sb.Append("\"mobilePhoneNo\":\"" + mobilePhoneNo + "\",");
            sb.Append("\"email\":\"" + email + "\",");
            sb.Append("\"idType\":\"" + idTypeDesc + "\",");
            sb.Append("\"idNo\":\"" + idNo + "\"}}");
            return sb.ToString();
        }



        #region 基础数据库之方法


        /// <summary>
        /// 返回一个客户的初始化JSON串
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="patientName"></param>
        /// <param name="gender"></param>
        /// <param name="genderDesc"></param>
        /// <param name="birthDate"></param>
        /// <param name="ageDesc"></param>
        /// <param name="bloodType"></param>
        /// <param name="bloodTypeDesc"></param>
        /// <param name="opMedRecordNo"></param>
        /// <param name="ipMedRecordNo"></param>
        /// <param name="medInsuranceNo"></param>
        /// <param name="cardType"></param>
        /// <param name="cardTypeDesc"></param>
        /// <param name="cardNo"></param>
        /// <param name="idType"></param>
        /// <param name="idTypeDesc"></param>
        /// <param name="idNo"></param>
        /// <param name="memberType"></param>
        /// <param name="memberTypeDesc"></param>
        /// <param name="mobilePhoneNo"></param>
        /// <param name="email"></param>
        /// <param name="address"></param>
        /// <param name="zipCode"></param>
        /// <returns></returns>        
        private string GetPatientJSON(string patientId, string patientName, string gender, string genderDesc, string birthDate, string ageDesc, string bloodType, string bloodTypeDesc, string opMedRecordNo, string ipMedRecordNo, string medInsuranceNo, string cardType, string cardTypeDesc, string cardNo, string idType, string idTypeDesc, string idNo, string memberType, string memberTypeDesc, string mobilePhoneNo, string email, string address, string zipCode)
        {
            // Builds the full create/update body: the same envelope with twenty-three string
            // fields, all quoted as strings, in parameter order.
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"langFlag\": \"ZH\",\"data\":");
            sb.Append("{\"patientId\":\"" + patientId + "\",");
            sb.Append("\"patientName\":\"" + patientName + "\",");
            sb.Append("\"gender\":\"" + gender + "\",");
            sb.Append("\"genderDesc\":\"" + genderDesc + "\",");
            sb.Append("\"birthDate\":\"" + birthDate + "\",");
            sb.Append("\"ageDesc\":\"" + ageDesc + "\",");
            sb.Append("\"bloodType\":\"" + bloodType + "\",");
            sb.Append("\"bloodTypeDesc\":\"" + bloodTypeDesc + "\",");
            sb.Append("\"opMedRecordNo\":\"" + opMedRecordNo + "\",");
            sb.Append("\"ipMedRecordNo\":\"" + ipMedRecordNo + "\",");
            sb.Append("\"medInsuranceNo\":\"" + medInsuranceNo + "\",");
            sb.Append("\"cardType\":\"" + cardType + "\",");
            sb.Append("\"cardTypeDesc\":\"" + cardTypeDesc + "\",");
            sb.Append("\"cardNo\":\"" + cardNo + "\",");
            sb.Append("\"idType\":\"" + idType + "\",");
            sb.Append("\"idTypeDesc\":\"" + idTypeDesc + "\",");
            sb.Append("\"idNo\":\"" + idNo + "\",");
            sb.Append("\"memberType\":\"" + memberType + "\",");
            sb.Append("\"memberTypeDesc\":\"" + memberTypeDesc + "\",");
            sb.Append("\"mobilePhoneNo\":\"" + mobilePhoneNo + "\",");
            sb.Append("\"email\":\"" + email + "\",");
            sb.Append("\"address\":\"" + address + "\",");
            sb.Append("\"zipCode\":\"" + zipCode + "\"}}");
            return sb.ToString();
        }


        /// <summary>
        /// 使用HTTP协议与服务器交互
        /// </summary>
        /// <param name="ServerPage">目标URL</param>
        /// <param name="strData">需要发送的数据</param>
        /// <returns>服务器返回的信息</returns>
        private string HttpConnectToServer(string ServerPage, string strData)
        {
            // ContentLength must be the byte count, not the character count; each Chinese
            // character in a name is three bytes in UTF-8.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(strData);

            //创建HttpWebRequest对象
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(ServerPage);

            //初始化HttpWebRequest对象
            webRequest.Method = "POST";
            webRequest.ContentLength = data.Length;
            webRequest.ContentType = "application/json";

            Stream requestStream = null;
            try
            {
                //获取请求流
                requestStream = webRequest.GetRequestStream();
            }
            catch (Exception)
            {
                // A failure to open the request stream returns null before any data is written.
                return null;
            }

            //向请求流写入数据
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();

            string responseStr = string.Empty;
            try
            {
                //创建HTTPWebResponse对象
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();

                //读取返回的数据
                StreamReader sr = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseStr = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception)
            {
                // GetResponse throws for non-success HTTP statuses as well as network errors, so
                // these also come back as null.
                return null;
            }

            // Removes the exact text {"d":null} wherever it appears, so a reply made only of it
            // becomes an empty string.
            return responseStr.Replace("{\"d\":null}", "");
        }

        /// <summary>
        /// 将json数据转DataTable
        /// </summary>
        /// <param name="strJson">json数据</param>
        /// <returns></returns>
        private DataTable JsonToDataTable(string strJson)
        {
            //获取表名
            Regex regexTable = new Regex("(?<={)[^:]+(?=:/[)", RegexOptions.IgnoreCase);
            // The table name is the text after a "{" up to the pattern that follows it; with no
            // match it is an empty string.
            string strTable = regexTable.Match(strJson).Value;

            DataTable dt = null;

            //获取数据
            //截取数据
            strJson = strJson.Substring(strJson.IndexOf("[") + 1);
            strJson = strJson.Substring(0, strJson.IndexOf("]"));
            // Each {...} inside that part becomes one row; nested braces are not supported.
            regexTable = new Regex("(?<={)[^}]+(?=})");
            MatchCollection mc = regexTable.Matches(strJson);
            for (int i = 0; i < mc.Count; i++)
            {
                string strRow = mc[i].Value;
                string[] strRows = strRow.Split(',');
                //创建表
                //创建行
                DataRow dr;
                // Columns come from the first row only, so a later row with more fields than the
                // first makes dr[j] throw.
                if (dt == null)
                {
                    dt = new DataTable();
                    dt.TableName = strTable;

                    #region 列
                    foreach (string str in strRows)
                    {
                        DataColumn dc = new DataColumn();
                        string[] strCell = str.Split(':');
                        // Column names are the raw text before the first colon, with any quotes
                        // and spaces kept.
                        dc.ColumnName = strCell[0].ToString();
                        dt.Columns.Add(dc);
                    }

                    dt.AcceptChanges();
                    #endregion
                }

                dr = dt.NewRow();
                for (int j = 0; j < strRows.Length; j++)
                {
                    // A cell keeps only the text between the first and second colon; full-width
                    // commas and colons become ASCII ones, and every "/" is removed.
                    dr[j] = strRows[j].Split(':')[1].Trim().Replace("，", ",").Replace("：", ":").Replace("/", "");
                }
                //将该行添加到DataTable中
                dt.Rows.Add(dr);
                dt.AcceptChanges();
            }
            // Null is returned when the array holds no {...} objects.
            return dt;
        }



        #endregion

        #region 最核心的XML报文生成

        ///获取结果信息-JSON
        private string GetCheckInfoJSON(ClinetCheckResultBE checkResults)
        {

            // Returns an empty string; checkResults is not read.
            return "";
        }

        ///获取结果信息-JSON
        private string GetJkzInfoJSON(List<TJ_REG_JKZBE> jkzResults)
        {
            // Returns an empty string; jkzResults is not read.
            return "";
            
        }




        #endregion

        #region  大区交换库
        /// <summary>
        /// 非健康证删除大区交换库数据
        /// </summary>
        /// <returns></returns>
        public string OutputPersonDelRegCom()
        {
            // Returns an empty string.
            return "";
        }
        /// <summary>
        /// 非健康证加项到大区交换库数据
        /// </summary>
        /// <returns></returns>
        public string OutputPersonAddRegCom()
        {
            // Returns an empty string.
            return "";
        }
        /// <summary>
        /// 将未成功上传的数据上传否则不予签发报告。
        /// </summary>
        /// <param name="send_ErrorBe"></param>
        /// <returns></returns>
        public string OutputErrorPersonRegCom(Interface_Send_ErrorBE send_ErrorBe)
        {
            // Returns an empty string; send_ErrorBe is not read.
            return "";
        }
        #endregion
        #endregion
    }


}
