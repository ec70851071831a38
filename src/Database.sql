-- Down's database (SQL Server, database ThreeInOne): the tables the code reads and writes.
-- Columns read by position (KejiXX, Catalog) keep their order.
CREATE TABLE [KejiXX] (
	[ID] nvarchar(50) NULL,
	[Info_ID] nvarchar(100) NULL,
	[Voice_Service_Number] nvarchar(50) NULL,
	[Info_Group] nvarchar(100) NULL,
	[Info_Sort] nvarchar(100) NULL,
	[Info_Division] nvarchar(100) NULL,
	[Info_Section] nvarchar(100) NULL,
	[Info_Unit] nvarchar(100) NULL,
	[Operation_Phase] nvarchar(100) NULL,
	[Info_Source] nvarchar(100) NULL,
	[Info_Adaptation] nvarchar(1000) NULL,
	[Load_Date] datetime NULL,
	[Question] ntext NULL,
	[Answer] ntext NULL,
	[Operation_Section] nvarchar(100) NULL,
	[IsUpLoad] nvarchar(10) NULL,
	[Count] int NULL,
	[ID_Page] int IDENTITY(1,1) NOT NULL
)
GO
CREATE TABLE [Catalog] (
	[Level] int NULL,
	[Name] nvarchar(100) NULL,
	[ID] nvarchar(20) NOT NULL,
	[ParentID] nvarchar(20) NULL
)
GO
INSERT INTO [Catalog] ([Level],[Name],[ID],[ParentID]) VALUES
	(1, '种植业', '1', '0'),
	(2, '粮食作物', '101', '1'),
	(3, '水稻', '10101', '101'),
	(4, '栽培技术', '1010101', '10101'),
	(5, '育秧', '1010101001', '1010101'),
	(6, '播种期', '101010100101', '1010101001'),
	(6, '苗期', '101010100102', '1010101001'),
	(1, '养殖业', '2', '0'),
	(2, '畜牧', '201', '2'),
	(3, '生猪', '20101', '201'),
	(4, '疫病防治', '2010101', '20101'),
	(5, '猪瘟', '2010101001', '2010101'),
	(6, '预防', '201010100101', '2010101001')
GO
CREATE TABLE [CaiLanZi] (
	[product_id] nvarchar(20) NULL,
	[Product_desc] nvarchar(100) NULL,
	[area_id] nvarchar(20) NULL,
	[Area_desc] nvarchar(100) NULL,
	[price] float NULL,
	[Time_id] nvarchar(8) NULL,
	[ID_Page] int IDENTITY(1,1) NOT NULL
)
GO
CREATE TABLE [GongQiu] (
	[Kind_name] nvarchar(50) NULL,
	[i_title] nvarchar(200) NULL,
	[i_content] ntext NULL,
	[i_contactor] nvarchar(50) NULL,
	[i_phone] nvarchar(50) NULL,
	[i_address] nvarchar(200) NULL,
	[i_publish_time] datetime NULL
)
GO
CREATE TABLE [Price_Class] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[SiteID] nvarchar(10) NULL,
	[NAME] nvarchar(100) NULL,
	[ParentID] nvarchar(10) NULL,
	[DefaultUnit] nvarchar(20) NULL
)
GO
INSERT INTO [Price_Class] ([SiteID],[NAME],[ParentID],[DefaultUnit]) VALUES
	('2', '蔬菜', '0', ''), ('2', '瓜果', '0', ''), ('2', '畜产品', '0', ''), ('2', '水产品', '0', ''),
	('2', '粮油', '0', ''), ('2', '其它', '0', ''), ('2', '未命名', '0', '')
GO
CREATE TABLE [Price_Market] (
	[ID] int IDENTITY(1,1) NOT NULL,
	[SiteID] nvarchar(10) NULL,
	[NAME] nvarchar(100) NULL
)
GO
CREATE TABLE [Price_List] (
	[PostDate] datetime NULL,
	[ClassID] int NULL,
	[Price2] float NULL,
	[MarketID] int NULL
)
GO
CREATE TABLE [Tongji] (
	[id] nvarchar(50) NULL,
	[channelnumber] nvarchar(50) NULL,
	[phonenumber] nvarchar(50) NULL,
	[querycontents] nvarchar(100) NULL,
	[turnontime] nvarchar(50) NULL,
	[phonedate] datetime NULL,
	[istruephone] nvarchar(10) NULL,
	[phonestyle] nvarchar(10) NULL,
	[main] int NULL
)
GO
CREATE TABLE [Fabu] (
	[id] nvarchar(50) NULL,
	[channelnumber] nvarchar(50) NULL,
	[title] nvarchar(200) NULL,
	[wavfilepath] nvarchar(500) NULL,
	[phonedate] datetime NULL
)
GO
CREATE TABLE [Duanxin] (
	[id] nvarchar(50) NULL,
	[phonenumber] nvarchar(50) NULL,
	[content] nvarchar(1000) NULL,
	[senddate] datetime NULL
)
GO
