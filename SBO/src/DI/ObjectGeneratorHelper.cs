/*
 * Turns attribute-marked classes into property maps and the SQL text that loads them. The property
 * maps give each column's value type, the line collections, and the nested IB1Object properties
 * whose columns sit in the same row. The header select uses the B1Table uid plus a condition from
 * the caller. The line select reads one sub-table, restricted to the keys of headers already
 * loaded, so headers must be read first. Both selects go through BuildSelect and Quote, which
 * choose double quotes on HANA and brackets otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SBO.DI
{
    /// <summary>
    /// Reads the B1Table/B1Field/B1SubTable attributes of mapped classes and builds the SQL that loads them.
    /// </summary>
    internal static class ObjectGeneratorHelper
    {
        /// <summary>
        /// A property filled from one column.
        /// </summary>
        internal class PropertyMap
        {
            public PropertyInfo PropertyInfo { get; set; }

            public B1FieldAttribute PropertyIdentifier { get; set; }

            public B1ValueType ValueType { get; set; }
        }

        /// <summary>
        /// A collection property filled from the line table Uid.
        /// </summary>
        internal class SubTablePropertyMap
        {
            public PropertyInfo PropertyInfo { get; set; }

            public string Uid { get; set; }

            public string HeaderPropertyUidToMatch { get; set; }

            public string LinesPropertyUidToMatch { get; set; }
        }

        /// <summary>
        /// A property holding another IB1Object whose fields are columns of the same row.
        /// </summary>
        internal class SubObjectMap
        {
            public PropertyInfo PropertyInfo { get; set; }
        }

        internal static B1TableAttribute GetInformationFromClassAttribute(Type type, B1ClassIdentifierType identifierType)
        {
            var attribute = (B1TableAttribute)Attribute.GetCustomAttribute(type, typeof(B1TableAttribute));
            if (attribute == null)
            {
                // A class without B1Table cannot name its table, so loading stops here with the
                // type's full name in the message.
                throw new Exception(string.Format("{0} has no B1Table attribute", type.FullName));
            }

            return attribute;
        }

        /// <summary>
        /// One entry per public instance property with a B1Field attribute; the value type follows the
        /// property's type, in the family of the identifier type.
        /// </summary>
        internal static List<PropertyMap> GetB1PropertyIdentiferMap(Type type, B1PropertyIdentifierType identifierType, bool inherit = true)
        {
            var result = new List<PropertyMap>();
            // Only public instance properties count; static or non-public properties with B1Field
            // are ignored. The order is whatever GetProperties returns.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // With inherit set, a B1Field declared on an overridden base property counts as
                // well.
                var attribute = (B1FieldAttribute)Attribute.GetCustomAttribute(property, typeof(B1FieldAttribute), inherit);
                if (attribute != null)
                {
                    // Column selects the column family of value types; any other identifier type
                    // gets the plain ones. For example, an int property maps to IntNumberFreeText
                    // for Column and to Integer otherwise.
                    result.Add(new PropertyMap
                    {
                        PropertyInfo = property,
                        PropertyIdentifier = attribute,
                        ValueType = GetValueType(property, identifierType == B1PropertyIdentifierType.Column)
                    });
                }
            }

            return result;
        }

        internal static List<SubTablePropertyMap> GetB1PropertySubTableMap(Type type)
        {
            // Each property with B1SubTable becomes a map holding the line table Uid and the
            // header and line column names that join the two tables; other properties are skipped.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new { Property = p, Attribute = (B1SubTableAttribute)Attribute.GetCustomAttribute(p, typeof(B1SubTableAttribute)) })
                .Where(x => x.Attribute != null)
                .Select(x => new SubTablePropertyMap
                {
                    PropertyInfo = x.Property,
                    Uid = x.Attribute.Uid,
                    HeaderPropertyUidToMatch = x.Attribute.HeaderPropertyUidToMatch,
                    LinesPropertyUidToMatch = x.Attribute.LinesPropertyUidToMatch
                })
                .ToList();
        }

        /// <summary>
        /// Public instance properties whose type is an IB1Object (and not a line collection or a column).
        /// </summary>
        internal static List<SubObjectMap> GetB1PropertySubObjectMap(Type type)
        {
            // A property counts as a sub-object only when it is neither a B1Field column nor a
            // B1SubTable collection, so no property is mapped twice.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => typeof(IB1Object).IsAssignableFrom(p.PropertyType)
                    && !Attribute.IsDefined(p, typeof(B1FieldAttribute))
                    && !Attribute.IsDefined(p, typeof(B1SubTableAttribute)))
                .Select(p => new SubObjectMap { PropertyInfo = p })
                .ToList();
        }

        /// <summary>
        /// SELECT of the mapped columns (and those of the sub-objects) FROM the table, followed by the raw condition.
        /// </summary>
        internal static StringBuilder BuildHeaderSql(bool isHana, string whereCondition, List<PropertyMap> fields,
            B1TableAttribute table, List<SubObjectMap> subObjects)
        {
            // The condition is appended verbatim after "FROM table ", so it must carry its own
            // WHERE and already be in the connected dialect; null or empty gives the unfiltered
            // select.
            var sql = BuildSelect(isHana, table.Uid, fields, subObjects);
            if (!string.IsNullOrEmpty(whereCondition))
            {
                sql.Append(whereCondition);
            }

            return sql;
        }

        /// <summary>
        /// SELECT of the line columns for all loaded headers. The header keys are upper-cased, so on HANA
        /// (case-sensitive) the line column is compared upper-cased too.
        /// </summary>
        internal static StringBuilder BuildLineSql<T>(bool isHana, Dictionary<string, T> headers, List<PropertyMap> lineFields,
            SubTablePropertyMap subTable, List<SubObjectMap> subObjects)
        {
            var sql = BuildSelect(isHana, subTable.Uid, lineFields, subObjects);
            // The join column is qualified with the line table, e.g. [@LINES].[U_Head] on SQL
            // Server or "@LINES"."U_Head" on HANA.
            var column = Quote(isHana, subTable.Uid) + "." + Quote(isHana, subTable.LinesPropertyUidToMatch);
            // Each key becomes an N'…' literal with its single quotes doubled, so O'B becomes
            // N'O''B'. With no headers the list is empty, so call this only after headers were
            // loaded.
            sql.AppendFormat("WHERE {0} IN ({1})", isHana ? "UPPER(" + column + ")" : column,
                string.Join(",", headers.Keys.Select(k => "N'" + k.Replace("'", "''") + "'").ToArray()));
            return sql;
        }

        private static StringBuilder BuildSelect(bool isHana, string table, List<PropertyMap> fields, List<SubObjectMap> subObjects)
        {
            // The class's own columns come first, then the Field-family columns of each sub-object
            // type. Distinct ignores case, so DocEntry and docentry give a single column.
            // Sub-object property types must be mappable, or GetValueType throws.
            var columns = fields.Select(f => f.PropertyIdentifier.Uid)
                .Concat(subObjects.SelectMany(s => GetB1PropertyIdentiferMap(s.PropertyInfo.PropertyType, B1PropertyIdentifierType.Field)
                    .Select(f => f.PropertyIdentifier.Uid)))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(c => Quote(isHana, table) + "." + Quote(isHana, c));
            // The trailing space lets a condition follow directly, e.g. "SELECT
            // [OUTB].[ObjectType] FROM [OUTB] ".
            return new StringBuilder("SELECT " + string.Join(", ", columns.ToArray()) + " FROM " + Quote(isHana, table) + " ");
        }

        private static string Quote(bool isHana, string name)
        {
            // A closing quote inside the name is doubled for its dialect: a"b becomes "a""b" on
            // HANA, and a]b becomes [a]]b] on SQL Server.
            return isHana ? "\"" + name.Replace("\"", "\"\"") + "\"" : "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// The tests compare exact types, so int?, long or float reach the exception below;
        /// columnFamily picks one of the two value types for each supported type.
        /// </summary>
        private static B1ValueType GetValueType(PropertyInfo property, bool columnFamily)
        {
            var type = property.PropertyType;
            if (type == typeof(string))
            {
                return columnFamily ? B1ValueType.AlphaFreeText : B1ValueType.String;
            }
            if (type.IsEnum)
            {
                return columnFamily ? B1ValueType.IntNumberFreeText : B1ValueType.B1Enum;
            }
            if (type == typeof(int))
            {
                return columnFamily ? B1ValueType.IntNumberFreeText : B1ValueType.Integer;
            }
            if (type == typeof(double))
            {
                return columnFamily ? B1ValueType.NumberFreeText : B1ValueType.Double;
            }
            if (type == typeof(decimal))
            {
                return columnFamily ? B1ValueType.Decimal : B1ValueType.Short;
            }
            if (type == typeof(DateTime))
            {
                return columnFamily ? B1ValueType.DateTimeFreeText : B1ValueType.Date;
            }
            if (type == typeof(B1Time))
            {
                return columnFamily ? B1ValueType.TimeFreeText : B1ValueType.Time;
            }
            if (type == typeof(bool))
            {
                return columnFamily ? B1ValueType.YesNo : B1ValueType.Boolean;
            }

            // For example, "Property Order.Total has a type that cannot be mapped: Int64".
            throw new NotSupportedException(string.Format("Property {0}.{1} has a type that cannot be mapped: {2}",
                property.DeclaringType.Name, property.Name, type.Name));
        }
    }
}
