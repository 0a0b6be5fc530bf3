/*
 * Looks up an enum member by the text of its DescriptionAttribute through reflection and returns
 * that member's value as an int. Members without the attribute are skipped, and 0 is returned when
 * nothing matches.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

public static class EnumUtility
{
    public static int GetEnumFromDescription(string description, Type enumType)
    {
        foreach (FieldInfo field in enumType.GetFields())
        {
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(field,
                typeof(DescriptionAttribute)) as DescriptionAttribute;
            if (attribute == null)
            {
                continue;
            }

            if (attribute.Description == description)
            {
                return (int)field.GetValue(null);
            }
        }
        return default(int);
    }
}
