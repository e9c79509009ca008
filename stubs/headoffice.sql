-- Stand-in data for the head office's SQL Server (see stubs/SqlServerStub): the head office
-- tables that POSTransfer reads and writes, in SQL Server types, with a few sample rows each.
-- The stand-in runs this file on a new SQLite database file.

create table t_rm_cashier (cashier_id varchar(4) not null primary key, cashier_name varchar(10), cashier_pw varchar(10),
    cashier_grant varchar(40), cashier_status varchar(4), discount_rate numeric(4,2), num1 numeric(16,4), branch_no varchar(6));
insert into t_rm_cashier values ('1001', '张三', '123', '1111111111', '正常', 1.00, 0, '0001'),
    ('1002', '李四', '456', '1111100000', '登录', 0.90, 0, '0001'),
    ('1003', '王五', '789', '1000000000', '停用', 1.00, 0, '0001');

create table t_rm_counter (counter_id varchar(4) not null primary key, counter_name varchar(10), sale_status varchar(4));
insert into t_rm_counter values ('01', '一号柜', '正常'), ('02', '二号柜', '正常');

create table t_rm_function (func_id varchar(4) not null primary key, func_name varchar(20), func_udname varchar(20),
    pos_key varchar(10), flag char(1), type char(1), memo varchar(255), func_type char(1), other1 varchar(40));
insert into t_rm_function values ('01', '现金', '现金', 'F1', '1', '1', null, '1', null),
    ('02', '挂单', '挂单', 'F2', '1', '1', '挂单键', null, ''),
    ('03', '退货', '退货', 'F3', '1', '1', null, '0', '此版本不支持'),
    ('04', '设置', '设置', 'F4', '1', '2', null, '0', null);

create table t_sys_system (sys_var_id varchar(20) not null primary key, sys_var_name varchar(40), sys_var_value varchar(40), vch_file text);
insert into t_sys_system values ('branch_name', '门店名称', '总部', null), ('pos_version', '前台版本', '2.0', null),
    ('alipay_key', '支付宝密钥', '', 'MIIEvQIBADANBgkqhkiG9w0BAQEFAASC');

create table t_bd_item_info (item_no varchar(20) not null primary key, item_subno varchar(15), item_name varchar(40),
    item_subname varchar(20), unit_no varchar(4), item_size varchar(20), price numeric(16,4), sale_price numeric(16,4),
    vip_price numeric(16,4), base_price numeric(16,4), sale_min_price numeric(16,4), en_dis char(1), change_price char(1),
    combine_sta char(1), num3 int, item_clsno varchar(12), main_supcust varchar(8), item_counter varchar(20),
    item_brand varchar(6), status char(1), item_rem varchar(10), item_sup_flag char(1), branch_sale char(1),
    card_discount char(1), other1 varchar(100), other2 varchar(256));
insert into t_bd_item_info values
    ('6901', '01', '矿泉水', '水', '瓶', '550ml', 1.2, 2, 1.8, 1.5, 1, '1', '0', '0', 0, '0101', '001', '', '', '0', 'ksq', '0', '1', null, '', ''),
    ('6902', '02', '方便面', '面', '包', '100g', 2.5, 4.5, 4, 3, 3, '1', '1', '0', 0, '0102', '001', '', '', '5', 'fbm', '0', null, '0', '', ''),
    ('6903', '03', '停售饼干', '饼干', '盒', '200g', 5, 8, 7.5, 6, 6, '1', '0', '0', 0, '0102', '002', '', '', '0', 'bg', '0', '0', '1', '', '');

create table t_rm_spec_price (flow_no numeric(16,0) not null primary key, item_no varchar(20), special_type varchar(2),
    sort_no varchar(5), old_price numeric(16,4), spe_price numeric(16,4), old_price1 numeric(16,4), new_price1 numeric(16,4),
    discount numeric(5,4), sale_qty numeric(16,4), limited_qty numeric(16,4), sold_qty numeric(16,4), start_date datetime,
    end_date datetime, begin_time char(8), end_time char(8), week char(7), gift_item varchar(1000), gift_qty varchar(300),
    gift_amt varchar(400), gift_startdate datetime, gift_enddate datetime, other1 varchar(20), other3 varchar(20),
    branch_no char(6), item_clsno char(12), cls_brand_list varchar(255));
