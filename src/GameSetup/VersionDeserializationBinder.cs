/*
 * Resolves each serialized type name against the currently running assembly instead of the
 * recorded assembly name. This lets saved data load after the assembly's version changes. It
 * returns null if either name is null or empty.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

using SpaceGame.GameSetup;

namespace SpaceGame.GameSetup {
    public sealed class VersionDeserializationBinder : SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            if(!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) {
                Type typeToDeserialize = null;

                assemblyName = Assembly.GetExecutingAssembly().FullName;

                // The following line of code returns the type. 
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

                return typeToDeserialize;
            }

            return null;
        }
    }
}
