/*
 * Enumerates two failure kinds: traumatic as 0 and degradation as 1.
 */
namespace Brarevan.Core
{
    public enum FailureType
    {
        Traumatic = 0,
        Degradation = 1
    }
}
