CREATE PROCEDURE [dbo].[GetDBModuleVersion]
	@DBModuleName [nvarchar](256)
AS
BEGIN
	SET NOCOUNT ON;

	SELECT TOP 1 *
	FROM [dbo].[DBModuleVersion]
	WHERE [DBModuleName] = @DBModuleName
	ORDER BY [ExecutedDateTime] DESC, [ID] DESC
END
GO
