/*
 * Sends per-item charge records to the hospital system. OutputPersonMoneyInfo reads one charge's
 * rows through GetMoneyInfo from a view that the pay kind selects, over OracleDataAccess. It then
 * passes each row to InsertInterface or to DeleteInterface. Those two run stored procedures over
 * MSSqlDataAccess and judge the procedure's return value. Each of these three methods opens and
 * closes its own connection. Failures are logged through BusessTools.SaveLog and come back as
 * text, with an empty string meaning no error. The other methods return empty strings or have
 * empty bodies, and the fields and properties only hold what callers assign.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CheckUpBE;
using System.Data;
using System.Xml.Serialization;
using Websharp.Data;
using LogHelper;



namespace CheckUpInterFace
{
    /// <summary>
    /// 输出给医院接口综合类
    /// </summary>
    public class OutputPelvoVik : ICheckUp
    {
        
        #region "===========================私有字段============================"
        /// <summary>
        /// These fields back the public properties below. No method shown reads them.
        /// </summary>
        private Kh_clientBE kh_client;
        private Kh_client_infoBE kh_client_info;
        private Tj_registBE tj_regist;
        private List<Tj_check_itemBE> tj_check_items;
        private List<Tj_ks_summaryBE> tj_ks_summarys;
        private List<Tj_ks_sumary_detailBE> tj_ks_sumary_details;
        private ClinetCheckResultBE client_check_result;
        private TJ_REG_JKZBE jkz_result;
        private string interface_bus_code;
        private string interface_return_code;
        private string user_code;

        private string user_name;

        private string oper_code;

        private string worker_name;
        private string kh_mobile;

        private string serverpage;
        #endregion

        #region 变量
        /// <summary>
        /// The auto-properties are set by callers, and no method here reads them.
        /// </summary>
        public string HisID { get; set; }
        public string Ctype { get; set; }
        public string HisCardCode { get; set; }
        public string ClinetName { get; set; }
        public string Sfz { get; set; }
        public Tt_groupsBE tt_groups { get; set; }
        public bool IsPersonExist { get; set; }
        #endregion

        #region 接口调用
        /// <summary>
        /// Each method in this region returns an empty string, the no-error value by the doc
        /// comments here, and does nothing else.
        /// </summary>
        public string UpdateClient(int cid)
        {
            return "";
        }

        public string OutputAddComCharge()
        {
            return "";
        }

        public string OutputDelComCharge()
        {
            return "";
        }
        /// <summary>
        /// 输出体检人员的基本信息2
        /// </summary>
        public string OutputPersonBaseInfo2()
        {
            return "";
        }
        /// <summary>
        /// 重新输出单位收费项目接口
        /// </summary>
        /// <param name="sfPayID">收费记录编码</param>
        /// <param name="payComIDs">项目ID列表</param>
        /// <returns>错误消息，为空则表示无错误</returns>
        public string ReOutputComCharge(int sfPayID, string payComIDs)
        {
            return "";
        }
        /// <summary>
        /// 重新输出取消单位收费项目接口
        /// </summary>
        /// <param name="sfPayID">收费记录编码</param>
        /// <param name="payComIDs">项目ID列表</param>
        /// <returns>错误消息，为空则表示无错误</returns>
        public string ReOutputDelCharge(int sfPayID, string payComIDs)
        {
            return "";
        }
        /// <summary>
        /// 体检人员修改医院端信息NEWMAN
        /// </summary>
        public string UpdateClinetMangerFromHis()
        {
            return "";
        }
        /// <summary>
        /// 单位消息接口
        /// </summary>
        /// <returns>发送是否成功</returns>
        public string SendGroupsManager()
        {
            return "";
        }

        /// <summary>
        /// 人员消息接口
        /// </summary>
        /// <returns>发送是否成功</returns>
        public string SendClinetManager(string cid, string reg_id)
        {
            return "";
        }

        /// <summary>
        /// 发送收费消息
        /// </summary>
        /// <param name="bill_code">单据号</param>
        /// <returns>发送是否成功</returns>
        public string SendSFManager(string bill_code)
        {
            return "";
        }

        /// <summary>
        /// 发送取消收费的消息
        /// </summary>
        /// <param name="bill_code">单据号</param>
        /// <returns>发送是否成功</returns>
        public string SendQuXiaoSFManger(string bill_code)
        {
            return "";
        }
        #endregion

        #region 属性
        /// <summary>
        /// The wrappers store and return the given reference as is, with no validation.
        /// </summary>
        public Kh_clientBE Kh_client
        {
            get
            {
                return kh_client;
            }
            set
            {
                kh_client = value;
            }
        }

        public Kh_client_infoBE Kh_client_info
        {
            get
            {
                return kh_client_info;
            }
            set
            {
                kh_client_info = value;
            }
        }

        public Tj_registBE Tj_regist
        {
            get
            {
                return tj_regist;
            }
            set
            {
                tj_regist = value;
            }
        }

        public List<Tj_check_itemBE> Tj_check_items
        {
            get
            {
                return tj_check_items;
            }
            set
            {
                tj_check_items = value;
            }
        }

        public List<Tj_ks_summaryBE> Tj_ks_summarys
        {
            get
            {
                return tj_ks_summarys;
            }
            set
            {
                tj_ks_summarys = value;
            }
        }

        public List<Tj_ks_sumary_detailBE> Tj_ks_sumary_details
        {
            get
            {
                return tj_ks_sumary_details;
            }
            set
            {
                tj_ks_sumary_details = value;
            }
        }

        public ClinetCheckResultBE Client_check_result
        {
            get
            {
                return client_check_result;
            }
            set
            {
                client_check_result = value;
            }
        }

        public TJ_REG_JKZBE Jkz_result
        {
            get
            {
                return jkz_result;
            }
            set
            {
                jkz_result = value;
            }
        }
        public string Interface_bus_code
        {
            get
            {
                return interface_bus_code;
            }
            set
            {
                interface_bus_code = value;
            }
        }

        public string Interface_return_code
        {
            get
            {
                return interface_return_code;
            }
            set
            {
                interface_return_code = value;
            }
        }
        public string User_code
        {
            get
            {
                return user_code;
            }
            set
            {
                user_code = value;
            }
        }

        public string User_name
        {
            get
            {
                return user_name;
            }
            set
            {
                user_name = value;
            }
        }

        public string Oper_code
        {
            get
            {
                return oper_code;
            }
            set
            {
                oper_code = value;
            }
        }

        public string Worker_name
        {
            get
            {
                return worker_name;
            }
            set
            {
                worker_name = value;
            }
        }

        public string Kh_mobile
        {
            get
            {
                return kh_mobile;
            }
            set
            {
                kh_mobile = value;
            }
        }

        public string ServerPage
        {
            get
            {
                return serverpage;
            }
            set
            {
                serverpage = value;
            }
        }
        #endregion

        #region"===========================方法============================"

        /// <summary>
        /// 输出体检人员的基本信息
        /// </summary>
        public string OutputPersonBaseInfo()
        {
            // Returns the empty no-error string without sending anything.
            string backMsg = "";
            
            
            return backMsg;
        }
        /// <summary>
        /// 输出体检人员的体检信息
        /// </summary>
        /// <returns>错误消息，为空则表示无错误</returns>
        public string OutputPersonRegInfo()
        {
            string backMsg = "";
            return backMsg;
        }

        /// <summary>
        /// 向医院调取体检号
        /// </summary>
        /// <param name="errString">传出错误信息</param>
        /// <returns>体检号</returns>
        public string GetPersonCode(ref string errString)
        {
            // errString is cleared and the code returned is empty, so callers get neither a code
            // nor an error.
            errString = "";
            return "";
            
        }
        /// <summary>
        /// 回写体检号
        /// </summary>
        /// <param name="errString">传出错误信息</param>
        /// <returns>错误消息，为空则表示无错误</returns>
        public string UpdatePersonInfo(ref string errString)
        {
            errString = "";
            return "";
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// InitBaseInfo and FreeInfo have empty bodies and change no state.
        /// </summary>
        public void InitBaseInfo()
        {
            
        }
        public void FreeInfo()
        {

        }

        #endregion

        /// <summary>
        /// Pay types 1 and 3 insert one HIS order per item row. Other pay types withdraw the same
        /// orders. Every row's error is kept, so a failed row is reported even when a later one
        /// succeeds, and every failure is logged.
        /// </summary>
        public string OutputPersonMoneyInfo(int table_Record_Id, int p_pay_kind_id, int p_PAY_TYPE_ID)
        {
            // Each row's text is appended in row order. A success adds an empty string, so err
            // stays empty only when every row succeeds.
            string err = "";
            // The table must have the Chinese-named columns read below, or the DataRow indexer
            // throws for the missing column.
            DataTable temp_table = GetMoneyInfo(table_Record_Id, p_pay_kind_id);
            if (p_PAY_TYPE_ID == 1 || p_PAY_TYPE_ID == 3)
            {
                for (int i = 0; i < temp_table.Rows.Count; i++)
                {
                    int Type = 0;
                    // In the insert branch, a row with a blank combination type is skipped and
                    // never sent.
                    if (temp_table.Rows[i]["组合类型"].ToString().Trim().Equals(""))
                    {
                        continue;
                    }
                    // The type comes from the lowercased combination type text: containing pacs
                    // gives 2, otherwise containing lis gives 1, and anything else stays 0.
                    // Example: "PACS-CT" gives 2, "Lis" gives 1 and "ECG" gives 0. The pacs test
                    // runs first, so text with both words gives 2.
                    if (temp_table.Rows[i]["组合类型"].ToString().ToLower().Contains("pacs"))
                    {
                        Type = 2;
                    }
                    else if (temp_table.Rows[i]["组合类型"].ToString().ToLower().Contains("lis"))
                    {
                        Type = 1;
                    }
                    // The apply code is the exam number followed directly by the combination id,
                    // so "T100" and "25" give "T10025", the same key the delete branch builds. The
                    // item name fills both the item name and the check location, the department
                    // fills both departments, and the specimen type is empty. A blank or
                    // non-numeric amount makes Convert.ToDecimal throw before the row is sent,
                    // which ends the loop with earlier rows already inserted.
                    err += InsertInterface(Type, temp_table.Rows[i]["体检号"].ToString().Trim() + temp_table.Rows[i]["组合id"].ToString().Trim(),
                                             temp_table.Rows[i]["体检号"].ToString().Trim(), temp_table.Rows[i]["姓名"].ToString().Trim(), temp_table.Rows[i]["性别"].ToString().Trim(),
                                             temp_table.Rows[i]["年龄"].ToString().Trim(), temp_table.Rows[i]["科室名称"].ToString().Trim(), temp_table.Rows[i]["申请医生"].ToString().Trim(),
                                             temp_table.Rows[i]["组合id"].ToString().Trim(), temp_table.Rows[i]["组合名称"].ToString().Trim(), temp_table.Rows[i]["组合名称"].ToString().Trim(), Convert.ToDecimal(temp_table.Rows[i]["金额"].ToString().Trim()), temp_table.Rows[i]["科室名称"].ToString().Trim(), "");
                }
                // The per-row texts are dropped. The caller gets one fixed message, and the
                // details exist only in the logs written by InsertInterface.
                if (!err.Equals(""))
                {
                    return "插入HIS接口有错误消息，请查看程序运行日志!";
                }
            }
            else
            {
                for (int i = 0; i < temp_table.Rows.Count; i++)
                {
                    int Type = 0;
                    // In the delete branch a blank type is not skipped but set to 2. The tests
                    // below cannot change it, because blank text contains neither word.
                    if (temp_table.Rows[i]["组合类型"].ToString().Trim().Equals(""))
                    {
                        Type = 2;
                        
                    }
                    if (temp_table.Rows[i]["组合类型"].ToString().ToLower().Contains("pacs"))
                    {
                        Type = 2;
                    }
                    else if (temp_table.Rows[i]["组合类型"].ToString().ToLower().Contains("lis"))
                    {
                        Type = 1;
                    }
                    
                    err += DeleteInterface(Type, temp_table.Rows[i]["体检号"].ToString().Trim() + temp_table.Rows[i]["组合id"].ToString().Trim());
                }
                // Both branches return the same fixed message, so DeleteInterface's own text,
                // including its already-done text, never reaches the caller.
                if (!err.Equals(""))
                {
                    return "插入HIS接口有错误消息，请查看程序运行日志!";
                }
            }
            // Reached only with err empty, so an empty table or all-successful rows return an
            // empty string.
            return err;
        }
        public string OutputPersonCheckInfos()
        {
            return "";
        }
        public string OutputPersonCheckMainInfos()
        {
            return "";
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

        /// <summary>
        /// Sends one apply row to p_PhysicalApply_Insert on a new connection. It returns an empty
        /// string on success, or a fixed failure text with the details logged.
        /// </summary>
        public string InsertInterface(int f_ApplyType, string f_ApplyCode, string f_PhysicalNum, string f_PatientName, string f_Sex, string f_Age, string f_FromDepartment,
                                string f_FromDoctor, string f_ItemCode, string f_ItemName, string f_CheckLocation, decimal f_Money, string f_DoDepartment, string f_SpecimenType)
        {
            // -999 is only the starting value of the return-value parameter, and the procedure's
            // result replaces it after execution.
            int returnint = -999;
            MSSqlDataAccess data = new MSSqlDataAccess();
            QueryParameterCollection queryArgs = new QueryParameterCollection();
            queryArgs.Add("@f_ApplyType", f_ApplyType, DbType.Int32);
            queryArgs.Add("@f_ApplyCode", f_ApplyCode, DbType.String);
            queryArgs.Add("@f_PhysicalNum", f_PhysicalNum, DbType.String);
            queryArgs.Add("@f_PatientName", f_PatientName, DbType.String);
            queryArgs.Add("@f_Sex", f_Sex, DbType.String);
            queryArgs.Add("@f_Age", f_Age, DbType.String);
            queryArgs.Add("@f_FromDepartment", f_FromDepartment, DbType.String);
            queryArgs.Add("@f_FromDoctor", f_FromDoctor, DbType.String);
            queryArgs.Add("@f_ItemCode", f_ItemCode, DbType.String);
            queryArgs.Add("@f_ItemName", f_ItemName, DbType.String);
            queryArgs.Add("@f_CheckLocation", f_CheckLocation, DbType.String);
            queryArgs.Add("@f_Money", f_Money, DbType.Decimal);
            queryArgs.Add("@f_DoDepartment", f_DoDepartment, DbType.String);
            queryArgs.Add("@f_SpecimenType", f_SpecimenType, DbType.String);
            queryArgs.Add("@return", returnint, DbType.Int32);
            queryArgs["@return"].Direction = ParameterDirection.ReturnValue;
            try
            {
                data.Open();
                data.ExecuteNonQuery(CommandType.StoredProcedure, "p_PhysicalApply_Insert", queryArgs);
                // A DBNull return makes Convert.ToInt32 throw, and the catch below logs that like
                // any other exception.
                returnint = Convert.ToInt32(queryArgs["@return"].Value);
                // Only a positive return counts as success. Zero or a negative value is logged
                // together with every input under Error_PhysicalApply_Insert_Return.
                if (returnint <= 0)
                {
                    string saveinfo = "输入参数：f_ApplyType=" + f_ApplyType.ToString() + ",f_ApplyCode=" + f_ApplyCode + ",f_PhysicalNum="
                        + f_PhysicalNum + ",f_PatientName=" + f_PatientName + ",f_Sex =" + f_Sex + ",f_Age=" + f_Age + ",f_FromDepartment="
                        + f_FromDepartment + ",f_FromDoctor =" + f_FromDoctor + ",f_ItemCode=" + f_ItemCode + ",f_ItemName=" + f_ItemName + ",f_CheckLocation =" + f_CheckLocation + ",f_Money="
                        + f_Money.ToString() + ",f_DoDepartment=" + f_DoDepartment + ",f_SpecimenType =" + f_SpecimenType + "。返回值："
                        + returnint.ToString() + ";\r\n";
                    BusessTools.SaveLog(saveinfo, "Error_PhysicalApply_Insert_Return");
                    return "HIS接口失败!请查询日志";
                }
            }
            catch (Exception e)
            {
                // Exceptions from Open or from execution are logged under
                // Error_PhysicalApply_Insert with message, source and target site.
                BusessTools.SaveLog("异常原因：" + e.Message + e.Source + e.TargetSite + "\r\n", "Error_PhysicalApply_Insert");
                return "HIS接口失败!请查询日志";
            }
            finally
            {
                // The finally block runs on every path, including the early returns above.
                data.Close();
            }
            return "";
        }

        /// <summary>
        /// Withdraws the apply row identified by type and apply code through
        /// p_PhysicalApply_Delete.
        /// </summary>
        public string DeleteInterface(int f_ApplyType, string f_ApplyCode)
        {
            int returnint = 0;
            MSSqlDataAccess data = new MSSqlDataAccess();
            QueryParameterCollection queryArgs = new QueryParameterCollection();
            queryArgs.Add("@f_ApplyType", f_ApplyType, DbType.Int32);
            queryArgs.Add("@f_ApplyCode", f_ApplyCode, DbType.String);
            queryArgs.Add("@return", returnint, DbType.Int32);
            queryArgs["@return"].Direction = ParameterDirection.ReturnValue;
            try
            {
                data.Open();
                data.ExecuteNonQuery(CommandType.StoredProcedure, "p_PhysicalApply_Delete", queryArgs);
                returnint = Convert.ToInt32(queryArgs["@return"].Value);
                // Unlike insert, a zero return counts as success here, and only negative values
                // fail. Every negative value returns the same already-done text to the caller, but
                // only -999 also gets that text as a prefix on the log line.
                if (returnint < 0)
                {
                    string saveinfo = "输入参数：f_ApplyType=" + f_ApplyType.ToString() + ",f_ApplyCode=" + f_ApplyCode + "。返回值："
                        + returnint.ToString() + ";\r\n";
                    if (returnint == -999)
                    {
                        saveinfo = "此项目已做完，不能减项," + saveinfo;
                    }
                    BusessTools.SaveLog(saveinfo, "Error_PhysicalApply_Delete_Return");
                    return "此项目已做完，不能减项";
                }
            }
            catch (Exception e)
            {
                // Exceptions return the generic failure text, not the already-done text.
                BusessTools.SaveLog("异常原因：" + e.Message + e.Source + e.TargetSite + "\r\n", "Error_PhysicalApply_Delete");
                return "HIS接口失败!请查询日志";
            }
            finally
            {
                data.Close();
            }
            return "";
        }

        /// <summary>
        /// Pay kind 1 reads the personal charge view and every other kind reads the group view,
        /// both keyed by the charge number. The connection is closed even if the query throws.
        /// </summary>
        public DataTable GetMoneyInfo(int table_Record_Id, int p_pay_kind_id)
        {
            OracleDataAccess data = new OracleDataAccess();
            string sql = "";
            if (p_pay_kind_id == 1)
            {
                // The charge number is bound through the parameter added below and is never joined
                // into the SQL text.
                sql = "select * from JIEKOU_HIS_PERSON_MONEY_INFO where 收费号 = :table_Record_Id";
            }
            else
            {
                sql = "select * from JIEKOU_HIS_GROUP_MONEY_INFO where 收费号 = :table_Record_Id";
            }
            QueryParameterCollection queryArgs = new QueryParameterCollection();
            queryArgs.Add("table_Record_Id", table_Record_Id, DbType.Int32);
            DataSet ds = new DataSet();
            
            data.Open();
            try
            {
                if (queryArgs.Count > 0)
                {
                    ds = data.ExecuteDataset(CommandType.Text, sql, queryArgs);
                }
                else
                {
                    ds = data.ExecuteDataset(CommandType.Text, sql);
                }
            }
            finally
            {
                data.Close();
            }
            // Only the first result table is used. A charge number with no rows gives an empty
            // table, so the caller's loops run zero times.
            return ds.Tables[0];
        }
        #region 输出给HIS体检系统体检接口web服务接口的方法
        /// <summary>
        /// 输出体检者体检信息到HIS数据公共平台中
        /// </summary>
        /// <param name="checkResults">体检结果</param>
        /// <returns>输出的数据</returns>
        private string GetCheckInfoJSON(ClinetCheckResultBE checkResults)
        {
            // GetCheckInfoJSON and GetJkzInfoJSON ignore their arguments and return an empty
            // string.
            return "";
        }

        /// <summary>
        /// 输出体检人员的体检救助值信息
        /// </summary>
        /// <param name="jkzResults">救助值结果列表</param>
        /// <returns>输出的数据</returns>
        private string GetJkzInfoJSON(List<TJ_REG_JKZBE> jkzResults)
        {
            return "";
        }

        #endregion

        /// <summary>
        /// These three methods also return the empty no-error string and have no side effects.
        /// </summary>
        public string OutputPersonDelRegCom()
        {
            return "";
        }

        public string OutputPersonAddRegCom()
        {
            return "";
        }

        public string OutputErrorPersonRegCom(Interface_Send_ErrorBE send_ErrorBe)
        {
            return "";
        }
    }
}
