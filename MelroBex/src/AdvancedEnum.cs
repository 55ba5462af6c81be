namespace MelroBex {
    using System;
    using System.Collections.Generic;

    public class AdvancedEnum {
        protected static readonly IDictionary<String, IDictionary<int, AdvancedEnum>> values = new Dictionary<String, IDictionary<int, AdvancedEnum>>();
        protected int index;
        protected String name;

        protected AdvancedEnum(int index, String name) {
            this.index = index;
            this.name = name;
            var enumTypeFullName = this.GetType().FullName;
            IDictionary<int, AdvancedEnum> enumType;
            if (!values.ContainsKey(enumTypeFullName)) {
                enumType = new Dictionary<int, AdvancedEnum>();
                values.Add(enumTypeFullName, enumType);
            } else {
                enumType = values[enumTypeFullName];
            }
            enumType.Add(index, this);
        }

        public static implicit operator int(AdvancedEnum question) => question.index;


        public override String ToString()
        => name;
        public static implicit operator String(AdvancedEnum question) {
            if (question == null) {
                return null;
            }

            return question.ToString();
        }

        public static AdvancedEnum FromName(String enumType, String name) {
            if (values.TryGetValue(enumType, out var enumValues)) {
                foreach (var question in enumValues.Values) {
                    if (question.name == name) { return question; }
                }
            }
            throw new Exception("No such item");
        }
    }
}
