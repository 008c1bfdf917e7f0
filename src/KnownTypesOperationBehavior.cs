using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;

namespace KactusDiscovery
{
    /// <summary>
    /// Serializer behavior that always passes the operation's own known types (its
    /// ServiceKnownType attributes) to the serializer. Mono's formatter for synchronous operations
    /// hands CreateSerializer an empty list, so an object[] inside an object parameter or result
    /// would otherwise fail to serialize on whichever side writes it.
    /// </summary>
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription g_operation;

        public KnownTypesOperationBehavior(OperationDescription operation) : base(operation)
        {
            g_operation = operation;
        }

        /// <summary>
        /// Replaces the serializer behavior of every operation of the contract; the client's channel
        /// factory and the server's endpoint both call it.
        /// </summary>
        public static void AgregaTiposConocidos(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesOperationBehavior(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(g_operation.KnownTypes).ToList());
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns,
            IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(g_operation.KnownTypes).ToList());
        }
    }
}
