/*
 * Each instance registers itself in a static map keyed by its runtime type's full name, then by
 * index, so subclasses can declare named constants that convert implicitly to int or string and
 * can be found again by name.
 */
namespace MelroBex {
    using System;
    using System.Collections.Generic;

    public class AdvancedEnum {
        protected static readonly IDictionary<String, IDictionary<int, AdvancedEnum>> values = new Dictionary<String, IDictionary<int, AdvancedEnum>>();
        protected int index;
        protected String name;

        /// <summary>
        /// Creates the type's inner map on first use; a repeated index within one type makes
        /// Dictionary.Add throw.
        /// </summary>
        protected AdvancedEnum(int index, String name) {
            this.index = index;
            this.name = name;
            var enumTypeFullName = this.GetType().FullName;
            IDictionary<int, AdvancedEnum> enumValues;
            if (!values.ContainsKey(enumTypeFullName)) {
                enumValues = new Dictionary<int, AdvancedEnum>();
                values.Add(enumTypeFullName, enumValues);
            } else {
                enumValues = values[enumTypeFullName];
            }
            enumValues.Add(index, this);
        }

        public static implicit operator int(AdvancedEnum enumValue) => enumValue.index;


        public override String ToString()
        => name;
        public static implicit operator String(AdvancedEnum enumValue) {
            if (enumValue == null) {
                return null;
            }

            return enumValue.ToString();
        }

        /// <summary>
        /// enumType must match GetType().FullName; scans the values linearly, returns the first
        /// name match, and throws when the type or name is absent.
        /// </summary>
        public static AdvancedEnum FromName(String enumType, String name) {
            if (values.TryGetValue(enumType, out var enumValues)) {
                foreach (var enumValue in enumValues.Values) {
                    if (enumValue.name == name) { return enumValue; }
                }
            }
            throw new Exception("No such item");
        }
    }
}
