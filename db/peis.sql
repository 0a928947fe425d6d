-- The examination database (Oracle at the hospital) in PostgreSQL's form: every table, view and
-- function that the adapters name, with the reference rows their code looks up.

create table tt_groups (group_id int primary key, group_name text);
create table kh_nation_type (nation_type_id int primary key, nation_type_name text, memo text);
create table kh_country_type (country_type_id int primary key, country_type_name text, memo text);
create table kh_marriage_type (marriage_type_id int primary key, marriage_type_name text, memo text);
create table kh_client_class (client_class_id int primary key, class_name text);
create table kh_client_use_state (client_use_state_id int primary key, client_use_state_name text);
create table jb_worker_lst (worker_id int primary key, worker_name text, use_key text, real_name text);

create table kh_client (
    cid int primary key, ccode text, name text, sex_id int, birthday timestamp, mobile text,
    identity_card text, passport text, address text, email text, marriage_type_id int,
    nation_type_id int, country_type_id int, group_id int, client_class_id int, modify_by int,
    hisid text, outpatientno text, zhiye text, gongzuodanwei text);

create view v_clientinfo_lw as
select c.zhiye, c.gongzuodanwei, c.hisid, c.cid, c.ccode, c.name, c.birthday, c.mobile, c.sex_id,
       case c.sex_id when 1 then '男' when 2 then '女' else '未说明' end as sex_name,
       c.marriage_type_id, c.identity_card, c.group_id, g.group_name, c.client_class_id,
       c.nation_type_id, n.nation_type_name, c.country_type_id, t.country_type_name, c.address, c.outpatientno
  from kh_client c
  left join tt_groups g on g.group_id = c.group_id
  left join kh_nation_type n on n.nation_type_id = c.nation_type_id
  left join kh_country_type t on t.country_type_id = c.country_type_id;

create view v_llr_client_phone as
select v.cid, v.group_name, v.group_id, v.ccode, v.name, v.identity_card, v.sex_id::text as sex_name_code,
       v.sex_name, v.birthday, v.mobile as phone1, c.passport, v.address,
       extract(year from age(v.birthday))::int as age, m.marriage_type_name, m.memo as marriage_type_name_code,
       v.country_type_name, t.memo as country_type_name_code, v.nation_type_name, n.memo as nation_type_name_code,
       v.client_class_id, k.class_name, c.email, w.use_key as modify_by_code
  from v_clientinfo_lw v
  join kh_client c on c.cid = v.cid
  left join kh_marriage_type m on m.marriage_type_id = v.marriage_type_id
  left join kh_country_type t on t.country_type_id = v.country_type_id
  left join kh_nation_type n on n.nation_type_id = v.nation_type_id
  left join kh_client_class k on k.client_class_id = v.client_class_id
  left join jb_worker_lst w on w.worker_id = c.modify_by;

create table tc_meal (meal_id int primary key, meal_name text);
create table tj_regist (
    reg_id int primary key, cid int, meal_id int, barcode text, emp_nature text, reg_group_batch text,
    reg_group_name text, reg_group_code text, trade_type_name text, trade_type_name_code text);
create table tj_check_in (tj_check_in_id serial primary key, reg_id int);

-- 科室 (item) and 组合 (combination); a combination belongs to the department item_id
create table xm_item (item_id int primary key, item_name text, memo text, pro_name text);
create table xm_item_lis (item_id int primary key, memo text);
create table tc_com (com_id int primary key, com_name text, com_code text, key text, pro_name text, item_id int);

create function get_ksid_bycomid(p_com_id int) returns int language sql stable as
$$ select item_id from tc_com where com_id = p_com_id $$;

create view v_sy_com_apply_type as
select c.com_id, i.pro_name from tc_com c join xm_item i on i.item_id = get_ksid_bycomid(c.com_id);

create table tj_person_meal (
    person_meal_id int primary key, reg_id int, com_id int, applyid text, barcode text, xc_barcode text,
    create_by int, modify_by int);

