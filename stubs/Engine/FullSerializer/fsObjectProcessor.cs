// Stand-in for FullSerializer's fsObjectProcessor (namespace FullSerializer): hooks the serializer calls just before
// writing and just after reading an instance of a type whose fsObject attribute names the processor.
using System;

namespace FullSerializer
{
    public class fsObjectProcessor
    {
        public virtual bool CanProcess(Type type)
        {
            return true;
        }

        public virtual void OnBeforeSerialize(Type storageType, object instance)
        {
        }

        public virtual void OnAfterDeserialize(Type storageType, object instance)
        {
        }
    }
}
