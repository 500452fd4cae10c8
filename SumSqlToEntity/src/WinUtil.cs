/*
 * Declares the internal class WinUtil, which has no members.
 */
namespace SumSqlToEntity
{
    class WinUtil
    {
    }
}
