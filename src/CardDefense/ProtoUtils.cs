using System;
using ProtoBuf.Meta;

namespace CardDefense
{
    /// <summary>
    /// Lookups in the default runtime protobuf model (RuntimeTypeModel.Default).
    /// </summary>
    public static class ProtoUtils
    {
        /// <summary>
        /// The MetaType the default model holds for the type, else null (nothing is added).
        /// </summary>
        public static MetaType FindProto(Type type)
        {
            if (type != null)
            {
                foreach (MetaType metaType in RuntimeTypeModel.Default.GetTypes())
                {
                    if (metaType.Type == type)
                    {
                        return metaType;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The first subtype of the MetaType that the predicate accepts, else null.
        /// </summary>
        public static SubType FindProtoSub(MetaType metaType, Predicate<SubType> predicate)
        {
            if (metaType != null && predicate != null)
            {
                SubType[] subTypes = metaType.GetSubtypes();
                for (int i = 0; i < subTypes.Length; i++)
                {
                    if (predicate(subTypes[i]))
                    {
                        return subTypes[i];
                    }
                }
            }
            return null;
        }
    }
}
