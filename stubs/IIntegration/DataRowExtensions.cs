// Stand-in for the integration library's DataRow helpers (the API messenger's side), written from their callers:
// typed column readers that give the type's default for a missing column or a DBNull.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace IIntegration.Extensions
{
    /// <summary>
    /// Null-tolerant typed readers over DataRow columns.
    /// </summary>
    public static class DataRowExtensions
    {
        public static bool GetBool(this DataRow row, string column)
        {
            object value = Value(row, column);
            return value == null ? false : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static DateTime GetDateTime(this DataRow row, string column)
        {
            object value = Value(row, column);
            return value == null ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        public static decimal GetDecimal(this DataRow row, string column)
        {
            object value = Value(row, column);
            return value == null ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static int GetInt(this DataRow row, string column)
        {
            object value = Value(row, column);
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(this DataRow row, string column)
        {
            object value = Value(row, column);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when at least one of the columns exists and holds a value that is not DBNull or blank text.
        /// </summary>
        public static bool HasDataInField(this DataRow row, IEnumerable<string> columns)
        {
            foreach (string column in columns)
            {
                object value = Value(row, column);
                if (value != null && !string.IsNullOrWhiteSpace(Convert.ToString(value, CultureInfo.InvariantCulture)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The column's value, or null when the row has no such column or holds DBNull there.
        /// </summary>
        private static object Value(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row.IsNull(column))
            {
                return null;
            }

            return row[column];
        }
    }
}
