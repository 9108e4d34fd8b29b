using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    /// <summary>
    /// A named value that a logger reports as a "Name=Value" line
    /// </summary>
    public interface IDeltaField
    {
        string Name { get; }

        void Parse(string text);
    }

    public class DeltaField<T> : IDeltaField
    {
        public DeltaField(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public T Value { get; set; }

        /// <summary>
        /// Takes the value from the logger's text: invariant numbers, and 1 or 0 for a flag
        /// </summary>
        public void Parse(string text)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(bool))
            {
                Value = (T)(object)(text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                Value = (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
        }
    }

    public static class DeltaFields
    {
        /// <summary>
        /// Fills the fields named in "Name=Value" lines; other lines are passed over
        /// </summary>
        public static void Fill(IEnumerable<IDeltaField> fields, IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                int equals = line.IndexOf('=');
                if (equals <= 0)
                {
                    continue;
                }
                string name = line.Substring(0, equals);
                foreach (IDeltaField field in fields)
                {
                    if (field.Name == name)
                    {
                        field.Parse(line.Substring(equals + 1));
                    }
                }
            }
        }
    }
}
