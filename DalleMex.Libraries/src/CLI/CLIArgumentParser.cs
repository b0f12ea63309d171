/*
 * Builds a T from command-line arguments written as a name, the value separator, then a value.
 * Each argument has its quotes stripped. Its name is converted by a Capitalization built from the
 * case type and name separator, and its value goes to the matching public field, converted to that
 * field's type. Names with no matching field, and arguments without the separator, are ignored.
 */
using System;
using System.Reflection;

namespace DalleMex.CLI
{
    public class CLIArgumentParser<T> where T : new()
    {
        public CaseType CaseType
        {
            get { return _caseType; }
        }

        public char NameSeparator
        {
            get { return _nameSeparator; }
        }

        public char ValueSeparator
        {
            get { return _valueSeparator; }
        }

        private readonly CaseType _caseType;
        private readonly char _nameSeparator;
        private readonly char _valueSeparator;
        private readonly Capitalization _capital;

        public CLIArgumentParser(CaseType caseType, char nameSeparator = '-', char valueSeparator = '=')
        {
            _nameSeparator = nameSeparator;
            _valueSeparator = valueSeparator;
            _caseType = caseType;
            _capital = new Capitalization(caseType, nameSeparator);
        }

        /// <summary>
        /// GetCommandLineArgs puts the program path first; it is ignored like any argument without
        /// the value separator.
        /// </summary>
        public T Parse()
        {
            string[] values = Environment.GetCommandLineArgs();
            return Parse(values);
        }

        public T Parse(string[] arguments)
        {
            T instance = new T();

            foreach (var arg in arguments)
            {
                var simpleArg = arg.Replace("\"", string.Empty).Replace("'", string.Empty);

                // With '=' as separator, "count=5" splits into ["count", "5"]. Only the first two
                // parts are read, so "a=b=c" sets "b".
                string[] values = simpleArg.Split(_valueSeparator);

                if (values.Length > 1)
                {
                    string argumentName = _capital.Change(values[0]);
                    string argumentValue = values[1];
                    FieldInfo fieldInfo = instance.GetType().GetField(argumentName);

                    if (fieldInfo == null)
                    {
                        continue;
                    }

                    object convertedValue = Convert.ChangeType(argumentValue, fieldInfo.FieldType);
                    // Writing through a boxed copy and casting back keeps the write when T is a
                    // value type.
                    object box = instance;
                    fieldInfo.SetValue(box, convertedValue);
                    instance = (T)box;
                }
            }

            return instance;
        }
    }
}
