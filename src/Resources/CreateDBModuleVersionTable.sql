CREATE TABLE [dbo].[DBModuleVersion]
(
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[DBModuleName] [nvarchar](256) NOT NULL,
	[ScriptFileName] [nvarchar](256) NOT NULL,
	[ScriptFileHash] [nvarchar](64) NULL,
	[ExecutionType] [int] NOT NULL,
	[ExecutedDateTime] [datetime] NOT NULL,
	[ExecutedByUser] [nvarchar](256) NULL,
	[ExecutedFromMachine] [nvarchar](256) NULL,
	[Keywords] [nvarchar](max) NULL,
	CONSTRAINT [PK_DBModuleVersion] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
