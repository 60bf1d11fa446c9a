/*
 * Turns a List<T> into a DataTable, with a layout that depends on the element type. Strings and
 * numeric primitives, including their nullable forms, give a single column named after the type
 * and one row per element. Enum types give one row per enum name, and the list's contents are not
 * read. Any other type gives one column per property, typed by the property type with Nullable
 * unwrapped, and one row per item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;

namespace RALRIZA.BrimeNex.Priority.Common
{
    public static class Extenders
    {
        // <i>List<T></i> is the collection that you want to convert to DataTable
        public static DataTable ToDataTable<T>(this List<T> list)
        {
            // A null list yields null rather than an empty table, so callers must check the
            // result.
            if (list == null) { return null; };
            Type elementType = typeof(T);
            if (elementType == typeof(string))
            {
                DataTable dtcol = new DataTable(elementType.Name);
                // The column is added without a type, so it takes DataTable's default string type.
                dtcol.Columns.Add(elementType.Name);
                foreach (var str in list)
                {
                    string field = str as string;
                    DataRow rowObj = dtcol.NewRow();
                    rowObj[0] = field;
                    dtcol.Rows.Add(rowObj);
                }
                return dtcol;
            }
            else if (elementType.BaseType == typeof(Enum))
            {
                DataTable dtcol = new DataTable(elementType.Name);
                dtcol.Columns.Add(elementType.Name);
                // Rows come from the enum's declared names, not from the list; for example, a
                // List<DayOfWeek> holding two items still produces seven rows.
                foreach (var str in System.Enum.GetNames(elementType))
                {
                    DataRow rowObj = dtcol.NewRow();
                    rowObj[0] = str;
                    dtcol.Rows.Add(rowObj);
                }
                return dtcol;
            }
            else
            {
                // GetUnderlyingType returns null for non-nullable types, so the ?? falls back to
                // the type itself; for example, int? resolves to Int32 and is treated as numeric.
                Type t = System.Nullable.GetUnderlyingType(elementType)
                  ?? elementType;
                List<Type> type_list = new List<Type>()
            {typeof (Byte),typeof (Char), typeof (Decimal), typeof (Double)
            ,typeof (Int16), typeof (Int32), typeof (Int64), typeof (SByte)
            ,typeof (Single), typeof (UInt16), typeof (UInt32), typeof (UInt64)};
                if (t == null)
                    t = elementType;
                // Types outside this list, such as bool or DateTime, are not treated as scalars
                // and fall through to the property-based layout below.
                var is_numeric = type_list.Contains(t);
                if (is_numeric)
                {
                    DataTable dtcol = new DataTable(t.Name);
                    dtcol.Columns.Add(t.Name);
                    foreach (var value in list)
                    {
                        DataRow rowObj = dtcol.NewRow();
                        rowObj[0] = value;
                        dtcol.Rows.Add(rowObj);
                    }
                    return dtcol;
                }
            }

            DataTable dataTable = new DataTable(typeof(T).Name);
            //Get all the properties by using reflection   
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(elementType);
            foreach (PropertyDescriptor prop in props)
            {
                //Setting column names as Property names  
                Type col_type = System.Nullable.GetUnderlyingType(prop.PropertyType)
                 ?? prop.PropertyType;
                if (col_type == null)
                {
                    col_type = prop.PropertyType;
                }
                dataTable.Columns.Add(prop.Name, col_type);
            }
            foreach (T item in list)
            {
                DataRow row = dataTable.NewRow();
                foreach (PropertyDescriptor prop in props)
                {
                    //inserting property values to datatable rows  
                    var o = prop.GetValue(item);
                    // DataRow stores missing values as DBNull, so null property values are
                    // converted before assignment.
                    row[prop.Name] = o ?? DBNull.Value;
                }
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }
    }

}
