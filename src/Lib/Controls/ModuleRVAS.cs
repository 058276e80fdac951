/*
 * Declares the ModuleRVAS enum, whose four members MRVA, MRVC, MRIO and RPM take the default
 * values 0 to 3.
 */
using System.Windows;

namespace Lib.Controls
{
    public enum ModuleRVAS
    {
        MRVA, MRVC, MRIO, RPM
    }
}
