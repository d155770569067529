using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Lorvomex.MF.Reports.Data
{
    public static class SqlConnectionExtensions
    {
        /// <summary>
        /// Runs the query and reads every row into a new T, filling the public settable property
        /// named like each column (letter case ignored). Columns without such a property are
        /// skipped. The connection is opened here and disposed at the end.
        /// </summary>
        public static IEnumerable<T> GetDataBySqlQuery<T>(this SqlConnection connection, string query) where T : new()
        {
            var result = new List<T>();
            using (connection)
            {
                connection.Open();
                using (var command = new SqlCommand(query, connection))
                using (var reader = command.ExecuteReader())
                {
                    var properties = new PropertyInfo[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        properties[i] = FindProperty(typeof(T), reader.GetName(i));
                    }

                    while (reader.Read())
                    {
                        // Boxed once, so the values also stay set when T is a struct.
                        object item = new T();
                        for (int i = 0; i < properties.Length; i++)
                        {
                            if (properties[i] == null) continue;
                            properties[i].SetValue(item, ConvertValue(reader.GetValue(i), properties[i].PropertyType));
                        }

                        result.Add((T)item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the query and gives column 0 of each row converted to T; a null value gives
        /// default(T).
        /// </summary>
        public static IEnumerable<T> GetDataBySqlQueryStruct<T>(this SqlConnection connection, string query) where T : struct
        {
            var result = new List<T>();
            using (connection)
            {
                connection.Open();
                using (var command = new SqlCommand(query, connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add((T)ConvertValue(reader.GetValue(0), typeof(T)));
                    }
                }
            }

            return result;
        }

        private static PropertyInfo FindProperty(Type type, string name)
        {
            // The exact name wins over one that differs only by letter case.
            var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
                ?? type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            return property?.GetSetMethod() != null ? property : null;
        }

        private static object ConvertValue(object value, Type type)
        {
            var underlyingType = Nullable.GetUnderlyingType(type);
            if (value == null || value is DBNull)
            {
                return type.IsValueType && underlyingType == null ? Activator.CreateInstance(type) : null;
            }

            var targetType = underlyingType ?? type;
            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }

            if (targetType.IsEnum)
            {
                return Enum.ToObject(targetType, Convert.ChangeType(value, Enum.GetUnderlyingType(targetType), CultureInfo.InvariantCulture));
            }

            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }
    }
}
