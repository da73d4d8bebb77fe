// Stand-in for FullSerializer's fsObjectAttribute (namespace FullSerializer): names the processor the serializer calls
// around (de)serializing instances of the marked type.
using System;

namespace FullSerializer
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class fsObjectAttribute : Attribute
    {
        public Type Processor;
    }
}
