/*
 * A request that names its target table and an optional file type.
 */
namespace KioskClientService.API.Services.ProfileData
{
    public interface IDataTableRequest
    {
        UpdateDataTable TableName { get; }
        FileTypeEnum? FileType { get; }
    }
}
