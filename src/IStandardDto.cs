namespace Oblalix.Web.Common;

/// <summary>
/// 标识标准Dto接口,需要使用UniqueId的 DTO 需要继承
/// </summary>
public interface IStandardDto
{
    /// <summary>
    /// UniqueId is a string, kept apart from the Guid key used elsewhere.
    /// </summary>
    string UniqueId { get; set; }
}
