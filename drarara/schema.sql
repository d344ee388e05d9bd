-- 数据表: 只含代码用到的列 (SQL Server 与 SQLite 都能执行)
create table t2_xiaoshuos (
    id int primary key,
    xiaoshuo_name nvarchar(200),
    hits int default 0,
    dayhits int default 0,
    weekhits int default 0,
    monthhits int default 0,
    hittime datetime
);

create table t2_greentb (
    id int primary key,
    company nvarchar(200),
    about_keys nvarchar(200),
    ishave_price int default 0,
    prod_date datetime
);

create table nt_client_users (
    username nvarchar(50),
    pwd nvarchar(50)
);

create table nt_shebei_states (
    ztid int primary key,
    updated int default 0
);

create table nt_jizhongqis (
    id int primary key,
    jizhongqi_wai_addr nvarchar(50)
);
