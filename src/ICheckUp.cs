/*
 * Declares the contract for a checkup interface with the hospital system. Its properties carry the
 * client, registration, check-item, summary and result records, plus operator and card
 * identifiers. Its methods turn that data into outgoing messages or send it on. Most methods take
 * no arguments, so they can work only from values already assigned to the instance's properties.
 * Each returns its result as a string.
 */
using System;
using System.Collections.Generic;
using CheckUpBE;
using System.Xml.Serialization;
using System.Data.SqlClient;
using CommonAccess;
using LogHelper;

namespace CheckUpInterFace
{
    public interface ICheckUp
    {
        Kh_clientBE Kh_client { get; set; }
        Kh_client_infoBE Kh_client_info { get; set; }
        Tj_registBE Tj_regist { get; set; }
        List<Tj_check_itemBE> Tj_check_items { get; set; }
        List<Tj_ks_summaryBE> Tj_ks_summarys { get; set; }
        List<Tj_ks_sumary_detailBE> Tj_ks_sumary_details { get; set; }
        ClinetCheckResultBE Client_check_result { get; set; }
        TJ_REG_JKZBE Jkz_result { get; set; }
        string Interface_bus_code { get; set; }//业务类型代码
        string Interface_return_code { get; set; }//返回类型代码
        string User_code { get; set; }//医护人员编码
        string User_name { get; set; }//医护人员姓名
        string Oper_code { get; set; }//操作员编码（就是体检医院提供的系统操作员编码）
        string Worker_name { get; set; }//操作员姓名（就是体检医院提供的系统操作员编码的员工姓名）
        string Kh_mobile { get; set; }//客户电话
        string ServerPage { get; set; }

        string OutputPersonBaseInfo(); //输出个人基本信息

        string OutputPersonRegInfo(); //输出个人登记信息

        /// <summary>
        /// Unlike the other Output methods, this one takes a record id, a pay kind id and a pay
        /// type id as arguments instead of reading them from properties.
        /// </summary>
        string OutputPersonMoneyInfo(int table_Record_Id,int p_pay_kind_id,int p_PAY_TYPE_ID);//   输出个人收费信息

        string OutputPersonCheckInfos();//输出个人检查单

        string OutputPersonCheckMainInfos();//输出体检主表信息

        string OutputPersonAllRegInfos();//输出此卡号历史登记
        string OutputPersonAllCheckInfos();//输出此卡号历史诊断书信息
        string OutputPersonUpdateReginfo();
        string OutputPersonUpdateReturnInfo();//输出回退申请单
        /// <summary>
        /// Error text comes back through errString, separately from the returned value.
        /// </summary>
        string GetPersonCode(ref string errString);//查找个人基本信息是否存在，存在返回，不存在返回空值
        string Ctype { get; set; }//体检类型，判断是医疗证休检（1）还是自费体检（0）或健康证体检（2,3,4,c,C,H,4,X）
        string HisID { get; set; }//His卡对应的ID
        string HisCardCode { get; set; }//健康证件
        string ClinetName { get; set; }//姓名
        string Sfz { get; set; }//申请人工作台的身份证号
        bool IsPersonExist { get; set; }//用户是否存在
        string OutputPersonBaseInfo2(); //输出个人基本信息
        string ReOutputComCharge(int sfPayID,string payComIDs);
        string ReOutputDelCharge(int sfPayID,string payComIDs);
        string UpdateClinetMangerFromHis();//从His更新客户信息
        /// <summary>
        /// Uses the same ref errString pattern as GetPersonCode for reporting errors.
        /// </summary>
        string UpdatePersonInfo(ref String errString);
        string OutputPersonDelRegCom();
        string OutputPersonAddRegCom();
        void InitBaseInfo();//初始化His接口的配置信息
        void FreeInfo();//重置消息
        /// <summary>
        /// Takes the send-error record as an argument instead of reading instance state.
        /// </summary>
        string OutputErrorPersonRegCom(Interface_Send_ErrorBE send_ErrorBe);
        Tt_groupsBE tt_groups { get; set; }
        string SendGroupsManager();//将集团信息发送到HIS
        /// <summary>
        /// cid is a string here but an int in UpdateClient, so callers must convert between the
        /// two.
        /// </summary>
        string SendClinetManager(string cid,string reg_id);//将个人登记信息发送到医院
        string SendSFManager(string bill_code);//交费通知
        string SendQuXiaoSFManger(string bill_code);//取消交费通知消息
        string OutputAddComCharge();
        string OutputDelComCharge();
        string UpdateClient(int cid);
    }
}
