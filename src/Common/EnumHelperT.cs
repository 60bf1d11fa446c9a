/*
 * Builds per-type lookup tables for the enum T once, in the static constructor, and serves all
 * queries from them. The tables map name to int, enum value to description (the
 * DescriptionAttribute text or else the name), and int back to the enum value; the largest value
 * and the value count are also kept. Each closed generic type has its own statics, so each enum
 * gets separate tables. On a miss, lookups return -1, an empty string or default(T) instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RALRIZA.Common
{
   public class EnumHelperT<T>
    {
        private static Dictionary<string, int> m_ValueMap = null;
        private static Dictionary<Enum, string> m_ValueMapDesc = null;
        private static Dictionary<int, object> m_ValueMapEnum = null;
        static EnumHelperT()
        {
            m_ValueMap = null;
            m_ValueMapDesc = null;
            m_ValueMapEnum = null;
            m_ValueMap = new Dictionary<string, int>(20);
            m_ValueMapDesc = new Dictionary<Enum, string>(20);
            m_ValueMapEnum = new Dictionary<int, object>(20);
            bool first = true;

            Array values = Enum.GetValues(typeof(T));

            for (int i = 0, j = values.Length; i < j; i++)
            {
                Enum enumVal = (Enum)values.GetValue(i);
                // Unboxing to int only succeeds for enums whose underlying type is int; any other
                // underlying type throws here and makes the static constructor fail for that T.
                int intVal = (int)values.GetValue(i);

                // Indexer assignment is used, so a repeated key overwrites the earlier entry
                // instead of throwing.
                m_ValueMap[enumVal.ToString()] = intVal;
     
                // MaxValue is seeded from the first value rather than from 0, so an all-negative
                // enum works; for example, values -3 and -1 give MaxValue -1. For an empty enum,
                // MaxValue and Count both stay 0.
                if(!first)
                {
                    if(MaxValue<intVal) MaxValue= intVal;
                }
                else
                {
                    MaxValue = intVal;
                    first = false;
                }
                
                m_ValueMapDesc[enumVal] = GetEnumDescription(enumVal);
                m_ValueMapEnum[intVal] = enumVal;
            }
            // Count is the length of GetValues, which includes aliases, so it can exceed the
            // number of entries in the maps.
            Count = values.Length;

        }

        public static bool IsExists(string code)
        {
            bool ret = false;
            if (m_ValueMap.ContainsKey(code))
                ret = true;

            return ret;

        }
        private static int _maxValue;
        private static int _count;
        public static int MaxValue
        {    get{return _maxValue;}
            private set{_maxValue=value;}
        }

        public static int Count
        {    get{return _count;}
            private set{_count=value;}
        }
      
        /// <summary>
        /// Uses the dictionary's default comparer, so the match is case-sensitive; an unknown name
        /// returns -1, which cannot be told apart from a member whose value is -1.
        /// </summary>
        public static int GetID(string code)
        {
            int ret = -1;
            if (m_ValueMap.ContainsKey(code))
                ret = m_ValueMap[code];
    
            return ret;
        }

        public static string GetDescription(Enum code)
        {
            string ret = "";
            if (m_ValueMapDesc.ContainsKey(code))
                ret = m_ValueMapDesc[code];

            return ret;
        }

        private static string GetEnumDescription(Enum value)
        {
          

            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            // Inherited attributes are not searched, and only the first DescriptionAttribute is
            // used.
            System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)

                return attributes[0].Description;

            else

                return value.ToString();

        }

        /// <summary>
        /// Each call returns a new list copied from the description map's keys, so callers may
        /// modify it without affecting the cache.
        /// </summary>
        public static List<Enum> Enums
        {
            get
            {
                List<Enum> enums = new List<Enum>(m_ValueMap.Count);
                try
                {
                    enums.AddRange(m_ValueMapDesc.Keys);

                }
                catch
                {

                }
                return enums;
            }
        }

        public static List<int> Values
        {
            get
            {
                List<int> values = new List<int>(m_ValueMap.Count);
                try
                {
                    values.AddRange(m_ValueMap.Values);

                }
                catch
                {

                }
                return values;
            }
        }



        public static List<string> Descriptions
        {
            get
            {
                List<string> values = new List<string>(m_ValueMapDesc.Count);
                try
                {
                    values.AddRange(m_ValueMapDesc.Values);

                }
                catch
                {

                }
                return values;
            }
        }

        /// <summary>
        /// An unknown code returns default(T), which is the enum value 0 whether or not T defines
        /// such a member.
        /// </summary>
        public static T GetEnum(int code)
        {
            T ret = default(T);

            if (m_ValueMapEnum.ContainsKey(code))
            {
                ret = (T)m_ValueMapEnum[code];
            }

            return ret;
        }
      
        public static string GetDescription(object p)
        {
            // The cast throws if p is not a boxed enum.
            return GetDescription((Enum)p);
        }
    }
}
