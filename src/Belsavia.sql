CREATE TABLE product (
    uid int,
    crdate datetime,
    name nvarchar(100),
    serial nvarchar(100),
    alarm1up float,
    alarm1down float,
    alarm2up float,
    alarm2down float,
    email nvarchar(100),
    phone nvarchar(50),
    smsinfo nvarchar(255),
    smssend int,
    Type int,
    skey nvarchar(100)
);
CREATE TABLE settings (
    com nvarchar(50),
    email nvarchar(100),
    phone nvarchar(50),
    smsinfo nvarchar(255),
    smssend int,
    license nvarchar(255),
    emailhost nvarchar(100),
    emailuser nvarchar(100),
    emailpass nvarchar(100),
    emailtype nvarchar(50),
    port int,
    post int,
    ismail int,
    skey nvarchar(100)
);
CREATE TABLE q1000_log (
    uid int,
    crdate datetime,
    date datetime,
    t1 float,
    t2 float,
    serial nvarchar(100),
    d1 int,
    defrosting int,
    compressor int,
    fan int,
    alarm int,
    light int,
    nrRunApp int
);
