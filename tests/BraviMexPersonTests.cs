/*
 * Drives BraviMex's patient calls against the platform and the examination database. These cover
 * registering a client, finding one at the HIS, sending a visit, ordering and cancelling
 * combinations, updating a client, reading replies and building the PID and PV1 segments. Register
 * is the shared setup, also used by the charge tests: it seeds the sample client, registers it
 * through OutputPersonBaseInfo2 and returns the kh_client row holding the HIS id and outpatient
 * number the platform handed back. Query runs a HIS lookup on a fresh adapter and returns that
 * adapter, so its filled Kh_client and Kh_client_info can be checked. Client numbers 701 to 707
 * keep the tests apart.
 */
using System;
using System.Data;
using System.Reflection;
using CheckUpBE;
using Xunit;

namespace CheckUpInterFace.Tests
{
    public class BraviMexPersonTests
    {
        static BraviMex Adapter()
        {
            return (BraviMex)new InterFaceConfig().CheckUpConfig("BraviMex");
        }

        /// <summary>Client n of the sample, registered at the platform through OutputPersonBaseInfo2.</summary>
        public static DataRow Register(int n, bool checkedIn = true, int marriageTypeId = 2)
        {
            // checkedIn goes on to Sample.Person; marriageTypeId lets a test check that the
            // marriage type survives a round trip through the HIS.
            Sample.Person(n, checkedIn: checkedIn);
            BraviMex adapter = Adapter();
            adapter.Kh_client = new Kh_clientBE { Cid = n, Ccode = "C" + n, Name = "张三", Sex_id = 1, Birthday = new DateTime(1980, 5, 3), Modify_by = 6, ZhiYe = "教师", GongZuoDanWei = "星光公司", Mobile_code = "13800000000" };
            // The identity card is 1101 followed by n, so client 702 gets 1101702, one per client.
            adapter.Kh_client_info = new Kh_client_infoBE { Identity_card = "1101" + n, Group_id = 5, Country_type_id = 1, Nation_type_id = 1, Marriage_type_id = marriageTypeId, Address = "北京" };
            // Registration must answer "" before the row is read, so a failed registration fails
            // here rather than on a missing hisid.
            Assert.Equal("", adapter.OutputPersonBaseInfo2());
            return Db.ExamTable("select * from kh_client where cid = {0}", n).Rows[0];
        }

        /// <summary>
        /// Ctype picks the lookup: the tests use 4 for identity card plus name and 1 for the
        /// outpatient number in HisCardCode. A lookup that finds no one still returns "", and only
        /// IsPersonExist shows the miss.
        /// </summary>
        static BraviMex Query(string ctype, string name, string sfz, string outpatientNo)
        {
            BraviMex adapter = Adapter();
            adapter.Ctype = ctype;
            adapter.ClinetName = name;
            adapter.Sfz = sfz;
            adapter.HisCardCode = outpatientNo;
            Assert.Equal("", adapter.UpdateClinetMangerFromHis());
            return adapter;
        }

        /// <summary>
        /// Newest jb_log entry of any kind; tests call it straight after the failing step so it
        /// holds that step's entry.
        /// </summary>
        static string LastLog()
        {
            return Db.ExamTable("select content_before_operate from jb_log order by jb_log_id desc limit 1").Rows[0][0].ToString();
        }

        [Fact]
        public void OutputPersonBaseInfo2StoresThePlatformIds()
        {
            DataRow client = Register(701);
            Assert.StartsWith("H", client["hisid"].ToString());
            Assert.StartsWith("MZ", client["outpatientno"].ToString());
        }

