/*
 * Sets up a known error keyed on the code 0x800700A4 that reacts to every error source and shows a
 * three-line message box. The text ends with a literal #EXCEPTION_MESSAGE# token, which nothing in
 * this class replaces.
 */
using System;
using System.Collections.Generic;

namespace SBO.AddonLogic.Model
{
    public class KnownErrorNoMoreThreads : KnownError
    {
        public KnownErrorNoMoreThreads()
        {
            ErrorToLookFor = new List<string> { "0x800700A4" };
            TextToDisplay = @"" + Addon.AddonData.AddonHumanName + @" detected an issue with your SAP Client (No More Threads)." + Environment.NewLine +
                "This is most likely caused by the SAP Client running out of memory (using higher than 2 GB) or the general windows system not having enough resources. Please restart the SAP Business One Client." + Environment.NewLine +
                "(#EXCEPTION_MESSAGE#)";
            ErrorSourcesToReactTo = new List<ErrorSource> { ErrorSource.All };
            Type = KnownErrorType.MessageBox;
        }
    }
}
