/*
 * Maps a row of the @BOY_SBO_FEEDBACK user table through the B1Table and B1Field attributes.
 * UseFeedbackSystem is the on/off switch stored in that row.
 */
using SBO;

namespace SBO.AddonLogic.Model
{
    [B1Table("@BOY_SBO_FEEDBACK")]
    public class FeedbackControl : IB1Object
    {
        [B1Field("U_BOY_USE_FEEDBACK")]
        public bool UseFeedbackSystem { get; set; }

        [B1Field("Code")]
        public string Code { get; private set; }

        [B1Field("Name")]
        public string Name { get; private set; }

        /// <summary>
        /// Leaves every property at its default. Code and Name can then be set only through their
        /// private setters.
        /// </summary>
        public FeedbackControl()
        {
        }

        public FeedbackControl(string code, string name, bool useFeedbackSystem)
        {
            UseFeedbackSystem = useFeedbackSystem;
            Code = code;
            Name = name;
        }
    }
}