create view v_tj_person_com_cx_bar_tellelia as
select p.person_meal_id, p.reg_id, p.com_id, p.barcode, p.xc_barcode, r.trade_type_name,
       r.trade_type_name_code, w.worker_name, w.real_name
  from tj_person_meal p
  join tj_regist r on r.reg_id = p.reg_id
  left join jb_worker_lst w on w.worker_id = p.create_by;

create view v_tj_person_com_cx_bar_sy as select * from v_tj_person_com_cx_bar_tellelia;

create table interface_send_error (
    interface_send_error_id serial primary key, is_done int not null default 0, request_type text,
    operation_mode text, create_time text, ccode text, sfz text, name text, phone text, sex_id text,
    sex_name text, birthday text, age text, nation_type_code text, marriage_code text, country_code text,
    country_name text, address text, groupcode text, groupname text, com_code text, com_name text,
    com_ks_code text, com_ks_name text, ks_address text, barcode text, xc_barcode text, person_meal_id int,
    check_type_code text, check_type_name text, create_by_code text, create_by_name text);

create table jb_log (
    jb_log_id serial primary key, operate_type_id int, log_type_id int, worker_id int, wks_id int,
    worker_name text, worker_ip text, content_before_operate text, content_after_operate text,
    log_time timestamp not null default localtimestamp);

create function ins_jb_log(p_operate_type_id int, p_log_type_id int, p_worker_id int, p_wks_id int,
    p_worker_name text, p_worker_ip text, p_content_before_operate text, p_content_after_operate text)
returns text language sql as $$
    insert into jb_log (operate_type_id, log_type_id, worker_id, wks_id, worker_name, worker_ip,
                        content_before_operate, content_after_operate)
    values (p_operate_type_id, p_log_type_id, p_worker_id, p_wks_id, p_worker_name, p_worker_ip,
            p_content_before_operate, p_content_after_operate)
    returning '0'
$$;

-- 收费: a pay record (pay type 1, 3 charge, 4 refund) and its combinations
create table sf_check_pay (check_pay_id int primary key, reg_id int, pay_type_id int, worker_id int);
create table sf_check_pay_com (
    check_pay_com_id int primary key, check_pay_id int, com_id int, discount numeric not null default 1,
    interface_place text, interface_code text, feedback text);

create view v_sf_check_pay_private as
select p.check_pay_id, p.reg_id, p.pay_type_id, r.cid, c.hisid as pid, r.emp_nature, c.ccode, r.barcode,
       w.use_key, w.real_name
  from sf_check_pay p
  join tj_regist r on r.reg_id = p.reg_id
  join kh_client c on c.cid = r.cid
  left join jb_worker_lst w on w.worker_id = p.worker_id;

create view v_sf_check_pay_com as
select pc.*, p.reg_id, p.pay_type_id from sf_check_pay_com pc join sf_check_pay p on p.check_pay_id = pc.check_pay_id;

create view v_sf_check_pay_com_private as
select pc.*, v.reg_id, v.pay_type_id, v.cid, v.pid, v.emp_nature, v.ccode, v.barcode, v.use_key, v.real_name
  from sf_check_pay_com pc join v_sf_check_pay_private v on v.check_pay_id = pc.check_pay_id;

create view v_sf_check_pay_com_sy as select * from v_sf_check_pay_com;

-- the charge items that the HIS's order table takes, by 收费号
create table jiekou_his_person_money_info (
    收费号 int, 组合类型 text, 体检号 text, 组合id int, 姓名 text, 性别 text, 年龄 text, 科室名称 text,
    申请医生 text, 组合名称 text, 金额 numeric);
create table jiekou_his_group_money_info (like jiekou_his_person_money_info);

insert into kh_client_use_state values (1, '使用'), (2, '停用');
insert into kh_nation_type values (1, '汉族', '01');
insert into kh_country_type values (1, '中国', '156');
insert into kh_marriage_type values (2, '已婚', '20'), (61, '未婚', '10'), (81, '未知', '90');
