-- The tables that the library's own entities read (JALDERO.DBModule.Sys), and the view
-- V_TableInfoStruc. The view is written over SQLite's catalogue, for the SQL Server stand-in.
create table t_sys_sequence (
    id uniqueidentifier primary key,
    name nvarchar(100),
    code nvarchar(100),
    type nvarchar(20),
    start_num int,
    step int,
    max_num int,
    cur_num int,
    num_length int,
    pre_position nvarchar(50),
    post_postion nvarchar(50),
    [current_date] datetime,
    add_time datetime
);

create table t_set_entity (
    id uniqueidentifier primary key,
    name nvarchar(100),
    table_name nvarchar(100),
    key_field nvarchar(100),
    bussiness_config nvarchar(500),
    role_script ntext,
    sort int
);

create table t_set_datagrid (
    id uniqueidentifier primary key,
    name nvarchar(100),
    entity nvarchar(100)
);

-- One row a column: its table, name, declared type, 'Y' when it is in the primary key, and its
-- place in the table as text ('1', '2', ...).
create view V_TableInfoStruc as
select m.name as TableName, c.name as ColName, c.type as CType,
       case when c.pk > 0 then 'Y' else 'N' end as PKey, cast(c.cid + 1 as text) as sort
from sqlite_master m join pragma_table_info(m.name) c
where m.type = 'table';
