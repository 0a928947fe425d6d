/*
 * Drives BraviMex's charge calls end to end against the examination database and the platform,
 * then checks what they left behind. Pay writes a payment and its combination rows straight into
 * sf_check_pay and sf_check_pay_com. The adapter call then charges or cancels them. Row and Log
 * read back the stored place, charge code and feedback, and the logged outgoing message. Most
 * tests first register the client through BraviMexPersonTests.Register so the PID carries a HIS id
 * the platform knows; the last test skips that to get an AE reply. Registration numbers 801 to 806
 * keep each test on its own rows.
 */
using System.Data;
using CheckUpBE;
using Xunit;

namespace CheckUpInterFace.Tests
{
    public class BraviMexChargeTests
    {
        /// <summary>
        /// add and del are comma-separated combination ids with a trailing comma, as in "101,102,";
        /// Modify_by is fixed at 6, the same value Pay stores in its payment row.
        /// </summary>
        static BraviMex Adapter(int regId = 0, string add = "", string del = "")
        {
            BraviMex adapter = (BraviMex)new InterFaceConfig().CheckUpConfig("BraviMex");
            adapter.Tj_regist = new Tj_registBE { Reg_id = regId, AddComIds = add, DelComIds = del, Modify_by = 6 };
            return adapter;
        }

        /// <summary>Pay record payId of registration n, one row payId*10+k per combination, at the discount given.</summary>
        static void Pay(int n, int payId, int payType, params object[] comsAndDiscounts)
        {
            // sf_check_pay is filled by column position: id, registration, pay type, then the
            // fixed 6.
            Db.Exam("insert into sf_check_pay values ({0}, {1}, {2}, 6)", payId, n, payType);
            // The trailing arguments come in pairs of combination id and discount, and k steps by
            // two. Pay(801, 8011, 1, 101, 0.8m, 104, 1m) gives row 80111 for 101 at 0.8 and row
            // 80112 for 104 at 1. An odd count runs k + 1 out of range, and no pairs, as in
            // Pay(802, 8022, 4), writes only the payment row.
            for (int k = 0; k < comsAndDiscounts.Length; k += 2)
                Db.Exam("insert into sf_check_pay_com (check_pay_com_id, check_pay_id, com_id, discount) values ({0}, {1}, {2}, {3})",
                    payId * 10 + k / 2 + 1, payId, comsAndDiscounts[k], comsAndDiscounts[k + 1]);
        }

        /// <summary>
        /// coalesce turns a missing place, code or feedback into "", so a row never charged
        /// compares equal to ""; Rows[0] throws when no row has that id.
        /// </summary>
        static DataRow Row(int checkPayComId)
        {
            return Db.ExamTable("select coalesce(interface_place, '') as place, coalesce(interface_code, '') as code, coalesce(feedback, '') as feedback from sf_check_pay_com where check_pay_com_id = {0}", checkPayComId).Rows[0];
        }

        /// <summary>
        /// Newest jb_log entry whose content matches the LIKE pattern, so % and _ act as wildcards;
        /// "" when nothing matches.
        /// </summary>
        static string Log(string like)
        {
            DataTable dt = Db.ExamTable("select content_before_operate from jb_log where content_before_operate like {0} order by jb_log_id desc limit 1", like);
            return dt.Rows.Count == 0 ? "" : dt.Rows[0][0].ToString();
        }

        /// <summary>
        /// Registers client n at the platform and builds the PID and PV1 lines, joined by \r, that
        /// the charge calls take; the PID carries the HIS id the platform gave.
        /// </summary>
        static string Pid(int n)
        {
            return "PID|1|" + BraviMexPersonTests.Register(n)["hisid"] + "\rPV1|1|H";
        }

        [Fact]
        public void OutChargeAfterRegChargesEachFeeItemAtPriceTimesDiscountTimesQuantity()
        {
            string pid = Pid(801);
            Pay(801, 8011, 1, 101, 0.8m, 104, 1m);
            Assert.Equal("", Adapter().OutChargeAfterReg(pid, 801));
            // Combination 101 at 0.8 goes out as two FT2 fee items, whose set ids 1 and 2 are kept
            // in interface_place. The charge code, starting with C, is then used to find the
            // logged EXS^E01 message. Combination 104 gets no code, as in the free-combination
            // test.
            Assert.Equal("\rFT2|1\rFT2|2", Row(80111)["place"]);
            Assert.StartsWith("C", Row(80111)["code"].ToString());
            string sent = Log("%EXS^E01%" + Row(80111)["code"] + "%");
            Assert.Contains("\rFT2|1|F1001|2|20.000|117|", sent);
            Assert.Contains("\rFT2|2|F1002|1|24.0|117|", sent);
            Assert.Equal("", Row(80112)["code"]);
        }

