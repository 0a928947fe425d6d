namespace CheckUpInterFace
{
    /// <summary>
    /// 项目单价数据传送
    /// </summary>
   public class MoneyInfo
    {
       #region 变量声明

       /// <summary>
       /// These values stay 0 until SetMoneyInfo is called. Calling OutputMoneyInfo first sends
       /// zeros.
       /// </summary>
       int table_Record_Id;
       int pay_kind_id;
       int pay_type_id;
       #endregion

       /// <summary>
       /// 构造函数
       /// </summary>
       public MoneyInfo()
       { }

       /// <summary>
       /// 设置数据内容
       /// </summary>
       /// <param name="table_Record_Id">数据主表ID</param>
       /// <param name="p_pay_kind_id">收费类别</param>
       /// <param name="p_PAY_TYPE_ID">结算类别</param>
       public void SetMoneyInfo(int table_Record_Id, int p_pay_kind_id, int p_PAY_TYPE_ID)
       {
           this.table_Record_Id = table_Record_Id;
           this.pay_kind_id = p_pay_kind_id;
           this.pay_type_id = p_PAY_TYPE_ID;
       }

       /// <summary>
       /// 输出收费信息
       /// </summary>
       /// <returns>返回XML字符串类型，为空则成功</returns>
       public string OutputMoneyInfo()
       {
           #region 送金额
           // OutputPelvoVik is always used here, whatever interface class InterFaceConfig would
           // load.
           ICheckUp outMoney = new OutputPelvoVik();
           // Per the interface docs, an empty result means success.
           string moneyCon = outMoney.OutputPersonMoneyInfo(table_Record_Id, pay_kind_id, pay_type_id);
           return moneyCon;
           #endregion

       }
    }
}
