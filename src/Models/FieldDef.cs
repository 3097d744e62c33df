/*
 * Interns vCard field definitions in a static dictionary keyed by name and parameters, so Get
 * returns one instance for each distinct pair and callers can compare definitions by reference.
 * FieldType maps the field name to the type VCard stores for it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
 
namespace AddressBook.Models
{
    /// <summary>
    /// A vCard field name with its parameters. Get hands out one shared instance per name and
    /// parameters, so definitions compare by reference.
    /// </summary>
    public class FieldDef
    {
        /// <summary>
        /// Entries are added by Get and never removed.
        /// </summary>
        private static readonly Dictionary<string, FieldDef> defs = new Dictionary<string, FieldDef>();
 
        private readonly string name;
        private readonly ReadOnlyCollection<string> parameters;
 
        private FieldDef(string name, string[] parameters)
        {
            this.name = name;
            this.parameters = Array.AsReadOnly(parameters);
        }
 
        public static FieldDef Get(string name, params string[] parameters)
        {
            // Parameters are joined after the name, so Get("TEL", "WORK") uses the key "TEL;WORK"
            // and Get("ADR") uses "ADR;".
            string key = name + ";" + string.Join(";", parameters);
            if (!defs.ContainsKey(key)) defs[key] = new FieldDef(name, parameters);
            return defs[key];
        }
 
        public string Name
        {
            get { return name; }
        }
 
        public ReadOnlyCollection<string> Parameters
        {
            get { return parameters; }
        }
 
        /// <summary>
        /// The type VCard stores for this field.
        /// </summary>
        public Type FieldType
        {
            get
            {
                // Only the name decides the type, not the parameters. Any name not listed here,
                // such as "TEL", is stored as a string.
                switch (name)
                {
                    case "ADR": return typeof(Address);
                    case "BDAY": return typeof(BirthDate);
                    case "CATEGORY": return typeof(StringList);
                    case "PHOTO": return typeof(byte[]);
                    default: return typeof(string);
                }
            }
        }
 
        public override string ToString()
        {
            return name;
        }
    }
}