        [Fact]
        public void OutputAddComChargeChargesTheAddedCombinationsAndOutputDelComChargeCancelsThem()
        {
            BraviMexPersonTests.Register(802);
            // Pay type 3 here; the added combinations, 101 at full price and 102 at half, are both
            // charged.
            Pay(802, 8021, 3, 101, 1m, 102, 0.5m);
            Assert.Equal("", Adapter(802, "101,102,").OutputAddComCharge());
            Assert.StartsWith("C", Row(80211)["code"].ToString());
            Assert.StartsWith("C", Row(80212)["code"].ToString());

            // A type 4 payment without combination rows precedes the cancellation; only 101, named
            // in del, is marked 已取消, and 102 keeps an empty feedback.
            Pay(802, 8022, 4);
            Assert.Equal("", Adapter(802, "", "101,").OutputDelComCharge());
            Assert.Equal("已取消", Row(80211)["feedback"]);
            Assert.Equal("", Row(80212)["feedback"]);
        }

        [Fact]
        public void ReOutputComChargeResendsAndReOutputDelChargeCancelsThePayRows()
        {
            BraviMexPersonTests.Register(803);
            Pay(803, 8031, 1, 101, 1m, 102, 1m);
            Assert.Equal("", Adapter().ReOutputComCharge(8031, "80311,80312"));
            string code = Row(80312)["code"].ToString();
            Assert.StartsWith("C", code);

            Assert.Equal("", Adapter().ReOutputDelCharge(8031, "80312"));
            Assert.Equal("已取消", Row(80312)["feedback"]);
            // Cancelling the same row twice is refused: the second call returns the platform
            // failure text instead of "".
            Assert.StartsWith("访问平台取消收费失败！", Adapter().ReOutputDelCharge(8031, "80312"));
        }

        [Fact]
        public void ChargeSendsTheRowsUnderTheHeaderAndSkipsAFreeCombination()
        {
            BraviMex adapter = Adapter();
            // Charge takes a ready header, made of the EXS_E01 head, the PID and PV1 lines and an
            // open FT1 segment, plus rows holding check_pay_com_id, com_id and discount.
            string header = adapter.getHeadStr("EXS_E01", "3001") + Pid(804) + "\rFT1|";
            Pay(804, 8041, 1, 104, 1m, 102, 1m);
            DataTable rows = Db.ExamTable("select check_pay_com_id, com_id, discount from sf_check_pay_com where check_pay_id = 8041 order by 1");
            Assert.Equal("", adapter.Charge(header, rows));
            // Combination 104 is free, so row 80411 stays without a code while 80412, for 102, is
            // charged.
            Assert.Equal("", Row(80411)["code"]);
            Assert.StartsWith("C", Row(80412)["code"].ToString());
        }

        [Fact]
        public void AnUnknownTreatmentCodeOrACombinationWithoutOneStopsTheCharge()
        {
            string pid = Pid(805);
            // Combination 105 is given treatment code ZL999, which has no fee item; on conflict do
            // nothing lets a rerun find the row already there.
            Db.Exam("insert into tc_com values (105, '骨密度', 'GMD', 'ZL999', '', 10) on conflict do nothing");
            Pay(805, 8051, 1, 105, 1m);
            // The call returns a text starting with 1004AE and logs which treatment code lacks a
            // fee item.
            Assert.StartsWith("1004AE", Adapter().OutChargeAfterReg(pid, 805));
            Assert.Contains("诊疗idZL999没有对应的收费项目", Log("%ZL999%"));

            // Combination 103 has no treatment code at all, and ReOutputComCharge names the
            // combination in its error.
            Pay(805, 8052, 3, 103, 1m);
            Assert.Equal("组合内科检查没有对应诊疗id", Adapter().ReOutputComCharge(8052, "80521"));
        }

        [Fact]
        public void AnAeReplyStopsTheRunAndIsLogged()
        {
            // Sample.Person alone leaves the client unregistered, and the PID names H-none, which
            // the platform does not know.
            Sample.Person(806);
            Pay(806, 8061, 1, 101, 1m, 102, 1m);
            Assert.StartsWith("访问平台生成费用划价单失败！", Adapter().OutChargeAfterReg("PID|1|H-none\rPV1|1|H", 806));
            // The AE reply ends the run: 80612, the second combination, gets no code, and the log
            // keeps the failure text with the platform's reason.
            Assert.Equal("", Row(80612)["code"]);
            Assert.Contains("未知患者H-none", Log("访问平台生成费用划价单失败%"));
        }
    }
}
