namespace CheckUpInterFace.Tests
{
    /// <summary>
    /// Rows of the examination database that the order and charge jobs read: a client n with
    /// registration n, booked for combinations 101 (exam, fee code ZL001), 102 (lab, ZL002),
    /// 103 (no treatment code) and 104 (exam, free ZL003) as tj_person_meal n*10+1 … n*10+4.
    /// </summary>
    static class Sample
    {
        public static void Person(int n, string name = "张三", bool checkedIn = true)
        {
            Db.Exam(@"insert into tt_groups values (5, '星光公司') on conflict do nothing;
                insert into jb_worker_lst values (6, 'doc6', 'W006', '王医生') on conflict do nothing;
                insert into kh_client_class values (1, '普通') on conflict do nothing;
                insert into tc_meal values (3, '入职套餐') on conflict do nothing;
                insert into xm_item values (10, '放射科', '二楼', '检查申请单'), (20, '检验科', '一楼', '检验申请单'), (30, '内科', '', '其他') on conflict do nothing;
                insert into xm_item_lis values (10, 'FS01'), (20, 'JY01') on conflict do nothing;
                insert into tc_com values (101, '胸部CT', 'CT01', 'ZL001', '胸部', 10), (102, '血常规', 'XCG', 'ZL002', '血液', 20),
                    (103, '内科检查', 'NK', null, '', 30), (104, '心电图', 'XDT', 'ZL003', '心脏', 10) on conflict do nothing;");
            Db.Exam(@"insert into kh_client (cid, ccode, name, sex_id, birthday, mobile, identity_card, passport, address, email,
                    marriage_type_id, nation_type_id, country_type_id, group_id, client_class_id, modify_by, zhiye, gongzuodanwei)
                values ({0}, 'C' || {0}, {1}, 1, '1980-05-03', '13800000000', '1101' || {0}, '', '北京市东城区', 'z@x.cn', 2, 1, 1, 5, 1, 6, '教师', '星光公司');
                insert into tj_regist values ({0}, {0}, 3, 'B' || {0}, null, '', '', '', '入职体检', '01');
                insert into tj_person_meal select {0} * 10 + c - 100, {0}, c, null, 'B' || {0}, 'X' || c, 6, 6 from generate_series(101, 104) c;", n, name);
            if (checkedIn)
                Db.Exam("insert into tj_check_in (reg_id) values ({0})", n);
        }
    }
}
