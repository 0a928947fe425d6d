-- Stand-in for the HIS's order database (SQL Server at the hospital): its order table and the
-- procedures p_PhysicalApply_Insert and p_PhysicalApply_Delete as PostgreSQL functions.

create table physical_apply (
    apply_id serial primary key, f_applytype int, f_applycode text not null unique, f_physicalnum text,
    f_patientname text, f_sex text, f_age text, f_fromdepartment text, f_fromdoctor text, f_itemcode text,
    f_itemname text, f_checklocation text, f_money numeric, f_dodepartment text, f_specimentype text,
    f_done int not null default 0);

-- the new order's id, or 0 when that apply code is already there
create function p_physicalapply_insert(p_applytype int, p_applycode text, p_physicalnum text,
    p_patientname text, p_sex text, p_age text, p_fromdepartment text, p_fromdoctor text, p_itemcode text,
    p_itemname text, p_checklocation text, p_money numeric, p_dodepartment text, p_specimentype text)
returns int language plpgsql as $$
declare
    new_id int;
begin
    if exists (select 1 from physical_apply where f_applycode = p_applycode) then
        return 0;
    end if;
    insert into physical_apply (f_applytype, f_applycode, f_physicalnum, f_patientname, f_sex, f_age,
        f_fromdepartment, f_fromdoctor, f_itemcode, f_itemname, f_checklocation, f_money, f_dodepartment,
        f_specimentype)
    values (p_applytype, p_applycode, p_physicalnum, p_patientname, p_sex, p_age, p_fromdepartment,
        p_fromdoctor, p_itemcode, p_itemname, p_checklocation, p_money, p_dodepartment, p_specimentype)
    returning apply_id into new_id;
    return new_id;
end $$;

-- 1 when withdrawn, 0 when there is no such order, -999 for an order already done, -1 for an
-- order of another apply type
create function p_physicalapply_delete(p_applytype int, p_applycode text)
returns int language plpgsql as $$
declare
    found_order physical_apply;
begin
    select * into found_order from physical_apply where f_applycode = p_applycode;
    if not found then
        return 0;
    end if;
    if found_order.f_done = 1 then
        return -999;
    end if;
    if found_order.f_applytype <> p_applytype then
        return -1;
    end if;
    delete from physical_apply where f_applycode = p_applycode;
    return 1;
end $$;