        [Fact]
        public void UpdateClinetMangerFromHisFindsAPersonByIdCardAndNameOrByOutpatientNo()
        {
            DataRow client = Register(702, marriageTypeId: 61);
            BraviMex byCard = Query("4", "张三", client["identity_card"].ToString(), null);
            Assert.True(byCard.IsPersonExist);
            Assert.Equal(client["hisid"], byCard.Kh_client.HisID);
            Assert.Equal(client["outpatientno"], byCard.Kh_client.Outpatientno);
            Assert.Equal(new DateTime(1980, 5, 3), byCard.Kh_client.Birthday);
            Assert.Equal(1, byCard.Kh_client.Sex_id);
            // Group_id comes back as 7303, not the 5 sent at registration, while sex, birthday and
            // marriage type 61 return as sent.
            Assert.Equal(7303, byCard.Kh_client_info.Group_id);
            Assert.Equal(61, byCard.Kh_client_info.Marriage_type_id);

            BraviMex byOutpatientNo = Query("1", null, null, client["outpatientno"].ToString());
            Assert.True(byOutpatientNo.IsPersonExist);
            Assert.Equal(client["identity_card"], byOutpatientNo.Kh_client_info.Identity_card);
            Assert.Equal(61, byOutpatientNo.Kh_client_info.Marriage_type_id);

            // The same identity card under another name finds no one.
            Assert.False(Query("4", "李四", client["identity_card"].ToString(), null).IsPersonExist);
        }

        [Fact]
        public void UpdateClinetMangerFromHisNeedsTheIdCardForAQueryByName()
        {
            BraviMex adapter = Adapter();
            adapter.Ctype = "4";
            adapter.ClinetName = "张三";
            adapter.Sfz = null;
            // With Ctype 4, a missing Sfz gives this message instead of "".
            Assert.Equal("查询客户信息，需要填写身份证和姓名!请确认后再查询！", adapter.UpdateClinetMangerFromHis());
        }

        [Fact]
        public void SendClinetManagerStoresTheVisitId()
        {
            Register(703);
            Assert.Equal("", Adapter().SendClinetManager("703", "703"));
            // The visit id returned by the platform, starting with V, is kept in the
            // registration's tj_regist.emp_nature.
            Assert.StartsWith("V", Db.ExamTable("select emp_nature from tj_regist where reg_id = 703").Rows[0][0].ToString());
        }

        [Fact]
        public void SendClinetManagerFailsOnAnAeReplyAndLogsIt()
        {
            Sample.Person(704);
            // Gives the client a HIS id the platform does not know, so the visit gets an AE reply;
            // emp_nature stays NULL and the log holds the platform's reason.
            Db.Exam("update kh_client set hisid = 'H-unknown' where cid = 704");
            Assert.StartsWith("平台体检登记失败AE！", Adapter().SendClinetManager("704", "704"));
            Assert.Equal(DBNull.Value, Db.ExamTable("select emp_nature from tj_regist where reg_id = 704").Rows[0][0]);
            Assert.Contains("未知患者H-unknown", LastLog());
        }

        [Fact]
        public void SendsAndCancelsOrdersOfCombinationsWithATreatmentCode()
        {
            Register(705);
            BraviMex adapter = Adapter();
            adapter.Tj_regist = new Tj_registBE { Reg_id = 705, AddComIds = "101,102,103,", Modify_by = 6 };
            Assert.Equal("", adapter.OutputPersonAddRegCom());
            // Rows are ordered by com_id, so indexes 0, 1 and 2 are 101, 102 and 103. The first
            // two get an apply id starting with A, while 103, which has no treatment code, gets
            // none.
            DataTable meals = Db.ExamTable("select com_id, coalesce(applyid, '') as applyid from tj_person_meal where reg_id = 705 order by com_id");
            Assert.StartsWith("A", meals.Rows[0]["applyid"].ToString());
            Assert.StartsWith("A", meals.Rows[1]["applyid"].ToString());
            Assert.Equal("", meals.Rows[2]["applyid"]);

            adapter.Tj_regist.DelComIds = "101,102,";
            Assert.Equal("", adapter.OutputPersonDelRegCom());
            // count(*) comes back as a 64-bit integer, hence 0L. A second cancellation of the same
            // combinations is then refused by the platform.
            Assert.Equal(0L, Db.ExamTable("select count(*) from tj_person_meal where reg_id = 705 and applyid <> ''").Rows[0][0]);
            Assert.StartsWith("访问平台取消检查申请单失败！", adapter.OutputPersonDelRegCom());
        }

        [Fact]
        public void UpdateClientKeepsTheChangeAtThePlatform()
        {
            DataRow client = Register(706);
            // The address is changed only in the database. The lookup by outpatient number
            // afterwards returns the new address, so UpdateClient must have read it there and sent
            // it.
            Db.Exam("update kh_client set address = '上海市' where cid = 706");
            Assert.Equal("", Adapter().UpdateClient(706));
            Assert.Equal("上海市", Query("1", "", "", client["outpatientno"].ToString()).Kh_client_info.Address);
        }

