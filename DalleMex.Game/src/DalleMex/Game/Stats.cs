/*
 * Stat definition and value types, plus a float format with at most two decimals and a dot as
 * separator whatever the device's culture: 0.456f gives "0.46" and 3f gives "3".
 */
using System;
using System.Globalization;

namespace DalleMex.Game
{
    [Serializable]
    public class StatDefData
    {
        public string name;
        public bool percentage_by_default;
    }

    public class StatData
    {
        public StatDefData Definition;
        public float Value;
        public bool IsPercentage;
    }
}

namespace DalleMex.Game.Utils
{
    public static class FormatExtensions
    {
        /// <summary>
        /// At most two decimals, without trailing zeros.
        /// </summary>
        public static string ToFormattedString(this float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
