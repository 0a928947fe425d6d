/*
 * Each method creates a new OutCardMoney through the ICard interface and returns its result,
 * passing every argument straight through, so no state is kept between calls.
 */
using CheckUpInterFace;

namespace CheckUpInterFace
{
    /// <summary>
    /// 体检卡 发卡阅读类
    /// </summary>
    public class CardInfo
    {
        public CardInfo()
        { }
        //发卡接口实例化
        public bool CreateCard(string cardNo, string cardMoney)
        {
            ICard ct = new OutCardMoney();
            return ct.CreateCard(cardNo, cardMoney);
        }
        /// <summary>
        /// errString here, and money in ReadCard, are ref parameters, so whatever the card class
        /// writes into them reaches the caller.
        /// </summary>
        public bool WriteCard(int pay_Type_Id, decimal receivable, ref string errString)
        {
            ICard ct = new OutCardMoney();
            return ct.WriteCard(pay_Type_Id, receivable, ref errString);
        }
        public string ReadCard(ref long money)
        {
            ICard ct = new OutCardMoney();
            return ct.ReadCard(ref money);
        }
        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="money">充值金额</param>
        /// <param name="kardMoney">卡余额</param>
        /// <returns>是否充值成功</returns>
        public bool AddValueCard(string money, long kardMoney)
        {
            ICard ct = new OutCardMoney();
            return ct.AddValueCard(money,kardMoney);
        }
    }// end
}
