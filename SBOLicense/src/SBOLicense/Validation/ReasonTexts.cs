// Stand-in: the original text table behind this member is hidden in the code and is not
// reproduced here. It returns no text; nothing is decoded.
namespace SBOLicense.Validation
{
    internal static class ReasonTexts
    {
        internal static string mg7FxQj879(int index)
        {
            return string.Empty;
        }
    }
}
