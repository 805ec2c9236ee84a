/*
 * Two update kinds with fixed numeric values 0 and 1.
 */
namespace Taskulon.UpdaterBlock
{
    public enum UPDATE_TYPE
    {
        UPDATE = 0,
        PLUGINS = 1
    }
}
