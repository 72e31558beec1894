/*
 * Holds the LocalStorage module's name as a compile-time constant string.
 */
namespace Engine.Scripting2.Lib.Modules.LocalStorage;

public static class LocalStorageModuleConst
{
    public const string LocalStorageModuleName = "LocalStorage";
}
