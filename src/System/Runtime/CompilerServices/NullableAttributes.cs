namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        //
        // Summary:
        //     Initializes a new instance of the System.Runtime.CompilerServices.NullableAttribute
        //     class with the specified single byte flag.
        //
        // Parameters:
        //   b:
        //     The byte that represents the nullable attribute.
        public NullableAttribute(byte b)
        {
            // One flag covers the whole type.
            NullableFlags = new byte[1]
            {
            b
            };
        }

        //
        // Summary:
        //     Initializes a new instance of the System.Runtime.CompilerServices.NullableAttribute
        //     class with the specified array of flag bytes represented.
        //
        // Parameters:
        //   b:
        //     An array of bytes that represent the nullable attribute.
        public NullableAttribute(byte[] b)
        {
            // One flag per part of a nested generic or array type, in order.
            NullableFlags = b;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        //
        // Summary:
        //     Initializes a new instance of the System.Runtime.CompilerServices.NullableContextAttribute
        //     class with the specified flag.
        //
        // Parameters:
        //   b:
        //     The nullable context attribute flag.
        public NullableContextAttribute(byte b)
        {
            // The default nullability for members of this type that have no NullableAttribute of
            // their own.
            Flag = b;
        }
    }
}
