/*
 * Drives a card reader through UrfOperation to create stored-value cards, deduct or top up an
 * amount due, read the balance, and change it by a signed amount. Each method builds its own
 * UrfOperation and calls Exit in its finally block, so no reader object outlives a call. Amounts
 * arrive in yuan as strings or decimals, are rounded to two places and multiplied by 100, and go
 * to AddValue or DecValue as whole cents; a negative result from either is a failure. URFException
 * codes go to ErrorManager.CheckError before the failure is shown in a dialog or, for WriteCard,
 * returned in errString.
 */
using System;
using CheckUpInterFace;
using URF_R300;

namespace CheckUpInterFace
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls in any order.
    /// </summary>
    public class OutCardMoney : ICard
    {
        #region 构造函数
        /// <summary>
        /// 输出卡构造函数
        /// </summary>
        public OutCardMoney()
        {
        }
        #endregion

        #region 创建卡
        /// <summary>
        /// 创建卡
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="cardMoney">卡内充值金额</param>
        public bool CreateCard(string cardNo, string cardMoney)
        {
            UrfOperation urf = new UrfOperation();
            try
            {
                // The card must be initialised before anything is written. Any non-empty string
                // from INIT_CARD_PASS is taken as error text and stops creation with false.
                string initError = urf.INIT_CARD_PASS();
                if (!initError.Equals(""))
                {
                    System.Windows.Forms.MessageBox.Show(initError+"此卡已经创建或格式不正确", "警告");
                    urf.Exit();
                    return false;
                }
                // An empty amount becomes zero, so the card is still numbered and topped up with 0
                // cents.
                if (cardMoney.Equals(""))
                {
                    cardMoney = "0";
                }
                // A non-numeric amount throws FormatException here, before the card number is
                // written, and the catch does not handle it. Only URFException is caught.
                Decimal money = Convert.ToDecimal(cardMoney);
                // The number is written before the sign test, so a negative amount leaves a
                // numbered card with no value added and returns false.
                urf.Write(cardNo);
                if (money >= 0)
                {
                    // Math.Round on a decimal rounds halves to even: 12.345 becomes 12.34 and
                    // 12.355 becomes 12.36, so AddValue receives 1234 or 1236 cents.
                    money = Math.Round(money, 2);
                    Int64 card_addMoney = Convert.ToInt64(money * 100);
                    Int64 res = urf.AddValue(card_addMoney);
                    // The number is already on the card at this point, so a failed top-up is
                    // reported as a charge to finish later rather than as a failed creation.
                    if (res < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("此卡充值失败，请在充值界面继续充值！");
                        return false;
                    }
                    return true;
                }
                return false;
            }
            catch (URFException exp)
            {
                // The OK/Cancel answer only decides whether Exit is also called here. Finally
                // calls it anyway, and the method returns false for either button.
                ErrorManager.CheckError(exp.ErrorCode);
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("此卡已经创建或格式不正确,是否继续？", "警告", System.Windows.Forms.MessageBoxButtons.OKCancel);
                if (result == System.Windows.Forms.DialogResult.Cancel)
                {
                    urf.Exit();
                }
                return false;
            }
            finally
            {
                urf.Exit();
            }
        }
        #endregion

        #region 写入卡
        /// <summary>
        /// 写入卡
        /// </summary>
        /// <param name="pay_Type_Id">支付类型</param>
        /// <param name="receivable">应收金额</param>
        /// <param name="errString">传出错误信息</param>
        /// <returns>是否成功</returns>
        public bool WriteCard(int pay_Type_Id, decimal receivable, ref string errString)
        {
            // Failures are reported through errString, not a dialog. On success errString keeps
            // whatever value the caller passed in.
            UrfOperation urf = new UrfOperation();

            try
            {
                Decimal outMoney;
                Decimal card_write_money;
                Int64 outWrite;
                // Pay types 1 and 3 deduct the amount due after a balance check. Every other type
                // adds it as a top-up with no check.
                if (pay_Type_Id == 1 || pay_Type_Id == 3)
                {

                    outMoney = urf.ReadValue();
                    // ReadValue is in cents. Decimal division keeps them, so 1999 cents
                    // compares as 19.99 yuan.
                    if (outMoney > 0)
                    {
                        // A zero or negative reading skips the division. Zero stays zero, and a
                        // negative reading stays in raw units.
                        outMoney = outMoney / 100;
                    }

                    // The balance must cover the charge. A balance exactly equal to the amount
                    // due is enough.
                    if (outMoney - receivable >= 0)
                    {

                        // Example: 19.99 due against a balance of 19.99 leaves a difference of 0,
                        // so DecValue is called with 1999 cents.
                        card_write_money = Math.Round(receivable, 2);
                        Int64 card_decMoney = Convert.ToInt64(card_write_money * 100);
                        outWrite = urf.DecValue(card_decMoney);
                        if (outWrite < 0)
                        {
                            errString = "此卡缴费失败，请检查卡片！";
                            urf.Exit();
                            return false;
                        }
                        return true;
                    }
                    errString = "此卡余额不足，请检查卡片！";
                    urf.Exit();
                    return false;
                }
                else
                {
                    card_write_money = Math.Round(receivable, 2);
                    Int64 card_decMoney = Convert.ToInt64(card_write_money * 100);
                    outWrite = urf.AddValue(card_decMoney);
                    if (outWrite < 0)
                    {
                        errString = "此卡充值失败，请检查卡片！";
                        urf.Exit();
                        return false;
                    }
                    return true;
                }
            }
            catch (URFException exp)
            {
                // A URFException from reading, deducting or adding puts the same format message in
                // errString.
                ErrorManager.CheckError(exp.ErrorCode);
                errString = "此卡格式不正确";
                urf.Exit();
                return false;
            }
            finally
            {
                urf.Exit();
            }
        }
        #endregion

        #region 读取卡内金额
        /// <summary>
        /// 读取卡内金额
        /// </summary>
        /// <param name="card_money">传出卡内金额</param>
        /// <returns>卡号</returns>
        public string ReadCard(ref Int64 card_money)
        {
            string cardNo = "";
            UrfOperation urf = new UrfOperation();
            try
            {
                // The prompt is modal, so the card is read only after the operator dismisses it.
                System.Windows.Forms.MessageBox.Show("请放入卡片");
                cardNo = urf.Read();
                // For a card holding 1999 cents, card_money becomes 19 while the dialog shows
                // 19.99.
                Int64 init_money = urf.ReadValue();
                // The value returned is whole yuan, as the Int64 carries it; the value shown keeps
                // the cents.
                card_money = init_money / 100;
                System.Windows.Forms.MessageBox.Show("卡内实际金额为：" + (init_money / 100m).ToString() + " ，请与保存的金额进行核对!");
                return cardNo;
            }
            catch (URFException exp)
            {
                // On a reader error card_money keeps the caller's value, and the empty card number
                // signals the failure.
                ErrorManager.CheckError(exp.ErrorCode);
                System.Windows.Forms.MessageBox.Show("此卡充值失败或格式不正确！请检查卡片！", "警告");
                urf.Exit();
                return "";
            }
            finally
            {
                urf.Exit();
            }
        }
        #endregion

        #region  修改卡内金额
        /// <summary>
        /// 修改卡内金额
        /// </summary>
        /// <param name="money">修改的金额</param>
        /// <param name="kardMoney">卡内原始金额</param>
        /// <returns>是否成功</returns>
        public bool AddValueCard(string money, Int64 kardMoney)
        {
            UrfOperation urf = new UrfOperation();
            try
            {
                System.Windows.Forms.MessageBox.Show("请放入卡片");
                // The sign picks the operation: zero or positive is added, and negative is
                // deducted by its absolute value. A non-numeric string throws FormatException,
                // which the URFException catch does not take, so it leaves the method after
                // finally calls Exit.
                Decimal card_money = Convert.ToDecimal(money);
                if (card_money >= 0)
                {
                    card_money = Math.Round(card_money, 2);
                    Int64 card_addMoney = Convert.ToInt64(card_money * 100);
                    Int64 res = urf.AddValue(card_addMoney);
                    if (res < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("此卡充值失败，请检查卡片！");
                        urf.Exit();
                        return false;
                    }
                    return true;
                }
                else
                {
                    // Example: "-5.50" becomes 5.50. With kardMoney 5 the check below fails
                    // because 5 < 5.50, and with kardMoney 6 DecValue receives 550 cents.
                    card_money = Math.Abs(card_money);
                    // kardMoney is the balance the caller supplies, in whole yuan as ReadCard
                    // returns it, and is not re-read from the card. The deduction must not be
                    // larger than it.
                    if (kardMoney >= card_money)
                    {
                        card_money = Math.Round(card_money, 2);
                        Int64 card_decMoney = Convert.ToInt64(card_money * 100);
                        Int64 res = urf.DecValue(card_decMoney);
                        if (res < 0)
                        {
                            System.Windows.Forms.MessageBox.Show("此卡充值失败，请检查卡片！");
                            urf.Exit();
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("卡内余额不足，请重新输入金额!");
                        urf.Exit();
                        return false;
                    }

                }
            }
            catch (URFException exp)
            {
                ErrorManager.CheckError(exp.ErrorCode);
                System.Windows.Forms.MessageBox.Show("此卡充值失败或格式不正确！请检查卡片！", "警告");
                urf.Exit();
                return false;
            }
            finally
            {
                urf.Exit();
            }
        }
        #endregion
    }
}
