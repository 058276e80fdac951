/*
 * Declares an internal RPM900 class that has no state and only an empty parameterless constructor.
 */
namespace LanleVio.AVSCLASS
{
    class RPM900
    {
        public RPM900()
        { 
        }
    }
}
