using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;

namespace Services.DataContracts
{
    public static class GenericResolverInstaller
    {
        /// <summary>
        /// Lets the factory's operations take data contract types that no known type names: such a type is sent
        /// under its full name and assembly and found again among the loaded assemblies.
        /// </summary>
        public static void AddGenericResolver<T>(this ChannelFactory<T> factory)
        {
            foreach (var operation in factory.Endpoint.Contract.Operations)
            {
                var behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (behavior == null)
                {
                    operation.Behaviors.Add(behavior = new DataContractSerializerOperationBehavior(operation));
                }

                behavior.DataContractResolver = new GenericResolver();
            }
        }

        private sealed class GenericResolver : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver,
                out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                // Known types come first, so they keep their usual names on the wire.
                if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                {
                    return true;
                }

                // Example: a type is sent as its FullName under the simple name of its assembly as
                // the namespace.
                var dictionary = new XmlDictionary();
                typeName = dictionary.Add(type.FullName);
                typeNamespace = dictionary.Add(type.Assembly.GetName().Name);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                // Yields null when no loaded assembly has that simple name, or when the type is
                // not in it.
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null)
                    ?? AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == typeNamespace)?.GetType(typeName);
            }
        }
    }
}
