/*
 * Extracts project codes from text. An extension returns the first nine-character code found
 * anywhere. A parser splits upper-cased search text into a client code, a concept code and a full
 * project number each time SearchText changes.
 */
using System;
using System.Text.RegularExpressions;

namespace Renrenex.Shared
{
    public static class ProjectNumberHelpers
    {
        public static string GetProjectNumber(this string searchString)
        {
            // Returns the first match anywhere in the string, or an empty string when there is
            // none; for example, "XXABCDE1234Y" yields "ABCDE1234".
            return Regex.Match(searchString, @"[A-Z]{3}[A-Z0-9]{2}([0-9]{4})").Value;
        }
    }

    public class ProjectNumberParser
    {
        private string m_SearchText;

        public const string ClientRegEx = @"\b[A-Z]{3}";
        public const string ConceptRegEx = @"\b[A-Z]{3}[A-Z0-9]{2}";
        public const string ProjectRegEx = @"\b[A-Z]{3}[A-Z0-9]{2}([0-9]{4})\b";

        //*****************************************************
        // Public Properties
        //*****************************************************
        public string SearchText 
        {
            get
            {
                return m_SearchText;
            }
            set
            {
                // Comparing against the upper-cased value means that setting the same text in
                // another case skips reparsing; value must not be null because ToUpper is called
                // on it.
                if(m_SearchText != value.ToUpper())
                {
                    m_SearchText = value.ToUpper();
                    Parse();
                }
            }
        }

        public string ClientCode { get; private set; }

        public string ConceptCode { get; private set; }

        public string ProjectNumber { get; private set; }

        //*****************************************************
        // Private Functions
        //*****************************************************
        private void Parse()
        {
            string l_Search = SearchText.ToUpper();

            bool l_ClientMatchFound = Regex.IsMatch(l_Search, ClientRegEx);
            // Each level counts as found only when the level before it did, so a concept match
            // needs a client match first.
            bool l_ConceptMatchFound = l_ClientMatchFound == true && Regex.IsMatch(l_Search, ConceptRegEx);
            bool l_ProjectMatchFound = l_ConceptMatchFound == true && Regex.IsMatch(l_Search, ProjectRegEx);

            // Codes are cut from fixed positions at the start of the text: "ABC12" gives client
            // "ABC", concept "12" and an empty project number, while "ABCDE1234" also sets
            // ProjectNumber to the whole text.
            string l_ClientCode = l_ClientMatchFound == true ? l_Search.Substring(0, 3) : "";
            string l_ConceptCode = l_ConceptMatchFound == true ? l_Search.Substring(3, 2) : "";
            string l_ProjectNumber = l_ProjectMatchFound == true ? l_Search : "";

            if(l_ClientMatchFound == true)
            {
                ClientCode = l_ClientCode;
                ConceptCode = l_ConceptCode;
                ProjectNumber = l_ProjectNumber;
            }
            else
            {
                ProjectNumber = ConceptCode = ClientCode = "";
            }
        }
    }
}