insert into t_rm_spec_price values
    (1, '6901', '1', '1', 2, 1.5, 0, 0, null, 0, 0, 0, '2026-01-01', '2099-12-31', '00:00:00', '23:59:59', '1111111', '', '', '', null, null, '', '', '0001', '', ''),
    (2, '6902', '1', '1', 4.5, 4, 0, 0, 0.9, 0, 0, 0, '2000-01-01', '2000-01-31', '00:00:00', '23:59:59', '1111111', '', '', '', null, null, '', '', '0001', '', ''),
    (3, '6902', 'E', '1', 4.5, 4, 0, 0, 1, 0, 0, 0, '2026-01-01', '2099-12-31', '00:00:00', '23:59:59', '1111111', '6901', '1', '', '2026-01-01', '2099-12-31', '1', '', '0001', '', ''),
    (4, '6903', 'E', '1', 8, 7, 0, 0, 1, 0, 0, 0, '2026-01-01', '2099-12-31', '00:00:00', '23:59:59', '1111111', '', '', '', null, null, '0', '', '0001', '', '');

create table t_bd_branch_info (branch_no varchar(6) not null primary key, branch_name varchar(30), property char(1), trade_type char(1));
insert into t_bd_branch_info values ('0000', '总部', '0', '0'), ('0001', '一号门店', '1', '4'), ('0002', '二号门店', '1', '1');

create table t_pc_branch_price (branch_no varchar(6) not null, item_no varchar(20) not null, price numeric(16,4),
    base_price numeric(16,4), sale_price numeric(16,4), vip_price numeric(16,4), com_flag char(1), branch_sale char(1),
    status char(1), primary key (branch_no, item_no));
insert into t_pc_branch_price values ('0001', '6901', 1.2, 1.5, 1.9, 1.7, '0', '1', '0'),
    ('0002', '6901', 1.2, 1.5, 2.1, 1.9, '0', '1', '0'), ('0001', '6902', 2.5, 3, 4.2, 4, '0', '0', '0');

create table t_rm_vip_type (type_id varchar(2) not null primary key, sale_way char(1), discount numeric(5,4), type_name varchar(30),
    saving_flag char(1), price_type char(1), discount2 numeric(5,4), acc_pay varchar(1), acc_pay_amt numeric(16,4), acc_pay_dec numeric(16,4));
insert into t_rm_vip_type values ('01', '1', 0.95, '普通卡', '0', '1', null, null, null, null), ('02', '1', 0.9, '金卡', '1', '1', 0.85, '1', 100, 5);

create table t_rm_vip_type_dis (type_id varchar(2) not null, item_clsno varchar(18) not null, discount numeric(5,4),
    discount2 numeric(5,4), primary key (type_id, item_clsno));
insert into t_rm_vip_type_dis values ('01', '0101', 0.98, null), ('02', '0102', 0.9, 0.88);

create table t_rm_vip_info (card_id varchar(20) not null primary key, card_type varchar(2), vip_name varchar(40), vip_tel varchar(16),
    card_status char(1), vip_start_date datetime, vip_end_date datetime, use_num int, birthday datetime, social_id varchar(18),
    residual_amt varchar(20), consum_amt numeric(16,4), mobile varchar(20), acc_num numeric(10,2), dec_num numeric(10,2),
    card_flowno varchar(20), vip_add varchar(40), vip_email varchar(30));
insert into t_rm_vip_info values
    ('V0001', '01', '赵六', '020-1234', '0', '2026-01-01', '2027-01-01', 3, null, '', '100', 250.5, '13800000001', 10, 0, '1', '一号路', 'a@example.com'),
    ('V0002', '02', null, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null);

create table t_bd_payment_info (pay_way varchar(3) not null, pay_flag char(1) not null, pay_name varchar(20), rate numeric(10,4),
    pay_memo varchar(255), other_flag varchar(3), is_opdrawer char(1), sort int, primary key (pay_way, pay_flag));
insert into t_bd_payment_info values ('RMB', '0', '人民币', 1, '', '', '1', 1), ('CRD', '1', '储值卡', 1, '', '1', '0', null),
    ('USD', '2', '美元', 6.5, '', '', '1', 3);