        [Fact]
        public void ReplyRules()
        {
            BraviMex adapter = Adapter();
            string aa = "MSH|^~\\&|ESB\rMSA|AA|1|2002^H1^^MZ1";
            string ae = "MSH|^~\\&|ESB\rMSA|AE|1|未知患者";
            // Counting from zero in the MSA segment, field 3 is 2002^H1^^MZ1, so component 1 is H1
            // and component 3 is MZ1.
            Assert.Equal("H1", adapter.getValue(aa, 3, 1));
            Assert.Equal("MZ1", adapter.getValue(aa, 3, 3));
            Assert.Equal("", adapter.getReturnMessage2("sent", aa, "登记"));
            Assert.Equal("", adapter.getReturnMessage3("sent", aa, "登记"));
            // An AE reply gives 访问平台, then the action passed in, then 失败！返回消息 and the whole reply;
            // an AA reply gives "".
            Assert.Equal("访问平台登记失败！返回消息" + ae, adapter.getReturnMessage2("sent", ae, "登记"));
            Assert.Equal("访问平台登记失败！返回消息MSA|AE|1|x", adapter.getReturnMessage3("sent", "MSA|AE|1|x", "登记"));
            Assert.Equal("", adapter.getReturnMessage3("sent", "MSA|AA|1", "登记"));
            // getReturnMessage3 accepts a bare MSA|AA|1, while getReturnMessage2 throws
            // IndexOutOfRangeException on it.
            Assert.Throws<IndexOutOfRangeException>(() => adapter.getReturnMessage2("sent", "MSA|AA|1", "登记"));
            // The failures above are also written to jb_log.
            Assert.Contains("访问平台登记失败", LastLog());
        }

        /// <summary>
        /// Calls a non-public BraviMex method by reflection; the runtime types of the boxed
        /// arguments pick the overload, so 707 and 37 match (int, int). A leading \r is dropped
        /// before splitting on |, so index 0 is the segment name and field n sits at index n. A
        /// name or signature that does not match leaves m null, and Invoke then throws
        /// NullReferenceException.
        /// </summary>
        static string[] Fields(BraviMex adapter, string method, params object[] args)
        {
            MethodInfo m = typeof(BraviMex).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, Array.ConvertAll(args, a => a.GetType()), null);
            return ((string)m.Invoke(adapter, args)).TrimStart('\r').Split('|');
        }

        [Fact]
        public void PidAndPv1SegmentsOfAPersonAndAGroupVisit()
        {
            DataRow client = Register(707);
            BraviMex adapter = Adapter();
            string[] pid = Fields(adapter, "GetPIDSegment", 707, 37);
            // 37 asked for and 37 pieces after the split, segment name included.
            Assert.Equal(37, pid.Length);
            Assert.Equal(client["hisid"], pid[2]);
            Assert.Equal(client["outpatientno"] + "^^^^" + client["identity_card"], pid[3]);
            Assert.Equal("C707^PEIS", pid[4]);
            // The birthday comes out as yyyyMMddHHmmss with zero time; fields 8, 16, 22 and 28
            // carry sex 1, marriage type 2 (Register's default), nation 1 and country 1 as
            // code^name or name.
            Assert.Equal("19800503000000", pid[7]);
            Assert.Equal("1^男", pid[8]);
            Assert.Equal("20^已婚", pid[16]);
            Assert.Equal("01^汉族", pid[22]);
            Assert.Equal("中国", pid[28]);

            string[] person = Fields(adapter, "GetPV", 707, 707);
            Assert.Equal("C707^B707^^PEIS", person[19]);
            // Without group fields, field 46 is empty and 47 starts with 1.
            Assert.Equal("", person[46]);
            Assert.Equal("1^3^入职套餐", person[47]);

            Db.Exam("update tj_regist set reg_group_batch = 'G01', reg_group_name = '星光公司' where reg_id = 707");
            string[] group = Fields(adapter, "GetPV", 707, 707);
            // Once reg_group_batch and reg_group_name are set, field 46 carries batch^name^^ and
            // 47 starts with 2.
            Assert.Equal("G01^星光公司^^", group[46]);
            Assert.Equal("2^3^入职套餐", group[47]);
        }
    }
}
