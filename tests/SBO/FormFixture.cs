/*
 * Gives each test class a started add-on whose user folders lie in a fresh temp directory, and
 * after each test closes only the forms that test opened. FormFixture saves XDG_CONFIG_HOME and
 * APPDATA, points both at Root, turns XML mode off and starts the add-on; Dispose restores the
 * saved values and deletes Root. FormTestBase gets the fixture through xUnit's IClassFixture and
 * records the open form uids when each test instance is built.
 */
using System;
using System.IO;
using System.Linq;
using SBO.AddonLogic;
using SBO.UI;
using Xunit;

namespace Tests.SBO
{
    /// <summary>
    /// Starts the add-on on the stand-ins with its user folder in a temp folder; restores the environment.
    /// </summary>
    public sealed class FormFixture : IDisposable
    {
        private static readonly string[] Variables = { "XDG_CONFIG_HOME", "APPDATA" };
        /// <summary>
        /// Read before the constructor body changes them. An unset variable is kept as null, and
        /// setting null in Dispose removes it again.
        /// </summary>
        private readonly string[] _saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();

        public FormFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "sbo-form-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            Environment.SetEnvironmentVariable("APPDATA", Root);
            AddonData.IsXmlMode = false;
            Assert.True(Addon.Start("form tests", new AddonData("Form tests", "FORMTESTS", new Version(1, 2, 3))));
        }

        public string Root { get; private set; }

        public string CacheFolder { get { return Addon.AddonData.GetUserCachedDataFolder(); } }

        public void Dispose()
        {
            for (int i = 0; i < Variables.Length; i++)
            {
                Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
            }
            // An IOException, such as one from a file still held open, is swallowed so Dispose
            // finishes.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Closes every form a test opened.
    /// </summary>
    public abstract class FormTestBase : IClassFixture<FormFixture>, IDisposable
    {
        /// <summary>
        /// Taken when xUnit builds the class for a test, so Dispose never closes forms that were
        /// already open at that point.
        /// </summary>
        private readonly string[] _openBefore = B1Form.GetOpenFormsUIDs();

        protected FormTestBase(FormFixture fixture)
        {
            Fixture = fixture;
        }

        protected FormFixture Fixture { get; private set; }

        protected static B1Form NewForm(string formType, bool autoButtons = false, string objectType = null)
        {
            return new B1Form(formType, formType, SAPbouiCOM.BoFormBorderStyle.fbs_Sizable, 400, 300, objectType, autoButtons);
        }

        public void Dispose()
        {
            foreach (B1Form form in B1Form.GetOpenForms().Where(x => !_openBefore.Contains(x.UniqueID)))
            {
                form.Close();
            }
        }
    }
}