create table t_bd_base_code (type_no varchar(2) not null, code_id varchar(4) not null, code_name varchar(30), english_name varchar(30),
    code_type varchar(20), memo varchar(255), primary key (type_no, code_id));
insert into t_bd_base_code values ('PP', '01', '自有品牌', 'OWN', '', ''), ('DW', '01', '瓶', 'BOTTLE', '', '');

create table t_bd_item_cls (item_clsno varchar(12) not null primary key, item_clsname varchar(20), item_flag char(1),
    cls_parent varchar(6), display_flag char(1));
insert into t_bd_item_cls values ('01', '食品', '0', '', '1'), ('0101', '饮料', '0', '01', '1'), ('0102', '零食', '0', '01', '1'), ('99', '原料', '1', '', '0');

create table t_bd_item_barcode (item_no varchar(20) not null, item_barcode varchar(30) not null, primary key (item_no, item_barcode));
insert into t_bd_item_barcode values ('6901', '6901000000001'), ('6901', '6901000000002'), ('6902', '6902000000001');

create table t_bd_item_combsplit (comb_item_no varchar(20) not null, item_no varchar(20) not null, item_qty numeric(16,4),
    memo varchar(255), other1 varchar(40), other2 varchar(40), other3 varchar(40), primary key (comb_item_no, item_no));
insert into t_bd_item_combsplit values ('6903', '6901', 2, '组合', '1', '', ''), ('6903', '6902', 1, '拆零', '0', '', '');

create table t_rm_saleman (sale_id varchar(4) not null primary key, sale_name varchar(10), sale_status varchar(4));
insert into t_rm_saleman values ('01', '小明', '正常'), ('02', '小红', '离职');

create table t_sys_pos_printer (flowid integer identity, dev_name varchar(60) not null, dev_std smallint not null,
    port_type varchar(3) not null, baudrate numeric(8) null, parity char(1) null, databit smallint null, stopbit smallint null,
    flag_dtr smallint null, flag_rts smallint null, printer_hz char(1) null, printer_type integer null, printer_delay integer null,
    printer_init varchar(40) null, printer_big varchar(40) null, printer_cut varchar(40) null,
    constraint PK_T_SYS_POS_PRINTER primary key (dev_name));
insert into t_sys_pos_printer values (1, '小票打印机', 1, 'COM', 9600, 'N', 8, 1, 0, 0, '1', 1, 0, '1B40', '1D2111', '1D5601');

create table t_sys_pos_display (flowid integer identity, dev_name varchar(60) not null, dev_std smallint not null,
    port_type varchar(3) not null, baudrate numeric(8) null, parity char(1) null, databit smallint null, stopbit smallint null,
    flag_dtr smallint null, flag_rts smallint null, disp_lines smallint null, disp_lang varchar(4) null, disp_length smallint null,
    init_cmd varchar(30) null, disp_cmd_10 varchar(30) null, disp_cmd_11 varchar(30) null, disp_cmd_12 varchar(30) null,
    disp_cmd_20 varchar(30) null, disp_cmd_21 varchar(30) null, disp_cmd_22 varchar(30) null, disp_light smallint default(0),
    disp_black varchar(40) null, disp_price varchar(40) null, disp_total varchar(40) null, disp_paid varchar(40) null,
    disp_chge varchar(40) null, func_sound smallint null, sound_cmd1 varchar(40) null, sound_cmd2 varchar(40) null,
    sound_cmd3 varchar(40) null, constraint PK_T_SYS_POS_DISPLAY primary key (dev_name));
insert into t_sys_pos_display values (1, '客显', 1, 'COM', 2400, 'N', 8, 1, 0, 0, 1, 'CHN', 8, '1B40', '', '', '', '', '', '',
    0, '0C', '1B7331', '1B7332', '1B7333', '1B7334', 0, '', '', '');

create table sys_verfile (systemname varchar(50) not null, filename varchar(50) not null, filebody image null,
    primary key (systemname, filename));
insert into sys_verfile values ('POS.net item.db', 'item.zip', X'504B0506000000000000000000000000000000000000');
