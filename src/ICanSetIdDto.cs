/*
 * Contract for DTOs exposing a settable, nullable Guid identifier.
 */
namespace Oblalix.Web.Common
{
    public interface ICanSetIdDto
    {
        Guid? Id { get; set; }
    }
}
