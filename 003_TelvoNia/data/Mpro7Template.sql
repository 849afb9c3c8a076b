-- Project database template Mpro7Template, schema version 22 (TelvoNia.version), as the upgrade steps
-- V0..V21 leave it, without the analysis extensions. CreateDatabase and ClearDatabase restore it into a
-- new database, CreateSampleDatabase restores backup/sample.bak (this file with the goal status Done
-- choice that CreateDatabase adds). SQL Server types;
-- batches are separated by GO lines.

CREATE TABLE MproGoals (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    parent uniqueidentifier NULL,
    idx int NULL,
    type uniqueidentifier NULL,
    status uniqueidentifier NULL,
    risk uniqueidentifier NULL,
    riskmanual bit NULL,
    riskignore bit NULL,
    statusmanual bit NULL,
    statusignore bit NULL,
    startmanual bit NULL,
    duemanual bit NULL,
    commonlist1 uniqueidentifier NULL,
    commonlist2 uniqueidentifier NULL,
    rating uniqueidentifier NULL,
    schedulestatus uniqueidentifier NULL,
    loadfactor uniqueidentifier NULL,
    category uniqueidentifier NULL,
    usernum1 decimal(18,4) NULL,
    weight decimal(18,4) NULL,
    usernum2 decimal(18,4) NULL,
    usernum3 decimal(18,4) NULL,
    usernum4 decimal(18,4) NULL,
    usernum5 decimal(18,4) NULL,
    commonnum1 decimal(18,4) NULL,
    rollupnum1 decimal(18,4) NULL,
    rollupnum2 decimal(18,4) NULL,
    rollupnum3 decimal(18,4) NULL,
    private bit NULL,
    done bit NULL,
    rollupnum1manual bit NULL,
    rollupnum2manual bit NULL,
    rollupnum3manual bit NULL,
    percentcomplete decimal(18,4) NULL,
    percentcompletemanual bit NULL,
    hoursallocatedmanual bit NULL,
    hoursallocated decimal(18,4) NULL,
    budgetmanual bit NULL,
    budget decimal(18,4) NULL,
    forecastmanual bit NULL,
    forecast decimal(18,4) NULL,
    actualmanual bit NULL,
    actual decimal(18,4) NULL,
    target decimal(18,4) NULL,
    results decimal(18,4) NULL,
    hoursactualmanual bit NULL,
    hoursrequiredmanual bit NULL,
    hoursrequired decimal(18,4) NULL,
    hoursactual decimal(18,4) NULL,
    percentresourced decimal(18,4) NULL,
    priority uniqueidentifier NULL,
    title text NULL,
    goalindex text NULL,
    requirements text NULL,
    issues text NULL,
    summarycomment text NULL,
    userlongtext2 text NULL,
    multipick1 text NULL,
    commontext1 text NULL,
    rolldowntext1 text NULL,
    usertext1 text NULL,
    usertext2 text NULL,
    editors text NULL,
    measurementbasis text NULL,
    who text NULL,
    creator uniqueidentifier NULL,
    start datetime NULL,
    due datetime NULL,
    commondate1 datetime NULL,
    goalcompleted datetime NULL,
    goalremind datetime NULL,
    lastupdate datetime NULL,
    nextdate datetime NULL,
    userdate1 datetime NULL,
    userdate2 datetime NULL,
    originaldue datetime NULL,
    documents text NULL,
    notes text NULL,
    subs int NULL,
    todos int NULL,
    alerts int NULL,
    events int NULL,
    progs int NULL,
    xdata text NULL,
    score decimal(18,4) NULL,
    scoreset bit NULL,
    leadwho text NULL,
    visibility text NULL,
    donevisibility text NULL,
    substatus uniqueidentifier NULL,
    subrisk uniqueidentifier NULL,
    duration bigint NULL,
    predecessors text NULL,
    resourceallocation bit NULL,
    review bit NULL,
    strategic bit NULL,
    strategiclink uniqueidentifier NULL,
    nosync bit NULL,
    xsync text NULL,
    CONSTRAINT ck_parent CHECK (parent<>guid)
)
GO
CREATE TABLE MproTodos (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    goal uniqueidentifier NULL,
    title text NULL,
    description text NULL,
    who text NULL,
    creator uniqueidentifier NULL,
    start datetime NULL,
    due datetime NULL,
    documents text NULL,
    notes text NULL,
    editors text NULL,
    status uniqueidentifier NULL,
    type uniqueidentifier NULL,
    priority uniqueidentifier NULL,
    commonlist1 uniqueidentifier NULL,
    commonlist2 uniqueidentifier NULL,
    commonnum1 decimal(18,4) NULL,
    commonnum2 decimal(18,4) NULL,
    commontext1 text NULL,
    commondate1 datetime NULL,
    completed datetime NULL,
    remind datetime NULL,
    leadwho text NULL,
    private bit NULL,
    done bit NULL,
    category uniqueidentifier NULL,
    xdata text NULL,
    nosync bit NULL,
    hidetime bit NULL,
    xsync text NULL
)
GO
CREATE TABLE MproEvents (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    goal uniqueidentifier NULL,
    title text NULL,
    who text NULL,
    creator uniqueidentifier NULL,
    commonlist1 uniqueidentifier NULL,
    commonlist2 uniqueidentifier NULL,
    status uniqueidentifier NULL,
    source uniqueidentifier NULL,
    type uniqueidentifier NULL,
    category uniqueidentifier NULL,
    description text NULL,
    commontext1 text NULL,
    usertext1 text NULL,
    usertext2 text NULL,
    location text NULL,
    start datetime NULL,
    due datetime NULL,
    duration bigint NULL,
    commondate1 datetime NULL,
    completed datetime NULL,
    remind datetime NULL,
    userdate1 datetime NULL,
    userdate2 datetime NULL,
    commonnum1 decimal(18,4) NULL,
    commonnum2 decimal(18,4) NULL,
    usernum1 decimal(18,4) NULL,
    usernum2 decimal(18,4) NULL,
    usernum3 decimal(18,4) NULL,
    expenses decimal(18,4) NULL,
    mileage decimal(18,4) NULL,
    documents text NULL,
    notes text NULL,
    leadwho text NULL,
    private bit NULL,
    done bit NULL,
    xdata text NULL,
    nosync bit NULL,
    occurrence bit NULL,
    hidetime bit NULL,
    xsync text NULL,
    recurring bit NULL
)
GO
CREATE TABLE MproProgress (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    goal uniqueidentifier NULL,
    title text NULL,
    whosource uniqueidentifier NULL,
    creator uniqueidentifier NULL,
    comment text NULL,
    usertext1 text NULL,
    usertext2 text NULL,
    usertext3 text NULL,
    topics text NULL,
    type uniqueidentifier NULL,
    category uniqueidentifier NULL,
    status uniqueidentifier NULL,
    date datetime NULL,
    due datetime NULL,
    communicated datetime NULL,
    userdate1 datetime NULL,
    userdate2 datetime NULL,
    usernum1 decimal(18,4) NULL,
    usernum2 decimal(18,4) NULL,
    usernum3 decimal(18,4) NULL,
    usernum4 decimal(18,4) NULL,
    usernum5 decimal(18,4) NULL,
    documents text NULL,
    notes text NULL,
    risk uniqueidentifier NULL,
    measurementbasis text NULL,
    xdata text NULL
)
GO
CREATE TABLE MproResources (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    initials varchar(255) NULL,
    employeeid varchar(255) NULL,
    firstname text NULL,
    lastname text NULL,
    email text NULL,
    password text NULL,
    teamusertext1 text NULL,
    teamusertext2 text NULL,
    teamusertext3 text NULL,
    teamuserlongtext1 text NULL,
    teamuserlongtext2 text NULL,
    jobtitle text NULL,
    jobdescription text NULL,
    joblevel text NULL,
    jobprevious text NULL,
    jobusertext1 text NULL,
    jobusertext2 text NULL,
    jobusertext3 text NULL,
    jobuserlongtext1 text NULL,
    phone text NULL,
    fax text NULL,
    mobile text NULL,
    homeaddress1 text NULL,
    homeaddress2 text NULL,
    homephone text NULL,
    emergencyphone text NULL,
    otherinformation text NULL,
    socialsecurity text NULL,
    persusertext1 text NULL,
    persusertext2 text NULL,
    persusertext3 text NULL,
    persuserlongtext1 text NULL,
    city text NULL,
    state text NULL,
    department uniqueidentifier NULL,
    category uniqueidentifier NULL,
    skillsstatus uniqueidentifier NULL,
    commonlist1 uniqueidentifier NULL,
    commonlist2 uniqueidentifier NULL,
    employmentstatus uniqueidentifier NULL,
    teamusernum1 decimal(18,4) NULL,
    teamusernum2 decimal(18,4) NULL,
    teamusernum3 decimal(18,4) NULL,
    teamusernum4 decimal(18,4) NULL,
    teamusernum5 decimal(18,4) NULL,
    lastsalary decimal(18,4) NULL,
    plannedsalary decimal(18,4) NULL,
    jobusernum1 decimal(18,4) NULL,
    jobusernum2 decimal(18,4) NULL,
    jobusernum3 decimal(18,4) NULL,
    persusernum1 decimal(18,4) NULL,
    persusernum2 decimal(18,4) NULL,
    persusernum3 decimal(18,4) NULL,
    teamuserdate1 datetime NULL,
    teamuserdate2 datetime NULL,
    jobstart datetime NULL,
    hiredate datetime NULL,
    jobuserdate1 datetime NULL,
    jobuserdate2 datetime NULL,
    persuserdate1 datetime NULL,
    meeting bit NULL,
    xdata text NULL,
    login bit NULL,
    personallist text NULL,
    businessgroup uniqueidentifier NULL,
    progressupdatequality text NULL
)
GO
CREATE TABLE MproDocuments (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    docid uniqueidentifier NULL,
    userid uniqueidentifier NULL,
    path text NULL,
    filename text NULL,
    title text NULL,
    description text NULL,
    doc image NULL,
    thumbnail image NULL,
    compressed bit NULL,
    master bit NULL,
    version int NULL,
    size int NULL,
    private bit NULL,
    uploadpending bit NULL,
    local bit NULL,
    isurl bit NULL,
    isweb bit NULL,
    isftp bit NULL,
    date datetime NULL,
    modified datetime NULL,
    islink bit NULL,
    notify bit NULL,
    who text NULL,
    xdata text NULL
)
GO
CREATE TABLE MproCalendarItems (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    title text NULL,
    description text NULL,
    start datetime NULL,
    due datetime NULL,
    xdata text NULL,
    refdatatype varchar(50) NULL,
    ref uniqueidentifier NULL,
    private bit NULL,
    who uniqueidentifier NULL
)
GO
CREATE TABLE MproReports (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    title text NULL,
    description text NULL,
    reportdatatype varchar(50) NULL,
    thumbnail image NULL,
    reportlayout image NULL,
    includenotes bit NULL,
    includetodos bit NULL,
    includeevents bit NULL,
    includeprogress bit NULL,
    includelastprogress bit NULL,
    notessubreport uniqueidentifier NULL,
    todosubreport uniqueidentifier NULL,
    eventsubreport uniqueidentifier NULL,
    progresssubreport uniqueidentifier NULL,
    lastprogresssubreport uniqueidentifier NULL,
    sub bit NULL,
    xdata text NULL,
    creator uniqueidentifier NULL
)
GO
CREATE TABLE MproLists (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    mproid int NULL,
    text text NULL,
    description text NULL,
    direction varchar(50) NULL,
    showcolor bit NULL,
    xdata text NULL
)
GO
CREATE TABLE MproChoices (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    mproid int NULL,
    list uniqueidentifier NULL,
    idx int NULL,
    text text NULL,
    description text NULL,
    defaultchoice bit NULL,
    color int NULL,
    xdata text NULL
)
GO
CREATE TABLE MproCriteria (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    groupnum int NULL,
    qctype int NULL,
    genericfield int NULL,
    matchtype varchar(50) NULL,
    col text NULL,
    valuetype varchar(50) NULL,
    value text NULL,
    xdata text NULL,
    custom bit NULL
)
GO
CREATE TABLE MproFilters (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    mproid int NULL,
    title text NULL,
    description text NULL,
    filterdatatype varchar(50) NULL,
    criteria text NULL,
    xdata text NULL,
    custom bit NULL
)
GO
CREATE TABLE MproViews (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    mproid int NULL,
    title text NULL,
    description text NULL,
    tag text NULL,
    viewdatatype varchar(50) NULL,
    viewtype varchar(50) NULL,
    parentviewtype varchar(50) NULL,
    idx int NULL,
    xcolumns text NULL,
    xsort text NULL,
    xdata text NULL,
    filter uniqueidentifier NULL,
    hidden text NULL
)
GO
CREATE TABLE MproTimeCards (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    goal uniqueidentifier NULL,
    comment text NULL,
    date datetime NULL,
    creator uniqueidentifier NULL,
    userid uniqueidentifier NULL,
    hours decimal(18,4) NULL,
    xdata text NULL
)
GO
CREATE TABLE MproGroups (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    name text NULL,
    description text NULL,
    members text NULL,
    xdata text NULL
)
GO
CREATE TABLE MproFeedbacks (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    date datetime NULL,
    who text NULL,
    name text NULL,
    description text NULL,
    communicated datetime NULL,
    type uniqueidentifier NULL,
    topic uniqueidentifier NULL,
    goal uniqueidentifier NULL,
    creator uniqueidentifier NULL,
    notes text NULL,
    documents text NULL,
    xdata text NULL
)
GO
CREATE TABLE MproRecognitions (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    date datetime NULL,
    who text NULL,
    name text NULL,
    description text NULL,
    usertext1 text NULL,
    usertext2 text NULL,
    userdate1 datetime NULL,
    userdate2 datetime NULL,
    usernum1 decimal(18,4) NULL,
    usernum2 decimal(18,4) NULL,
    type uniqueidentifier NULL,
    goal uniqueidentifier NULL,
    creator uniqueidentifier NULL,
    notes text NULL,
    documents text NULL,
    xdata text NULL
)
GO
CREATE TABLE MproGeneric (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    xdata text NULL,
    bdata image NULL,
    tag text NULL,
    type varchar(50) NULL
)
GO
CREATE TABLE MproCalcFields (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    name text NULL,
    caption text NULL,
    ownerdatatype varchar(50) NULL,
    fielddatatype varchar(50) NULL,
    field1 varchar(50) NULL,
    field2 varchar(50) NULL,
    operator varchar(50) NULL,
    format varchar(50) NULL,
    [precision] int NULL,
    workinghours bit NULL,
    enableredscore bit NULL,
    enableyellowscore bit NULL,
    enablegreenscore bit NULL,
    redop varchar(50) NULL,
    redvalue varchar(50) NULL,
    redvaluetype varchar(50) NULL,
    yellowop varchar(50) NULL,
    yellowvalue varchar(50) NULL,
    yellowvaluetype varchar(50) NULL,
    greenop varchar(50) NULL,
    greenvalue varchar(50) NULL,
    greenvaluetype varchar(50) NULL,
    field2override bit NULL,
    calcvalue text NULL,
    xdata text NULL
)
GO
CREATE TABLE MproAlerts (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NOT NULL,
    timestamp bigint NULL,
    alertdatatype varchar(50) NULL,
    active bit NULL,
    email bit NULL,
    sms bit NULL,
    desktop bit NULL,
    audio bit NULL,
    event bit NULL,
    fired datetime NULL,
    goal uniqueidentifier NULL,
    who text NULL,
    users varchar(50) NULL,
    filter uniqueidentifier NULL,
    wav text NULL,
    bwav image NULL,
    creator uniqueidentifier NULL,
    xdata text NULL
)
GO
CREATE TABLE MproAlertUsers (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    xdata text NULL,
    timestamp bigint NULL,
    alert uniqueidentifier NULL,
    goal uniqueidentifier NULL,
    who uniqueidentifier NULL,
    active bit NULL,
    fired datetime NULL
)
GO
CREATE TABLE MproEmails (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    datatype varchar(50) NULL,
    deleted bit NULL,
    system bit NULL,
    timestamp bigint NULL,
    xdata text NULL,
    bdata image NULL,
    records text NULL,
    sent datetime NULL,
    subject text NULL,
    [to] text NULL,
    cc text NULL,
    body text NULL,
    documents text NULL
)
GO
CREATE TABLE MproAudit (
    id int IDENTITY(1,1) NOT NULL,
    ticks bigint NULL,
    datatype varchar(50) NULL,
    recordid uniqueidentifier NULL,
    sourceid uniqueidentifier NULL,
    userid uniqueidentifier NULL,
    col varchar(50) NULL,
    type varchar(50) NULL,
    data text NULL,
    xdata text NULL,
    bdata image NULL,
    synced datetime NULL
)
GO
CREATE TABLE MproSyncAudit (
    guid uniqueidentifier NOT NULL PRIMARY KEY,
    date datetime NULL,
    ticks bigint NULL,
    xout text NULL,
    xin text NULL,
    sequence int NULL,
    fail bit NULL
)
GO
CREATE TABLE TelvoNia (
    xdata text NULL,
    version int NULL
)
GO
CREATE TABLE MproConfig (
    type varchar(50) NULL,
    userid varchar(50) NULL,
    groupid varchar(50) NULL,
    xdata text NULL,
    bdata image NULL
)
GO

