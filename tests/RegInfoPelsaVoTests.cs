/*
 * Tests the RegInfo_PelsaVo adapter, which sends exam and lab orders for a registration and
 * cancels them again. Sample.Person seeds client n, and Adapter gives comma-separated combination
 * ids to add or delete. Each reply is checked through the returned text, which is empty on
 * success. Deleting an order that was never sent shows its absence in that text, and the text ends
 * with the person meal id, n*10 + combination - 100.
 */
using CheckUpBE;
using Xunit;

namespace CheckUpInterFace.Tests
{
    public class RegInfoPelsaVoTests
    {
        static ICheckUp Adapter(int regId, string add, string del)
        {
            ICheckUp adapter = new InterFaceConfig().CheckUpConfig("RegInfo_PelsaVo");
            adapter.Kh_client = new Kh_clientBE { Cid = regId };
            adapter.Tj_regist = new Tj_registBE { Reg_id = regId, AddComIds = add, DelComIds = del };
            return adapter;
        }

        [Fact]
        public void OutputPersonBaseInfoUploadsTheClient()
        {
            Sample.Person(901);
            Assert.Equal("", Adapter(901, "", "").OutputPersonBaseInfo());
        }

        [Fact]
        public void SendsAndCancelsExamAndLabOrdersSkippingIdsWithoutAnOrder()
        {
            Sample.Person(902);
            // Empty and non-numeric entries are skipped, and 103, which has no treatment code,
            // sends nothing without an error.
            Assert.Equal("", Adapter(902, "101,,abc,102,103,", "").OutputPersonAddRegCom());
            Assert.Equal("", Adapter(902, "", "101,102").OutputPersonDelRegCom());
            // Deleting 101 a second time fails, naming meal 9021, since 902*10 + 101 - 100 = 9021.
            Assert.Equal("检查申请单发送异常：没有此申请单：OpenApplication:belbenix9021", Adapter(902, "", "101").OutputPersonDelRegCom());
            Assert.Equal("检验申请单发送异常没有此申请单：TestApplication:belbenix9022", Adapter(902, "", "102").OutputPersonDelRegCom());
        }

        [Fact]
        public void SendsNothingForARegistrationNotCheckedIn()
        {
            Sample.Person(903, checkedIn: false);
            // An unchecked-in registration still returns "". Deleting after check-in proves that
            // nothing was sent.
            Assert.Equal("", Adapter(903, "101", "").OutputPersonAddRegCom());
            Db.Exam("insert into tj_check_in (reg_id) values (903)");
            Assert.StartsWith("检查申请单发送异常：没有此申请单", Adapter(903, "", "101").OutputPersonDelRegCom());
        }

        [Fact]
        public void AFailedReplyStopsTheAddPathWithItsText()
        {
            Sample.Person(904, "张<三");
            // The "<" in the name breaks the reply, and the add path stops at 101, so lab order
            // 102 is never sent.
            Assert.StartsWith("检查申请单发送异常：消息解析失败", Adapter(904, "101,102", "").OutputPersonAddRegCom());
            Db.Exam("update kh_client set name = '张三' where cid = 904");
            Assert.StartsWith("检验申请单发送异常没有此申请单", Adapter(904, "", "102").OutputPersonDelRegCom());
        }

        [Fact]
        public void OutputErrorPersonRegComResendsEachKindAndMarksItDone()
        {
            Db.Exam(@"insert into interface_send_error (request_type, operation_mode, create_time, ccode, sfz, name, phone, sex_id,
                    sex_name, birthday, age, nation_type_code, marriage_code, country_code, country_name, address, groupcode,
                    groupname, com_code, com_name, com_ks_code, com_ks_name, ks_address, barcode, xc_barcode, person_meal_id,
                    check_type_code, check_type_name, create_by_code, create_by_name)
                select k, o, '20261214000000', 'C905', '1101905', '张三', '138', '1', '男', '19800503000000', '46', '01', '20',
                    '156', '中国', '北京', '5', '星光公司', 'ZL001', '胸部CT', 'FS01', '放射科', '二楼', 'B905', 'X101', m, '01',
                    '入职体检', 'doc6', '王医生'
                from (values ('检查申请单', 'new', 9051), ('检验申请单', 'new', 9052), ('检验申请单', 'delete', 9052)) v(k, o, m)");
            // Only the two 'new' rows are resent. The 'delete' row for 9052 is left as it is.
            foreach (System.Data.DataRow r in Db.ExamTable("select * from interface_send_error where person_meal_id in (9051, 9052) and operation_mode = 'new'").Rows)
            {
                Interface_Send_ErrorBE record = new Interface_Send_ErrorBE();
                foreach (var p in typeof(Interface_Send_ErrorBE).GetProperties())
                    p.SetValue(record, p.PropertyType == typeof(int) ? (object)(int)r[p.Name] : r[p.Name].ToString());
                Assert.Equal("", new InterFaceConfig().CheckUpConfig("RegInfo_PelsaVo").OutputErrorPersonRegCom(record));
            }
            // count(*) comes back as a long, so the expected value is 2L, one for each resent
            // kind.
            Assert.Equal(2L, Db.ExamTable("select count(*) from interface_send_error where is_done = 1 and person_meal_id in (9051, 9052)").Rows[0][0]);
        }
    }
}
