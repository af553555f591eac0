using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace JALDERO.Common
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The value of the named property, null when the object has none.
        /// </summary>
        public static object GetPropertyValue(object obj, string propertyName)
        {
            var property = obj.GetType().GetProperty(propertyName);
            return property == null ? null : property.GetValue(obj);
        }

        /// <summary>
        /// The .NET type of a SQL Server column type such as int, nvarchar(50) or uniqueidentifier, in
        /// any case; a length in brackets is ignored, and a type not listed is text.
        /// </summary>
        public static Type CovertDBType(string sqlType)
        {
            var name = (sqlType ?? "").Split('(')[0].Trim().ToLowerInvariant();
            switch (name)
            {
                case "int":
                case "integer":
                    return typeof(int);
                case "bigint":
                    return typeof(long);
                case "smallint":
                    return typeof(short);
                case "tinyint":
                    return typeof(byte);
                case "bit":
                    return typeof(bool);
                case "decimal":
                case "numeric":
                case "money":
                case "smallmoney":
                    return typeof(decimal);
                case "float":
                    return typeof(double);
                case "real":
                    return typeof(float);
                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                    return typeof(DateTime);
                case "uniqueidentifier":
                    return typeof(Guid);
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// The text as a value of the SQL Server column type; DBNull for no text.
        /// </summary>
        public static object CovertValue(string sqlType, string text)
        {
            return text == null ? DBNull.Value : ChangeType(text, CovertDBType(sqlType));
        }

        /// <summary>
        /// The value as the type (or the type under a Nullable), as a column value is read into a
        /// property: a Guid from its text, the rest by Convert.
        /// </summary>
        public static object ChangeType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            if (type == typeof(Guid))
            {
                return Guid.Parse(value.ToString());
            }

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The fields of a JSON object, each value as text (null for a JSON null).
        /// </summary>
        public static Dictionary<string, string> ConvertToDictionary(string json)
        {
            var result = new Dictionary<string, string>();
            using (var document = JsonDocument.Parse(json))
            {
                foreach (var field in document.RootElement.EnumerateObject())
                {
                    switch (field.Value.ValueKind)
                    {
                        case JsonValueKind.String:
                            result[field.Name] = field.Value.GetString();
                            break;
                        case JsonValueKind.Null:
                            result[field.Name] = null;
                            break;
                        default:
                            result[field.Name] = field.Value.GetRawText();
                            break;
                    }
                }
            }

            return result;
        }
    }
}
