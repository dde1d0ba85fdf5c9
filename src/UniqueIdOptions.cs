/*
 * Supplies the worker id that UniqueIdHelper embeds, which must be 0–1023.
 */
namespace Oblalix.Web.Common;

public class UniqueIdOptions
{
    public int WorkerId { get;set; }
}
