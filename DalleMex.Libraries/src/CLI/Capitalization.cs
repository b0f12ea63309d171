/*
 * Turns separated names into camel or pascal case with a regex. Each separator plus the next word
 * character, and for pascal also the first character, is replaced by that character upper-cased.
 * With '_', "max_stage" becomes "maxStage" or "MaxStage". Other case types return the name
 * unchanged.
 */
namespace DalleMex.CLI
{
    public sealed class Capitalization
    {
        private readonly CaseType _caseType;
        private readonly char _separator;

        public Capitalization(CaseType caseType, char separator)
        {
            _separator = separator;
            _caseType = caseType;
        }

        public string Change(string name)
        {
            string pattern = string.Empty;
            var replacement = string.Empty;
            switch (_caseType)
            {
                case CaseType.Camel:
                    pattern = _separator + @"\w";
                    replacement = System.Text.RegularExpressions.Regex.Replace(name, pattern, EvaluatorHandler);
                    break;
                case CaseType.Pascal:
                    pattern = @"^\w|" + _separator + @"\w";
                    replacement = System.Text.RegularExpressions.Regex.Replace(name, pattern, EvaluatorHandler);
                    break;
                default:
                    return name;
            }
            return replacement;
        }

        private string EvaluatorHandler(System.Text.RegularExpressions.Match m)
        {
            // Drops the separator and upper-cases what is left: "_s" gives "S", and a leading "m"
            // gives "M".
            return m.Value.Replace(_separator.ToString(), string.Empty)
                .Substring(0, 1)
                .ToUpper();
        }
    }
}