-- Schema version 22, without the analysis extensions (CreateAnalysisExtensions adds them).
INSERT INTO TelvoNia (xdata,version) VALUES ('<telvonia><sync><outlook enable="false"/><groupwise enable="false"/><lotus enable="false"/></sync></telvonia>',22);
GO

-- Pick-lists (GetListGuid/GetDefaultChoice by mproid) and their choices; a higher idx ranks worse in rollups.
-- List 30 gets its "Done" choice from CreateDatabase/ClearDatabase (list guid cf53a457-..., choice mproid 30070).
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('cf53a457-8d7e-412d-a6eb-13e4c0a64aeb','List',0,0,0,30,'Goal Status','','GIVENORDER',1);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('dfac26cc-ac5e-57d6-8449-4a55b4f66da0','Choice',0,0,0,30001,'cf53a457-8d7e-412d-a6eb-13e4c0a64aeb',1,'Not Started','',1,-8355712,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('74dae742-260c-5866-ba6e-a731f04d31cb','Choice',0,0,0,30002,'cf53a457-8d7e-412d-a6eb-13e4c0a64aeb',2,'On Track','',0,-16776961,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('e707abab-e206-5dc5-98e8-0f29c9163710','Choice',0,0,0,30003,'cf53a457-8d7e-412d-a6eb-13e4c0a64aeb',3,'Behind','',0,-65536,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('f5e5da8c-299f-574e-89ca-4687f7259cf0','List',0,0,0,31,'Priority','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('de9f6d1a-cd46-5ea7-a0d9-b1a04e4c2c25','Choice',0,0,0,31001,'f5e5da8c-299f-574e-89ca-4687f7259cf0',1,'Low','',0,-1,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('258d3cf8-ae24-5ba7-91ad-45a391a5fa09','Choice',0,0,0,31002,'f5e5da8c-299f-574e-89ca-4687f7259cf0',2,'Medium','',1,-1,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('ccce00d0-3d83-582d-925d-537fd062d80a','Choice',0,0,0,31003,'f5e5da8c-299f-574e-89ca-4687f7259cf0',3,'High','',0,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('1c3e94a3-2a03-53d5-9960-7ae291f05e47','List',0,0,0,33,'Load Factor','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('a9217042-b45e-5b53-8a7e-d17b24415f56','Choice',0,0,0,33001,'1c3e94a3-2a03-53d5-9960-7ae291f05e47',1,'Light','',0,-1,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('0d27dcd9-e311-5ad8-8724-069d83cbfe15','Choice',0,0,0,33002,'1c3e94a3-2a03-53d5-9960-7ae291f05e47',2,'Normal','',1,-1,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('d768e792-bf7d-58b5-80d0-f8b1f38ae7ce','Choice',0,0,0,33003,'1c3e94a3-2a03-53d5-9960-7ae291f05e47',3,'Heavy','',0,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('b6b23e81-a6d5-5631-976c-ca3e33895c8b','List',0,0,0,34,'Rating','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('5b776658-e9a1-5d5f-8c25-743a27b2228b','Choice',0,0,0,34001,'b6b23e81-a6d5-5631-976c-ca3e33895c8b',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('3fda90c8-12b6-56ac-8957-a3303ca2a03e','List',0,0,0,36,'Schedule Status','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('502f61f7-dd60-5d15-b1a8-9aa2f80cfa6e','Choice',0,0,0,36001,'3fda90c8-12b6-56ac-8957-a3303ca2a03e',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('26be6c9d-db7a-5e4c-82b0-e256d67270c2','List',0,0,0,40,'Risk','','GIVENORDER',1);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('d1db1dae-92ba-5b04-831e-5a7c4321652d','Choice',0,0,0,40001,'26be6c9d-db7a-5e4c-82b0-e256d67270c2',1,'Low','',1,-16744448,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('0fe9c510-1171-5fc4-b83c-664d3ff8f3eb','Choice',0,0,0,40002,'26be6c9d-db7a-5e4c-82b0-e256d67270c2',2,'Medium','',0,-256,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('00943a5f-a5aa-5dc6-88dc-608402524018','Choice',0,0,0,40003,'26be6c9d-db7a-5e4c-82b0-e256d67270c2',3,'High','',0,-65536,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('4e952e03-f8f2-5dfb-98cf-128e24f0222d','List',0,0,0,41,'Event Type','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('c6a97dfe-bbe0-5edf-8665-00af220622cc','Choice',0,0,0,41001,'4e952e03-f8f2-5dfb-98cf-128e24f0222d',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('029a2f49-309a-5750-99e1-1c9b60fe8875','List',0,0,0,43,'Goal Type','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('13eefdf8-982e-5bc1-ae4f-9a3cef43c3d9','Choice',0,0,0,43001,'029a2f49-309a-5750-99e1-1c9b60fe8875',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('9c4b451e-c945-513d-8a24-ae60c9519aa5','List',0,0,0,44,'To-do Status','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('24d6deb6-b6fc-5577-b2d6-f11f3c45afaa','Choice',0,0,0,44001,'9c4b451e-c945-513d-8a24-ae60c9519aa5',1,'Not Started','',1,-1,'');
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('3674671a-726a-5f47-9c55-f24f0a988801','Choice',0,0,0,44002,'9c4b451e-c945-513d-8a24-ae60c9519aa5',2,'Done','',0,-16744448,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('9533f533-43d9-5db5-976a-3425b77e0dc8','List',0,0,0,45,'Recognition Type','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('a2d94033-72dc-5043-accd-34db8447f842','Choice',0,0,0,45001,'9533f533-43d9-5db5-976a-3425b77e0dc8',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('c128abf5-9441-5afa-88eb-3d52ba4a3719','List',0,0,0,51,'Feedback Topic','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('3f28affb-db3d-5f45-add0-7c32d6d0c7be','Choice',0,0,0,51001,'c128abf5-9441-5afa-88eb-3d52ba4a3719',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('f3693adf-cabe-5d79-b89a-38ea5d2fe041','List',0,0,0,53,'Event Source','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('343d6327-dd49-5c00-8ba4-1615d2ca7db3','Choice',0,0,0,53001,'f3693adf-cabe-5d79-b89a-38ea5d2fe041',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('3824417e-3b44-5efa-a7c0-1e682cde8b59','List',0,0,0,59,'Category','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('72b71d58-9a99-5ce4-8beb-a703c412dae3','Choice',0,0,0,59001,'3824417e-3b44-5efa-a7c0-1e682cde8b59',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('305e670e-c07b-5cfc-9643-7cca5b180cef','List',0,0,0,61,'Feedback Type','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('33759589-3384-53dd-8161-d7fc00598111','Choice',0,0,0,61001,'305e670e-c07b-5cfc-9643-7cca5b180cef',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('8a50d7fc-1067-5a30-bf40-82966899128f','List',0,0,0,65,'To-do Type','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('19051079-d02c-5ffa-ad65-5c839cff2d1a','Choice',0,0,0,65001,'8a50d7fc-1067-5a30-bf40-82966899128f',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('2cfdb526-fa34-5dbf-8ec7-cb70ca88fb59','List',0,0,0,4500,'Common List 1','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('1d12ba4e-1c43-54d4-a4be-d897bc26af64','Choice',0,0,0,4500001,'2cfdb526-fa34-5dbf-8ec7-cb70ca88fb59',1,'None','',1,-1,'');
INSERT INTO MproLists (guid,datatype,deleted,system,timestamp,mproid,text,description,direction,showcolor) VALUES ('69afc83c-6811-5c68-ba73-8ad2a64e7b31','List',0,0,0,4501,'Common List 2','','GIVENORDER',0);
INSERT INTO MproChoices (guid,datatype,deleted,system,timestamp,mproid,list,idx,text,description,defaultchoice,color,xdata) VALUES ('600e3ffd-ed5a-5aa4-b9e1-7eb5ba51da97','Choice',0,0,0,4501001,'69afc83c-6811-5c68-ba73-8ad2a64e7b31',1,'None','',1,-1,'');
GO

-- System resources and groups (LoadCacheGuid).
INSERT INTO MproResources (guid,datatype,deleted,system,timestamp,initials,employeeid,firstname,lastname,email,password,teamusertext1,teamusertext2,teamusertext3,teamuserlongtext1,teamuserlongtext2,jobtitle,jobdescription,joblevel,jobprevious,jobusertext1,jobusertext2,jobusertext3,jobuserlongtext1,phone,fax,mobile,homeaddress1,homeaddress2,homephone,emergencyphone,otherinformation,socialsecurity,persusertext1,persusertext2,persusertext3,persuserlongtext1,city,state,department,category,skillsstatus,commonlist1,commonlist2,employmentstatus,teamusernum1,teamusernum2,teamusernum3,teamusernum4,teamusernum5,lastsalary,plannedsalary,jobusernum1,jobusernum2,jobusernum3,persusernum1,persusernum2,persusernum3,teamuserdate1,teamuserdate2,jobstart,hiredate,jobuserdate1,jobuserdate2,persuserdate1,meeting,xdata,login,personallist,businessgroup,progressupdatequality) VALUES ('7d2ed6f6-9af8-5d08-bf41-0358ec138b19','Resource',0,1,0,'-All-','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000',0,0,0,0,0,0,0,0,0,0,0,0,0,'1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00',0,'',0,'','00000000-0000-0000-0000-000000000000','');
INSERT INTO MproResources (guid,datatype,deleted,system,timestamp,initials,employeeid,firstname,lastname,email,password,teamusertext1,teamusertext2,teamusertext3,teamuserlongtext1,teamuserlongtext2,jobtitle,jobdescription,joblevel,jobprevious,jobusertext1,jobusertext2,jobusertext3,jobuserlongtext1,phone,fax,mobile,homeaddress1,homeaddress2,homephone,emergencyphone,otherinformation,socialsecurity,persusertext1,persusertext2,persusertext3,persuserlongtext1,city,state,department,category,skillsstatus,commonlist1,commonlist2,employmentstatus,teamusernum1,teamusernum2,teamusernum3,teamusernum4,teamusernum5,lastsalary,plannedsalary,jobusernum1,jobusernum2,jobusernum3,persusernum1,persusernum2,persusernum3,teamuserdate1,teamuserdate2,jobstart,hiredate,jobuserdate1,jobuserdate2,persuserdate1,meeting,xdata,login,personallist,businessgroup,progressupdatequality) VALUES ('1090fdbb-0179-51de-bf99-a6d8800381d4','Resource',0,1,0,'-All-','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000','00000000-0000-0000-0000-000000000000',0,0,0,0,0,0,0,0,0,0,0,0,0,'1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00','1899-01-01 00:00:00',1,'',0,'','00000000-0000-0000-0000-000000000000','');
INSERT INTO MproGroups (guid,datatype,deleted,system,timestamp,name,description,members,xdata) VALUES ('fb57cc8b-fb02-52ef-95b8-d1de8f0be70b','Group',0,1,0,'-All-','','','');
INSERT INTO MproGroups (guid,datatype,deleted,system,timestamp,name,description,members,xdata) VALUES ('09acb9ba-6493-5d4d-98e6-ac3542302165','Group',0,1,0,'-Direct Reports-','','','');
GO

-- Views made by the upgrade steps V12 (Feedback, Recognition) and V19 (Analysis).
INSERT INTO MproViews (guid,datatype,deleted,system,timestamp,mproid,title,description,tag,viewdatatype,viewtype,parentviewtype,idx,xcolumns,xsort,xdata,filter,hidden) VALUES ('186ae992-45db-5512-95c9-254ded164589','View',0,0,0,0,'Feedback','','relfeedback','Feedback','UserFeedback','UserFeedback',1,'<columns><column name="date" width="100" index="0"><caption /></column><column name="description" width="300" index="1"><caption /></column></columns>','','','00000000-0000-0000-0000-000000000000','');
INSERT INTO MproViews (guid,datatype,deleted,system,timestamp,mproid,title,description,tag,viewdatatype,viewtype,parentviewtype,idx,xcolumns,xsort,xdata,filter,hidden) VALUES ('0c4af3c4-4df7-5e29-b601-6d0c98826a36','View',0,0,0,0,'Recognition','','relrecognition','Recognition','UserRecognition','UserRecognition',2,'<columns><column name="date" width="100" index="0"><caption /></column><column name="type" width="100" index="1"><caption /></column><column name="description" width="300" index="2"><caption /></column></columns>','','','00000000-0000-0000-0000-000000000000','');
INSERT INTO MproViews (guid,datatype,deleted,system,timestamp,mproid,title,description,tag,viewdatatype,viewtype,parentviewtype,idx,xcolumns,xsort,xdata,filter,hidden) VALUES ('88226487-d951-5bdc-bd7d-14fafa4194f2','View',0,0,0,0,'Analysis','','analysis','Goal','Pivot','Pivot',1,'<columns><column name="title" width="100" index="0"><caption /></column></columns>','','','00000000-0000-0000-0000-000000000000','');
GO

-- Configuration (GetConfig/PutConfig): type = entry name, userid/groupid = "*" for every user and group.
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('goalfields','*','*','<details type="Goal"><fields><field name="title" type="text"><caption>Title</caption></field><field name="type" type="list" list="43"><caption>Type</caption></field><field name="status" type="list" list="30"><caption>Status</caption></field><field name="statusmanual" type="bool"><caption>Status Manual</caption></field><field name="statusignore" type="bool"><caption>Status Ignore</caption></field><field name="substatus" type="list" list="30"><caption>Sub Status</caption></field><field name="risk" type="list" list="40"><caption>Risk</caption></field><field name="riskmanual" type="bool"><caption>Risk Manual</caption></field><field name="riskignore" type="bool"><caption>Risk Ignore</caption></field><field name="subrisk" type="list" list="40"><caption>Sub Risk</caption></field><field name="priority" type="list" list="31"><caption>Priority</caption></field><field name="category" type="list" list="59"><caption>Category</caption></field><field name="rating" type="list" list="34"><caption>Rating</caption></field><field name="schedulestatus" type="list" list="36"><caption>Schedule Status</caption></field><field name="loadfactor" type="list" list="33"><caption>Load Factor</caption></field><field name="commonlist1" type="list" list="4500"><caption>Common List 1</caption></field><field name="commonlist2" type="list" list="4501"><caption>Common List 2</caption></field><field name="who" type="who"><caption>Who</caption></field><field name="leadwho" type="who"><caption>Lead</caption></field><field name="creator" type="whoid"><caption>Creator</caption></field><field name="start" type="datetime"><caption>Start</caption></field><field name="startmanual" type="bool"><caption>Start Manual</caption></field><field name="due" type="datetime"><caption>Due</caption></field><field name="duemanual" type="bool"><caption>Due Manual</caption></field><field name="originaldue" type="datetime"><caption>Original Due</caption></field><field name="duration" type="duration"><caption>Duration</caption></field><field name="goalcompleted" type="datetime"><caption>Completed</caption></field><field name="goalremind" type="datetime"><caption>Remind</caption></field><field name="lastupdate" type="datetime"><caption>Last Update</caption></field><field name="nextdate" type="datetime"><caption>Next Date</caption></field><field name="commondate1" type="datetime"><caption>Common Date 1</caption></field><field name="userdate1" type="datetime"><caption>User Date 1</caption></field><field name="userdate2" type="datetime"><caption>User Date 2</caption></field><field name="usernum1" type="decimal"><caption>User Num 1</caption></field><field name="usernum2" type="decimal"><caption>User Num 2</caption></field><field name="usernum3" type="decimal"><caption>User Num 3</caption></field><field name="usernum4" type="decimal"><caption>User Num 4</caption></field><field name="usernum5" type="decimal"><caption>User Num 5</caption></field><field name="weight" type="decimal"><caption>Weight</caption></field><field name="commonnum1" type="decimal"><caption>Common Num 1</caption></field><field name="rollupnum1" type="decimal"><caption>Rollup Num 1</caption></field><field name="rollupnum1manual" type="bool"><caption>Rollup Num 1 Manual</caption></field><field name="rollupnum2" type="decimal"><caption>Rollup Num 2</caption></field><field name="rollupnum2manual" type="bool"><caption>Rollup Num 2 Manual</caption></field><field name="rollupnum3" type="decimal"><caption>Rollup Num 3</caption></field><field name="rollupnum3manual" type="bool"><caption>Rollup Num 3 Manual</caption></field><field name="percentcomplete" type="percent"><caption>Percent Complete</caption></field><field name="percentcompletemanual" type="bool"><caption>Percent Complete Manual</caption></field><field name="budget" type="decimal"><caption>Budget</caption></field><field name="budgetmanual" type="bool"><caption>Budget Manual</caption></field><field name="forecast" type="decimal"><caption>Forecast</caption></field><field name="forecastmanual" type="bool"><caption>Forecast Manual</caption></field><field name="actual" type="decimal"><caption>Actual</caption></field><field name="actualmanual" type="bool"><caption>Actual Manual</caption></field><field name="target" type="decimal"><caption>Target</caption></field><field name="results" type="decimal"><caption>Results</caption></field><field name="hoursrequired" type="decimal"><caption>Required Hours</caption></field><field name="hoursrequiredmanual" type="bool"><caption>Required Hours Manual</caption></field><field name="hoursallocated" type="decimal"><caption>Allocated Hours</caption></field><field name="hoursallocatedmanual" type="bool"><caption>Allocated Hours Manual</caption></field><field name="hoursactual" type="decimal"><caption>Actual Hours</caption></field><field name="percentresourced" type="percent"><caption>Percent Resourced</caption></field><field name="score" type="score"><caption>Score</caption></field><field name="requirements" type="longtext"><caption>Requirements</caption></field><field name="issues" type="longtext"><caption>Issues</caption></field><field name="summarycomment" type="longtext"><caption>Summary Comment</caption></field><field name="userlongtext2" type="longtext"><caption>User Long Text 2</caption></field><field name="commontext1" type="text"><caption>Common Text 1</caption></field><field name="usertext1" type="text"><caption>User Text 1</caption></field><field name="usertext2" type="text"><caption>User Text 2</caption></field><field name="measurementbasis" type="text"><caption>Measurement Basis</caption></field><field name="private" type="bool"><caption>Private</caption></field><field name="done" type="bool"><caption>Done</caption></field><field name="notes" type="longtext"><caption>Notes</caption></field><field mproid="0" name="review" type="bool"><caption>Performance Review</caption></field><field mproid="0" name="resourceallocation" type="bool"><caption>Resource Allocation</caption></field><field mproid="0" name="strategic" type="bool"><caption>Strategic Goal</caption></field><field mproid="0" name="strategiclink" type="strategicid"><caption>Strategic Alignment</caption></field><field mproid="0" name="hoursactualmanual" type="bool"><caption>Actual Hours Manual</caption></field></fields></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('todofields','*','*','<details type="Todo"><fields><field name="title" type="text"><caption>Title</caption></field><field name="description" type="longtext"><caption>Description</caption></field><field name="goal" type="goalid"><caption>Related Goal</caption></field><field name="who" type="who"><caption>Who</caption></field><field name="leadwho" type="who"><caption>Lead</caption></field><field name="creator" type="whoid"><caption>Creator</caption></field><field name="start" type="datetime"><caption>Start</caption></field><field name="due" type="datetime"><caption>Due</caption></field><field name="completed" type="datetime"><caption>Completed</caption></field><field name="remind" type="datetime"><caption>Remind</caption></field><field name="status" type="list" list="44"><caption>Status</caption></field><field name="type" type="list" list="65"><caption>Type</caption></field><field name="priority" type="list" list="31"><caption>Priority</caption></field><field name="commonlist1" type="list" list="4500"><caption>Common List 1</caption></field><field name="commonlist2" type="list" list="4501"><caption>Common List 2</caption></field><field name="commonnum1" type="decimal"><caption>Common Num 1</caption></field><field name="commonnum2" type="decimal"><caption>Common Num 2</caption></field><field name="commontext1" type="text"><caption>Common Text 1</caption></field><field name="commondate1" type="datetime"><caption>Common Date 1</caption></field><field name="notes" type="longtext"><caption>Notes</caption></field><field mproid="0" name="hidetime" type="bool"><caption>Hide Time</caption></field></fields></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('eventfields','*','*','<details type="Event"><fields><field name="title" type="text"><caption>Title</caption></field><field name="description" type="longtext"><caption>Description</caption></field><field name="location" type="text"><caption>Location</caption></field><field name="goal" type="goalid"><caption>Related Goal</caption></field><field name="who" type="who"><caption>Who</caption></field><field name="leadwho" type="who"><caption>Lead</caption></field><field name="creator" type="whoid"><caption>Creator</caption></field><field name="start" type="datetime"><caption>Start</caption></field><field name="due" type="datetime"><caption>Due</caption></field><field name="completed" type="datetime"><caption>Completed</caption></field><field name="remind" type="datetime"><caption>Remind</caption></field><field name="userdate1" type="datetime"><caption>User Date 1</caption></field><field name="userdate2" type="datetime"><caption>User Date 2</caption></field><field name="status" type="list" list="44"><caption>Status</caption></field><field name="source" type="list" list="53"><caption>Source</caption></field><field name="type" type="list" list="41"><caption>Type</caption></field><field name="category" type="list" list="59"><caption>Category</caption></field><field name="commonlist1" type="list" list="4500"><caption>Common List 1</caption></field><field name="commonlist2" type="list" list="4501"><caption>Common List 2</caption></field><field name="commonnum1" type="decimal"><caption>Common Num 1</caption></field><field name="commonnum2" type="decimal"><caption>Common Num 2</caption></field><field name="commontext1" type="text"><caption>Common Text 1</caption></field><field name="commondate1" type="datetime"><caption>Common Date 1</caption></field><field name="usernum1" type="decimal"><caption>User Num 1</caption></field><field name="usernum2" type="decimal"><caption>User Num 2</caption></field><field name="usernum3" type="decimal"><caption>User Num 3</caption></field><field name="expenses" type="decimal"><caption>Expenses</caption></field><field name="mileage" type="decimal"><caption>Mileage</caption></field><field name="usertext1" type="text"><caption>User Text 1</caption></field><field name="usertext2" type="text"><caption>User Text 2</caption></field><field name="private" type="bool"><caption>Private</caption></field><field name="done" type="bool"><caption>Done</caption></field><field name="notes" type="longtext"><caption>Notes</caption></field><field mproid="0" name="hidetime" type="bool"><caption>Hide Time</caption></field></fields></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('progressfields','*','*','<details type="Progress"><fields><field name="title" type="text"><caption>Title</caption></field><field name="comment" type="longtext"><caption>Comment</caption></field><field name="topics" type="longtext"><caption>Topics</caption></field><field name="goal" type="goalid"><caption>Related Goal</caption></field><field name="whosource" type="whosource"><caption>Source</caption></field><field name="creator" type="whoid"><caption>Creator</caption></field><field name="date" type="datetime"><caption>Date</caption></field><field name="due" type="datetime"><caption>Due</caption></field><field name="communicated" type="datetime"><caption>Date Communicated</caption></field><field name="userdate1" type="datetime"><caption>User Date 1</caption></field><field name="userdate2" type="datetime"><caption>User Date 2</caption></field><field name="status" type="list" list="30"><caption>Status</caption></field><field name="risk" type="list" list="40"><caption>Risk</caption></field><field name="usernum1" type="decimal"><caption>User Num 1</caption></field><field name="usernum2" type="decimal"><caption>User Num 2</caption></field><field name="usernum3" type="decimal"><caption>User Num 3</caption></field><field name="usernum4" type="decimal"><caption>User Num 4</caption></field><field name="usernum5" type="decimal"><caption>User Num 5</caption></field><field name="usertext1" type="text"><caption>User Text 1</caption></field><field name="usertext2" type="text"><caption>User Text 2</caption></field><field name="usertext3" type="text"><caption>User Text 3</caption></field><field name="measurementbasis" type="text"><caption>Measurement Basis</caption></field><field name="notes" type="longtext"><caption>Notes</caption></field></fields></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('resourcefields','*','*','<details type="Resource"><fields><field name="initials" type="text"><caption>Initials</caption></field><field name="employeeid" type="text"><caption>Employee ID</caption></field><field name="firstname" type="text"><caption>First Name</caption></field><field name="lastname" type="text"><caption>Last Name</caption></field><field name="email" type="text"><caption>E-mail</caption></field><field name="phone" type="text"><caption>Phone</caption></field><field name="fax" type="text"><caption>Fax</caption></field><field name="mobile" type="text"><caption>Mobile</caption></field><field name="city" type="text"><caption>City</caption></field><field name="state" type="text"><caption>State</caption></field><field name="homeaddress1" type="text"><caption>Home Address 1</caption></field><field name="homeaddress2" type="text"><caption>Home Address 2</caption></field><field name="homephone" type="text"><caption>Home Phone</caption></field><field name="emergencyphone" type="text"><caption>Emergency Phone</caption></field><field name="otherinformation" type="longtext"><caption>Other Information</caption></field><field name="jobtitle" type="text"><caption>Job Title</caption></field><field name="jobdescription" type="longtext"><caption>Job Description</caption></field><field name="joblevel" type="text"><caption>Job Level</caption></field><field name="jobprevious" type="text"><caption>Previous Jobs</caption></field><field name="jobstart" type="datetime"><caption>Job Start</caption></field><field name="hiredate" type="datetime"><caption>Hire Date</caption></field><field name="lastsalary" type="decimal"><caption>Last Salary</caption></field><field name="plannedsalary" type="decimal"><caption>Planned Salary</caption></field><field name="commonlist1" type="list" list="4500"><caption>Common List 1</caption></field><field name="commonlist2" type="list" list="4501"><caption>Common List 2</caption></field><field name="meeting" type="bool"><caption>Meeting</caption></field><field name="login" type="bool"><caption>Login</caption></field><field name="teamusertext1" type="text"><caption>Team User Text 1</caption></field><field name="teamusertext2" type="text"><caption>Team User Text 2</caption></field><field name="teamusertext3" type="text"><caption>Team User Text 3</caption></field><field name="teamuserlongtext1" type="longtext"><caption>Team User Long Text 1</caption></field><field name="teamuserlongtext2" type="longtext"><caption>Team User Long Text 2</caption></field><field name="teamusernum1" type="decimal"><caption>Team User Num 1</caption></field><field name="teamusernum2" type="decimal"><caption>Team User Num 2</caption></field><field name="teamusernum3" type="decimal"><caption>Team User Num 3</caption></field><field name="teamusernum4" type="decimal"><caption>Team User Num 4</caption></field><field name="teamusernum5" type="decimal"><caption>Team User Num 5</caption></field><field name="teamuserdate1" type="datetime"><caption>Team User Date 1</caption></field><field name="teamuserdate2" type="datetime"><caption>Team User Date 2</caption></field><field name="jobusertext1" type="text"><caption>Job User Text 1</caption></field><field name="jobusertext2" type="text"><caption>Job User Text 2</caption></field><field name="jobusertext3" type="text"><caption>Job User Text 3</caption></field><field name="jobuserlongtext1" type="longtext"><caption>Job User Long Text 1</caption></field><field name="jobusernum1" type="decimal"><caption>Job User Num 1</caption></field><field name="jobusernum2" type="decimal"><caption>Job User Num 2</caption></field><field name="jobusernum3" type="decimal"><caption>Job User Num 3</caption></field><field name="jobuserdate1" type="datetime"><caption>Job User Date 1</caption></field><field name="jobuserdate2" type="datetime"><caption>Job User Date 2</caption></field><field name="persusertext1" type="text"><caption>Personal User Text 1</caption></field><field name="persusertext2" type="text"><caption>Personal User Text 2</caption></field><field name="persusertext3" type="text"><caption>Personal User Text 3</caption></field><field name="persuserlongtext1" type="longtext"><caption>Personal User Long Text 1</caption></field><field name="persusernum1" type="decimal"><caption>Personal User Num 1</caption></field><field name="persusernum2" type="decimal"><caption>Personal User Num 2</caption></field><field name="persusernum3" type="decimal"><caption>Personal User Num 3</caption></field><field name="persuserdate1" type="datetime"><caption>Personal User Date 1</caption></field><field mproid="0" name="progressupdatequality" type="text"><caption>Progress Update Quality</caption></field></fields></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('goalemail','*','*','<emaillayout datatype="Goal"><field name="title" type="text"><label>Title:</label></field><field name="who" type="who"><label>Who:</label></field><field name="status" type="list" list="30"><label>Status:</label></field><field name="start" type="datetime"><label>Start:</label></field><field name="due" type="datetime"><label>Due:</label></field><field name="percentcomplete" type="percent"><label>Percent Complete:</label></field><field name="requirements" type="longtext"><label>Requirements:</label></field></emaillayout>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('todoemail','*','*','<emaillayout datatype="Todo"><field name="title" type="text"><label>Title:</label></field><field name="who" type="who"><label>Who:</label></field><field name="goal" type="goalid"><label>Related Goal:</label></field><field name="due" type="datetime"><label>Due:</label></field><field name="status" type="list" list="44"><label>Status:</label></field><field name="description" type="longtext"><label>Description:</label></field></emaillayout>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('eventemail','*','*','<emaillayout datatype="Event"><field name="title" type="text"><label>Title:</label></field><field name="who" type="who"><label>Who:</label></field><field name="goal" type="goalid"><label>Related Goal:</label></field><field name="location" type="text"><label>Location:</label></field><field name="start" type="datetime"><label>Start:</label></field><field name="due" type="datetime"><label>End:</label></field><field name="description" type="longtext"><label>Description:</label></field></emaillayout>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('progressemail','*','*','<emaillayout datatype="Progress"><field name="title" type="text"><label>Title:</label></field><field name="creator" type="whoid"><label>From:</label></field><field name="goal" type="goalid"><label>Related Goal:</label></field><field name="date" type="datetime"><label>Date:</label></field><field name="status" type="list" list="30"><label>Status:</label></field><field name="comment" type="longtext"><label>Comment:</label></field></emaillayout>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('resourceemail','*','*','<emaillayout datatype="Resource"><field name="initials" type="text"><label>Initials:</label></field><field name="firstname" type="text"><label>First Name:</label></field><field name="lastname" type="text"><label>Last Name:</label></field><field name="email" type="text"><label>E-mail:</label></field><field name="jobtitle" type="text"><label>Job Title:</label></field><field name="phone" type="text"><label>Phone:</label></field></emaillayout>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('feedbackfields','*','*','<details type="Feedback"><fields><field name="goal" type="goalid" ><caption>Related Goal</caption></field><field name="name" type="text" ><caption>Name</caption></field><field name="description" type="longtext" ><caption>Description</caption></field><field name="who" type="who" ><caption>Who</caption></field><field name="creator" type="whoid" ><caption>Creator</caption></field><field name="date" type="datetime" ><caption>Date</caption></field><field name="communicated" type="datetime" ><caption>Date Communicated</caption></field><field name="topic" type="list" list="51" ><caption>Topic</caption></field><field name="type" type="list" list="61" ><caption>Type</caption></field></fields></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('feedbackdetails','*','*','<details name="feedbackdetails"><field name="date" /><field name="description" /></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('feedbackemail','*','*','<emaillayout datatype="Feedback"><field name="name" type="text"><label>Title:</label></field><field name="who" type="who"><label>Who:</label></field><field name="goal" type="goalid"><label>Related Goal:</label></field><field name="date" type="datetime"><label>Date:</label></field><field name="topic" type="list" list="51"><label>List:</label></field><field name="type" type="list" list="61"><label>Type:</label></field><field name="description" type="longtext"><label>Description:</label></field></emaillayout>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('recognitionfields','*','*','<details type="Recognition"><fields><field name="goal" type="goalid" ><caption>Related Goal</caption></field><field name="name" type="text" ><caption>Name</caption></field><field name="description" type="longtext" ><caption>Description</caption></field><field name="usertext1" type="longtext" ><caption>User Text 1</caption></field><field name="usertext2" type="longtext" ><caption>User Text 2</caption></field><field name="who" type="who" ><caption>Who</caption></field><field name="creator" type="whoid" ><caption>Creator</caption></field><field name="date" type="datetime" ><caption>Date</caption></field><field name="userdate1" type="datetime" ><caption>User Date 1</caption></field><field name="userdate2" type="datetime" ><caption>User Date 2</caption></field><field name="type" type="list" list="45" ><caption>Type</caption></field><field name="usernum1" type="decimal" ><caption>User Num 1</caption></field><field name="usernum2" type="decimal" ><caption>User Num 2</caption></field></fields></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('recognitiondetails','*','*','<details name="recognitiondetails"><field name="date" /><field name="type" /><field name="description" /></details>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('recognitionemail','*','*','<emaillayout datatype="Recognition"><field name="name" type="text"><label>Title:</label></field><field name="who" type="who"><label>Who:</label></field><field name="goal" type="goalid"><label>Related Goal:</label></field><field name="date" type="datetime"><label>Date:</label></field><field name="type" type="list" list="45"><label>Type:</label></field><field name="description" type="longtext"><label>Description:</label></field></emaillayout>');
INSERT INTO MproConfig (type,userid,groupid,xdata) VALUES ('views','*','*','<views><upperleft name="upperleft" caption="Management"><view name="tree" caption="Planning and Meetings" type="Tree" datatype="Goal"/><view name="mindmap" caption="Goal Management" type="Mindmap" datatype="Goal"/><view name="gantt" caption="Project Timeline" type="Gantt" datatype="Goal"/><view name="performance" caption="Performance" type="Performance" datatype="Goal"/><view name="pivot" caption="Analysis" type="Pivot" datatype="Goal"/><view name="admin" caption="Admin" type="Admin" datatype="Resource"/></upperleft><lowerleft name="lowerleft" caption="Goal Related Data and Details"><view name="goaldetails" caption="Goal Details" type="Details" datatype="Goal">  <subview name="goaldetails" caption="Details" image="9"/></view><view name="relprog" caption="Progress" type="GoalProgress" datatype="Progress"/><view name="reltodo" caption="Todos" type="GoalTodos" datatype="Todo"/><view name="relevent" caption="Event" type="GoalEvents" datatype="Event"/></lowerleft><lowerleftuser name="lowerleftuser" caption="People &amp; Meetings Related Data and Details"><view name="persondetails" caption="Details" type="Details" datatype="Resource">  <subview name="persondetails" caption="Details" image="9"/></view><view name="relfeedback" caption="Feedback" type="UserFeedback" datatype="Feedback"/><view name="relrecognition" caption="Recognition" type="UserRecognition" datatype="Recognition"/></lowerleftuser><upperright name="upperright" caption="Calendar"><view name="calendar" caption="Calendar" type="Calendar" datatype="Event">  <subview name="daycalendar" caption="Day" image="5"/>  <subview name="weekcalendar" caption="Week" image="5"/>  <subview name="monthcalendar" caption="Month" image="5"/></view></upperright><lowerright name="lowerright" caption="User Data">  <view name="usertodos" caption="Todos" type="UserTodos" datatype="Todo"/>  <view name="userevents" caption="Events" type="UserEvents" datatype="Event"/>  <view name="userprogress" caption="Progress" type="UserProgress" datatype="Progress"/></lowerright></views>');
GO
