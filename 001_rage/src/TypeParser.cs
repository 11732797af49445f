/*
 * Resolves a .NET type from text holding a Type="..." attribute, checking the supplied reflected
 * types first.
 */
using rage;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

// usage is something like Type="MetaValue, Ruby.Transformers"
namespace rage
{
    public class TypeParser : ITypeParser
    {
        private List<Type> reflectedTypes = new List<Type>();
        private const String TYPE_MATCHER_REGEX = "Type=\".+?\"";
        private static readonly Regex ms_typeMatcher;

        static TypeParser()
        {
            ms_typeMatcher = new Regex(TYPE_MATCHER_REGEX);
        }

		public TypeParser(List<Type> reflectedTypes)
        {
			this.reflectedTypes.AddRange(reflectedTypes);
        }

        public Type GetType(string value)
        {
            // Only the first match is used, because the loop body always returns.
            foreach(var match in ms_typeMatcher.Matches(value))
            {    
                String typeString = GetTypeStr(match.ToString());

                foreach (Type type in reflectedTypes)
                {
                    // This is an exact, case-sensitive comparison with the full assembly-qualified
                    // name.
                    if (type.AssemblyQualifiedName.Equals(typeString))
                        return type;
                }

                // Type.GetType is called with throwOnError and ignoreCase set, so an unknown name
                // throws instead of returning null.
                return Type.GetType(typeString, true, true);
            }
            
            return null; //there wasn't a match
        }

        private static String GetTypeStr(String matchStr)
        {
            // For example, Type="Foo, Bar" becomes Foo, Bar.
            return matchStr.Replace("Type=", String.Empty).Replace("\"",String.Empty);
        }
    }
}
