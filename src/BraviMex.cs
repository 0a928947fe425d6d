/*
 * Exchanges client, registration, order and charge data between the physical-exam database and an
 * integration platform as pipe-delimited HL7 version 2.4 text posted to url. The sending methods
 * read Oracle tables and views, start each message with getHeadStr, append segments built as
 * string arrays and joined by Get7FormatStr, and post the text through
 * CommonAccess.WebApiHelper.HttpApiHL7. Most of them judge the reply by field 1 of its second
 * segment, where "AA" means accepted. Returned values are written back and read by later calls:
 * UpdateClinetMangerFromHis fills Kh_client and Kh_client_info for OutputPersonBaseInfo2, order
 * ids in tj_person_meal.applyid feed charges and order cancellation, and charge codes in
 * SF_CHECK_PAY_COM.INTERFACE_code feed charge cancellation. Most sending methods catch exceptions
 * and return the failure as text, logging it to a file through LogerHelper and to jb_log through
 * insertLotToDatBase; an empty return string means nothing failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CheckUpBE;
using System.Data;
using Websharp.Data;
using LogHelper;
using Common;
using System.ServiceModel;

namespace CheckUpInterFace
{
    /// <summary>
    /// Keeps the current client, registration and query inputs as settable properties, so a caller
    /// must fill the ones a method reads before calling it. That means Tj_regist with AddComIds or
    /// DelComIds, Ctype with ClinetName, Sfz or HisCardCode, or Kh_client with Kh_client_info. Each
    /// sending method creates its own OracleQueryBF. The only state carried from one call to the
    /// next lives in these properties and in the rows the methods write back.
    /// </summary>
    public class BraviMex : ICheckUp
    {
        #region 私有属性
        CheckUpBE.Kh_clientBE kh_client;//客户信息
        CheckUpBE.Kh_client_infoBE kh_client_info;//客户详细信息
        /// <summary>
        /// Backing field of Tj_regist. Some methods read it as tj_regist and others as Tj_regist,
        /// and both names reach the same object.
        /// </summary>
        private CheckUpBE.Tj_registBE tj_regist;//体检登记
        private List<CheckUpBE.Tj_check_itemBE> tj_check_items;//客户检查结果明细
        private List<CheckUpBE.Tj_ks_summaryBE> tj_ks_summarys;//科室小结
        private List<CheckUpBE.Tj_ks_sumary_detailBE> tj_ks_sumary_details;//科室小结明细
        private CheckUpBE.ClinetCheckResultBE client_check_result;//客户检查核算信息
        CheckUpBE.TJ_REG_JKZBE jkz_result;//客户健康证
     
        string interface_bus_code;//门诊对接接口编号
        string interface_return_code;//返回门诊结果代码
        string user_code;//登记操作工作代码
        string user_name;//登记操作工作姓名
        string oper_code;//收费操作工作代码
        string worker_name;//收费操作工作姓名
        string kh_mobile;//客户手机号
        string serverpage;
        #endregion
        #region 参数初始化的开关
        /// <summary>
        /// Both switches start true, and nothing here changes them. When isContactPlatForm is
        /// false, each method that checks it returns an empty string without sending. isCharge also
        /// gates OutChargeAfterReg, OutputAddComCharge and OutputDelComCharge. UpdateClient,
        /// ReOutputComCharge, ReOutputDelCharge, Charge and GetSFitemByComID send without checking
        /// either switch.
        /// </summary>
        bool isCharge = true;
        bool isContactPlatForm = true;
        /// <summary>
        /// Written into every MSH header right after the encoding characters. It is also the fourth
        /// component of PV1-19, after ccode, barcode and an empty component.
        /// </summary>
        string programName = "PEIS";
        string programID = "";

        /// <summary>
        /// Appended after the client code in PID-4 and used as the fourth component of FT1-2, so
        /// client codes carry the same suffix in both segment types.
        /// </summary>
        string yieWuXiTouBianMa = "PEIS";
        /// <summary>
        /// Used whole in PV1-3, PV1-6, OBR-17 and FT1-8. The shorter form below goes only into
        /// ORC-13.
        /// </summary>
        string keShiCodeAndName = "117^^^体检中心";
        string keShiCodeAndName2 = "117^体检中心";

        /// <summary>
        /// Read per instance from the PlatformUrl app setting, with a built-in fallback when the
        /// key is absent. Every HL7 send in this class posts to this value.
        /// </summary>
        string url = System.Configuration.ConfigurationManager.AppSettings["PlatformUrl"] ?? "http://192.168.100.215:8002/esb/runtime/route";//门诊对接web地址
        #endregion

        #region 属性公开
        /// <summary>
        /// Set by UpdateClinetMangerFromHis. It becomes false when the reply has exactly two
        /// segments and true after a PID segment was parsed. Early returns from that method leave
        /// it unchanged.
        /// </summary>
        public bool IsPersonExist { get; set; }
        public string HisID { get; set; }
        public Kh_clientBE Kh_client
        {
            get { return kh_client; }
            set { kh_client = value; }
        }
        public Kh_client_infoBE Kh_client_info { get { return kh_client_info; } set { kh_client_info = value; } }
        public Tj_registBE Tj_regist { get { return tj_regist; } set { tj_regist = value; } }
        public List<CheckUpBE.Tj_check_itemBE> Tj_check_items { get { return tj_check_items; } set { tj_check_items = value; } }
        public List<Tj_ks_summaryBE> Tj_ks_summarys { get { return tj_ks_summarys; } set { tj_ks_summarys = value; } }
        public List<Tj_ks_sumary_detailBE> Tj_ks_sumary_details { get { return tj_ks_sumary_details; } set { tj_ks_sumary_details = value; } }
        public ClinetCheckResultBE Client_check_result { get { return client_check_result; } set { client_check_result = value; } }
        public TJ_REG_JKZBE Jkz_result { get { return jkz_result; } set { jkz_result = value; } }
        public string Interface_bus_code { get { return interface_bus_code; } set { interface_bus_code = value; } }
        public string Interface_return_code { get { return interface_return_code; } set { interface_return_code = value; } }
        public string User_code { get { return user_code; } set { user_code = value; } }
        public string User_name { get { return user_name; } set { user_name = value; } }
        public string Oper_code { get { return oper_code; } set { oper_code = value; } }
        public string Worker_name { get { return worker_name; } set { worker_name = value; } }
        public string Kh_mobile { get { return kh_mobile; } set { kh_mobile = value; } }
        public string ServerPage { get { return serverpage; } set { serverpage = value; } }

        #endregion

        #region 输出个人基本信息
        public string OutputPersonBaseInfo()
        {
            return "";
        }
        #endregion

        #region 输出个人登记信息
        public string OutputPersonRegInfo()
        {
            return "";
        }
        #endregion

        #region 更新个人信息
        public string UpdatePersonInfo(ref string errString)
        {
            errString = "";
            return "";

        }
        #endregion

        public void InitBaseInfo() { }

        public void FreeInfo() { }

        #region 输出个人收费信息
        public string OutputPersonMoneyInfo(int table_Record_Id, int p_pay_kind_id, int p_PAY_TYPE_ID)
        {
            return "";
        }
        #endregion

        #region 输出个人检查结果
        public string OutputPersonCheckInfos() { return ""; }
        #endregion

        #region 输出检查核算总费用
        /// <summary>
        /// 输出检查核算总费用
        /// </summary>
        /// <returns></returns>
        public string OutputPersonCheckMainInfos()
        {
            return "";
        }
        #endregion
        #region 输出人员所有的体检登记信息
        /// <summary>
        /// 输出人员所有的体检登记信息
        /// </summary>
        /// <returns></returns>
        public string OutputPersonAllRegInfos() { return ""; }
        #endregion

        #region 输出体检结果（提供给 临床）
        /// <summary>
        /// 输出所有的检查结果
        /// </summary>
        /// <returns></returns>
        public string OutputPersonAllCheckInfos() { return ""; }
        #endregion

        #region 输出体检登记更新信息
        /// <summary>
        /// 输出登记更新信息
        /// </summary>
        /// <returns></returns>
        public string OutputPersonUpdateReginfo() { return ""; }
        #endregion

        #region 输出体检登记更新返回信息
        /// <summary>
        /// 输出工作流入口信息
        /// </summary>
        /// <returns></returns>
        public string OutputPersonUpdateReturnInfo() { return ""; }
        #endregion

        #region 插入接口表
        /// <summary>
        /// 把体检的信息插入到体检所的接口表中
        /// </summary>
        /// <param name="f_ApplyType">申请单类型 1、检验2、病理3检查</param>
        /// <param name="f_ApplyCode">申请单号</param>
        /// <param name="f_PhysicalNum">体检的reg_id</param>
        /// <param name="f_PatientName">姓名</param>
        /// <param name="f_Sex">性别</param>
        /// <param name="f_Age">年龄</param>
        /// <param name="f_FromDepartment">科室</param>
        /// <param name="f_FromDoctor">医生</param>
        /// <param name="f_ItemCode">项目号</param>
        /// <param name="f_ItemName">项目名称</param>
        /// <param name="f_CheckLocation">检查部位</param>
        /// <param name="f_Money">费用</param>
        /// <param name="f_DoDepartment">执行科室</param>
        /// <param name="f_SpecimenType">样本名称</param>
        /// <returns></returns>
        public string InsertInterface(int f_ApplyType, string f_ApplyCode, string f_PhysicalNum, string f_PatientName, string f_Sex, string f_Age, string f_FromDepartment, string f_FromDoctor, string f_ItemCode, string f_ItemName, string f_CheckLocation, decimal f_Money, string f_DoDepartment, string f_SpecimenType)
        {
            return "";
        }
        #endregion

        #region 删除门诊申请单信息 -- 
        /// <summary>
        /// 删除门诊申请单信息
        /// </summary>
        /// <param name="f_ApplyType">申请单类型 </param>
        /// <param name="f_ApplyCode">申请单号</param>
        /// <returns></returns>
        public string DeleteInterface(int f_ApplyType, string f_ApplyCode)
        {
            return "";
        }
        #endregion

        #region 生成给T900回传的检查数据的JSON字符串
        /// <summary>
        /// 生成给T900回传的检查数据的JSON字符串
        /// </summary>
        /// <param name="checkResults"></param>
        /// <returns></returns>
        private string GetCheckInfoJSON(CheckUpBE.ClinetCheckResultBE checkResults)
        {
            return "";
        }
        #endregion

        #region 生成给T900回传的健康证数据的JSON字符串
        /// <summary>
        /// 生成给T900回传的健康证数据的JSON字符串
        /// </summary>
        /// <param name="jkzResults"></param>
        /// <returns></returns>
        private string GetJkzInfoJSON(List<CheckUpBE.TJ_REG_JKZBE> jkzResults)
        {
            return "";
        }
        #endregion

        /// <summary>
        /// 输出团体错误信息
        /// </summary>
        /// <param name="send_ErrorBe">异常信息</param>
        /// <returns></returns>
        public string OutputErrorPersonRegCom(CheckUpBE.Interface_Send_ErrorBE send_ErrorBe)
        {
            return "";
        }

        /// <summary>
        /// 获得个人，团体序号
        /// </summary>
        /// <param name="errString"></param>
        /// <returns></returns>
        public string GetPersonCode(ref string errString)
        {
            return "";
        }
        /// <summary>
        /// In UpdateClinetMangerFromHis only "4" (id card plus name) and "1" (card code) add QRD
        /// query segments. Any other value sends the header alone.
        /// </summary>
        public string Ctype { set; get; }  //传过来的修改类型

        public string HisCardCode { set; get; }   //传过来的客户code

        public string ClinetName { set; get; }  //传过来的姓名

        /// <summary>
        /// UpdateClinetMangerFromHis reads this as query input and then overwrites it with
        /// component 5 of PID-3 from the reply. GetPID() also overwrites it with
        /// Kh_client_info.Identity_card.
        /// </summary>
        public string Sfz { set; get; }   //传过来的身份证

        public Tt_groupsBE tt_groups { get; set; }
        #region 住院科，发送分组信息
        public string SendGroupsManager()
        {
            return "";
        }

        /// <summary>
        /// 同步收费信息
        /// </summary>
        /// <param name="bill_code">收费code</param>
        /// <returns></returns>
        public string SendSFManager(string bill_code)
        {
            return "";
        }

        public string SendQuXiaoSFManger(string bill_code)
        {
            return "";
        }
        #endregion

        #region 得到7协议的头
        /// <summary>
        /// 得到7协议的头
        /// </summary>
        /// <param name="mesName">发送消息[:]事件代码</param>
        /// <param name="mesNumber">消息代码</param>
        /// <returns></returns>
        public string getHeadStr(string mesName, string mesNumber)
        {
            // Builds the MSH segment that starts every outgoing message. It ends in "\r", so the
            // next segment can be appended directly. For mesName "QRY_A19" and mesNumber "2001"
            // the result is MSH|^~\&|PEIS||ESB^2001||<time>||QRY^A19|<guid>|P|2.4|||NE|AL|||||,
            // with each underscore in mesName turned into the component separator. A new Guid per
            // call gives each message its own control id, and the time comes from the database
            // through getTime2.
            string dateTime = getTime2();
            string sendStr = "MSH|^~\\&";
            sendStr = sendStr + "|" + programName;
            sendStr = sendStr + "|";
            sendStr = sendStr + "|ESB^" + mesNumber;
            sendStr = sendStr + "|";
            sendStr = sendStr + "|" + dateTime;
            sendStr = sendStr + "|";
            sendStr = sendStr + "|" + mesName.Replace('_', '^');
            sendStr = sendStr + "|" + Guid.NewGuid().ToString();
            sendStr = sendStr + "|P|2.4";
            sendStr = sendStr + "|||NE|AL|||||\r";
            return sendStr;
        }
        /// <summary>
        /// 得到时间
        /// </summary>
        /// <returns></returns>
        public string getTime()
        {
            // Takes the timestamp from the database clock (sysdate) as 14 digits, so PV1-44, ORC-9
            // and FT2 times follow the server rather than this machine. Each call is a separate
            // query, and the FT2 builders make one call per fee line.
            OracleQueryBF Ofun = new OracleQueryBF();
            return Ofun.GetScalar("select to_char(sysdate,'yyyyMMddhh24miss') as currentDate from dual");
        }
        public string getTime2()
        {
            OracleQueryBF Ofun = new OracleQueryBF();
            // Asks for sysdate in the same 14-digit layout as getTime, with the mask in lowercase.
            // Only getHeadStr calls this one.
            return Ofun.GetScalar("select to_char(sysdate,'yyyymmddhh24miss') as currentDate from dual");
        }
        private string GetWork_His_Code(string workerID)
        {
            OracleQueryBF Ofun = new OracleQueryBF();
            // Returns jb_worker_lst.use_key for the worker. workerID is placed in the SQL
            // unquoted, so it must be numeric text.
            return Ofun.GetScalar("select use_key from jb_worker_lst where worker_id=" + workerID);
        }

        private string GetGroupName(int groupid)
        {
            OracleQueryBF Ofun = new OracleQueryBF();
            // Supplies PID-18 for GetPID(). GetPID skips this lookup for group id 7303, which is
            // the value UpdateClinetMangerFromHis assigns.
            return Ofun.GetScalar("select t.group_name from tt_groups t where t.group_id=" + groupid);
        }

        private int GetMarryID(string marry7)
        {
            int marryID;
            // Reads the first "^" component, the code Get7Marriage writes: "10" maps to 61, "90"
            // maps to 81, and anything else maps to 2. A value without "^" is read whole.
            string[] marrya = marry7.Split('^');
            switch (marrya[0].Trim())
            {
                case "10":
                    marryID = 61;
                    break;
                case "90":
                    marryID = 81;
                    break;

                default:
                    marryID = 2;
                    break;
            }
            return marryID;
        }
        private string Get7MinZu(int nationId)
        {
            OracleQueryBF Ofun = new OracleQueryBF();
            DataTable table = Ofun.GetTable("select nation_type_name, memo from kh_nation_type where NATION_TYPE_ID = " + nationId);
            string minzu = table.Rows[0]["memo"].ToString() + "^" + table.Rows[0]["nation_type_name"].ToString();
            return minzu;
        }

        private string Get7sex(int sexID)
        {
            string resultSex = "";
            switch (sexID)
            {
                case 1:
                    resultSex = "1^男";
                    break;
                case 2:
                    resultSex = "2^女";
                    break;
                case 3:
                    resultSex = "9^未说明";
                    break;
            }
            return resultSex;
        }

        private string Get7Marriage(int marriageTypeID)
        {
            string resultMarriage = "";
            switch (marriageTypeID)
            {
                case 2:
                    resultMarriage = "20^已婚";
                    break;
                case 61:
                    resultMarriage = "10^未婚";
                    break;
                case 81:
                    resultMarriage = "90^未知";
                    break;
            }
            return resultMarriage;
        }

        private bool IsCheckIN(string reg_id)
        {
            string strSql = "select t.tj_check_in_id from tj_check_in t where t.reg_id=" + reg_id;
            OracleQueryBF OBF = new OracleQueryBF();
            DataTable dtb = OBF.GetTable(strSql);
            if (dtb.Rows.Count > 0) //签到了
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 由当前客户对象生成PID段
        /// </summary>
        /// <returns></returns>
        private string GetPID()
        {
            // Builds PID from the in-memory Kh_client and Kh_client_info rather than from the
            // database, so both must be set before OutputPersonBaseInfo2 calls this;
            // UpdateClinetMangerFromHis sets them. It also overwrites Sfz with the id card number.
            // Compared with GetPIDSegment, PID-2 stays empty, PID-3 carries no outpatient number,
            // and PID-18 holds the group name instead of gongZuoDanWei.
            Sfz = Kh_client_info.Identity_card;
            OracleQueryBF oraFun = new OracleQueryBF();
            string workerHisCode = GetWork_His_Code(Kh_client.Modify_by.ToString());
            string clientName = Kh_client.Name;
            string sex = Get7sex(Kh_client.Sex_id);
            string birthday = Kh_client.Birthday.ToString("yyyyMMddHHmmss");
            string groupName = "";
            if (Kh_client_info.Group_id != 7303)
            {
                groupName = GetGroupName(Kh_client_info.Group_id);
            }
            string country = oraFun.GetScalar(" select t.country_type_name from kh_country_type t where t.country_type_id=" + Kh_client_info.Country_type_id);
            string minZu = Get7MinZu(Kh_client_info.Nation_type_id);
            string zhiYe = Kh_client.ZhiYe;
            string mobile = Kh_client.Mobile_code;
            string address = Kh_client_info.Address;
            string marriage = Get7Marriage(Kh_client_info.Marriage_type_id);
            // Four carets and then the id card, so the id card is component 5 and component 1 is
            // empty. UpdateClinetMangerFromHis reads these same positions from replies.
            string patientIds = "^^^^" + Sfz;
            string ccode = kh_client.Ccode;

            // The 29 slots give PID-0 through PID-28. Slot n becomes field n because slot 0 holds
            // the segment name, and unset slots stay null and become empty fields in
            // Get7FormatStr.
            string[] pidSegment = new string[29];
            pidSegment[0] = "PID";
            pidSegment[1] = "1";
            pidSegment[3] = patientIds;
            pidSegment[4] = ccode + "^" + yieWuXiTouBianMa;
            pidSegment[5] = clientName + "^";
            pidSegment[7] = birthday;
            pidSegment[8] = sex;
            pidSegment[11] = address;
            pidSegment[13] = mobile;
            pidSegment[16] = marriage;
            pidSegment[17] = zhiYe;
            pidSegment[18] = groupName;
            pidSegment[22] = minZu;
            pidSegment[28] = country;
            return Get7FormatStr(pidSegment);
        }

        /// <summary>
        /// 由客户id生成PID段
        /// </summary>
        /// <param name="cid"></param>
        /// <returns></returns>
        private string GetPID(int cid)
        {
            // Builds a database-driven PID with 37 slots, used for registration, orders, charges
            // and cancellations. It differs from the 29-slot update form only by trailing empty
            // fields, since GetPIDSegment fills both only up to slot 28.
            return GetPIDSegment(cid, 37);
        }

        /// <summary>
        /// 修改客户信息时的PID段
        /// </summary>
        /// <param name="cid"></param>
        /// <returns></returns>
        private string GetPIDForUpdate(int cid)
        {
            // Same fields as GetPID(int) but with 29 slots, so the segment ends right after PID-28
            // with no trailing empty fields. UpdateClient sends this form.
            return GetPIDSegment(cid, 29);
        }

        private string GetPIDSegment(int cid, int segmentLength)
        {
            OracleQueryBF oraFun = new OracleQueryBF();
            // Reads one V_ClientInfo_LW row. The birthday comes back as yyyymmdd plus six zeros,
            // which matches the 14-digit layout GetPID() sends and the reply parser expects: 1 May
            // 1990 becomes 19900501000000. The aliases are the names read below through dr[...],
            // so renaming one in the SQL breaks the matching lookup.
            string strSql = "select  zhiye 职业, gongzuodanwei 工作单位, hisid 全局id, cid, ccode 客户编号, name 姓名, to_char(birthday,'yyyymmdd')|| '000000' 生日, mobile 手机,sex_id, sex_name 性别, marriage_type_id ,identity_card 身份证,group_id,group_name 团体名称，client_class_id, nation_type_id, nation_type_name 民族,country_type_id, country_type_name 国家,address 地址 ,outpatientno from V_ClientInfo_LW  where cid=" + cid;
            DataTable dt = oraFun.GetTable(strSql);
            // A cid with no view row leaves the table empty, and Rows[0] throws.
            DataRow dr = dt.Rows[0];
            string outPatientNo = dr["outpatientno"].ToString();
            string identityCard = dr["身份证"].ToString();
            string clientName = dr["姓名"].ToString();
            string sex = Get7sex(Convert.ToInt32(dr["sex_id"]));
            string birthday = dr["生日"].ToString();
            string gongZuoDanWei = dr["工作单位"].ToString();
            string country = dr["国家"].ToString();
            string minZu = Get7MinZu(Convert.ToInt32(dr["nation_type_id"]));
            string zhiYe = dr["职业"].ToString();
            string mobile = dr["手机"].ToString();
            string address = dr["地址"].ToString();
            string marriage = Get7Marriage(Convert.ToInt32(dr["marriage_type_id"]));
            // Builds PID-3 as outPatientNo^^^^identityCard, so "O1" and "X9" give "O1^^^^X9". The
            // reply parser reads component 1 as menZhenHao and component 5 as the id card.
            string patientIds = outPatientNo + "^^^^" + identityCard;
            string ccode = dr["客户编号"].ToString();
            string hisId = dr["全局id"].ToString();

            // segmentLength must be at least 29 because slot 28 is always written. The values
            // passed are 37 and 29.
            string[] pidSegment = new string[segmentLength];
            pidSegment[0] = "PID";
            pidSegment[1] = "1";
            pidSegment[2] = hisId;
            pidSegment[3] = patientIds;
            pidSegment[4] = ccode + "^" + yieWuXiTouBianMa;
            pidSegment[5] = clientName + "^";
            pidSegment[7] = birthday;
            pidSegment[8] = sex;
            pidSegment[11] = address;
            pidSegment[13] = mobile;
            pidSegment[16] = marriage;
            pidSegment[17] = zhiYe;
            pidSegment[18] = gongZuoDanWei;
            pidSegment[22] = minZu;
            pidSegment[28] = country;
            return Get7FormatStr(pidSegment);
        }

        /// <summary>
        /// 生成PV1段
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="regID"></param>
        /// <returns></returns>
        private string GetPV(int cid, int regID)
        {
            OracleQueryBF oraFun = new OracleQueryBF();
            // Selects the registration by regID and joins it to its meal and client. The inner
            // joins mean a registration without a matching tc_meal or kh_client row returns no
            // rows, and Rows[0] throws.
            DataTable dt = oraFun.GetTable("select a.reg_id,a.emp_nature,a.REG_GROUP_BATCH,a.REG_GROUP_NAME, a.barcode,a.reg_group_code,a.meal_id ,b.meal_name  ,c.ccode from tj_regist a, tc_meal b, kh_client c where  a.cid = c.cid and a.meal_id = b.meal_id  and reg_id =" + regID);
            string ccode = dt.Rows[0]["ccode"].ToString();
            string barcode = dt.Rows[0]["barcode"].ToString();
            int mealID = Convert.ToInt32(dt.Rows[0]["meal_id"]);
            string mealName = dt.Rows[0]["meal_name"].ToString().Trim();
            string groupBatch = dt.Rows[0]["REG_GROUP_BATCH"].ToString().Trim();
            string groupName = dt.Rows[0]["REG_GROUP_NAME"].ToString().Trim();
            string visitType = "";
            string groupInfo = "";
            // An empty REG_GROUP_BATCH gives visit type 1 and an empty PV1-46. Otherwise PV1-46
            // becomes batch^group^^ and the type is 2. For an empty batch and meal 12 named M,
            // PV1-47 is "1^12^M".
            if (groupBatch == "")
            {
                visitType += "1";
            }
            else
            {
                groupInfo = groupBatch + "^" + groupName + "^^";
                visitType += "2";
            }
            visitType = visitType + "^" + mealID.ToString() + "^" + mealName;

            string[] pvSegment = new string[52];
            pvSegment[0] = "PV1";
            pvSegment[1] = "1";
            pvSegment[2] = "H";
            pvSegment[3] = keShiCodeAndName;
            pvSegment[6] = keShiCodeAndName;
            pvSegment[19] = ccode + "^" + barcode + "^^" + programName;
            pvSegment[44] = getTime();
            pvSegment[46] = groupInfo;
            pvSegment[47] = visitType;
            // The leading "\r" lets GetPID(...) + GetPV(...) form PID and PV1 as separate segments
            // without an extra separator from the caller.
            return "\r" + Get7FormatStr(pvSegment);
        }

        /// <summary>
        /// 收费时使用的PV1段
        /// </summary>
        /// <param name="cid"></param>
        /// <param name="regID"></param>
        /// <returns></returns>
        private string GetPVForCharge(int cid, int regID)
        {
            OracleQueryBF oraFun = new OracleQueryBF();
            // Same query as GetPV, but PV1-47 always starts with 1 and PV1-46 is always empty,
            // whatever REG_GROUP_BATCH holds. OutputAddComCharge builds its charge messages with
            // this form.
            DataTable dt = oraFun.GetTable("select a.reg_id,a.emp_nature,a.REG_GROUP_BATCH,a.REG_GROUP_NAME, a.barcode,a.reg_group_code,a.meal_id ,b.meal_name  ,c.ccode from tj_regist a, tc_meal b, kh_client c where  a.cid = c.cid and a.meal_id = b.meal_id  and reg_id =" + regID);
            string ccode = dt.Rows[0]["ccode"].ToString();
            string barcode = dt.Rows[0]["barcode"].ToString();
            int mealID = Convert.ToInt32(dt.Rows[0]["meal_id"]);
            string mealName = dt.Rows[0]["meal_name"].ToString().Trim();
            string visitType = "1";
            string groupInfo = "";
            visitType = visitType + "^" + mealID.ToString() + "^" + mealName;

            string[] pvSegment = new string[52];
            pvSegment[0] = "PV1";
            pvSegment[1] = "1";
            pvSegment[2] = "H";
            pvSegment[3] = keShiCodeAndName;
            pvSegment[6] = keShiCodeAndName;
            pvSegment[19] = ccode + "^" + barcode + "^^" + programName;
            pvSegment[44] = getTime();
            pvSegment[46] = groupInfo;
            pvSegment[47] = visitType;
            return "\r" + Get7FormatStr(pvSegment);
        }

        /// <summary>
        /// 把字段数组用|连接成段
        /// </summary>
        /// <param name="strArr"></param>
        /// <returns></returns>
        public string Get7FormatStr(string[] strArr)
        {
            // Joins the slots with '|' and writes null slots as empty fields, so an array of
            // length n always yields n-1 separators. For {"PID","1",null,"x"} the result is
            // "PID|1||x". No "\r" is added, so callers place segment separators themselves.
            string segment = "";
            for (int i = 0; i < strArr.Length; i++)
            {
                if (i != 0)
                {
                    segment += "|";
                }
                if (strArr[i] != null)
                {
                    segment += strArr[i];
                }
            }
            return segment;
        }

        /// <summary>
        /// 取返回消息第二段中的值
        /// </summary>
        public string getValue(string strResult, int place, int smallPlace)
        {
            // Reads component smallPlace of field place in the second segment, the one callers
            // test for "AA". For "MSH|...\rMSA|AA|c|a^b^d" with place 3 and smallPlace 1 it
            // returns "b". Indexes are zero-based after splitting, index 0 of the fields is the
            // segment name, and any missing segment, field or component throws
            // IndexOutOfRangeException.
            string[] segments = strResult.Split('\r');
            string[] fields = segments[1].Split('|');
            string fieldStr = fields[place];
            string[] components = fieldStr.Split('^');
            string value = components[smallPlace];
            return value;
        }

        /// <summary>
        /// 取返回消息中指定段的值
        /// </summary>
        public string getValue(string strResult, string segmentName, int place, int smallPlace)
        {
            // Scans for the first segment whose first three characters equal segmentName and reads
            // from it the same way as the overload above. It returns an empty string when no
            // segment matches. Every segment checked before a match must be at least three
            // characters long, or Substring throws.
            string[] segments = strResult.Split('\r');
            foreach (string segStr in segments)
            {
                if (segStr.Substring(0, 3) == segmentName)
                {
                    string[] fields = segStr.Split('|');
                    string fieldStr = fields[place];
                    string[] components = fieldStr.Split('^');
                    string value = components[smallPlace];
                    return value;
                }
            }
            return "";
        }

        public string getReturnMessage(string sendStr, string strResult, string messageName)
        {
            // Flags only a reply with no "\r" at all: it logs that reply to jb_log and the file
            // and returns it as text. Any multi-segment reply passes, whatever its result code.
            string[] segments = strResult.Split('\r');
            if (segments.Length == 1)
            {
                insertLotToDatBase("访问平台" + messageName + "失败！发送消息 \r\n" + sendStr + "返回消息" + strResult);
                LogHelper.LogerHelper.DebugLog("\r\n平台" + messageName + "失败，返回消息+ " + strResult + "\r\n" + sendStr);
                return "平台" + messageName + "失败AE！返回消息" + strResult;
            }
            return "";
        }

        public string getReturnMessage2(string sendStr, string strResult, string messageName)
        {
            // Accepts only when field 1 of the second segment is "AA". A reply without "\r" makes
            // segments[1] throw, and the calling methods report that through their catch blocks.
            // Any other code is logged together with the sent message and returned as error text.
            string[] segments = strResult.Split('\r');
            string msaSegment = segments[1];
            string[] fields = msaSegment.Split('|');
            string resultCode = fields[1].Trim();
            if (resultCode != "AA")
            {
                insertLotToDatBase("访问平台" + messageName + "失败！发送消息 \r\n" + sendStr + "\r\n返回消息" + strResult);
                LogHelper.LogerHelper.DebugLog("\r\n平台" + messageName + "失败，返回消息+ " + strResult + "\r\n" + sendStr);
                return "访问平台" + messageName + "失败！返回消息" + strResult;
            }
            return "";
        }

        public string getReturnMessage3(string sendStr, string strResult, string messageName)
        {
            // Works like getReturnMessage2, but a single-segment reply is judged by its own field
            // 1. For a reply that is only an MSH segment, field 1 is the encoding characters ^~\&
            // rather than "AA", so it is reported as a failure without throwing.
            string[] segments = strResult.Split('\r');
            string msaSegment = "";
            if (segments.Length == 1)
            {
                msaSegment = segments[0];
            }
            else
            {
                msaSegment = segments[1];
            }
            string[] fields = msaSegment.Split('|');
            string resultCode = fields[1].Trim();
            if (resultCode != "AA")
            {
                insertLotToDatBase("访问平台" + messageName + "失败！发送消息 \r\n" + sendStr + "返回消息" + strResult);
                LogHelper.LogerHelper.DebugLog("\r\n平台" + messageName + "失败，返回消息+ " + strResult + "\r\n" + sendStr);
                return "访问平台" + messageName + "失败！返回消息" + strResult;
            }
            return "";
        }

        private static string ToSqlText(string value)
        {
            // Doubles single quotes for values placed inside quoted SQL literals and turns null
            // into an empty string, so a'b becomes a''b.
            return value == null ? "" : value.Replace("'", "''");
        }

        private static string ToIdList(string ids)
        {
            // Normalises a comma list for SQL IN clauses. Empty entries are dropped and each entry
            // is parsed as an int, so "12, 7,," becomes "12,7". A non-numeric entry throws
            // FormatException. Null or an all-empty list gives an empty string.
            return string.Join(",", (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Convert.ToInt32(s.Trim()).ToString())
                .ToArray());
        }

        #endregion

        #region 向HIS验证用户有效性
        /// <summary>
        /// 向HIS验证用户有效性 
        /// </summary>
        /// <returns></returns>
        public string UpdateClinetMangerFromHis()
        {

            // Queries the platform for an existing patient. On a hit, it replaces Kh_client,
            // Kh_client_info and Sfz with values parsed from the reply's PID segment and sets
            // IsPersonExist. Ctype chooses the query keys. Only the send is inside the try, so a
            // reply with too few fields or components throws to the caller.
            if (!isContactPlatForm)
                return "";
            else
            {
                string update_Ctype = Ctype;
                string hisCardCodeStr = "";
                if (!string.IsNullOrEmpty(HisCardCode))
                {
                    hisCardCodeStr = HisCardCode.Trim();
                }
                string queryName = (ClinetName ?? "").Trim();
                string querySFZ = (Sfz ?? "").Trim();
                LogHelper.LogerHelper.DebugLog("1001查询开始：姓名" + queryName + "身份证" + Sfz);
                // The check uses the untrimmed properties. A whitespace-only name or id card
                // therefore passes and is sent as an empty QRD value after trimming.
                if (update_Ctype == "4" && (string.IsNullOrEmpty(ClinetName) || string.IsNullOrEmpty(Sfz)))//ctype类型=4（获取3号线条码后的姓名，身份证的查询方式）（2为3号线条码，1为体检卡号，3为一号线方式,4姓名，身份证号）
                {
                    LogHelper.LogerHelper.DebugLog("查询客户信息，需要填写身份证和姓名! 姓名" + queryName + "身份证" + Sfz);
                    return "查询客户信息，需要填写身份证和姓名!请确认后再查询！";
                }
                string queryStr = getHeadStr("QRY_A19", "2001");
                if (update_Ctype == "4")
                {
                    // For type 4, two QRD segments carry the id card and the name, each ending in
                    // "\r". Type 1 instead sends the card code after the OP prefix, and only when
                    // HisCardCode is not empty.
                    queryStr = queryStr + "QRD||||ID^" + querySFZ + "\r";
                    queryStr = queryStr + "QRD||||NM^" + queryName + "\r";
                }
                if (update_Ctype == "1" && !string.IsNullOrEmpty(HisCardCode))//体检卡号
                {
                    queryStr = queryStr + "QRD||||OP^" + hisCardCodeStr + "\r";//查询消息段
                }
                string queryHisRetrunResult = "";
                try
                {
                    LogHelper.LogerHelper.DebugLog("\r\n 访问平台查询客户发送信息\r\n" + queryStr);
                    queryHisRetrunResult = CommonAccess.WebApiHelper.HttpApiHL7(url, queryStr);
                    LogHelper.LogerHelper.DebugLog("\r\n访问平台查询客户返回信息\r\n" + queryHisRetrunResult);
                }
                catch (Exception e)
                {
                    insertLotToDatBase("访问平台查询客户信息失败！发送信息" + queryStr + "\r\n 异常信息" + e.Message);
                    LogerHelper.ExcepLog("\r\n访问平台查询客户信息失败\r\n" + e.StackTrace + "\r\n" + queryStr, e);
                    return "访问平台查询客户信息失败！" + e.Message;
                }

                string[] strResults = queryHisRetrunResult.Split('\r');
                // One segment is returned as text. Two segments (header and result only) mean no
                // matching patient. Three or more mean the third segment is parsed as PID. No
                // branch checks the result code itself.
                if (strResults.Count() == 1)
                {
                    return "访问平台查询客户信息返回！" + queryHisRetrunResult;
                }
                else if (strResults.Count() == 2)
                {
                    LogerHelper.DebugLog("*********************1001-1 queryHisRetrunResult");
                    IsPersonExist = false;
                    return "";
                }
                else
                {
                    // Field indexes mirror GetPIDSegment: 2 hisId, 3 menZhenHao and id card, 5
                    // name, 7 birthday, 8 sex, 11 address, 13 mobile, 16 marriage, 17 zhiye, 18
                    // gongZuoDanWei, 22 minZu, 28 country.
                    string[] segPIDResult = strResults[2].Split('|');

                    // 读取民族
                    string mingZuStr = segPIDResult[22].Trim();
                    string[] aryMingZu = mingZuStr.Trim().Split('^');
                    // Only the first component is used. It is the memo code Get7MinZu writes, and
                    // it is matched against kh_nation_type.memo below.
                    string minZuName = aryMingZu[0].Trim();
                    // 读取国籍
                    string country = segPIDResult[28].Trim();
                    // 其他字段
                    string mobile_code = segPIDResult[13].Trim();

                    string address = segPIDResult[11].Trim();
                    string[] aryZhiye = segPIDResult[17].Trim().Split('^');
                    // Takes component 2 of PID-17, so that field must contain a '^' or this index
                    // throws. GetPIDSegment sends zhiYe as a single value.
                    string zhiye = aryZhiye[1].Trim();
                    string gongZuoDanWei = segPIDResult[18].Trim();
                    // Requires exactly 14 digits, the layout GetPID and GetPIDSegment send. A
                    // shorter value such as yyyyMMdd makes ParseExact throw FormatException.
                    DateTime birthday = DateTime.ParseExact(segPIDResult[7].Trim(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                    string[] aryClientsex = segPIDResult[8].Trim().Split('^');
                    int sex_id = Convert.ToInt32(aryClientsex[0]); // 性别
                    // Code 9 from Get7sex maps back to sex id 3. Codes 1 and 2 pass through
                    // unchanged, and a non-numeric code throws in Convert.ToInt32.
                    if (sex_id == 9)
                    {
                        sex_id = 3;
                    }
                    string[] manzhen = segPIDResult[3].Split('^');
                    LogerHelper.DebugLog("manyCode :" + manzhen);
                    string menZhenHao = manzhen[0].Trim(); //门诊号
                    LogerHelper.DebugLog("menZhenHao :" + menZhenHao);

                    // After a hit, Sfz holds the platform's id card value rather than the one
                    // typed in.
                    Sfz = manzhen[4].Trim();// 身份证号

                    string[] aryName = segPIDResult[5].Split('^');
                    queryName = aryName[0].Trim();//姓名

                    string hisId = segPIDResult[2];
                    OracleQueryBF oF = new OracleQueryBF();

                    int clien_use_state_id = Convert.ToInt32(oF.GetScalar("select client_use_state_id from kh_client_use_state where client_use_state_name='使用'"));

                    int marry_type_id = GetMarryID(segPIDResult[16].Trim());

                    int nationid;//民族
                    // A memo or country name with no match falls back to the ids of the rows named
                    // 汉族 and 中国 rather than failing.
                    DataTable table = oF.GetTable("select nation_type_id from kh_nation_type where memo='" + ToSqlText(minZuName) + "'");
                    if (table.Rows.Count > 0)
                        nationid = Convert.ToInt32(table.Rows[0][0].ToString());
                    else
                        nationid = Convert.ToInt32(oF.GetScalar("select nation_type_id from kh_nation_type where nation_type_name='汉族'"));

                    table = oF.GetTable("select country_type_id from kh_country_type where country_type_name='" + ToSqlText(country) + "'");
                    int countryid;  //国家
                    if (table.Rows.Count > 0)
                        countryid = Convert.ToInt32(table.Rows[0][0].ToString());
                    else
                        countryid = Convert.ToInt32(oF.GetScalar("select country_type_id from kh_country_type where country_type_name='中国'"));

                    // Kh_client is replaced by this fresh object, and Cid and Ccode are not set
                    // here. OutputPersonBaseInfo2 writes back by kh_client.Cid and GetPID() sends
                    // Ccode, so a caller must supply both before that call.
                    Kh_clientBE k = new Kh_clientBE();
                    Kh_client_infoBE ki = new Kh_client_infoBE();

                    k.Client_class_id = 1;// 是否贵宾用户

                    k.Client_use_state_id = 1; //客户使用状态

                    k.Create_by = 5;
                    k.Modify_by = 5;

                    k.Name = queryName;
                    k.Sex_id = sex_id;
                    k.Birthday = birthday;
                    k.Mobile_code = mobile_code;

                    k.Outpatientno = menZhenHao;
                    LogerHelper.DebugLog("********************给bean的门诊号赋值 " + menZhenHao);

                    ki.Identity_card = Sfz;
                    ki.Address = address;
                    ki.Country_type_id = countryid;
                    ki.Nation_type_id = nationid;
                    ki.Marriage_type_id = marry_type_id;
                    // 7303 is the group id GetPID() skips in its group-name lookup, so a client
                    // built here sends an empty PID-18.
                    ki.Group_id = 7303; //页面传值

                    k.HisID = hisId;
                    k.ZhiYe = zhiye;
                    k.GongZuoDanWei = gongZuoDanWei;
                    k.Mobile_code = mobile_code;

                    Kh_client = k;
                    Kh_client_info = ki;
                    IsPersonExist = true;
                    return "";
                }
            }

        }
        #endregion

        #region 向HIS发送客户开户信息
        public string OutputPersonBaseInfo2()
        {
            LogerHelper.DebugLog("\r\n  **************************  2002平台开户开始");
            // Registers the in-memory client as ADT^A04 with code 2002, carrying only MSH and
            // GetPID(). On "AA" it stores the returned ids on kh_client and in its kh_client row.
            // A single-segment reply is returned as text without a jb_log row. Any other result
            // code is logged and returned.
            if (!isContactPlatForm)
                return "";
            else
            {
                string sendStr = getHeadStr("ADT_A04", "2002");
                sendStr += GetPID();
                string stringHisResult = "";

                try
                {
                    LogerHelper.DebugLog("\r\n" + sendStr);
                    stringHisResult = CommonAccess.WebApiHelper.HttpApiHL7(url, sendStr);
                    LogerHelper.DebugLog("\r\n" + stringHisResult);
                    string[] strResultArr = stringHisResult.Split('\r');
                    if (strResultArr.Length == 1)
                    {
                        return "访问平台注册返回:" + stringHisResult;
                    }
                    else
                    {
                        string strResultMsa = strResultArr[1];
                        string[] segmentArra = strResultMsa.Split('|');
                        string strResultCode = segmentArra[1].Trim();
                        if (strResultCode != "AA")
                        {
                            insertLotToDatBase("访问平台注册失败AE！发送信息" + sendStr + "\r\n 返回消息" + stringHisResult);
                            LogerHelper.DebugLog("\r\n平台客户注册失败AE，返回消息+ " + stringHisResult + "\r\n" + sendStr);
                            return "访问平台体检客户注册失败！返回消息" + stringHisResult;
                        }
                        else
                        {
                            // Both ids come from field 3 of the second segment. For
                            // "MSA|AA|c|a^h^b^o", hisId is h and outPatientNo is o. A field with
                            // fewer than four components throws, and the catch below reports it.
                            string hisId = getValue(stringHisResult, 3, 1).Trim();
                            string outPatientNo = getValue(stringHisResult, 3, 3).Trim();//门诊号
                            kh_client.HisID = hisId;
                            // Also writes ZhiYe and GongZuoDanWei from the in-memory client, each
                            // passed through ToSqlText. The row is chosen by kh_client.Cid.
                            new OracleQueryBF().execSql(@"update kh_client set HISID = '" + ToSqlText(hisId) + "', outpatientno = '" + ToSqlText(outPatientNo) + "', zhiye = '" + ToSqlText(kh_client.ZhiYe) + "', gongzuodanwei = '" + ToSqlText(kh_client.GongZuoDanWei) + "' where cid =  " + kh_client.Cid);
                        }
                    }
                }
                catch (Exception e)
                {
                    insertLotToDatBase("访问平台客户注册异常！发送信息" + sendStr + "\r\n 返回信息:" + stringHisResult + "\r\n" + e.StackTrace + e.ToString() + "\r\n" + e.ToString());
                    LogerHelper.ExcepLog("\r\n访问平台客户注册异常ex\r\n" + e.StackTrace + e.ToString() + "\r\n" + sendStr, e);
                    return "访问平台客户注册异常！" + e.Message;
                }
                return "";
            }
        }
        #endregion
        #region 发送体检登记信息
        public string SendClinetManager(string cid, string reg_id)
        {
            // Sends the registration as ADT^A04 with code 2045, built from database copies of the
            // client and visit (GetPID(int) then GetPV). On "AA" it stores the returned value in
            // tj_regist.emp_nature. Ids are parsed and segments built before the try, so a
            // non-numeric id or a missing row throws to the caller.
            if (!isContactPlatForm)
                return "";
            else
            {
                LogerHelper.DebugLog("\r\n 发送体检登记信息开始");
                int reg_id2 = Convert.ToInt32(reg_id);
                string sendStr1 = getHeadStr("ADT_A04", "2045");
                string sendStr = GetPID(Convert.ToInt32(cid)) + GetPV(Convert.ToInt32(cid), reg_id2);
                sendStr1 += sendStr;
                string stringResult = "";

                try
                {
                    LogerHelper.DebugLog("\r\n  发送登记信息：" + sendStr1);
                    stringResult = CommonAccess.WebApiHelper.HttpApiHL7(url, sendStr1);
                    LogerHelper.DebugLog("\r\n  登记返回：" + stringResult);
                    string[] strResultArr = stringResult.Split('\r');
                    // The short-circuit keeps strResultArr[1] from being read when the reply has
                    // one segment. Both that case and a non-AA code are logged and returned.
                    if (strResultArr.Length == 1 || strResultArr[1].Split('|')[1].Trim() != "AA")//异常了
                    {
                        insertLotToDatBase("访问平台登记失败AE！发送信息" + sendStr1 + "\r\n 返回消息" + stringResult);
                        LogerHelper.DebugLog("\r\n平台体检登记失败AE，返回消息+ " + stringResult + "\r\n" + sendStr1);
                        return "平台体检登记失败AE！返回消息" + stringResult;
                    }
                    else
                    {
                        string strResultMsa = strResultArr[1];
                        LogerHelper.DebugLog("\r\n 段1" + strResultArr[1]);
                        string[] segmentArra = strResultMsa.Split('|');
                        LogerHelper.DebugLog("\r\n 值0" + segmentArra[0]);
                        // Component 2 of field 3 of the reply's second segment is stored as
                        // tj_regist.emp_nature. Only an AA reply reaches this step.
                        string empNatureID = getValue(stringResult, 3, 2);//患者就诊ID
                        new OracleQueryBF().execSql(@"update tj_regist t set t.emp_nature = '" + ToSqlText(empNatureID) + "' where t.reg_id = " + reg_id2);
                        LogerHelper.DebugLog("************* pvid " + empNatureID);
                    }
                }
                catch (Exception e)
                {
                    insertLotToDatBase("访问平台体检登记异常！发送信息\r\n" + sendStr1 + "\r\n 返回信息" + stringResult + "\r\n" + e.StackTrace + e.ToString());
                    LogerHelper.ExcepLog("\r\n发送体检登记到平台异常\r\n" + e.StackTrace + "\r\n" + sendStr1, e);
                    LogerHelper.DebugLog("\r\n " + e.ToString());
                    return "\r\n发送体检登记到平台异常！" + e.Message + "返回信息：" + stringResult;
                }
                return "";
            }
        }
        #endregion

        #region 新增加的项目处理
        public string OutputPersonAddRegCom()
        {
            // Sends one order per combination in Tj_regist.AddComIds and stores each returned id
            // in tj_person_meal.APPLYID. Items whose request type is 检验申请单 go as OML^O21 (4001)
            // and items of type 检查申请单 as ORM^O01 (5001). The first failed reply stops the loop and
            // is returned, so combinations already sent keep their ids and later ones are not
            // sent.
            if (!isContactPlatForm)
                return "";
            else
            {
                LogerHelper.DebugLog("\r\n *********************发送lis，pacs申请单开始");
                int reg_id = Tj_regist.Reg_id;
                //签到
                if (!IsCheckIN(reg_id.ToString()))
                {
                    return "";
                }

                // The comparison is with "" exactly. A value made only of commas passes here, and
                // the empty test in the loop then skips every entry.
                if (Tj_regist.AddComIds == "")
                {
                    return "";
                }
                OracleQueryBF oraFun = new OracleQueryBF();
                try
                {
                    int cidL = oraFun.GetInt(@"select r.cid from  tj_regist r  where r.reg_id=" + reg_id);

                    // PID and PV1 are built once and shared by every order in this call, so all of
                    // them carry the same PV1-44 time.
                    string pidAndPV1 = GetPID(cidL) + GetPV(cidL, reg_id);

                    string[] addcomarr = Tj_regist.AddComIds.Split(',');

                    foreach (string comId in addcomarr)
                    {
                        if (comId != "")
                        {
                            int comIdValue = Convert.ToInt32(comId);
                            // In this query the com_code column is tc_com.key and bw_code is
                            // tc_com.com_code. A combination with no key, or whose item type is
                            // neither request type, returns no row and is skipped.
                            DataTable dtt = new OracleQueryBF().GetTable("select i.item_id as ksnameid,i.item_name as ksname,l.memo as ks_code,i.memo as ks_address,i.pro_name as request_Type  ,c.com_name,c.com_code as  bw_code, c.key as com_code,c.pro_name as bw_name  from tc_com c  inner join xm_item i on get_ksid_bycomid(c.com_id)=i.item_id left join xm_item_lis l on i.item_id=l.item_id where c.com_id=" + comIdValue + "  and c.key is not null and  i.pro_name in('检查申请单','检验申请单')");
                            if (dtt.Rows.Count == 0)
                            {
                                continue;
                            }
                            string request_Type = dtt.Rows[0]["request_Type"].ToString();
                            string com_Code = dtt.Rows[0]["com_code"].ToString();
                            string com_Name = dtt.Rows[0]["com_name"].ToString();
                            string ks_Code = dtt.Rows[0]["ks_code"].ToString();
                            string ks_Name = dtt.Rows[0]["ksname"].ToString();
                            string ks_Address = "";
                            string bwName = dtt.Rows[0]["bw_name"].ToString();

                            LogerHelper.DebugLog("\r\n ************************************************33 "+reg_id+","+comId);
                            string[] commonSegment = new string[36];
                            commonSegment[0] = "ORC";
                            commonSegment[1] = "NW";
                            commonSegment[9] = getTime();
                            // ORC-12 names the worker who last changed this combination's
                            // tj_person_meal row. GetWorkerCodeAndName throws if that worker id
                            // has no jb_worker_lst row.
                            int manageID = oraFun.GetInt(@"select modify_by from tj_person_meal t where t.reg_id ="+reg_id+"  and t.com_id = "+comIdValue);

                            commonSegment[12] = GetWorkerCodeAndName(manageID);

                            commonSegment[13] = keShiCodeAndName2;
                            commonSegment[34] = ks_Code + "^" + ks_Name;

                            string[] obrSegment = new string[51];
                            obrSegment[0] = "OBR";
                            obrSegment[1] = "1";
                            // 体检中心检验位置
                            obrSegment[4] = com_Code + "^" + com_Name + "^" + ks_Address;
                            obrSegment[5] = "0";

                            // Lab orders replace ORC-34 with a fixed value and need a row in
                            // V_TJ_PERSON_COM_CX_BAR_SY for the barcode. Without that row the
                            // combination is skipped and no order is sent.
                            if (request_Type == "检验申请单")
                            {
                                commonSegment[34] = "181^检验科";
                                DataTable dt_com = new OracleQueryBF().GetTable(@"select * from V_TJ_PERSON_COM_CX_BAR_SY t where t.reg_id=" + reg_id + " and t.com_id=" + comIdValue);
                                if (dt_com.Rows.Count == 0)
                                {
                                    continue;
                                }
                                string xc_barcode = dt_com.Rows[0]["xc_barcode"].ToString();//现场支持的检验 的申请条码
                                DataTable table = new OracleQueryBF().GetTable("select t.com_code,t.pro_name from TC_COM t where t.com_id =" + comIdValue);
                                // OBR-10 re-reads tc_com.com_code, which is not the key used in
                                // OBR-4. OBR-19 carries that combination's pro_name.
                                obrSegment[10] = "^^" + table.Rows[0]["com_code"].ToString().Trim();
                                obrSegment[17] = keShiCodeAndName;
                                obrSegment[19] = table.Rows[0]["pro_name"].ToString();//收费科室代码和名称
                                obrSegment[21] = xc_barcode;
                                string lisApplyStr = getHeadStr("OML_O21", "4001") + pidAndPV1 + "\r" + Get7FormatStr(commonSegment) + "\r" + Get7FormatStr(obrSegment);
                                LogerHelper.DebugLog("\r\n *********************52");

                                if (isContactPlatForm)
                                {
                                    LogerHelper.DebugLog("\r\n发送lis申请" + lisApplyStr);
                                    string comLisApplyReturnStr = CommonAccess.WebApiHelper.HttpApiHL7(url, lisApplyStr);
                                    LogerHelper.DebugLog("\r\nlis申请回传" + comLisApplyReturnStr);
                                    string outError = getReturnMessage3(lisApplyStr, comLisApplyReturnStr, "检验申请");

                                    if (outError != "")
                                    {
                                        return outError;
                                    }
                                    // The order id is component 2 of field 3 in the reply's second
                                    // segment. The charge methods read their charge code from the
                                    // same position.
                                    string comLisApplystring = getValue(comLisApplyReturnStr, 3, 1);
                                    LogerHelper.DebugLog("\r\n ********************************"+com_Name+"applyid"+comLisApplystring);
                                    // The id is stored per reg_id and com_id.
                                    // OutputPersonDelRegCom sends it back in ORC-3 to cancel the
                                    // order and clears it afterwards.
                                    oraFun.execSql(@"update tj_person_meal set APPLYID = '" + ToSqlText(comLisApplystring) + "' where reg_id = " + reg_id + "and com_id = " + comIdValue);
                                }
                            }
                            if (request_Type == "检查申请单")
                            {
                                LogerHelper.DebugLog("\r\n 检查申请单开始**************************1132");
                                // Exam orders put bw_name (tc_com.pro_name) as the fourth
                                // component of OBR-15.
                                obrSegment[15] = "^^^" + bwName;

                                string pcaApplyStr = getHeadStr("ORM_O01", "5001") + pidAndPV1 + "\r" + Get7FormatStr(commonSegment) + "\r" + Get7FormatStr(obrSegment);

                                if (isContactPlatForm)
                                {
                                    LogerHelper.DebugLog("\r\n 发送pacs申请" + pcaApplyStr);
                                    string comPcaApplyReturnStr = CommonAccess.WebApiHelper.HttpApiHL7(url, pcaApplyStr);
                                    LogerHelper.DebugLog("\r\n pacs申请回传" + comPcaApplyReturnStr);
                                    string outError = getReturnMessage3(pcaApplyStr, comPcaApplyReturnStr, "检查申请");

                                    if (outError != "")
                                    {
                                        return outError;
                                    }
                                    string comPcaApplystring = getValue(comPcaApplyReturnStr, 3, 1);
                                    LogerHelper.DebugLog("\r\n *****************applyID" + comPcaApplystring + "regid" + reg_id + "comid" + comId + "comName" + ks_Name);
                                    oraFun.execSql(@"update tj_person_meal set APPLYID = '" + ToSqlText(comPcaApplystring) + "' where reg_id = " + reg_id + "and com_id = " + comIdValue);
                                }

                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    insertLotToDatBase("发送申请单异常！ \r\n" + e.StackTrace + e.ToString());
                    LogerHelper.ExcepLog("\r\n访问平台发送lis，pacs申请失败ex\r\n" + e.StackTrace + e.ToString() + "\r\n", e);
                    return "访问平台发送lis，pacs申请失败！" + e.Message + e.StackTrace;
                }
                return "";
            }
        }
        #endregion

        #region  删除的项目更新

        public string OutputPersonDelRegCom()
        {
            // Cancels sent orders for the combinations in Tj_regist.DelComIds. Each matching
            // tj_person_meal row produces an ORM^O01 whose ORC has order control CA and the stored
            // applyid, and an accepted reply clears that applyid. No PID or PV1 is sent, and a
            // failed reply stops the loop and is returned.
            if (!isContactPlatForm)
                return "";
            else
            {
                LogerHelper.DebugLog("\r\n *********************发送OutputPersonDelRegCom开始");

                if (!IsCheckIN(Tj_regist.Reg_id.ToString()))
                {
                    LogerHelper.DebugLog("\r\n *********************如果没有签到 不同步组合到接口");
                    return "";

                }
                else if (Tj_regist.DelComIds.Trim() == "")
                {
                    LogerHelper.DebugLog("\r\n *********************减项为空");
                    return "";
                }

                int reg_id = Tj_regist.Reg_id;
                int manageID = tj_regist.Modify_by;//manageID
                // Drops the last character, so DelComIds must end with a comma. "12,15," becomes
                // "12,15", while "12,15" would become "12,1".
                string await_charge_delcom = Tj_regist.DelComIds.Substring(0, Tj_regist.DelComIds.Length - 1);
                OracleQueryBF oraFun = new OracleQueryBF();


                try
                {
                    // The worker row is read once. If manageID has no jb_worker_lst row, Rows[0]
                    // throws on the first loop pass and the catch reports it.
                    DataTable dtWorker = oraFun.GetTable(@"select use_key, real_name from jb_worker_lst where worker_id = " + manageID + "");
                    DataTable manItemDt = oraFun.GetTable(@"select t.reg_id,t.com_id, t.applyid from tj_person_meal t where reg_id = " + reg_id + " and  com_id in (" + ToIdList(await_charge_delcom) + ")");
                    // Rows are not filtered on applyid, so a combination that never received an
                    // order id is still sent with an empty ORC-3.
                    for (int i = 0; i < manItemDt.Rows.Count; i++)
                    {
                        string app_Id = manItemDt.Rows[i]["applyid"].ToString();
                        LogerHelper.DebugLog("\r\n *********************applyid:" + app_Id);
                        int comId = Convert.ToInt32(manItemDt.Rows[i]["com_id"]);
                        string proName = oraFun.GetScalar(" select pro_name from V_SY_COM_APPLY_TYPE where com_id = " + comId + "");
                        string codeString = dtWorker.Rows[0]["use_key"].ToString();
                        string nameString = dtWorker.Rows[0]["real_name"].ToString();
                        string msgName = "";
                        string msgType = "";
                        // Any pro_name other than 检验申请单 is cancelled with code 5002.
                        if (proName == "检验申请单")
                        {
                            msgName = "4002";
                            msgType = "取消检验申请单";
                        }
                        else
                        {
                            msgName = "5002";
                            msgType = "取消检查申请单";
                        }
                        string[] strArray = new string[36];
                        strArray[0] = "ORC";
                        strArray[1] = "CA";
                        strArray[3] = app_Id;
                        strArray[12] = codeString + "^" + nameString;
                        // The message holds only MSH and ORC, so the order is identified by ORC-3
                        // alone.
                        string lisApplyStr = getHeadStr("ORM_O01", msgName) + Get7FormatStr(strArray);
                        
                        if (isContactPlatForm)
                        {
                            //发送
                            LogerHelper.DebugLog("\r\n 发送取消申请单 \r\n" + lisApplyStr);
                            string hislisReturn = CommonAccess.WebApiHelper.HttpApiHL7(url, lisApplyStr);
                            LogerHelper.DebugLog("\r\n 取消申请单返回 \r\n" + hislisReturn);
                            insertLotToDatBase("取消申请单" + lisApplyStr + "\r\n" + hislisReturn);
                            string outError = getReturnMessage3(lisApplyStr, hislisReturn, msgType);

                            if (outError != "")
                            {
                                return outError;
                            }
                            //申请单取消信息更新
                            string updateStr = "update tj_person_meal set applyid = '' where reg_id = " + reg_id + " and com_id = " + comId + "";
                            // applyid is cleared only after an accepted reply. A failed
                            // cancellation keeps its id, and the same row is sent again on the
                            // next call.
                            oraFun.execSql(updateStr);
                        }
                    }
                }
                catch (Exception e)
                {
                    insertLotToDatBase("发送取消申请单异常！ \r\n" + e.StackTrace + e.ToString() + "\r\n" + e.ToString());
                    LogerHelper.ExcepLog("\r\n访问平台取消lis，pacs申请失败ex\r\n" + e.StackTrace + e.ToString() + "\r\n", e);
                    return "访问平台取消lis，pacs申请失败！" + e.Message + e.StackTrace;
                }
                return "";
            }
        }
        #endregion

        #region 体检登记后输出收费信息
        /// <summary>
        /// 体检登记后输出收费信息
        /// </summary>
        /// <param name="PIDandPV1"></param>
        /// <param name="regID"></param>
        /// <returns></returns>
        public string OutChargeAfterReg(string PIDandPV1, int regID)
        {
            // Sends the first type-1 private payment of the registration as one EXS^E01 (3001)
            // message per paid combination. Each message has the same FT1 and one FT2 line per D06
            // segment returned by GetSFitemByComID. PIDandPV1 must be PID and PV1 text as
            // GetPID(int) + GetPV build it, because it sits straight after the header and before
            // "\r" and FT1. Each accepted reply's code goes into INTERFACE_code, which the two
            // cancellation methods send back in FT1-4.
            if (!isContactPlatForm)
                return "";
            else
            {
                if (!isCharge)
                    return "";
                else
                {
                    OracleQueryBF oraFun = new OracleQueryBF();
                    string sendChargeStr = "";
                    try
                    {
                        // Only the first row returned is used. With no row, nothing is sent and an
                        // empty string is returned.
                        DataTable dt = oraFun.GetTable("select * from v_sf_check_pay_private where PAY_TYPE_ID =1 and reg_id =" + regID);
                        if (dt.Rows.Count > 0)
                        {
                            DataRow dr = dt.Rows[0];
                            // FT1 slots: 1 is pid^emp_nature, 2 is ccode^barcode^^ plus
                            // yieWuXiTouBianMa, 5 is a fixed 1, 7 is worker use_key^real_name and
                            // 8 is keShiCodeAndName. The other slots stay empty.
                            string[] strType = new string[10];
                            strType[0] = "FT1";
                            strType[1] = dr["pid"].ToString() + "^" + dr["emp_nature"].ToString();
                            strType[2] = dr["ccode"].ToString() + "^" + dr["barcode"].ToString() + "^^" + yieWuXiTouBianMa;
                            strType[5] = "1";
                            strType[7] = dr["USE_KEY"].ToString() + "^" + dr["REAL_NAME"].ToString();
                            strType[8] = keShiCodeAndName;
                            int sfID = Convert.ToInt32(dr["check_pay_id"]);
                            DataTable dtCom = oraFun.GetTable("select * from V_SF_CHECK_PAY_COM where check_pay_id = " + sfID);
                            for (int i = 0; i < dtCom.Rows.Count; i++)
                            {

                                string sendStrHead = "";
                                int checkPayComIDTemp = Convert.ToInt32(dtCom.Rows[i]["check_pay_com_id"]);
                                int comID = Convert.ToInt32(dtCom.Rows[i]["com_id"]);
                                decimal discount = Convert.ToDecimal(dtCom.Rows[i]["discount"]); // 获得折扣率

                                DataTable tableKey = oraFun.GetTable("select key,com_name from tc_com where com_id = " + comID);
                                string key = tableKey.Rows[0]["key"].ToString().Trim();
                                if (key.Equals(""))
                                {
                                    // A combination without a key stops the whole method.
                                    // Combinations before it have already been charged and their
                                    // codes stored.
                                    return "组合" + tableKey.Rows[0]["com_name"].ToString() + "没有对应诊疗id";
                                }
                                string errorReturn = "";
                                string placeSegment = "";
                                string returnMessage = GetSFitemByComID(key, ref errorReturn);
                                if (errorReturn != "")
                                {
                                    return errorReturn;
                                }
                                // The "空费" sentinel from GetSFitemByComID means no fee, so no
                                // message is sent and no INTERFACE_code is stored. The error test
                                // comes first because GetSFitemByComID can set an error and still
                                // return the sentinel.
                                if (returnMessage == "空费")
                                {
                                    continue;
                                }
                                string ks_Code = "";
                                string quantity = "";
                                decimal sy_price = new decimal(0.00);
                                decimal sumPrice = new decimal(0.00);
                                string okNumCode = "";//场次

                                string[] returnSeg = returnMessage.Split('\r');
                                // Walks the 1004 reply. A D05 segment sets ks_Code for the D06
                                // lines after it, and each D06 adds one FT2 line numbered from 1,
                                // so a D06 before any D05 gets an empty ks_Code. Every segment
                                // needs at least three characters for Substring, or the catch
                                // reports an exception.
                                int segSubID = 0;
                                foreach (string segStr in returnSeg)
                                {
                                    //判断规定的段，进行信息转换，组成新的段
                                    string str1 = segStr.Substring(0, 3);
                                    if (str1 == "D05")
                                    {
                                        ks_Code = GetSegPlaceValue(segStr, 3);
                                    }
                                    if (str1 == "D06")
                                    {
                                        okNumCode = GetSegPlaceValue(segStr, 2);
                                        sy_price = System.Convert.ToDecimal(GetSegPlaceValue(segStr, 3));
                                        quantity = GetSegPlaceValue(segStr, 4);
                                        // The line amount is price × discount × quantity in
                                        // decimal. Price 20.00, discount 0.8 and quantity 2 give
                                        // 32.000, sent as text in FT2-4. quantity must be a whole
                                        // number, or Convert.ToInt32 throws.
                                        sumPrice = sy_price * discount * Convert.ToInt32(quantity);
                                        string[] ft2Segment = new string[11];
                                        ft2Segment[0] = "FT2";
                                        segSubID = segSubID + 1;
                                        // INTERFACE_PLACE records only the FT2 prefixes with their
                                        // numbers, so two lines give "\rFT2|1\rFT2|2". It is
                                        // written before the message is sent.
                                        placeSegment = placeSegment + "\rFT2|" + segSubID;
                                        ft2Segment[1] = segSubID.ToString();
                                        ft2Segment[2] = okNumCode;
                                        ft2Segment[3] = quantity;
                                        ft2Segment[4] = sumPrice.ToString();
                                        ft2Segment[5] = ks_Code;
                                        ft2Segment[6] = getTime();
                                        ft2Segment[7] = ft2Segment[6];
                                        sendStrHead = sendStrHead + "\r" + Get7FormatStr(ft2Segment);
                                    }
                                }
                                //更新体检收费表中的place信息
                                oraFun.execSql(@"update SF_CHECK_PAY_COM set INTERFACE_PLACE = '" + placeSegment + "' where CHECK_PAY_COM_ID = " + checkPayComIDTemp + "");
                                // Each combination gets its own message and a fresh header. In the
                                // catch, sendChargeStr holds only the last message built.
                                sendChargeStr = getHeadStr("EXS_E01", "3001") + PIDandPV1 + "\r" + Get7FormatStr(strType) + sendStrHead;
                                LogerHelper.DebugLog("\r\n" + sendChargeStr);
                                string stringResult1 = CommonAccess.WebApiHelper.HttpApiHL7(url, sendChargeStr);
                                LogerHelper.DebugLog("\r\n" + stringResult1);
                                insertLotToDatBase(sendChargeStr + "\r\n" + stringResult1);
                                //返回内容处理
                                string outError = getReturnMessage2(sendChargeStr, stringResult1, "生成费用划价单");

                                if (outError != "")
                                {
                                    return outError;
                                }
                                string mzApplystring = getValue(stringResult1, 3, 1);
                                oraFun.execSql(@"update SF_CHECK_PAY_COM set INTERFACE_code = '" + ToSqlText(mzApplystring) + "'  where  check_pay_com_id = " + checkPayComIDTemp + "");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        insertLotToDatBase("发送收费信息异常" + e.StackTrace + e.Message + e.Message);
                        LogerHelper.ExcepLog("\r\n发送收费信息到平台异常\r\n" + e.StackTrace + "\r\n" + sendChargeStr, e);
                        return "\r\n发送收费信息到平台异常！" + e.Message;
                    }
                    return "";
                }
            }
        }
        #endregion

        #region 增加项目进行收费
        public string OutputAddComCharge()
        {
            // Charges the combinations in tj_regist.AddComIds, one EXS^E01 (3001) each, using
            // GetPVForCharge rather than GetPV. FT1-6 takes the order id that
            // OutputPersonAddRegCom stored in tj_person_meal.applyid, so calling this before the
            // orders were sent leaves FT1-6 empty. INTERFACE_PLACE is not written on this path;
            // only INTERFACE_code is.
            if (!isContactPlatForm)
                return "";
            else
            {
                if (!isCharge)
                    return "";
                else
                {
                    if (tj_regist.AddComIds == "")
                    {
                        return "";//没有增加项目不用新增收费
                    }
                    OracleQueryBF oraFun = new OracleQueryBF();
                    int reg_id = Tj_regist.Reg_id;
                    string sendStrAddCom = "";
                    try
                    {
                        int cidL = oraFun.GetInt(@"select r.cid from  tj_regist r  where r.reg_id=" + reg_id);
                        string pidAndPV1 = GetPID(cidL) + GetPVForCharge(cidL, reg_id);//与签到时的主索引相同

                        // Removes the last character for the SQL lists, so AddComIds must end with
                        // a comma. The loop below splits the untrimmed string and skips the empty
                        // last entry.
                        string addCom = tj_regist.AddComIds.Substring(0, tj_regist.AddComIds.Length - 1);


                        // Rows come newest first. The first row supplies the shared FT1 patient
                        // fields, and with no rows nothing is sent.
                        DataTable dtUnpay = oraFun.GetTable("select * from V_SF_CHECK_PAY_COM_PRIVATE t where t. reg_id = " + reg_id + " and t.com_id in (" + ToIdList(addCom) + ") order by t.check_pay_com_id desc");
                        if (dtUnpay.Rows.Count > 0)
                        {
                            DataRow dr = dtUnpay.Rows[0];
                            string[] strType = new string[10];
                            strType[0] = "FT1";
                            strType[1] = dr["pid"].ToString() + "^" + dr["emp_nature"].ToString();
                            strType[2] = dr["ccode"].ToString() + "^" + dr["barcode"].ToString() + "^^" + yieWuXiTouBianMa;
                            strType[5] = "1";
                            strType[8] = keShiCodeAndName;


                            // The inner join to jb_worker_lst on create_by drops combinations
                            // whose creator has no worker row. dr2[0] then throws for them.
                            DataTable dtPerComMeal = oraFun.GetTable(@"select t.person_meal_id, t.com_id, c.com_name,c.key, t.applyid ,w.use_key,w.real_name from tj_person_meal t , jb_worker_lst w, tc_com c  where t.com_id = c.com_id and t.create_by = w.worker_id   and t.reg_id =  " + reg_id + " and t.com_id in (" + ToIdList(addCom) + ")");
                            string[] strArray = tj_regist.AddComIds.Split(',');
                            foreach (string strIDTemp in strArray)
                            {
                                if (strIDTemp != "")
                                {
                                    int comID2 = Convert.ToInt32(strIDTemp);
                                    string sendStrBody = "";
                                    string key = "";

                                    // A listed combination with no row in dtUnpay makes dr1[0]
                                    // throw, and the catch ends the loop.
                                    DataRow[] dr1 = dtUnpay.Select("com_id = " + comID2 + " ");
                                    int checkPayComIDTemp = Convert.ToInt32(dr1[0]["check_pay_com_id"]);
                                    decimal discount = Convert.ToDecimal(dr1[0]["discount"]);


                                    DataRow[] dr2 = dtPerComMeal.Select("com_id = " + comID2 + " ");
                                    // strType is shared across iterations. FT1-6 and FT1-7 are
                                    // overwritten for each combination, while the other FT1 fields
                                    // stay as set from the first payment row.
                                    strType[6] = dr2[0]["applyid"].ToString();
                                    strType[7] = dr2[0]["USE_KEY"].ToString() + "^" + dr2[0]["REAL_NAME"].ToString();
                                    key = dr2[0]["key"].ToString().Trim();
                                    if (key.Equals(""))
                                    {
                                        return "组合" + dr2[0]["com_name"].ToString() + "没有对应诊疗id";
                                    }
                                    string errorReturn = "";
                                    string placeSegment = "";
                                    string returnMessage = GetSFitemByComID(key, ref errorReturn);
                                    if (errorReturn != "")
                                    {
                                        return errorReturn;
                                    }
                                    if (returnMessage == "空费")
                                    {
                                        continue;
                                    }
                                    string ks_Code = "";
                                    string quantity = "";
                                    decimal sy_price = new decimal(0.00);
                                    decimal sumPrice = new decimal(0.00);
                                    string okNumCode = "";//场次
                                    string[] returnSeg = returnMessage.Split('\r');
                                    int segSubID = 0;
                                    foreach (string segStr in returnSeg)
                                    {

                                        //判断规定的段，进行信息转换，组成新的段
                                        string str1 = segStr.Substring(0, 3);
                                        if (str1 == "D05")
                                        {
                                            ks_Code = GetSegPlaceValue(segStr, 3);
                                        }
                                        if (str1 == "D06")
                                        {
                                            okNumCode = GetSegPlaceValue(segStr, 2);
                                            sy_price = System.Convert.ToDecimal(GetSegPlaceValue(segStr, 3));
                                            quantity = GetSegPlaceValue(segStr, 4);
                                            sumPrice = sy_price * discount * Convert.ToInt32(quantity);
                                            string[] ft2Segment = new string[11];
                                            ft2Segment[0] = "FT2";
                                            segSubID = segSubID + 1;
                                            placeSegment = placeSegment + "\rFT2|" + segSubID;
                                            ft2Segment[1] = segSubID.ToString();
                                            ft2Segment[2] = okNumCode;
                                            ft2Segment[3] = quantity;
                                            ft2Segment[4] = sumPrice.ToString();
                                            ft2Segment[5] = ks_Code;
                                            ft2Segment[6] = getTime();
                                            ft2Segment[7] = ft2Segment[6];
                                            sendStrBody = sendStrBody + "\r" + Get7FormatStr(ft2Segment);
                                        }
                                    }
                                    sendStrAddCom = getHeadStr("EXS_E01", "3001") + pidAndPV1 + "\r" + Get7FormatStr(strType) + sendStrBody;
                                    LogerHelper.DebugLog("\r\n" + sendStrAddCom);
                                    string stringResult1 = CommonAccess.WebApiHelper.HttpApiHL7(url, sendStrAddCom);
                                    LogerHelper.DebugLog("\r\n" + stringResult1);
                                    insertLotToDatBase(sendStrAddCom + "\r\n" + stringResult1);
                                    //返回内容处理
                                    string outError = getReturnMessage2(sendStrAddCom, stringResult1, "生成费用划价单");

                                    if (outError != "")
                                    {
                                        return outError;
                                    }
                                    string mzApplystring = getValue(stringResult1, 3, 1);
                                    oraFun.execSql(@"update SF_CHECK_PAY_COM set INTERFACE_code = '" + ToSqlText(mzApplystring) + "'  where  check_pay_com_id = " + checkPayComIDTemp + "");
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        insertLotToDatBase("发送收费异常！ \r\n" + e.StackTrace + e.Message + "\r\n" + e.ToString());
                        LogerHelper.ExcepLog("\r\n发送收费信息到平台异常\r\n" + e.StackTrace + "\r\n" + sendStrAddCom, e);
                        return "\r\n发送收费信息到平台异常！" + e.Message;
                    }
                    return "";
                }
            }
        }

        private string GetWorkerCodeAndName(int workerID)
        {
            // Returns use_key^real_name for ORC-12. A worker id without a row makes Rows[0] throw.
            OracleQueryBF oraFun = new OracleQueryBF();
            DataTable dtWorker = oraFun.GetTable(@"select use_key, real_name from jb_worker_lst where worker_id = " + workerID + "");
            string codeString = dtWorker.Rows[0]["use_key"].ToString();
            string nameString = dtWorker.Rows[0]["real_name"].ToString();
            return codeString + "^" + nameString;
        }
        #endregion

        #region 退费
        /// <summary>
        /// 退费取消收费
        /// </summary>
        /// <returns></returns>
        public string OutputDelComCharge()
        {
            // Cancels charges for the combinations in tj_regist.DelComIds with one EXS^E02 (3002)
            // each. Each charge is identified by the INTERFACE_code the charge methods stored. FT1
            // patient fields come from the newest type-4 private payment; if there is none,
            // Rows[0] throws and the catch reports it.
            if (!isContactPlatForm)
                return "";
            else
            {
                LogerHelper.DebugLog("\r\n ************************取消收费开始" + tj_regist.DelComIds);
                if (!isCharge)
                    return "";
                else
                {
                    if (tj_regist.DelComIds == "")
                    {
                        return "";//没有退项目不用收费
                    }
                    OracleQueryBF oraFun = new OracleQueryBF();
                    int reg_id = Tj_regist.Reg_id;

                    try
                    {


                        int cidL = oraFun.GetInt(@"select r.cid from  tj_regist r  where r.reg_id=" + reg_id);
                        string pidAndPV1 = GetPID(cidL) + GetPV(cidL, reg_id);


                        //查询最新的一条收费信息
                        DataTable dtTemp = oraFun.GetTable("select * from v_sf_check_pay_private where PAY_TYPE_ID =4 and reg_id =" + reg_id + " order by check_pay_id desc");
                        DataRow rowTemp = dtTemp.Rows[0];

                        string[] strTemp = tj_regist.DelComIds.Split(',');
                        foreach (string comIDT in strTemp)
                        {
                            if (comIDT != "")
                            {
                                int comID3 = Convert.ToInt32(comIDT);

                                // Takes the newest row of pay type 1 or 3 whose feedback is still
                                // null. An accepted cancellation sets feedback to 已取消, so a
                                // repeated call skips combinations already cancelled.
                                DataTable dtCancelCom = oraFun.GetTable("select * from V_SF_CHECK_PAY_COM_SY where com_id = " + comID3 + " and reg_id = " + reg_id + " and pay_type_id in (1, 3) and feedback is null order by check_pay_com_id desc");//如果存在多项 应该取得 最后一项
                                if (dtCancelCom.Rows.Count == 0)
                                {
                                    continue;
                                }
                                string checkPayComIDTemp = dtCancelCom.Rows[0]["check_pay_com_id"].ToString();

                                string[] strType = new string[10];
                                strType[0] = "FT1";
                                // FT1-1 here has an empty second component, unlike in the charge
                                // messages, and FT1-5 is not sent.
                                strType[1] = rowTemp["pid"].ToString() + "^";
                                strType[2] = rowTemp["ccode"].ToString() + "^" + rowTemp["barcode"].ToString() + "^^" + yieWuXiTouBianMa;
                                strType[4] = dtCancelCom.Rows[0]["interface_code"].ToString();//跟划费返回中存储进此字段
                                strType[7] = rowTemp["USE_KEY"].ToString() + "^" + rowTemp["REAL_NAME"].ToString();
                                strType[8] = keShiCodeAndName;

                                // The message holds header, PID, PV1 and FT1 only. No FT2 lines
                                // are sent for a cancellation.
                                string sendStrCancelCf = getHeadStr("EXS_E02", "3002") + pidAndPV1 + "\r" + Get7FormatStr(strType);
                                if (isContactPlatForm)
                                {
                                    LogerHelper.DebugLog("\r\n 取消收费发送" + sendStrCancelCf);
                                    string stringResult1 = CommonAccess.WebApiHelper.HttpApiHL7(url, sendStrCancelCf);
                                    LogerHelper.DebugLog("\r\n 取消收费返回" + stringResult1);
                                    string outError = getReturnMessage2(sendStrCancelCf, stringResult1, "取消收费");

                                    if (outError != "")
                                    {
                                        return outError;
                                    }
                                    string sqlTemp = "update sf_check_pay_com t set t.feedback = '" + "已取消" + "' where t.check_pay_com_id = " + checkPayComIDTemp;
                                    oraFun.execSql(sqlTemp);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        insertLotToDatBase("发送取消收费异常！ \r\n" + e.StackTrace + e.Message + "\r\n" + e.ToString());
                        LogerHelper.ExcepLog("\r\n发送收费信息到平台失败\r\n" + e.StackTrace + "\r\n", e);
                        return "\r\n发送收费信息到平台失败！" + e.Message;
                    }
                    return "";
                }
            }
        }
        #endregion

        #region 用于取得组合对应的诊疗项目
        /// <summary>
        /// 取得组合对应的诊疗项目
        /// </summary>
        /// <param name="comCode"></param>
        /// <param name="errStr"></param>
        /// <returns></returns>
        public string GetSFitemByComID(string comCode, ref string errStr)
        {
            // Asks the platform (QRY^MDT, code 1004) for the fee items of a combination key placed
            // in QDI-9. It returns the raw reply for the caller to walk for D05 and D06 segments,
            // or "空费" when field 3 of the fifth segment is 0. Problems are reported through
            // errStr, which callers test before the sentinel. Every step after building the header
            // runs inside the try.
            LogerHelper.DebugLog("\r\n GetSFitemByComID + " + comCode);
            string httpReturn = "";
            string[] strArray = new string[10];
            string sendStr = getHeadStr("QRY_MDT", "1004");
            LogerHelper.DebugLog("\r\n GetSFitemByComID + sendStr + " + sendStr);


            try
            {
                strArray[0] = "QDI";
                strArray[9] = comCode;
                string str2 = Get7FormatStr(strArray);
                sendStr = sendStr + str2;

                LogerHelper.DebugLog("\r\n 查询1004 + " + sendStr);
                httpReturn = CommonAccess.WebApiHelper.HttpApiHL7(url, sendStr);
                LogerHelper.DebugLog("\r\n 1004返回 ： " + httpReturn);

                string[] splitStrClientInfo0 = httpReturn.Split('\r');//按\r进行分段
                // With four or fewer segments, splitStrClientInfo0[4] below is out of range. The
                // catch then runs and errStr ends as "1004AE + " followed by the reply, so the
                // detailed text set here survives only in the jb_log row.
                if (splitStrClientInfo0.Length <= 4)
                {
                    //插入错误日志
                    insertLotToDatBase("诊疗id" + comCode + "没有对应的收费项目。发送:" + sendStr + "返回:" + httpReturn);
                    errStr = "诊疗id" + comCode + "没有对应的收费项目 . 入参:" + sendStr + " 返回:" + httpReturn;
                }
                string[] returnMsa = splitStrClientInfo0[1].Split('|');
                string status = returnMsa[1].Trim();
                // A non-AA result sets errStr but does not return. The fifth segment is still read
                // and may yield "空费", which is why callers check errStr first.
                if (status != "AA")
                {
                    errStr = "1004AE";
                }
                string businessStr = GetSegPlaceValue(splitStrClientInfo0[4], 3).Trim();
                if (businessStr == "0")//空费
                {
                    return "空费";
                }
            }
            catch (Exception e)
            {
                LogerHelper.ExcepLog("\r\n1004查询收费项目失败\r\n" + sendStr, e);
                errStr = "1004AE + " + httpReturn;
            }
            return httpReturn;
        }

        #endregion

        #region 修改客户信息
        /// <summary>
        /// Sends the current database copy of the client as ADT^A08 (2003) with the 29-slot PID and
        /// no PV1. Only an "AA" result is accepted.
        /// </summary>
        public string UpdateClient(int cid)
        {
            //消息头

            string sendStr = getHeadStr("ADT_A08", "2003");
            // GetPIDForUpdate runs before the try, so a cid without a V_ClientInfo_LW row throws
            // to the caller instead of returning text. Inside the try, a single-segment reply
            // makes strResultArr[1] throw, and the catch reports it.
            sendStr += GetPIDForUpdate(cid);
            string stringHisResult = "";

            try
            {
                LogerHelper.DebugLog("\r\n 修改客户信息发送： " + sendStr);
                stringHisResult = CommonAccess.WebApiHelper.HttpApiHL7(url, sendStr);
                LogerHelper.DebugLog("\r\n 修改客户信息返回" + stringHisResult);
                string[] strResultArr = stringHisResult.Split('\r');
                string strResultMsa = strResultArr[1];
                string[] segmentArra = strResultMsa.Split('|');
                string strResultCode = segmentArra[1].Trim();
                if (strResultCode != "AA")
                {
                    insertLotToDatBase("访问平台修改客户失败AE！发送信息" + sendStr + "\r\n 返回消息" + stringHisResult);
                    LogerHelper.DebugLog("\r\n平台修改客户失败AE，返回消息+ " + stringHisResult + "\r\n" + sendStr);
                    return "访问平台修改客户失败AE！返回消息" + stringHisResult;
                }
            }

            catch (Exception e)
            {
                insertLotToDatBase("访问平台修改客户信息异常！发送信息" + sendStr + "\r\n" + e.StackTrace + e.ToString() + "\r\n" + e.ToString());
                LogerHelper.ExcepLog("\r\n访问平台修改客户信息异常\r\n" + e.StackTrace + e.ToString() + "\r\n" + sendStr, e);
                return "访问平台修改客户信息异常！" + e.Message + e.ToString();
            }
            return "";
        }
        #endregion

        /// <summary>
        /// 收费有变化时同步
        /// </summary>
        /// <param name="sfPayID"></param>
        /// <param name="payComIDs"></param>
        /// <returns></returns>
        public string ReOutputComCharge(int sfPayID, string payComIDs)
        {
            #region 收费有变化时同步

            // Re-sends the charges for the listed SF_CHECK_PAY_COM ids of one payment. PID and PV1
            // are built from the payment's cid and reg_id, and each combination goes through the
            // same FT2 build, send and INTERFACE_code update as OutChargeAfterReg. FT1-6 gets the
            // applyid from the combination's tj_person_meal row; a combination with no such row
            // makes dr1[0] throw into the catch.
            OracleQueryBF Ofun = new OracleQueryBF();
            string sendChargeStr = "";
            try
            {
                DataTable dt = Ofun.GetTable("select * from v_sf_check_pay_private where check_pay_id = " + sfPayID);
                DataRow dr = dt.Rows[0];
                int reg_id = Convert.ToInt32(dr["reg_id"]);
                int cid = Convert.ToInt32(dr["cid"]);
                string pidAndPV1 = GetPID(cid) + GetPV(cid, reg_id);
                string[] strType = new string[10];
                strType[0] = "FT1";
                strType[1] = dr["pid"].ToString() + "^" + dr["emp_nature"].ToString();
                strType[2] = dr["ccode"].ToString() + "^" + dr["barcode"].ToString() + "^^" + yieWuXiTouBianMa;
                strType[5] = "1";
                strType[7] = dr["USE_KEY"].ToString() + "^" + dr["REAL_NAME"].ToString();
                strType[8] = keShiCodeAndName;


                // payComIDs passes through ToIdList, so it must be a comma list of integers.
                // "5,8," is accepted, and a non-numeric entry throws FormatException into the
                // catch.
                DataTable dtPerComMeal = Ofun.GetTable(@"select t.person_meal_id, t.com_id, c.com_name,c.key, t.applyid ,w.use_key,w.real_name from tj_person_meal t , jb_worker_lst w, tc_com c  where t.com_id = c.com_id and t.create_by = w.worker_id   and t.reg_id =  " + reg_id + " and t.com_id in (select com_id from sf_check_pay_com where check_pay_com_id in (" + ToIdList(payComIDs) + "))");
                DataTable dtPay = Ofun.GetTable("select * from V_SF_CHECK_PAY_COM where check_pay_com_id  in (" + ToIdList(payComIDs) + ")");
                for (int i = 0; i < dtPay.Rows.Count; i++)
                {
                    string sendStrBody = "";
                    int checkPayComIDT = Convert.ToInt32(dtPay.Rows[i]["check_pay_com_id"]);
                    int comID = Convert.ToInt32(dtPay.Rows[i]["com_id"]);
                    decimal discount = Convert.ToDecimal(dtPay.Rows[i]["discount"]);
                    DataRow[] dr1 = dtPerComMeal.Select("com_id = " + comID + " ");
                    strType[6] = dr1[0]["applyid"].ToString();
                    DataTable tableKey = Ofun.GetTable("select key,com_name from tc_com where com_id = " + comID);
                    string key = tableKey.Rows[0]["key"].ToString().Trim();
                    if (key.Equals(""))
                    {
                        return "组合" + tableKey.Rows[0]["com_name"].ToString() + "没有对应诊疗id";
                    }
                    string errorReturn = "";
                    string placeSegment = "";
                    string returnMessage = GetSFitemByComID(key, ref errorReturn);
                    if (errorReturn != "")
                    {
                        return errorReturn;
                    }
                    if (returnMessage == "空费")
                    {
                        continue;
                    }
                    string ks_Code = "";
                    string quantity = "";
                    decimal sy_price = new decimal(0.00);
                    decimal sumPrice = new decimal(0.00);
                    string okNumCode = "";//场次
                    string[] returnSeg = returnMessage.Split('\r');
                    int segSubID = 0;
                    foreach (string segStr in returnSeg)
                    {
                        //判断规定的段，进行信息转换，组成新的段
                        string subSegmengStr = segStr.Substring(0, 3);
                        if (subSegmengStr == "D05")
                        {
                            ks_Code = GetSegPlaceValue(segStr, 3);
                        }
                        if (subSegmengStr == "D06")
                        {
                            okNumCode = GetSegPlaceValue(segStr, 2);
                            sy_price = System.Convert.ToDecimal(GetSegPlaceValue(segStr, 3));
                            quantity = GetSegPlaceValue(segStr, 4);
                            sumPrice = sy_price * discount * Convert.ToInt32(quantity);
                            string[] ft2Segment = new string[11];
                            ft2Segment[0] = "FT2";
                            segSubID = segSubID + 1;
                            placeSegment = placeSegment + "\rFT2|" + segSubID;
                            ft2Segment[1] = segSubID.ToString();
                            ft2Segment[2] = okNumCode;
                            ft2Segment[3] = quantity;
                            ft2Segment[4] = sumPrice.ToString();
                            ft2Segment[5] = ks_Code;
                            ft2Segment[6] = getTime();
                            ft2Segment[7] = ft2Segment[6];
                            sendStrBody = sendStrBody + "\r" + Get7FormatStr(ft2Segment);
                        }
                    }
                    Ofun.execSql(@"update SF_CHECK_PAY_COM set INTERFACE_PLACE = '" + placeSegment + "' where CHECK_PAY_COM_ID = " + checkPayComIDT + "");
                    sendChargeStr = getHeadStr("EXS_E01", "3001") + pidAndPV1 + "\r" + Get7FormatStr(strType) + sendStrBody;
                    LogerHelper.DebugLog("\r\n" + sendChargeStr);
                    string stringResult1 = CommonAccess.WebApiHelper.HttpApiHL7(url, sendChargeStr);
                    LogerHelper.DebugLog("\r\n" + stringResult1);
                    insertLotToDatBase(sendChargeStr + "\r\n" + stringResult1);
                    //返回内容处理
                    string outError = getReturnMessage2(sendChargeStr, stringResult1, "生成费用划价单");

                    if (outError != "")
                    {
                        return outError;
                    }
                    string mzApplystring = getValue(stringResult1, 3, 1);
                    Ofun.execSql(@"update SF_CHECK_PAY_COM set INTERFACE_code = '" + ToSqlText(mzApplystring) + "'  where  check_pay_com_id = " + checkPayComIDT + "");
                }
                return "";
            }
            catch (Exception e)
            {
                insertLotToDatBase("发送收费异常！ \r\n" + e.StackTrace + e.Message + "\r\n" + e.ToString());
                LogerHelper.ExcepLog("\r\n发送收费信息到平台异常\r\n" + e.StackTrace + "\r\n" + sendChargeStr, e);
                return "\r\n发送收费信息到平台异常！" + e.Message;
            }

            #endregion
        }

        #region 收费函数组件
        public string Charge(string sendStrHead, DataTable comDT)
        {
            // Runs the fee build, send and INTERFACE_code update for each row of comDT, which
            // needs check_pay_com_id, com_id and discount columns. There is no try here, so
            // database, parse and index errors reach the caller. A missing key, a GetSFitemByComID
            // error or a non-AA reply returns text and stops at that row.
            OracleQueryBF Ofun = new OracleQueryBF();
            string sendChargeStr = "";
            for (int i = 0; i < comDT.Rows.Count; i++)
            {
                string sendStrBody = "";
                int checkPayComIDT = Convert.ToInt32(comDT.Rows[i]["check_pay_com_id"]);
                int comID = Convert.ToInt32(comDT.Rows[i]["com_id"]);
                decimal discount = Convert.ToDecimal(comDT.Rows[i]["discount"]);
                DataTable tableKey = Ofun.GetTable("select key,com_name from tc_com where com_id = " + comID);
                string key = tableKey.Rows[0]["key"].ToString().Trim();
                if (key.Equals(""))
                {
                    return "组合" + tableKey.Rows[0]["com_name"].ToString() + "没有对应诊疗id";
                }
                string errorReturn = "";
                string placeSegment = "";
                string returnMessage = GetSFitemByComID(key, ref errorReturn);
                if (errorReturn != "")
                {
                    return errorReturn;
                }
                if (returnMessage == "空费")
                {
                    continue;
                }
                string ks_Code = "";
                string quantity = "";
                decimal sy_price = new decimal(0.00);
                decimal sumPrice = new decimal(0.00);
                string okNumCode = "";//场次
                string[] returnSeg = returnMessage.Split('\r');
                int segSubID = 0;
                foreach (string segStr in returnSeg)
                {
                    //判断规定的段，进行信息转换，组成新的段
                    string subSegmengStr = segStr.Substring(0, 3);
                    if (subSegmengStr == "D05")
                    {
                        ks_Code = GetSegPlaceValue(segStr, 3);
                    }
                    if (subSegmengStr == "D06")
                    {
                        okNumCode = GetSegPlaceValue(segStr, 2);
                        sy_price = System.Convert.ToDecimal(GetSegPlaceValue(segStr, 3));
                        quantity = GetSegPlaceValue(segStr, 4);
                        sumPrice = sy_price * discount * Convert.ToInt32(quantity);
                        string[] ft2Segment = new string[11];
                        ft2Segment[0] = "FT2";
                        segSubID = segSubID + 1;
                        placeSegment = placeSegment + "\rFT2|" + segSubID;
                        ft2Segment[1] = segSubID.ToString();
                        ft2Segment[2] = okNumCode;
                        ft2Segment[3] = quantity;
                        ft2Segment[4] = sumPrice.ToString();
                        ft2Segment[5] = ks_Code;
                        ft2Segment[6] = getTime();
                        ft2Segment[7] = ft2Segment[6];
                        sendStrBody = sendStrBody + "\r" + Get7FormatStr(ft2Segment);
                    }
                }
                Ofun.execSql(@"update SF_CHECK_PAY_COM set INTERFACE_PLACE = '" + placeSegment + "' where CHECK_PAY_COM_ID = " + checkPayComIDT + "");
                // Only the FT2 lines built here are appended to the caller's header. So
                // sendStrHead must already hold the MSH, PID, PV1 and FT1 segments, ending with
                // PV1 followed by "\r" and the FT1 segment. As on the other charge paths, a "空费"
                // reply was skipped above.
                sendChargeStr = sendStrHead + sendStrBody;
                LogerHelper.DebugLog("\r\n" + sendChargeStr);
                string stringResult1 = CommonAccess.WebApiHelper.HttpApiHL7(url, sendChargeStr);
                LogerHelper.DebugLog("\r\n" + stringResult1);
                insertLotToDatBase(sendChargeStr + "\r\n" + stringResult1);
                //返回内容处理
                string outError = getReturnMessage2(sendChargeStr, stringResult1, "生成费用划价单");

                if (outError != "")
                {
                    return outError;
                }
                string mzApplystring = getValue(stringResult1, 3, 1);
                Ofun.execSql(@"update SF_CHECK_PAY_COM set INTERFACE_code = '" + ToSqlText(mzApplystring) + "'  where  check_pay_com_id = " + checkPayComIDT + "");
            }
            return "";
        }
        #endregion

        public string ReOutputDelCharge(int sfPayID, string payComIDs)
        {
            #region 退费取消收费
            // Cancels each listed SF_CHECK_PAY_COM id by its interface_code with EXS^E02 (3002)
            // and marks feedback 已取消 after each accepted reply. Rows are not filtered on feedback,
            // so ids already cancelled are sent again. The first non-AA reply stops the loop and
            // is returned.
            OracleQueryBF Ofun = new OracleQueryBF();
            try
            {
                DataTable dt = Ofun.GetTable("select * from v_sf_check_pay_private where check_pay_id = " + sfPayID);
                DataRow dr = dt.Rows[0];
                int reg_id = Convert.ToInt32(dr["reg_id"]);
                int cid = Convert.ToInt32(dr["cid"]);
                string pidAndPV1 = GetPID(cid) + GetPV(cid, reg_id);
                // The header is built for each cancellation below, so each has its own MSH-10
                // control ID.
                string sendCancelChargeStr = pidAndPV1 + "\r";
                DataTable dtPay = Ofun.GetTable("select * from V_SF_CHECK_PAY_COM where check_pay_com_id  in (" + ToIdList(payComIDs) + ")");
                for (int i = 0; i < dtPay.Rows.Count; i++)
                {
                    string checkPayComIDT = dtPay.Rows[i]["check_pay_com_id"].ToString();

                    string[] strType = new string[10];
                    strType[0] = "FT1";
                    strType[1] = dr["pid"].ToString() + "^";
                    strType[2] = dr["ccode"].ToString() + "^" + dr["barcode"].ToString() + "^^" + yieWuXiTouBianMa;
                    strType[4] = dtPay.Rows[i]["interface_code"].ToString();
                    strType[7] = dr["USE_KEY"].ToString() + "^" + dr["REAL_NAME"].ToString();
                    strType[8] = keShiCodeAndName;
                    string senCharge = getHeadStr("EXS_E02", "3002") + sendCancelChargeStr + Get7FormatStr(strType);
                    LogerHelper.DebugLog("\r\n 取消收费发送" + senCharge);
                    string stringResult1 = CommonAccess.WebApiHelper.HttpApiHL7(url, senCharge);
                    LogerHelper.DebugLog("\r\n 取消收费返回" + stringResult1);
                    insertLotToDatBase("取消收费" + senCharge + "\r\n" + stringResult1);
                    string outError = getReturnMessage2(senCharge, stringResult1, "取消收费");

                    if (outError != "")
                    {
                        return outError;
                    }
                    string sql = "update sf_check_pay_com t set t.feedback = '" + "已取消" + "' where t.check_pay_com_id = " + checkPayComIDT;
                    Ofun.execSql(sql);
                }
            }
            catch (Exception e)
            {
                insertLotToDatBase("发送取消收费异常！ \r\n" + e.StackTrace + e.Message + "\r\n" + e.ToString());
                LogerHelper.ExcepLog("\r\n发送收费信息到平台失败\r\n" + e.StackTrace + "\r\n", e);
                return "\r\n发送收费信息到平台失败！" + e.Message;
            }
            return "";
            #endregion
        }

        #region 得到分割单位
        public string GetSegSmallPlaceValue(string segStr, int place, int smallPlace)
        {
            // Same indexing as getValue, but on a single segment. For "D06|a|b^c" with place 2 and
            // smallPlace 1 it returns "c", and missing positions throw.
            string[] aryStr1 = segStr.Split('|');
            string valueStrTemp = aryStr1[place];
            string[] aryStr2 = valueStrTemp.Split('^');
            string returnStr = aryStr2[smallPlace];
            return returnStr;
        }
        public string GetSegPlaceValue(string segStr, int place)
        {
            // Index 0 is the segment name, so place n is field n. For "D06|a|b|c" with place 2 it
            // returns "b", and a place past the last field throws.
            string[] aryStr1 = segStr.Split('|');
            string valueStrTemp = aryStr1[place];
            return valueStrTemp;
        }
        #endregion
        #region 插入日志
        public string insertLotToDatBase(string info)
        {//日志包括：防止异常和中断
            // Writes info to jb_log as the before-operate content, with fixed type, operation,
            // workstation and worker ids. The error text from InsertLog is discarded, and the
            // return value is always empty.
            Jb_logBE jb_Log = new Jb_logBE();
            jb_Log.Log_type_id = 13; //13 为体检登记与验证 14为统计分析
            jb_Log.Operate_type_id = 1;
            jb_Log.Wks_id = 3;  //3 为体检登记与验证工作站
            jb_Log.Worker_id = 6;
            jb_Log.Worker_ip = Tools.getIPAddress();

            jb_Log.Worker_name = "";
            jb_Log.Content_before_operate = info;

            jb_Log.Content_after_operate = "";
            string errString1 = string.Empty;
            // Exceptions from InsertLog are not caught here. When this is called from inside a
            // catch block, a logging failure leaves that block as a new exception instead of the
            // error text.
            InsertLog(jb_Log, ref errString1);
            return "";
        }
        public void InsertLog(Jb_logBE bean, ref string errString)
        {
            // Calls the ins_jb_log stored procedure and reads p_flag back as an output of up to
            // 100 characters. "0" means success, and anything else sets errString; on success
            // errString is left as passed in. The connection is closed in finally even when the
            // call throws, but the exception still propagates.
            OracleDataAccess db = new OracleDataAccess();
            string flag = "0";
            Websharp.Data.QueryParameterCollection ps = new QueryParameterCollection();
            ps.Add("p_operate_type_id", bean.Operate_type_id, DbType.Int32);
            ps.Add("p_log_type_id", bean.Log_type_id, DbType.Int32);
            ps.Add("p_worker_id", bean.Worker_id, DbType.Int32);
            ps.Add("p_wks_id", bean.Wks_id, DbType.Int32);
            ps.Add("p_worker_name", bean.Worker_name, DbType.String);
            ps.Add("p_worker_ip", bean.Worker_ip, DbType.String);
            ps.Add("p_content_before_operate", bean.Content_before_operate);
            ps.Add("p_content_after_operate", bean.Content_after_operate);
            ps.Add("p_flag", flag, DbType.String);
            ps["p_flag"].Direction = ParameterDirection.Output;
            ps["p_flag"].Size = 100;

            db.Open();
            try
            {
                db.ExecuteNonQuery(CommandType.StoredProcedure, "ins_jb_log", ps);
                flag = ps["p_flag"].Value.ToString();
            }
            finally
            {
                db.Close();
            }
            if (flag != "0")
            {
                errString = "插入日志失败！";
                return;
            }
        }
        #endregion


    }

}
