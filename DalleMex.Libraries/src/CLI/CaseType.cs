/*
 * Lists the two case styles CLIArgumentParser passes to its argument-name conversion.
 */
namespace DalleMex.CLI
{
    public enum CaseType
    {
        Camel,
        Pascal
    }
}
