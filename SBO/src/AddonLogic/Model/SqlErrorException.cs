using System;


namespace SBO.AddonLogic.Model
{
    /// <summary>
    /// An exception that carries the SQL that failed alongside the usual message.
    /// </summary>
    [Serializable]
    public class SqlErrorException : Exception
    {
        public string SqlThatFailed { get; set; }

        //use this constructor when making new instances of the exception inside your code:
        public SqlErrorException(string sqlThatFailed) : base(string.Empty) { SqlThatFailed = sqlThatFailed;}

        //use this constructor when making new instances of the exception inside your code:
        public SqlErrorException(string message, string sqlThatFailed) : base(message) { SqlThatFailed = sqlThatFailed;}

        //use this constructor when making new instances of the exception inside your code:
        public SqlErrorException(string message, string sqlThatFailed, Exception inner) : base(message, inner) { SqlThatFailed = sqlThatFailed;}


        /// <summary>
        /// Puts the failed SQL ahead of the standard exception text, so it appears even when
        /// Message is empty.
        /// </summary>
        public override string ToString() {
            return "SQL Failed: " + SqlThatFailed + Environment.NewLine + base.ToString();
        }
    }
}
