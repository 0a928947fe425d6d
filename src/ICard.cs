namespace CheckUpInterFace
{
    /// <summary>
    /// 发卡机接口: issue, charge, read and top up a prepaid examination card.
    /// </summary>
    public interface ICard
    {
        bool CreateCard(string cardNo, string cardMoney);
        bool WriteCard(int pay_Type_Id, decimal receivable, ref string errString);
        string ReadCard(ref long card_money);
        bool AddValueCard(string money, long kardMoney);
    }
}
