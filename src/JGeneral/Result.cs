/*
 * Carries a returned value, or a pair of values, together with a list of issue messages. A result
 * counts as successful only while that list is empty. Result<T> fixes the second value's type to
 * string and forwards its constructors to the two-value base class.
 */
using System.Collections.Generic;

namespace JGeneral
{
    public class Result<T> : Result<T, string>
    {
        public Result(T initialValue) : base(initialValue)
        {
        }

        public Result()
        {
        }
    }

    public class Result<TValue1, TValue2>
    {
        public TValue1 Value1;
        public TValue2 Value2;


        public List<string> IssueList { get { return _issueList; } }
        List<string> _issueList = new List<string>();

        public Result(TValue1 initialValue1)
        {
            Value1 = initialValue1;
        }

        public Result(TValue1 initialValue1, TValue2 initialValue2)
        {
            Value1 = initialValue1;
            Value2 = initialValue2;
        }

        public Result()
        {
        }

        public void AddIssues(List<string> issueList)
        {
            // Entries added in bulk are appended as given, without the timestamp prefix that
            // AddIssue puts in front of each message.
            _issueList.AddRange(issueList);

        }
        public void AddIssue(string issue)
        {
            // Each message is prefixed with the local date and time in the current culture's
            // short-date and long-time formats, read by two separate clock calls.
            _issueList.Add("["+System.DateTime.Now.ToShortDateString()+" "+ System.DateTime.Now.ToLongTimeString()+"] "+issue);
        }

        public string Issues
        {
            get
            {
                string s = "";
                foreach (var i in _issueList) {
                    s += i + "\n";
                }
                return s;
            }
        }

        public bool Success
        {
            get { return _issueList.Count == 0; }
        }
    }
}
