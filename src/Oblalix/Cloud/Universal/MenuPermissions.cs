/*
 * Holds menu permission names as string constants: each numeric constant's name repeats its value,
 * and one constant stands for an undefined menu.
 */
namespace Oblalix.Cloud.Universal
{
    public static class MenuPermissions
    {
        public const string MenuUndefined = "Undefined";
        public const string Menu632334580897648363 = "632334580897648363";
        public const string Menu632334580897651154 = "632334580897651154";
    }
}
