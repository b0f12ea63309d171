namespace DalleMex.CatsApplication
{
    /// <summary>
    /// Storage of definition tables; MainContext keeps one for definitions and one for tables.
    /// </summary>
    public class DefinitionStorage
    {
    }
}
