/*
 * Chooses, per type, between camel-case and default Newtonsoft property naming. Types listed in
 * TypesToInclude, or declared in an assembly listed in AssembliesToInclude, get camelCase names;
 * every other type keeps its declared names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace AN.InstrumentManager.UI.Helpers
{
    public class SignalRLegacyContractResolver : IContractResolver
    {
        private readonly IContractResolver _camelCaseContractResolver;
        private readonly IContractResolver _defaultContractResolver;

        public SignalRLegacyContractResolver()
        {
            _defaultContractResolver = new DefaultContractResolver();
            _camelCaseContractResolver = new CamelCasePropertyNamesContractResolver();
            AssembliesToInclude = new HashSet<Assembly>();
            TypesToInclude = new HashSet<Type>();
        }
        public HashSet<Assembly> AssembliesToInclude { get; set; }

        public HashSet<Type> TypesToInclude { get; set; }

        public JsonContract ResolveContract(Type type)
        {
            // Matching is on the exact type, so a subclass of a listed type falls to the default
            // resolver unless its own assembly is listed. For example, a property StartTime
            // serializes as startTime for an included type and stays StartTime otherwise.
            if(TypesToInclude.Contains(type) || AssembliesToInclude.Contains(type.Assembly))
            {
                return _camelCaseContractResolver.ResolveContract(type);
            }

            return _defaultContractResolver.ResolveContract(type);
        }
    }        
}
