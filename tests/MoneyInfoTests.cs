/*
 * Tests how charge lines are sent to the HIS as orders and withdrawn again, for single-person and
 * group charges. Charge writes three lines per charge. Send pushes them through MoneyInfo. Order
 * reads back the HIS row built from the exam number followed by the item number. Pay type 1 sends
 * the lines and 2 withdraws them. Any failure is reported only by one fixed message.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CheckUpInterFace.Tests
{
    public class MoneyInfoTests
    {
        /// <summary>
        /// Inserts items 25, 26 and 27 typed 'PACS', 'lis' and blank, so exam "T601" yields order
        /// codes T60125, T60126 and T60127.
        /// </summary>
        static void Charge(string table, int chargeNo, string examNo)
        {
            Db.Exam("insert into " + table + " values ({0}, 'PACS', {1}, 25, '张三', '男', '40', '放射科', '李医生', '胸部CT', 180.5),"
                + " ({0}, 'lis', {1}, 26, '张三', '男', '40', '检验科', '李医生', '血常规', 20),"
                + " ({0}, '', {1}, 27, '张三', '男', '40', '内科', '李医生', '内科检查', 10)", chargeNo, examNo);
        }

        static string Send(int chargeNo, int payType)
        {
            MoneyInfo money = new MoneyInfo();
            money.SetMoneyInfo(chargeNo, 1, payType);
            return money.OutputMoneyInfo();
        }

        static object Order(string applyCode)
        {
            return Db.His("select f_applytype || ' ' || f_itemname || ' ' || f_money from physical_apply where f_applycode = {0}", applyCode);
        }

        /// <summary>The call, with the HIS's withdrawal procedure out of reach, so that calling it throws.</summary>
        static string WithoutTheDeleteProcedure(Func<string> call)
        {
            // Renaming the function makes the HIS withdrawal call fail; the finally block restores
            // the name even if the call throws, so later tests can still withdraw.
            Db.His("alter function p_physicalapply_delete rename to p_physicalapply_delete_away");
            try
            {
                return call();
            }
            finally
            {
                Db.His("alter function p_physicalapply_delete_away rename to p_physicalapply_delete");
            }
        }

        [Fact]
        public void SendsEachTypedItemAsAnOrderAndWithdrawsThem()
        {
            Charge("jiekou_his_person_money_info", 601, "T601");
            Assert.Equal("", Send(601, 1));
            Assert.Equal("2 胸部CT 180.5", Order("T60125"));
            Assert.Equal("1 血常规 20", Order("T60126"));
            // A line with a blank type produces no order at all.
            Assert.Null(Order("T60127"));

            // The failed withdrawal leaves the order in place, and a second withdrawal with the
            // procedure restored then removes both orders.
            Assert.Equal("插入HIS接口有错误消息，请查看程序运行日志!", WithoutTheDeleteProcedure(() => Send(601, 2)));
            Assert.NotNull(Order("T60125"));
            Assert.Equal("", Send(601, 2));
            Assert.Null(Order("T60125"));
            Assert.Null(Order("T60126"));
        }

        [Fact]
        public void ReportsAFailedItemWhenALaterOneIsSentAndLogsIt()
        {
            string log = Path.Combine(Application.StartupPath, "log");
            // Deletes the old log folder so that the file read below can only come from this run.
            if (Directory.Exists(log))
                Directory.Delete(log, true);
            Charge("jiekou_his_person_money_info", 602, "T602");
            // A row already holding code T60225 makes the insert of item 25 return 0. Item 26 is
            // still sent, so one failed line does not stop the others.
            Db.His("insert into physical_apply (f_applytype, f_applycode) values (2, 'T60225')");

            Assert.Equal("插入HIS接口有错误消息，请查看程序运行日志!", Send(602, 3));
            Assert.Equal("1 血常规 20", Order("T60226"));
            string logged = File.ReadAllText(Path.Combine(log, DateTime.Now.ToLongDateString(), "Error_PhysicalApply_Insert_Return"));
            Assert.Contains("f_ApplyCode=T60225", logged);
            Assert.Contains("返回值：0", logged);
        }

        [Fact]
        public void ReportsAnOrderAlreadyDoneAndKeepsIt()
        {
            Charge("jiekou_his_person_money_info", 603, "T603");
            Assert.Equal("", Send(603, 1));
            // Once the order is marked done, withdrawing it is reported as an error and the order
            // is kept, while the lab order T60326 is still withdrawn.
            Db.His("update physical_apply set f_done = 1 where f_applycode = 'T60325'");

            Assert.Equal("插入HIS接口有错误消息，请查看程序运行日志!", Send(603, 2));
            Assert.NotNull(Order("T60325"));
            Assert.Null(Order("T60326"));
        }

        [Fact]
        public void RegInfoHhTorlaNoSendsAGroupChargeAndReportsAFailedWithdrawal()
        {
            Charge("jiekou_his_group_money_info", 604, "T604");
            ICheckUp adapter = new InterFaceConfig().CheckUpConfig("RegInfo_Hh_TorlaNo");
            Assert.Equal("", adapter.OutputPersonMoneyInfo(604, 2, 1));
            Assert.Equal("2 胸部CT 180.5", Order("T60425"));
            Assert.Equal("插入HIS接口有错误消息，请查看程序运行日志!", WithoutTheDeleteProcedure(() => adapter.OutputPersonMoneyInfo(604, 2, 2)));

            Charge("jiekou_his_group_money_info", 605, "T605");
            Db.His("insert into physical_apply (f_applytype, f_applycode) values (2, 'T60525')");
            Assert.Equal("插入HIS接口有错误消息，请查看程序运行日志!", adapter.OutputPersonMoneyInfo(605, 2, 1));
            Assert.Equal("1 血常规 20", Order("T60526"));

            // After the stored type of T60425 changes from 2 to 1, withdrawing it is reported as
            // an error, but T60426 is still withdrawn.
            Db.His("update physical_apply set f_applytype = 1 where f_applycode = 'T60425'");
            Assert.Equal("插入HIS接口有错误消息，请查看程序运行日志!", adapter.OutputPersonMoneyInfo(604, 2, 2));
            Assert.Null(Order("T60426"));
        }
    }
}
