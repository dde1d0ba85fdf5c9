/*
 * Declares an empty internal class with one public, parameterless constructor that does nothing,
 * so instances hold no state.
 */
namespace Oblalix.Web.Reserved
{
    internal class Reserved
    {
        public Reserved() { }
    }
}
