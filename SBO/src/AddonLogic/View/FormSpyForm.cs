using System.Collections.Generic;
using System.Linq;
using SBO.UI;

namespace SBO.AddonLogic.View
{
    /// <summary>
    /// Form spy: compares the user data sources of two open forms (shown by FormSpyUserdatasourceComparerForm).
    /// </summary>
    public class FormSpyForm
    {
        /// <summary>
        /// One user data source of the comparison; a value is null when that form lacks the data source.
        /// </summary>
        public class UserDatasoureCompareObject
        {
            public UserDatasoureCompareObject(string uid, string type, string form1Value, string form2Value)
            {
                Uid = uid;
                Type = type;
                Form1Value = form1Value;
                Form2Value = form2Value;
            }

            public string Uid { get; private set; }

            public string Type { get; private set; }

            public string Form1Value { get; private set; }

            public string Form2Value { get; private set; }
        }

        /// <summary>
        /// One compare object per user data source of either form: first those of form1 in their order, then
        /// those only form2 has.
        /// </summary>
        public static List<UserDatasoureCompareObject> CompareUserDatasources(B1Form form1, B1Form form2)
        {
            var sources1 = ReadUserDatasources(form1);
            var sources2 = ReadUserDatasources(form2);
            var result = sources1.Select(s => new UserDatasoureCompareObject(s[0], s[1], s[2],
                sources2.Where(o => o[0] == s[0]).Select(o => o[2]).FirstOrDefault())).ToList();
            result.AddRange(sources2.Where(o => sources1.All(s => s[0] != o[0]))
                .Select(o => new UserDatasoureCompareObject(o[0], o[1], null, o[2])));
            return result;
        }

        /// <summary>
        /// { UID, data type, value } per user data source, in the form's order.
        /// </summary>
        private static List<string[]> ReadUserDatasources(B1Form form)
        {
            var result = new List<string[]>();
            var sources = form.InnerFormUserDataSources;
            for (int i = 0; i < sources.Count; i++)
            {
                var source = sources.Item(i);
                result.Add(new[] { source.UID, source.DataType.ToString(), source.ValueEx });
            }

            return result;
        }
    }
}
