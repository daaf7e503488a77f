/*
 * Tells whether the add-on runs as a 64-bit process.
 */
using System;

namespace SBO.Enviroment
{
    public static class AddonProcess
    {
        public static bool Is64BitProcess
        {
            get { return Environment.Is64BitProcess; }
        }
    }
}
